// Stand-in for the Saudi ID card library SmartCardLibraryV3, which no registry serves. Only the
// members the KSA extension calls. It reads the card in the named reader through PC/SC:
//   SELECT by AID F04B5341 ("KSA"), then SELECT EF 0001 (00 A4 02 0C 02 00 01) and READ BINARY of
//   the whole file: records of one tag byte, one length byte and that many UTF-8 bytes:
//     01 FullNameE, 02 ResidentNameE, 03 FullArabicName, 04 CardExpirationG, 05 DateofBirthG
//     (dates as dd/MM/yyyy text), 06 Gender ("1" male, "2" female). A tag that is absent reads
//     as null.
//   The photo is the whole of EF 0002 (JPEG).
// A card it cannot read (no card, no such applet or file) throws InvalidOperationException.
using System;
using System.Collections;
using System.Text;
using GALBENO.SELRODEX.Smartcard.PCSC;

namespace SmartCardLibraryV3
{
    public class SmartcardManager
    {
        private static readonly SmartcardManager manager = new SmartcardManager();
        private readonly SCReader reader = new SCReader();
        private string readerName;

        public static SmartcardManager GetManager()
        {
            return manager;
        }

        public void setReaderName(string name)
        {
            readerName = name;
        }

        public ArrayList ListReaders()
        {
            ArrayList readers = new ArrayList();
            reader.EstablishContext(SCardContextScope.System);
            reader.ListReaders(readers);
            return readers;
        }

        public BasicUserData ReadBasicPersonalData()
        {
            byte[] content = readFile("0001");
            string[] values = new string[7];
            for (int i = 0; i + 1 < content.Length && content[i] != 0; i += 2 + content[i + 1])
            {
                if (content[i] < values.Length)
                {
                    values[content[i]] = Encoding.UTF8.GetString(content, i + 2, Math.Min(content[i + 1], content.Length - i - 2));
                }
            }
            return new BasicUserData
            {
                FullNameE = values[1],
                ResidentNameE = values[2],
                FullArabicName = values[3],
                CardExpirationG = values[4],
                DateofBirthG = values[5],
                Gender = values[6]
            };
        }

        public byte[] GetImage()
        {
            return readFile("0002");
        }

        private byte[] readFile(string fileId)
        {
            reader.EstablishContext(SCardContextScope.System);
            if (!reader.Connect(readerName, SCardAccessMode.Shared, SCardProtocolIdentifiers.T0OrT1))
            {
                throw new InvalidOperationException("No card in reader " + readerName);
            }
            try
            {
                byte[] response;
                if (reader.Transmit("00A4040C04F04B5341".ToByteArray(), out response) != 0 || response.FromByteArray() != "9000"
                    || reader.Transmit(("00A4020C02" + fileId).ToByteArray(), out response) != 0 || response.FromByteArray() != "9000")
                {
                    throw new InvalidOperationException("Not a KSA ID card");
                }
                return reader.readBinaryData(0, 0x7FFF);
            }
            finally
            {
                reader.Disconnect(SCardDisposition.Leave);
            }
        }
    }

    public class BasicUserData
    {
        public string FullNameE { get; set; }
        public string ResidentNameE { get; set; }
        public string FullArabicName { get; set; }
        public string CardExpirationG { get; set; }
        public string DateofBirthG { get; set; }
        public string Gender { get; set; }
    }
}
