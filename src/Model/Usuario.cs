/*
 * User view model. Extensions copies every field to and from the persisted Usuario except
 * DataNascimento and NotificationToken.
 */
using System;

namespace BelriTia.Model
{
    public class Usuario
    {
        public long Id { get; set; }
        public string NomeCompleto { get; set; }
        public string Cpf { get; set; }
        public string NomeMae { get; set; }
        /// <summary>
        /// Stored alongside NomeMae; nothing in this class keeps the two consistent.
        /// </summary>
        public bool NomeMaeDesconhecido { get; set; }
        public DateTime DataNascimento { get; set; }
        public string Email { get; set; }
        public string Login { get; set; }
        public string Senha { get; set; }
        public string NotificationToken { get; set; }
        public byte[] Foto { get; set; }
        public bool Servidor { get; set; }
        public int TipoServidor { get; set; }
    }
}
