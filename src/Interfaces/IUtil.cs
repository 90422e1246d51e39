using BelriTia.Enum;

namespace BelriTia.Interfaces
{
    /// <summary>
    /// Platform storage of the token and of the last CPF, and the kind of device.
    /// </summary>
    public interface IUtil
    {
        string GetUserToken();
        void SetUserToken(string token);
        void ClearUserToken();
        string GetUltimoCPF();
        void SetUltimoCPF(string cpf);
        void ClearUltimoCPF();
        TipoDispositivoEnum Device();
    }
}
