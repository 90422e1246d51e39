// Stand-in for Prism.Services: alerts and action sheets shown through the current page.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IActionSheetButton
    {
        string Text { get; }
        bool IsCancel { get; }
        bool IsDestroy { get; }
        Action Action { get; }
    }

    public class ActionSheetButton : IActionSheetButton
    {
        public string Text { get; private set; }
        public bool IsCancel { get; private set; }
        public bool IsDestroy { get; private set; }
        public Action Action { get; private set; }

        public static IActionSheetButton CreateButton(string text, Action action) =>
            new ActionSheetButton { Text = text, Action = action };

        public static IActionSheetButton CreateCancelButton(string text, Action action) =>
            new ActionSheetButton { Text = text, Action = action, IsCancel = true };
    }

    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
        Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons);
    }

    public class PageDialogService : IPageDialogService
    {
        private static Page Pagina => Application.Current.MainPage;

        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            Pagina.DisplayAlert(title, message, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            Pagina.DisplayAlert(title, message, acceptButton, cancelButton);

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons) =>
            Pagina.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);

        /// <summary>
        /// Null buttons are left out; the tapped button's action runs.
        /// </summary>
        public async Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            var botoes = buttons.Where(x => x != null).ToList();
            var cancelar = botoes.FirstOrDefault(x => x.IsCancel);
            // No factory in this stub sets IsDestroy, so destruir stays null unless another
            // IActionSheetButton sets it, whereas Prism's ActionSheetButton also offers
            // CreateDestroyButton.
            var destruir = botoes.FirstOrDefault(x => x.IsDestroy);
            var outros = botoes.Where(x => !x.IsCancel && !x.IsDestroy).Select(x => x.Text).ToArray();
            var escolhido = await Pagina.DisplayActionSheet(title, cancelar?.Text, destruir?.Text, outros);
            botoes.FirstOrDefault(x => x.Text == escolhido)?.Action?.Invoke();
        }
    }
}
