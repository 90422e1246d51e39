using System.Collections.Generic;

namespace BelriTia.Model
{
    /// <summary>
    /// Staff ID card as the service sends it: ImageByte holds the front, the back and the QR code.
    /// </summary>
    public class IdentidadeFuncional
    {
        public List<byte[]> ImageByte { get; set; } = new List<byte[]>();
        public int TipoServidor { get; set; }
    }
}
