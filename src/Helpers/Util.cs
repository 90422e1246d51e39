using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace BelriTia.Helpers
{
    /// <summary>
    /// Validation rules of the forms: CPF, e-mail and password.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Checks the two check digits of a CPF, with or without the mask (000.000.000-00).
        /// </summary>
        public static bool IsCpf(string cpf)
        {
            if (cpf == null)
                return false;
            var digitos = cpf.Where(char.IsDigit).Select(x => x - '0').ToArray();
            if (digitos.Length != 11 || cpf.Any(x => !char.IsDigit(x) && x != '.' && x != '-' && x != ' ') || digitos.Distinct().Count() == 1)
                return false;
            return digitos[9] == DigitoVerificador(digitos, 9) && digitos[10] == DigitoVerificador(digitos, 10);
        }

        private static int DigitoVerificador(int[] digitos, int posicao)
        {
            var soma = 0;
            for (int i = 0; i < posicao; i++)
                soma += digitos[i] * (posicao + 1 - i);
            var resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }

        public static bool ValidarEmail(string email) =>
            email != null && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

        /// <summary>
        /// A password is accepted when it meets every criterion that ForcaSenha grades.
        /// </summary>
        public static bool ValidarSenha(this string senha) =>
            senha != null && ForcaSenha(senha, 8, true, true, true, true, true) >= 1;

        /// <summary>
        /// Share, from 0 to 1, of the asked criteria that the password meets: the minimum length, an
        /// upper-case letter, a lower-case letter, a digit and a special character.
        /// </summary>
        public static double ForcaSenha(string senha, int tamanhoMinimo, bool tamanho, bool maiuscula, bool minuscula, bool numero, bool especial)
        {
            senha = senha ?? string.Empty;
            var criterios = new[]
            {
                (tamanho, senha.Length >= tamanhoMinimo),
                (maiuscula, senha.Any(char.IsUpper)),
                (minuscula, senha.Any(char.IsLower)),
                (numero, senha.Any(char.IsDigit)),
                (especial, senha.Any(x => !char.IsLetterOrDigit(x) && !char.IsWhiteSpace(x)))
            }.Where(x => x.Item1).ToList();
            return criterios.Count == 0 ? 1 : (double)criterios.Count(x => x.Item2) / criterios.Count;
        }

        /// <summary>
        /// The password as kept on the device: "salt:hash" in Base64, PBKDF2-SHA256 over a random salt.
        /// </summary>
        public static string HashSenha(string senha, byte[] sal = null)
        {
            sal = sal ?? RandomNumberGenerator.GetBytes(16);
            return Convert.ToBase64String(sal) + ":" + Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(senha, sal, 100000, HashAlgorithmName.SHA256, 32));
        }

        /// <summary>
        /// True when the password gives the kept hash again with the hash's own salt.
        /// </summary>
        public static bool ConfereSenha(string senha, string hash)
        {
            var sal = new byte[16];
            return senha != null && hash != null && Convert.TryFromBase64String(hash.Split(':')[0], sal, out int tamanho) && tamanho == 16 && HashSenha(senha, sal) == hash;
        }
    }
}
