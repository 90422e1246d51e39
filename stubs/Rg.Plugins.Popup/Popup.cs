// Stand-in for Rg.Plugins.Popup: a PopupPage is shown over the current page on the app's modal stack,
// and PopAsync hides the popup on top.
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }

    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public Easing EasingIn { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Rg.Plugins.Popup keeps popups on its own PopupStack, outside ModalStack, and throws on
    /// PopAsync with none open. This stub pushes them as modal pages and does nothing then.
    /// </summary>
    public class PopupNavigation : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        private static INavigation Navegacao => Application.Current.MainPage.Navigation;

        public Task PushAsync(PopupPage page, bool animate = true) => Navegacao.PushModalAsync(page, animate);

        public async Task PopAsync(bool animate = true)
        {
            if (Navegacao.ModalStack.LastOrDefault() is PopupPage)
                await Navegacao.PopModalAsync(animate);
        }
    }
}
