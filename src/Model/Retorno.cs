/*
 * Result record whose Tipo is lower-cased on both set and get, so it can be compared directly with
 * the lower-case constants whatever case the source sent.
 */
namespace BelriTia.Model
{
    public class Retorno
    {
        public const string SUCESSO = "sucesso";
        public const string EXISTE = "existe";
        public const string INVALIDO = "invalido";
        public const string EXCEPTION = "exception";

        private string _tipo;

        public string Tipo
        {
            get { return _tipo.ToLower(); }
            set { _tipo = value.ToLower(); }
        }

        public string Mensagem { get; set; }
    }
}
