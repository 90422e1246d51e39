/*
 * Shows a page with no navigation bar that, each time it appears, applies safe-area insets and
 * then shakes Icone horizontally with shrinking amplitude before recentring it.
 */
using System;
using BelriTia.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelriTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadastroComSucesso : ContentPage
    {
        public CadastroComSucesso()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected async override void OnAppearing()
        {
            SafeAreaHelper.SetSafeArea(this);
            // Each of the six translations lasts 50 ms, so the shake takes about 300 ms.
            var timeout = 50u;
            await Icone.TranslateTo(-15, 0, timeout);
            await Icone.TranslateTo(15, 0, timeout);
            await Icone.TranslateTo(-10, 0, timeout);
            await Icone.TranslateTo(10, 0, timeout);
            await Icone.TranslateTo(-5, 0, timeout);
            await Icone.TranslateTo(5, 0, timeout);
            // The last translation leaves Icone at 5, so this puts it back at its resting
            // position.
            Icone.TranslationX = 0;
        }
    }
}
