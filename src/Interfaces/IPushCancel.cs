namespace BelriTia.Interfaces
{
    /// <summary>
    /// Removes a notification's push from the device's notification tray.
    /// </summary>
    public interface IPushCancel
    {
        void CancelPush(long idNotificacao);
    }
}
