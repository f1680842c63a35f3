using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using log4net;

namespace GALBENO.SELRODEX.Smartcard.PCSC
{
    /// <summary>
    /// The project's PC/SC reader: one context, at most one connected card, and card insert and
    /// removal events. Calls winscard.dll on Windows and, through the dllmap in this assembly's
    /// .config, libpcsclite.so.1 under Mono, whose DWORD is the platform's long.
    /// </summary>
    public class SCReader
    {
        private static readonly ILog log = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly object managerLock = new object();
        private static SCReader manager;

        private static readonly bool isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        private static readonly int dwordSize = isWindows ? 4 : IntPtr.Size;
        private static readonly int maxAtrSize = isWindows ? 36 : 33;

        private IntPtr context = IntPtr.Zero;
        private SCReader contextHolder;
        private IntPtr card = IntPtr.Zero;
        private IntPtr activeProtocol = IntPtr.Zero;
        private string connectedReaderName;
        private volatile bool detecting;
        private IntPtr detectionContext = IntPtr.Zero;
        private Thread detectionThread;

        public event Action<string, string> OnCardInserted;
        public event Action<string> OnCardRemoved;

        public SCReader()
        {
        }

        /// <summary>
        /// A reader that works in the context that contextHolder established.
        /// </summary>
        public SCReader(SCReader contextHolder)
        {
            this.contextHolder = contextHolder;
            context = contextHolder.context;
        }

        /// <summary>
        /// Releases the context this reader established (a reader made per card read would
        /// otherwise hold pcscd's contexts until the host exits).
        /// </summary>
        ~SCReader()
        {
            if (contextHolder == null && context != IntPtr.Zero)
            {
                SCardReleaseContext(context);
            }
        }

        public static SCReader GetManager()
        {
            lock (managerLock)
            {
                if (manager == null)
                {
                    manager = new SCReader();
                }
                return manager;
            }
        }

        public bool HasContext
        {
            get { return context != IntPtr.Zero; }
        }

        public bool IsConnected
        {
            get { return card != IntPtr.Zero; }
        }

        public IntPtr CardHandle
        {
            get { return card; }
        }

        public void EstablishContext(SCardContextScope scope)
        {
            if (HasContext && SCardIsValidContext(context) == 0)
            {
                return;
            }
            int rc = SCardEstablishContext((IntPtr)scope, IntPtr.Zero, IntPtr.Zero, out context);
            if (rc != 0)
            {
                context = IntPtr.Zero;
                throw new ApplicationException(string.Format("SCardEstablishContext failed, 0x{0:X8}", rc));
            }
        }

        /// <summary>
        /// Adds the names of the connected readers to the list; none is no error.
        /// </summary>
        public void ListReaders(IList readers)
        {
            foreach (string name in listReaders(context))
            {
                readers.Add(name);
            }
        }

        public int GetStatusChange(int timeout, ref SCStateInfo state)
        {
            return GetStatusChange(timeout, new SCStateInfo[] { state });
        }

        public int GetStatusChange(int timeout, SCStateInfo[] states)
        {
            return getStatusChange(context, timeout, states);
        }

        public bool Connect(string readerName, SCardAccessMode mode, SCardProtocolIdentifiers protocols)
        {
            int rc = SCardConnect(context, readerName, (IntPtr)mode, (IntPtr)protocols, out card, out activeProtocol);
            if (rc != 0)
            {
                log.WarnFormat("SCardConnect to {0} failed, 0x{1:X8}", readerName, rc);
                card = IntPtr.Zero;
                return false;
            }
            connectedReaderName = readerName;
            return true;
        }

        public bool Reconnect(SCardAccessMode mode, SCardProtocolIdentifiers protocols, SCardDisposition initialization)
        {
            return SCardReconnect(card, (IntPtr)mode, (IntPtr)protocols, (IntPtr)initialization, out activeProtocol) == 0;
        }

        public void Disconnect(SCardDisposition disposition)
        {
            if (IsConnected)
            {
                SCardDisconnect(card, (IntPtr)disposition);
                card = IntPtr.Zero;
            }
        }

        public int BeginTransaction()
        {
            return SCardBeginTransaction(card);
        }

        public int EndTransaction(SCardDisposition disposition)
        {
            return SCardEndTransaction(card, (IntPtr)disposition);
        }

        /// <summary>
        /// Sends a command APDU; the response keeps its status bytes. Returns the PC/SC result.
        /// </summary>
        public int Transmit(byte[] command, out byte[] response)
        {
            return TransmitV2(command, (uint)command.Length, out response);
        }

        public int TransmitV2(byte[] command, uint commandLength, out byte[] response)
        {
            response = null;
            byte[] buffer = new byte[65538];
            IntPtr received = (IntPtr)buffer.Length;
            IntPtr sendPci = Marshal.AllocHGlobal(2 * dwordSize);
            try
            {
                writeDword(sendPci, 0, activeProtocol.ToInt64());
                writeDword(sendPci, dwordSize, 2 * dwordSize);
                int rc = SCardTransmit(card, sendPci, command, (IntPtr)commandLength, IntPtr.Zero, buffer, ref received);
                if (rc == 0)
                {
                    response = new byte[received.ToInt64()];
                    Array.Copy(buffer, response, response.Length);
                }
                return rc;
            }
            finally
            {
                Marshal.FreeHGlobal(sendPci);
            }
        }

        /// <summary>
        /// READ BINARY of the selected file in chunks of at most 255 bytes; stops early at the
        /// file's end or where the card answers an error, and returns the data bytes read.
        /// </summary>
        public byte[] readBinaryData(int offset, int length)
        {
            List<byte> data = new List<byte>();
            while (data.Count < length)
            {
                int position = offset + data.Count;
                int chunk = Math.Min(255, length - data.Count);
                byte[] response;
                byte[] command = { 0x00, 0xB0, (byte)(position >> 8), (byte)position, (byte)chunk };
                // 62 82: end of file reached before the bytes asked for; the data read still counts.
                if (Transmit(command, out response) != 0 || response.Length < 2 || (response[response.Length - 2] != 0x90 && response[response.Length - 2] != 0x62))
                {
                    break;
                }
                data.AddRange(response.Take(response.Length - 2));
                if (response.Length - 2 < chunk)
                {
                    break;
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// The ATR of the card in the connected (or last connected) reader, as hex.
        /// </summary>
        public string GetATR()
        {
            return connectedReaderName == null ? string.Empty : GetATR(connectedReaderName);
        }

        /// <summary>
        /// The ATR of the card in the named reader as hex; empty when it holds no card.
        /// </summary>
        public string GetATR(string readerName)
        {
            SCStateInfo state = new SCStateInfo { sReaderName = readerName, nCurrentState = SCStates.SCARD_STATE_UNAWARE };
            GetStatusChange(0, ref state);
            return (state.nEventState & SCStates.SCARD_STATE_PRESENT) != 0 ? SCUtil.FromByteArray(state.vbATR) : string.Empty;
        }

        public int GetReaderCapabilities(SCardReaderCapability capability, out byte[] value)
        {
            byte[] buffer = new byte[264];
            IntPtr length = (IntPtr)buffer.Length;
            int rc = SCardGetAttrib(card, (IntPtr)capability, buffer, ref length);
            value = rc == 0 ? buffer.Take((int)length.ToInt64()).ToArray() : null;
            if (rc != 0 && capability == SCardReaderCapability.ATRString)
            {
                // A driver that does not answer this attribute (vpcd) still reports the card's ATR
                // with the reader's state.
                string atr = GetATR();
                if (atr.Length > 0)
                {
                    value = atr.ToByteArray();
                    rc = 0;
                }
            }
            return rc;
        }

        /// <summary>
        /// Starts watching every reader on a thread of its own; a card put in raises OnCardInserted
        /// with the reader and ATR, a card taken out OnCardRemoved.
        /// </summary>
        public void runCardDetection()
        {
            if (detecting)
            {
                return;
            }
            int rc = SCardEstablishContext((IntPtr)SCardContextScope.System, IntPtr.Zero, IntPtr.Zero, out detectionContext);
            if (rc != 0)
            {
                throw new ApplicationException(string.Format("SCardEstablishContext failed, 0x{0:X8}", rc));
            }
            detecting = true;
            detectionThread = new Thread(detectCards) { IsBackground = true, Name = "SCReader card detection" };
            detectionThread.Start();
        }

        public void StopAllReadersEvents()
        {
            if (!detecting)
            {
                return;
            }
            detecting = false;
            SCardCancel(detectionContext);
            detectionThread.Join(5000);
            SCardReleaseContext(detectionContext);
            detectionContext = IntPtr.Zero;
        }

        private void detectCards()
        {
            Dictionary<string, SCStates> known = new Dictionary<string, SCStates>();
            while (detecting)
            {
                List<string> readers = listReaders(detectionContext);
                if (readers.Count == 0)
                {
                    Thread.Sleep(500);
                    continue;
                }
                SCStateInfo[] states = readers.Select(name => new SCStateInfo
                {
                    sReaderName = name,
                    nCurrentState = known.ContainsKey(name) ? known[name] : SCStates.SCARD_STATE_UNAWARE
                }).ToArray();
                int rc = getStatusChange(detectionContext, 1000, states);
                if (rc != 0)
                {
                    if (rc != unchecked((int)SCardError.Timeout) && detecting)
                    {
                        Thread.Sleep(500);
                    }
                    continue;
                }
                foreach (SCStateInfo state in states)
                {
                    SCStates now = state.nEventState & ~SCStates.SCARD_STATE_CHANGED;
                    SCStates before;
                    bool seen = known.TryGetValue(state.sReaderName, out before);
                    known[state.sReaderName] = now;
                    bool wasPresent = (before & SCStates.SCARD_STATE_PRESENT) != 0;
                    bool isPresent = (now & SCStates.SCARD_STATE_PRESENT) != 0;
                    if (!seen || wasPresent == isPresent)
                    {
                        continue;
                    }
                    if (isPresent && OnCardInserted != null)
                    {
                        OnCardInserted(state.sReaderName, SCUtil.FromByteArray(state.vbATR));
                    }
                    else if (!isPresent && OnCardRemoved != null)
                    {
                        OnCardRemoved(state.sReaderName);
                    }
                }
            }
        }

        private static List<string> listReaders(IntPtr ctx)
        {
            List<string> readers = new List<string>();
            IntPtr size = IntPtr.Zero;
            int rc = SCardListReaders(ctx, null, null, ref size);
            if (rc == unchecked((int)SCardError.NoReadersAvailable))
            {
                return readers;
            }
            if (rc != 0)
            {
                throw new ApplicationException(string.Format("SCardListReaders failed, 0x{0:X8}", rc));
            }
            byte[] names = new byte[size.ToInt64()];
            if (SCardListReaders(ctx, null, names, ref size) == 0)
            {
                foreach (string name in Encoding.ASCII.GetString(names).Split('\0'))
                {
                    if (name.Length > 0)
                    {
                        readers.Add(name);
                    }
                }
            }
            return readers;
        }

        /// <summary>
        /// Marshals the states by hand: SCARD_READERSTATE is two pointers, three DWORDs and the ATR
        /// bytes (36 on Windows, 33 in pcsc-lite).
        /// </summary>
        private static int getStatusChange(IntPtr ctx, int timeout, SCStateInfo[] states)
        {
            int pointer = IntPtr.Size;
            int stateOffset = 2 * pointer;
            int atrOffset = stateOffset + 3 * dwordSize;
            int size = (atrOffset + maxAtrSize + pointer - 1) / pointer * pointer;
            IntPtr buffer = Marshal.AllocHGlobal(size * states.Length);
            IntPtr[] names = new IntPtr[states.Length];
            try
            {
                for (int i = 0; i < states.Length; i++)
                {
                    IntPtr entry = buffer + i * size;
                    for (int b = 0; b < size; b++)
                    {
                        Marshal.WriteByte(entry, b, 0);
                    }
                    names[i] = Marshal.StringToHGlobalAnsi(states[i].sReaderName);
                    Marshal.WriteIntPtr(entry, names[i]);
                    writeDword(entry, stateOffset, (long)states[i].nCurrentState);
                }
                int rc = SCardGetStatusChange(ctx, (IntPtr)timeout, buffer, (IntPtr)states.Length);
                for (int i = 0; i < states.Length; i++)
                {
                    IntPtr entry = buffer + i * size;
                    states[i].nEventState = (SCStates)(readDword(entry, stateOffset + dwordSize) & 0xFFFF);
                    int atrLength = (int)Math.Min(readDword(entry, stateOffset + 2 * dwordSize), maxAtrSize);
                    states[i].vbATR = new byte[atrLength];
                    Marshal.Copy(entry + atrOffset, states[i].vbATR, 0, atrLength);
                }
                return rc;
            }
            finally
            {
                foreach (IntPtr name in names)
                {
                    Marshal.FreeHGlobal(name);
                }
                Marshal.FreeHGlobal(buffer);
            }
        }

        private static void writeDword(IntPtr at, int offset, long value)
        {
            if (dwordSize == 8) Marshal.WriteInt64(at, offset, value);
            else Marshal.WriteInt32(at, offset, (int)value);
        }

        private static long readDword(IntPtr at, int offset)
        {
            return dwordSize == 8 ? Marshal.ReadInt64(at, offset) : (uint)Marshal.ReadInt32(at, offset);
        }

        #region winscard
        // DWORD arguments travel as IntPtr: pointer-sized, as pcsc-lite's unsigned long is on
        // 64-bit Linux, and read as 32 bits by winscard.dll.
        [DllImport("winscard.dll")]
        private static extern int SCardEstablishContext(IntPtr scope, IntPtr reserved1, IntPtr reserved2, out IntPtr context);

        [DllImport("winscard.dll")]
        private static extern int SCardReleaseContext(IntPtr context);

        [DllImport("winscard.dll")]
        private static extern int SCardIsValidContext(IntPtr context);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        private static extern int SCardListReaders(IntPtr context, string groups, byte[] readers, ref IntPtr readersLength);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        private static extern int SCardConnect(IntPtr context, string reader, IntPtr shareMode, IntPtr preferredProtocols, out IntPtr card, out IntPtr activeProtocol);

        [DllImport("winscard.dll")]
        private static extern int SCardReconnect(IntPtr card, IntPtr shareMode, IntPtr preferredProtocols, IntPtr initialization, out IntPtr activeProtocol);

        [DllImport("winscard.dll")]
        private static extern int SCardDisconnect(IntPtr card, IntPtr disposition);

        [DllImport("winscard.dll")]
        private static extern int SCardBeginTransaction(IntPtr card);

        [DllImport("winscard.dll")]
        private static extern int SCardEndTransaction(IntPtr card, IntPtr disposition);

        [DllImport("winscard.dll")]
        private static extern int SCardTransmit(IntPtr card, IntPtr sendPci, byte[] sendBuffer, IntPtr sendLength, IntPtr receivePci, byte[] receiveBuffer, ref IntPtr receiveLength);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        private static extern int SCardGetStatusChange(IntPtr context, IntPtr timeout, IntPtr readerStates, IntPtr readerCount);

        [DllImport("winscard.dll")]
        private static extern int SCardGetAttrib(IntPtr card, IntPtr attributeId, byte[] attribute, ref IntPtr attributeLength);

        [DllImport("winscard.dll")]
        private static extern int SCardCancel(IntPtr context);
        #endregion
    }
}
