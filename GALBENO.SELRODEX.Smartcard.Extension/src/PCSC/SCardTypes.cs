using System;

namespace GALBENO.SELRODEX.Smartcard.PCSC
{
    /// <summary>
    /// Scope of a PC/SC resource manager context.
    /// </summary>
    public enum SCardContextScope
    {
        User = 0,
        Terminal = 1,
        System = 2
    }

    /// <summary>
    /// How the reader is shared with other applications.
    /// </summary>
    public enum SCardAccessMode
    {
        Exclusive = 1,
        Shared = 2,
        Direct = 3
    }

    [Flags]
    public enum SCardProtocolIdentifiers
    {
        Undefined = 0,
        T0 = 1,
        T1 = 2,
        T0OrT1 = T0 | T1
    }

    /// <summary>
    /// What happens to the card when the connection ends.
    /// </summary>
    public enum SCardDisposition
    {
        Leave = 0,
        Reset = 1,
        Unpower = 2,
        Eject = 3
    }

    /// <summary>
    /// PC/SC result codes; Success is 0.
    /// </summary>
    public enum SCardError : uint
    {
        Success = 0,
        Timeout = 0x8010000A,
        NoReadersAvailable = 0x8010002E
    }

    public enum SCardReaderCapability
    {
        ATRString = 0x00090303
    }

    /// <summary>
    /// Reader state bits of SCardGetStatusChange.
    /// </summary>
    [Flags]
    public enum SCStates
    {
        SCARD_STATE_UNAWARE = 0x0000,
        SCARD_STATE_IGNORE = 0x0001,
        SCARD_STATE_CHANGED = 0x0002,
        SCARD_STATE_UNKNOWN = 0x0004,
        SCARD_STATE_UNAVAILABLE = 0x0008,
        SCARD_STATE_EMPTY = 0x0010,
        SCARD_STATE_PRESENT = 0x0020,
        SCARD_STATE_ATRMATCH = 0x0040,
        SCARD_STATE_EXCLUSIVE = 0x0080,
        SCARD_STATE_INUSE = 0x0100,
        SCARD_STATE_MUTE = 0x0200,
        SCARD_STATE_UNPOWERED = 0x0400
    }

    /// <summary>
    /// One reader's state for GetStatusChange.
    /// </summary>
    public class SCStateInfo
    {
        public string sReaderName;
        public SCStates nCurrentState;
        public SCStates nEventState;
        public byte[] vbATR;
    }
}
