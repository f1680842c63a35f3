// Stand-in for the Oman ID card library omsc (omsc.omscGcc), which no registry serves. Only the
// members the OMN extension calls. It reads the card in the named reader through PC/SC:
//   SELECT by AID F04F4D4E4944 ("OMNID"), SELECT EF 0001 (00 A4 02 0C 02 00 01), then READ
//   BINARY of the whole file. The file is UTF-8 text, one "Name=Value" line per field: CivilNumber,
//   CardSerialNumber, CardIssueDate, CardExpiryDate, DateOfBirth (dates yyyyMMdd), NameEng,
//   NameArb, NationalityEng, GenderEng.
// A card it cannot read (no card, no such applet or file) sets ErrorCode 3.
using System.Collections.Generic;
using System.Text;
using GALBENO.SELRODEX.Smartcard.PCSC;

namespace omsc
{
    public class omscGcc
    {
        private static readonly SCReader reader = new SCReader();
        private Dictionary<string, string> fields = new Dictionary<string, string>();

        public omscGcc(string licence)
        {
        }

        public int ErrorCode { get; private set; }
        public string CivilNumber { get { return valueOf("CivilNumber"); } }
        public string CardSerialNumber { get { return valueOf("CardSerialNumber"); } }
        public string CardExpiryDate { get { return valueOf("CardExpiryDate"); } }
        public string CardIssueDate { get { return valueOf("CardIssueDate"); } }
        public string NameArb { get { return valueOf("NameArb"); } }
        public string NameEng { get { return valueOf("NameEng"); } }
        public string NationalityEng { get { return valueOf("NationalityEng"); } }
        public string GenderEng { get { return valueOf("GenderEng"); } }
        public string DateOfBirth { get { return valueOf("DateOfBirth"); } }

        public void start(string readerName)
        {
            fields.Clear();
            ErrorCode = 3;
            reader.EstablishContext(SCardContextScope.System);
            if (!reader.Connect(readerName, SCardAccessMode.Shared, SCardProtocolIdentifiers.T0OrT1))
            {
                return;
            }
            try
            {
                byte[] response;
                if (reader.Transmit("00A4040C06F04F4D4E4944".ToByteArray(), out response) != 0 || response.FromByteArray() != "9000"
                    || reader.Transmit("00A4020C020001".ToByteArray(), out response) != 0 || response.FromByteArray() != "9000")
                {
                    return;
                }
                byte[] content = reader.readBinaryData(0, 4096);
                foreach (string line in Encoding.UTF8.GetString(content).TrimEnd('\0').Split('\n'))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        fields[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                    }
                }
                ErrorCode = fields.Count > 0 ? 0 : 3;
            }
            finally
            {
                reader.Disconnect(SCardDisposition.Leave);
            }
        }

        private string valueOf(string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : string.Empty;
        }
    }
}
