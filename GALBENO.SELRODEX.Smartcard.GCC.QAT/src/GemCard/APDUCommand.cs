namespace GemCard
{
    /// <summary>
    /// A command APDU as T=0 sends it: the header, then Lc and the data when there is data,
    /// otherwise Le.
    /// </summary>
    public class APDUCommand
    {
        private byte cla, ins, p1, p2, le;
        private byte[] data;

        public APDUCommand(byte CLA, byte INS, byte P1, byte P2, byte[] Data, byte Le)
        {
            cla = CLA;
            ins = INS;
            p1 = P1;
            p2 = P2;
            data = Data;
            le = Le;
        }

        internal byte[] ToByteArray()
        {
            if (data == null)
            {
                return new byte[] { cla, ins, p1, p2, le };
            }
            byte[] apdu = new byte[5 + data.Length];
            apdu[0] = cla;
            apdu[1] = ins;
            apdu[2] = p1;
            apdu[3] = p2;
            apdu[4] = (byte)data.Length;
            data.CopyTo(apdu, 5);
            return apdu;
        }
    }
}
