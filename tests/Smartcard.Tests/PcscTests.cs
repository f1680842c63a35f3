using GALBENO.SELRODEX.Smartcard.PCSC;
using Xunit;

namespace Smartcard.Tests
{
    public class PcscTests
    {
        public static readonly string SampleCard = System.IO.Path.Combine(VirtualCard.RepoRoot, "stubs", "virtual-card", "cards", "sample.json");

        [Fact]
        public void SelectReadAndGetResponseRoundTrip()
        {
            using (new VirtualCard(SampleCard))
            {
                SCReader reader = new SCReader();
                reader.EstablishContext(SCardContextScope.System);
                Assert.Equal("3B8F8001804F0CA0000003060300030000000068", reader.GetATR(VirtualCard.Reader0));
                Assert.True(reader.Connect(VirtualCard.Reader0, SCardAccessMode.Shared, SCardProtocolIdentifiers.T0OrT1));
                try
                {
                    byte[] response;
                    Assert.Equal(0, reader.Transmit("00A4040C0CA000000063504B43532D3135".ToByteArray(), out response));
                    Assert.Equal("9000", response.FromByteArray());
                    reader.Transmit("00A40000024401".ToByteArray(), out response);
                    Assert.Equal("610D", response.FromByteArray());
                    reader.Transmit("00C000000D".ToByteArray(), out response);
                    Assert.Equal("62098202010183024401800120" + "9000", response.FromByteArray());
                    Assert.Equal("SAMPLE CARD HOLDER", System.Text.Encoding.ASCII.GetString(reader.readBinaryData(0, 18)));
                    reader.Transmit("00A4000C021234".ToByteArray(), out response);
                    Assert.Equal("6A82", response.FromByteArray());
                    reader.Transmit("00550000".ToByteArray(), out response);
                    Assert.Equal("6D00", response.FromByteArray());
                }
                finally
                {
                    reader.Disconnect(SCardDisposition.Leave);
                }
            }
            Assert.False(VirtualCard.IsPresent(VirtualCard.Reader0));
        }

        [Fact]
        public void CardCommandBuildsShortApduCases()
        {
            CardCommand command = new CardCommand { CLA = 0x00, INS = 0xB0, P1 = 0x01, P2 = 0x02, Le = 0x10 };
            Assert.Equal("00B0010210", command.GenerateBytes().FromByteArray());
            command.Clear();
            command.INS = 0xA4;
            command.SetData("3F00".ToByteArray());
            Assert.Equal("00A40000023F00", command.GenerateBytes().FromByteArray());
        }
    }
}
