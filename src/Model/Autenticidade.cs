using System;
using System.Collections.Generic;

namespace BelriTia.Model
{
    /// <summary>
    /// Result of checking a document's authenticity code; Assinaturas maps each signer to the date
    /// of the signature.
    /// </summary>
    public class Autenticidade
    {
        public bool Sucesso { get; set; }
        public string Mensagem { get; set; }
        public string NumeroCompleto { get; set; }
        public string CertidaoNegativa { get; set; }
        public string CertidaoRegularidade { get; set; }
        public Dictionary<string, DateTime> Assinaturas { get; set; } = new Dictionary<string, DateTime>();
    }
}
