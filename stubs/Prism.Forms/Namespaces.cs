// Prism.Commands and Prism.Events are imported by files of the app that use nothing from them; these
// markers only let those usings resolve.
namespace Prism.Commands
{
    internal static class Marcador
    {
    }
}

namespace Prism.Events
{
    internal static class Marcador
    {
    }
}
