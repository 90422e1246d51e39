/*
 * Holds the API environments and their base URLs. Each instance pairs an index, a name and a URL
 * for display, the static dictionary maps the four environment names to root addresses, and
 * BaseUrl starts at the production entry but can be reassigned.
 */
using System.Collections.Generic;

namespace BelriTia.ServiceApi
{
    public class Endpoints
    {
        public const string LOCAL = "Local";
        public const string DESENVOLVIMENTO = "Desenvolvimento";
        public const string HOMOLOGACAO = "Homologação";
        public const string PRODUCAO = "Produção";

        public int Index { get; set; }
        public string Nome { get; set; }
        public string Url { get; set; }
        public string Descricao
        {
            get
            {
                // Falls back to the bare name when Url is null or empty, e.g. Nome "Local" with no
                // Url gives "Local", and with a Url gives "Local: " plus the address.
                return string.IsNullOrEmpty(Url) ? Nome : Nome + ": " + Url;
            }
        }

        public static Dictionary<string, string> ListaBaseUrl = new Dictionary<string, string>()
        {
            { LOCAL, "http://192.168.1.156:8989" },
            { DESENVOLVIMENTO, "https://dapi-mobile.example" },
            { HOMOLOGACAO, "https://hapi-mobile.example" },
            { PRODUCAO, "https://api-mobile.example" }
        };

        public static string BaseUrl { get; set; } = ListaBaseUrl[PRODUCAO];
    }
}
