using System.Threading.Tasks;

namespace BelriTia.Service
{
    /// <summary>
    /// Reads a QR code with the camera; null when the person cancels.
    /// </summary>
    public interface IQrCodeScanningService
    {
        Task<string> ScanAsync();
    }
}
