/*
 * Realm-persisted record keyed by IdUsuario that holds the front, back and QR-code image bytes
 * plus a TipoServidor value.
 */
using Realms;

namespace BelriTia.DatabaseModel
{
    public class IdentidadeFuncional : RealmObject
    {
        [PrimaryKey]
        public long IdUsuario { get; set; }
        public byte[] Frente { get; set; }
        public byte[] Verso { get; set; }
        public byte[] QrCode { get; set; }
        public int TipoServidor { get; set; }
    }
}
