// Stand-in for the Emirates ID card toolkit, which no registry serves. Only the members the UAE
// extension calls. It reads the card in the selected reader through PC/SC:
//   SELECT by AID F0554145 ("UAE"), SELECT EF 0001 (00 A4 02 0C 02 00 01) and READ BINARY of the
//   whole file: records of one tag byte, a 2-byte big-endian length and the value:
//     01 IdNumber, 02 FullName, 03 ArabicFullName, 04 Sex, 05 Nationality, 09 Occupation,
//     0A SponsorName (UTF-8 text); 06 DateOfBirth, 07 IssueDate, 08 ExpiryDate (4 BCD bytes,
//     yyyyMMdd); 0B SponsorNumber (bytes).
//   The photo is the whole of EF 0002, read only when asked for.
// A reader that cannot be found, a reader with no card and a card it cannot read raise
// MiddlewareException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EmiratesId.AE.Exceptions;
using EmiratesId.AE.PublicData;
using GALBENO.SELRODEX.Smartcard.PCSC;

namespace EmiratesId.AE.Exceptions
{
    public class MiddlewareException : Exception
    {
        public MiddlewareException(string message) : base(message)
        {
        }
    }
}

namespace EmiratesId.AE.Utils
{
    public static class Utils
    {
        public static string ByteArrayToUTF8String(byte[] value)
        {
            return value == null ? string.Empty : Encoding.UTF8.GetString(value);
        }

        /// <summary>
        /// Four BCD bytes yyyyMMdd as dd/MM/yyyy.
        /// </summary>
        public static string ByteArrayToStringDate(byte[] value)
        {
            if (value == null || value.Length < 4)
            {
                return string.Empty;
            }
            string digits = string.Concat(value.Take(4).Select(b => b.ToString("X2")));
            return digits.Substring(6, 2) + "/" + digits.Substring(4, 2) + "/" + digits.Substring(0, 4);
        }
    }
}

namespace EmiratesId.AE.ReadersMgt
{
    public class ReaderManagement
    {
        private SCReader context = new SCReader();

        public PCSCReader[] Readers { get; private set; } = new PCSCReader[0];

        public void EstablishContext()
        {
            try
            {
                context.EstablishContext(SCardContextScope.System);
            }
            catch (ApplicationException error)
            {
                throw new MiddlewareException(error.Message);
            }
        }

        public void DiscoverReaders()
        {
            List<string> names = new List<string>();
            context.ListReaders(names);
            Readers = names.Select(name => new PCSCReader(name, context)).ToArray();
        }

        /// <summary>
        /// Connects to the card in the named reader.
        /// </summary>
        public PCSCReader SelectReaderByName(string readerName)
        {
            PCSCReader reader = Readers.FirstOrDefault(r => r.ReaderName == readerName);
            if (reader == null)
            {
                throw new MiddlewareException("No reader named " + readerName);
            }
            reader.Connect();
            return reader;
        }

        public void CloseContext()
        {
            foreach (PCSCReader reader in Readers)
            {
                reader.Disconnect();
            }
        }
    }

    public class PCSCReader
    {
        private SCReader card;

        internal PCSCReader(string readerName, SCReader context)
        {
            ReaderName = readerName;
            card = new SCReader(context);
        }

        public string ReaderName { get; private set; }

        public string ATR
        {
            get { return card.GetATR(); }
        }

        public bool IsConnected()
        {
            return card.IsConnected;
        }

        public PublicDataFacade GetPublicDataFacade()
        {
            return new PublicDataFacade(card);
        }

        internal void Connect()
        {
            if (!card.Connect(ReaderName, SCardAccessMode.Shared, SCardProtocolIdentifiers.T0OrT1))
            {
                throw new MiddlewareException("No card in reader " + ReaderName);
            }
        }

        internal void Disconnect()
        {
            card.Disconnect(SCardDisposition.Leave);
        }
    }

    public static class ATRSetting
    {
        private static readonly string[] uaeATRs = { "3B7A9500008065A2013001", "3B6A00008065A2013101" };

        public static bool Is_UAE_Card(string atr)
        {
            return uaeATRs.Contains(atr);
        }
    }
}

namespace EmiratesId.AE.PublicData
{
    public class CardHolderPublicData
    {
        public byte[] IdNumber { get; set; }
        public byte[] FullName { get; set; }
        public byte[] ArabicFullName { get; set; }
        public byte[] Sex { get; set; }
        public byte[] Nationality { get; set; }
        public byte[] DateOfBirth { get; set; }
        public byte[] IssueDate { get; set; }
        public byte[] ExpiryDate { get; set; }
        public byte[] Occupation { get; set; }
        public byte[] SponsorName { get; set; }
        public byte[] SponsorNumber { get; set; }
        public byte[] Photography { get; set; }
    }

    public class PublicDataFacade
    {
        private SCReader card;

        internal PublicDataFacade(SCReader card)
        {
            this.card = card;
        }

        /// <summary>
        /// Reads the holder's data; the photo only when includePhoto is set. The other flags of
        /// the toolkit's call change nothing here.
        /// </summary>
        public CardHolderPublicData ReadPublicData(bool includeSignatureData, bool includePhoto, bool includeNonModifiableData, bool includeModifiableData, bool includeAddress)
        {
            byte[] response;
            if (card.Transmit("00A4040C04F0554145".ToByteArray(), out response) != 0 || response.FromByteArray() != "9000")
            {
                throw new MiddlewareException("Not a UAE ID card");
            }
            Dictionary<int, byte[]> values = new Dictionary<int, byte[]>();
            byte[] content = readFile("0001");
            for (int i = 0; i + 3 <= content.Length && content[i] != 0; i += 3 + ((content[i + 1] << 8) | content[i + 2]))
            {
                int length = Math.Min((content[i + 1] << 8) | content[i + 2], content.Length - i - 3);
                values[content[i]] = content.Skip(i + 3).Take(length).ToArray();
            }
            Func<int, byte[]> value = tag => values.ContainsKey(tag) ? values[tag] : null;
            return new CardHolderPublicData
            {
                IdNumber = value(1),
                FullName = value(2),
                ArabicFullName = value(3),
                Sex = value(4),
                Nationality = value(5),
                DateOfBirth = value(6),
                IssueDate = value(7),
                ExpiryDate = value(8),
                Occupation = value(9),
                SponsorName = value(10),
                SponsorNumber = value(11),
                Photography = includePhoto ? readFile("0002") : null
            };
        }

        private byte[] readFile(string fileId)
        {
            byte[] response;
            if (card.Transmit(("00A4020C02" + fileId).ToByteArray(), out response) != 0 || response.FromByteArray() != "9000")
            {
                throw new MiddlewareException("No file " + fileId + " on the card");
            }
            return card.readBinaryData(0, 0x7FFF);
        }
    }
}
