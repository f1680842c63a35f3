using System;
using System.Collections.Generic;
using GALBENO.SELRODEX.Smartcard.PCSC;

namespace GemCard
{
    /// <summary>
    /// ICard on the system's PC/SC library, through the project's SCReader. Every failure of the
    /// PC/SC layer is thrown as an exception.
    /// </summary>
    public class CardNative : ICard
    {
        private SCReader reader = new SCReader();

        public CardNative()
        {
            reader.EstablishContext(SCardContextScope.System);
        }

        public void Connect(String Reader, SHARE ShareMode, PROTOCOL PreferredProtocols)
        {
            if (!reader.Connect(Reader, (SCardAccessMode)ShareMode, (SCardProtocolIdentifiers)PreferredProtocols))
            {
                throw new ApplicationException("No card can be connected in reader " + Reader);
            }
        }

        public void Disconnect(DISCONNECT Disposition)
        {
            reader.Disconnect((SCardDisposition)Disposition);
        }

        public void BeginTransaction()
        {
            check(reader.BeginTransaction(), "SCardBeginTransaction");
        }

        public void EndTransaction(DISCONNECT Disposition)
        {
            check(reader.EndTransaction((SCardDisposition)Disposition), "SCardEndTransaction");
        }

        public APDUResponse Transmit(APDUCommand ApduCmd)
        {
            byte[] response;
            check(reader.Transmit(ApduCmd.ToByteArray(), out response), "SCardTransmit");
            return new APDUResponse(response);
        }

        public String[] ListReaders()
        {
            List<string> readers = new List<string>();
            reader.ListReaders(readers);
            return readers.ToArray();
        }

        private static void check(int result, string call)
        {
            if (result != 0)
            {
                throw new ApplicationException(string.Format("{0} failed, 0x{1:X8}", call, result));
            }
        }
    }
}
