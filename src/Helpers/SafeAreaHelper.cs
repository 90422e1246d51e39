/*
 * Applies iOS safe-area padding to a page. It enables the platform safe area, reads the current
 * insets, replaces the bottom inset with a height chosen by device model, and sets the result as
 * the page's Padding. The first non-zero result is also kept in App.safeAreaInsets so it can be
 * shared.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using PlatformConfiguration = Xamarin.Forms.PlatformConfiguration;

namespace BelriTia.Helpers
{
    public class SafeAreaHelper
    {
        public const string Emulador = "x86_64";
        public const string IPhoneX_D22AP = "iPhone10,3";
        public const string IPhoneX_D221AP = "iPhone10,6";
        public const string IPhoneXR = "iPhone11,8";
        public const string IPhoneXS = "iPhone11,2";
        public const string IPhoneXSMax = "iPhone11,6";
        public const string IPhoneXSMax_D331AP = "iPhone11,4";
        public const string IPhone11 = "iPhone12,1";
        public const string IPhone11Pro = "iPhone12,3";
        public const string IPhone11ProMax = "iPhone12,5";

        /// <summary>
        /// Adiciona barra de segurança para páginas que chamam esse método
        /// </summary>
        /// <param name="page">Página que será utilizada</param>
        public static void SetSafeArea(Page page)
        {
            page.On<PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // Altura do safe area de cada modelo de celular
            int alturaAreaDeSeguranca = 0;

            // DeviceInfo.Model holds a hardware identifier string such as "iPhone11,8". The listed
            // identifiers get a bottom inset of 34, and any other identifier gets 0.
            switch (DeviceInfo.Model)
            {
                case IPhoneX_D22AP:
                case IPhoneX_D221AP:
                case IPhoneXR:
                case IPhoneXS:
                case IPhoneXSMax:
                case IPhoneXSMax_D331AP:
                case IPhone11:
                case IPhone11Pro:
                case IPhone11ProMax:
                    alturaAreaDeSeguranca = 34;
                    break;
                default:
                    break;
            }

            var safeAreaTelefone = page.On<PlatformConfiguration.iOS>().SafeAreaInsets();

            safeAreaTelefone.Bottom = alturaAreaDeSeguranca;

            page.Padding = safeAreaTelefone;

            // default(Thickness) is all zeros, so the shared value is filled by the first call
            // whose insets are not all zero. Later calls leave it unchanged.
            if(App.safeAreaInsets == default(Thickness))
            {
                App.safeAreaInsets = safeAreaTelefone;
            }
        }
    }
}
