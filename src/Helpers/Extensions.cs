/*
 * Copies user fields in both directions between the persisted Usuario and the Model.Usuario view
 * model, and maps null to null. DataNascimento and NotificationToken on the model side are not
 * copied, so they are left at their defaults when converting back.
 */
using BelriTia.DatabaseModel;
using Model = BelriTia.Model;

namespace BelriTia.Helpers
{
    public static class Extensions
    {
        /// <summary>
        /// Both methods list the same eleven fields. A property added to one type is lost in
        /// conversion unless both initializers are updated.
        /// </summary>
        public static Model.Usuario ToUsuarioViewModel(this Usuario usuario)
        {
            return usuario == null ? null : new Model.Usuario
            {
                Cpf = usuario.Cpf,
                Email = usuario.Email,
                Foto = usuario.Foto,
                Id = usuario.Id,
                Login = usuario.Login,
                NomeCompleto = usuario.NomeCompleto,
                NomeMae = usuario.NomeMae,
                NomeMaeDesconhecido = usuario.NomeMaeDesconhecido,
                Senha = usuario.Senha,
                Servidor = usuario.Servidor,
                TipoServidor = usuario.TipoServidor,
            };
        }

        public static Usuario ToUsuarioDatabaseModel(this Model.Usuario usuario)
        {
            return usuario == null ? null : new Usuario
            {
                Cpf = usuario.Cpf,
                Email = usuario.Email,
                Foto = usuario.Foto,
                Id = usuario.Id,
                Login = usuario.Login,
                NomeCompleto = usuario.NomeCompleto,
                NomeMae = usuario.NomeMae,
                NomeMaeDesconhecido = usuario.NomeMaeDesconhecido,
                Senha = usuario.Senha,
                Servidor = usuario.Servidor,
                TipoServidor = usuario.TipoServidor,
            };
        }
    }
}
