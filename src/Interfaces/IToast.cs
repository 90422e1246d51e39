/*
 * Platform hook that shows a short toast with the given message.
 */
namespace BelriTia.Interfaces
{
    public interface IToast
    {
        void ShowShortToast(string mensagem);
    }
}
