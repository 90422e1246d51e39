/*
 * A Realm-persisted user record with identity fields, login credentials, a photo kept as raw
 * bytes, and several boolean and integer flags. Once the object is added to a realm, Realm tracks
 * it and writes to its properties must happen inside a write transaction.
 */
using Realms;
using System;
using System.Runtime.CompilerServices;

namespace BelriTia.DatabaseModel
{
    public class Usuario : RealmObject
    {
        /// <summary>
        /// Realm keeps this key unique, so adding a second object with the same Id fails unless an
        /// update is requested.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public long Id { get; set; }

        [Preserve]
        public string NomeCompleto { get; set; }

        [Preserve]
        public string Cpf { get; set; }

        [Preserve]
        public string NomeMae { get; set; }

        [Preserve]
        public bool NomeMaeDesconhecido { get; set; }

        [Preserve]
        public DateTimeOffset DataNascimento { get; set; }

        [Preserve]
        public string Email { get; set; }

        [Preserve]
        public string Login { get; set; }

        [Preserve]
        public string Senha { get; set; }

        [Preserve]
        public byte[] Foto { get; set; }

        [Preserve]
        public bool Servidor { get; set; }

        /// <summary>
        /// Stored as a plain int, because no enum mapping is declared here.
        /// </summary>
        [Preserve]
        public int TipoServidor { get; set; }

        [Preserve]
        public bool Logado { get; set; }
    }
}
