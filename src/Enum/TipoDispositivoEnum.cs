/*
 * Numbers Android as 1 and iOS as 2, so a default 0 matches neither.
 */
using System;

namespace BelriTia.Enum
{
    public enum TipoDispositivoEnum
    {
        Android = 1,
        iOS = 2
    }
}
