/*
 * Empty static class in BelriTia.Helpers that declares no members.
 */
namespace BelriTia.Helpers
{
    public static class Constants
    {
    }
}
