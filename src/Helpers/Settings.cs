/*
 * Holds app-wide state in static fields: the logged-in user, the notification token, query string
 * and path values, Android intent key/value pairs, and a connectivity flag. UserToken and
 * UltimoCPF are not stored here. Each access goes to the platform IUtil service, and assigning
 * null clears the stored value instead of setting it.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using BelriTia.Interfaces;
using BelriTia.Model;
using Enum = BelriTia.Enum;

namespace BelriTia.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// Null means no one is logged in, and ServidorVELRELIN is then false.
        /// </summary>
        public static Usuario UsuarioLogado = null;
        public static string TokenNotificacao = null;
        public static string QueryString = null;
        public static string Path = null;
        public static List<KeyValuePair<string, string>> AndroidIntentKeys = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Computed on every read, so it follows changes to UsuarioLogado immediately.
        /// </summary>
        public static bool ServidorVELRELIN => UsuarioLogado != null && UsuarioLogado.Servidor;
        public static bool IsConnected = false;
        /// <summary>
        /// Returns a new three-element array on every read: an address, a title, and the string
        /// "true".
        /// </summary>
        public static string[] UrlDiarioOficialContas => new string[] {
            "https://diario.example/",
            "Diário Oficial de Contas",
            "true"};

        public static string UserToken
        {
            get => DependencyService.Get<IUtil>().GetUserToken();
            set
            {
                if (value == null)
                {
                    DependencyService.Get<IUtil>().ClearUserToken();
                    return;
                }
                DependencyService.Get<IUtil>().SetUserToken(value);
            }
        }

        /// <summary>
        /// Resolved through IUtil on every read; nothing is cached.
        /// </summary>
        public static Enum.TipoDispositivoEnum TipoDispositivo => DependencyService.Get<IUtil>().Device();

        public static string UltimoCPF
        {
            get => DependencyService.Get<IUtil>().GetUltimoCPF();
            set
            {
                if (value == null)
                {
                    DependencyService.Get<IUtil>().ClearUltimoCPF();
                    return;
                }
                DependencyService.Get<IUtil>().SetUltimoCPF(value);
            }
        }
    }
}
