using System;
using System.Runtime.InteropServices;
using GemCardExLib;

namespace GemCard
{
    #region SHARE
    
    /// <summary>
    /// Values follow the PC/SC share mode numbering, starting at 1.
    /// </summary>
    public enum SHARE
    {
        /// <summary>
        /// This application is not willing to share this card with other applications.
        /// </summary>
        Exclusive = 1,
        /// <summary> This application is willing to share this card with other applications. </summary>
        Shared,
        /// <summary> This application is demanding direct control of the reader, so it is not available to other applications.</summary>
        Direct
    }
    
    #endregion

    #region PROTOCOL

    /// <summary>
    /// Flag values follow the PC/SC protocol constants; T0orT1 lets the reader pick either.
    /// </summary>
    public enum PROTOCOL
    {
        Undefined = 0x00000000,
        T0 = 0x00000001,
        T1 = 0x00000002,
        T0orT1 = T0 | T1,
        Raw = 0x00010000,
        /// <summary>
        /// unchecked is needed because 0x80000000 exceeds int.MaxValue; the value is negative as an
        /// int.
        /// </summary>
        Default = unchecked((int)0x80000000)
    }

    #endregion

    #region DISCONNECT

    /// <summary>
    /// SCARD_LEAVE_CARD :Don't do anything special. 
    /// SCARD_RESET_CARD :Reset the card.
    /// SCARD_UNPOWER_CARD :Power down the card.
    /// SCARD_EJECT_CARD :Eject the card.
    /// </summary>
    public enum DISCONNECT
    {
        /// <summary>
        /// Order follows the PC/SC disposition codes 0 to 3; reordering would change the values
        /// sent.
        /// </summary>
        Leave = 0x00,
        Reset,
        Unpower,
        Eject
    }
    #endregion

    #region SCOPE

    public enum SCOPE
    {
        User = 0x00,
        Terminal,
        System
    }

    #endregion

    #region CARD_STATE

    /// <summary>
    /// Bit flags for the PC/SC reader state; several may be set at once, as the comments on each
    /// value describe.
    /// </summary>
    enum CARD_STATE
    {
        UNAWARE = 0x00, // The application is unaware of the current state, and would like to know. The use of this value 
        // results in an immediate return from state transition monitoring services. This is represented by all bits set to zero.
        IGNORE = 0x01,	//The application requested that this reader be ignored. No other    bits will be set.
        CHANGED = 0x02,	//There is a difference between the state believed by the application, and the state known by the resource manager. 
        //When this bit is set, the application may assume a significant state change has occurred on this reader.
        UNKNOWN = 0x04,	//The given reader name is not recognized by the resource manager. If this bit is set, then CHANGED and IGNORE will also be set.
        UNAVAILABLE = 0x08,	//The actual state of this reader is not available. If this bit is set, then all the following bits are clear.
        EMPTY = 0x10,		//There is no card in the reader. If this bit is set, all the following bits will be clear.
        PRESENT = 0x20,	//There is a card in the reader.
        ATRMATCH = 0x40,//There is a card in the reader with an ATR matching one of the target cards. If this bit is set, PRESENT will also be set. This bit is only returned on the SCardLocateCards() service.
        EXCLUSIVE = 0x80,	//The card in the reader is allocated for exclusive use by another application. If this bit is set, PRESENT will also be set.
        INUSE = 0x100,		//The card in the reader is in use by one or more other applications, but may be connected to in shared mode. If this bit is set, PRESENT will also be set.
        MUTE = 0x200,	//There is an unresponsive card in the reader.
        UNPOWERED = 0x400		//The card in the reader has not been powered up.
    }

    #endregion

    #region Structures

    /// <summary>
    /// Stores the individual states of a specific reader.
    /// </summary>
    public struct SCard_ReaderState
    {
        /// <summary>
        /// Name of reader.
        /// </summary>
        public string m_szReader;

        /// <summary>
        /// User supplied value.
        /// </summary>
        public System.IntPtr m_pvUserData;

        /// <summary>
        /// Current state of reader.
        /// </summary>
        public UInt32 m_dwCurrentState;

        /// <summary>
        /// New state of reader.
        /// </summary>
        public UInt32 m_dwEventState;

        /// <summary>
        /// ATR length
        /// </summary>
        public UInt32 m_cbAtr;

        /// <summary>
        /// ATR of inserted card, with extra alignment bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] m_rgbAtr;
    }

    /// <summary>
    /// Protocol to use.
    /// </summary>
    public struct SCard_IO_Request
    {
        /// <summary>
        /// Protocol for this active card.
        /// </summary>
        public UInt32 m_dwProtocol;

        /// <summary>
        /// Length of the dataset (length of m_pbData).
        /// </summary>
        public UInt32 m_cbPciLength;
    }

    #endregion

    #region ICard

    /// <summary>
    /// Card operations used by the reader code: connect, bracket commands in transactions, transmit
    /// APDUs, list readers.
    /// </summary>
    public interface ICard
    {
        void Connect(String Reader, SHARE ShareMode, PROTOCOL PreferredProtocols);
        void Disconnect(DISCONNECT Disposition);
        void BeginTransaction();
        void EndTransaction(DISCONNECT Disposition);
        APDUResponse Transmit(APDUCommand ApduCmd);

        String[] ListReaders();
    }

#endregion
}
