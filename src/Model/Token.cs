/*
 * Authentication response: a success flag, creation and expiration strings, the access token, a
 * message, and TipoServidor.
 */
namespace BelriTia.Model
{
    public class Token
    {
        public bool Authenticated { get; set; }
        public string Created { get; set; }
        public string Expiration { get; set; }
        public string AccessToken { get; set; }
        public string Message { get; set; }
        public int TipoServidor { get; set; }
    }
}
