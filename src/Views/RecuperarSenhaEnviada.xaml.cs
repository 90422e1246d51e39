/*
 * Hides the navigation bar when the page is built, then on each appearance applies the safe-area
 * helper and shakes the Icone element sideways with shrinking swings.
 */
using System;
using BelriTia.Helpers;
using Xamarin.Forms;

namespace BelriTia.Views
{
    public partial class RecuperarSenhaEnviada : ContentPage
    {
        public RecuperarSenhaEnviada()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected async override void OnAppearing()
        {
            SafeAreaHelper.SetSafeArea(this);

            // Shake Animation
            uint timeout = 50;
            // Each awaited move finishes before the next starts: swings of 15, 10 and 5 units at
            // 50 ms each, about 300 ms in all.
            await Icone.TranslateTo(-15, 0, timeout);
            await Icone.TranslateTo(15, 0, timeout);
            await Icone.TranslateTo(-10, 0, timeout);
            await Icone.TranslateTo(10, 0, timeout);
            await Icone.TranslateTo(-5, 0, timeout);
            await Icone.TranslateTo(5, 0, timeout);
            // The last move leaves the icon at 5, so this snaps it back to rest.
            Icone.TranslationX = 0;
        }
    }
}
