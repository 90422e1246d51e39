using System;
using Realms;

namespace BelriTia.Model
{
    /// <summary>
    /// Notification of the signed-in user, as the service sends it and as it is kept in Realm.
    /// Sincronizar marks one whose reading the server has not confirmed yet.
    /// </summary>
    public class Notificacao : RealmObject
    {
        [PrimaryKey]
        public long Id { get; set; }
        public long IdTipoNotificacao { get; set; }
        public string CodigoTipoNotificacao { get; set; }
        public string Remetente { get; set; }
        public string CorRemetente { get; set; }
        public string Titulo { get; set; }
        public string Mensagem { get; set; }
        public string ValorReferencia { get; set; }
        public DateTimeOffset DataCriacao { get; set; }
        public DateTimeOffset? DataLeitura { get; set; }
        public bool Sincronizar { get; set; }
    }
}
