using BelriTia.Helpers;
using Xunit;

namespace BelriTia.Tests
{
    public class RegrasTests
    {
        [Theory]
        [InlineData("529.982.247-25", true)]
        [InlineData("52998224725", true)]
        [InlineData("529.982.247-24", false)]
        [InlineData("111.111.111-11", false)]
        [InlineData("5299822472", false)]
        [InlineData("529.982.247-2a", false)]
        [InlineData(null, false)]
        public void Cpf_confere_os_dois_digitos_verificadores(string cpf, bool valido)
        {
            Assert.Equal(valido, Util.IsCpf(cpf));
        }

        [Theory]
        [InlineData("maria@exemplo.com.br", true)]
        [InlineData("maria@exemplo", false)]
        [InlineData("maria exemplo@x.com", false)]
        [InlineData("@exemplo.com", false)]
        public void Email_confere_a_forma(string email, bool valido)
        {
            Assert.Equal(valido, Util.ValidarEmail(email));
        }

        [Theory]
        [InlineData("abc", 0.2)]
        [InlineData("abcdefgh", 0.4)]
        [InlineData("Abcdefgh", 0.6)]
        [InlineData("Abcdefg1", 0.8)]
        [InlineData("Abcdef1!", 1.0)]
        public void Forca_da_senha_conta_os_criterios_atendidos(string senha, double forca)
        {
            Assert.Equal(forca, Util.ForcaSenha(senha, 8, true, true, true, true, true), 6);
            Assert.Equal(forca >= 1, senha.ValidarSenha());
        }
    }
}
