namespace GemCard
{
    /// <summary>
    /// A response APDU: the data (null when the card sent only the status) and the status words.
    /// </summary>
    public class APDUResponse
    {
        public APDUResponse(byte[] response)
        {
            SW1 = response[response.Length - 2];
            SW2 = response[response.Length - 1];
            if (response.Length > 2)
            {
                Data = new byte[response.Length - 2];
                System.Array.Copy(response, Data, Data.Length);
            }
        }

        public byte[] Data { get; private set; }
        public byte SW1 { get; private set; }
        public byte SW2 { get; private set; }

        public ushort Status
        {
            get { return (ushort)((SW1 << 8) | SW2); }
        }
    }
}
