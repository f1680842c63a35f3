/*
 * Reads elementary files from the civil ID card over PC/SC using ISO 7816 SELECT, GET RESPONSE and
 * READ BINARY commands. GemCard selects the applet with SelectApplet before calling ReadEF. Each
 * ReadEF call then selects again from the master file down to the requested directory and file, so
 * the calls do not depend on each other. For the selections, a two-byte status starting with 0x61,
 * whose second byte counts the waiting response bytes, is treated as success.
 */
using System;
using System.Threading;
using GALBENO.SELRODEX.Smartcard.PCSC;
using SCLib = GALBENO.SELRODEX.Smartcard.PCSC;

namespace KW.MIVAVEL.KuwaitIDCard
{
    // Represents an application that understands the get data messages (READ EF) working over MPCOS card.
    /// <summary>
    /// Represents an application that understands the GetData (READ EF) APDUs on the
    /// MPCOS emulator based smartcard
    /// </summary>
    internal class MPCOSApplet
    {
        public byte[] ReadEF(string DF, string EF, ref SCReader reader)
        {
            byte[] rawResult = new byte[257];

            byte[] sel_mf_command = SCLib.SCUtil.ToByteArray("00A40300");
            reader.Transmit(sel_mf_command, out rawResult);
            // Each select expects exactly a two-byte status; any other length or first byte ends
            // the read with null.
            byte[] sel_df_command = SCLib.SCUtil.ToByteArray("00A4010002" + DF);
            reader.Transmit(sel_df_command, out rawResult);

            if (rawResult.Length != 2)
            {
                return null;
            }
            if (rawResult[0] != 0x61)
            {
                return null;
            }
            byte[] sel_ef_command = SCLib.SCUtil.ToByteArray("00A4020002" + EF);
            reader.Transmit(sel_ef_command, out rawResult);

            if (rawResult.Length != 2)
            {
                return null;
            }
            if (rawResult[0] != 0x61)
            {
                return null;

            }

            // The second status byte gives the number of waiting response bytes, which GET
            // RESPONSE asks for back.
            byte[] get_response_ef_command = SCLib.SCUtil.ToByteArray("00C00000" + rawResult[1].ToString("X2"));
            reader.Transmit(get_response_ef_command, out rawResult);
            if (rawResult.Length < 18)
            {
                return null;
            }
            // The file size is read big-endian from bytes 8 and 9 of the response, and the check
            // above requires at least 18 bytes before they are read.
            int length = rawResult[8] * 256 + rawResult[9];

            byte[] outputBuffer = new byte[length];

            int readSize = 0;
            int offset = 0;
            while (true)
            {
                // Chunks are at most 252 bytes, so a 575-byte file is read as 252, 252 and 71
                // bytes.
                readSize = Math.Min(length - offset, 252);
                if (readSize <= 0)
                {
                    // The normal exit, once offset reaches length; a zero-length file returns an
                    // empty array at once.
                    return outputBuffer;
                }

                // The card takes the offset in four-byte units, so byte offset 252 is sent as 003F
                // and 504 as 007E; full 252-byte chunks keep the offsets divisible by four.
                string offsetText = ((int)Math.Round(offset / 4d, 0)).ToString("X4");
                byte[] read_binary_command = SCLib.SCUtil.ToByteArray("00B0" + offsetText + readSize.ToString("X2"));
                reader.Transmit(read_binary_command, out rawResult);

                // A reply that is only a status word, or that ends in a status other than 90 00,
                // stops the loop and returns the buffer as filled so far, with the rest left zero.
                if (rawResult.Length > 2)
                {
                    if (rawResult[rawResult.Length - 2] != 0x90 || rawResult[rawResult.Length - 1] != 0x00)
                    {
                        return outputBuffer;
                    }
                }
                else
                {
                    return outputBuffer;
                }
                // Leaves out the trailing status word and never copies past the declared length.
                int received = Math.Min(rawResult.Length - 2, length - offset);
                Array.Copy(rawResult, 0, outputBuffer, offset, received);
                offset = offset + received;
            }
        }
        /// <summary>
        /// Retries ReadEF with a pause of sleepTimeout milliseconds between attempts until it
        /// returns data, with no limit on the number of attempts.
        /// </summary>
        public byte[] ReadEFSure(string DF, string EF, ref SCReader reader,int sleepTimeout)
        {
            while (true)
            {
                byte[] result = ReadEF(DF, EF, ref reader);
                if (result != null)
                {
                    return result;
                }
                Thread.Sleep(sleepTimeout);
            }

        }
        public byte[] ReadProtectedEF(string DF, string EF, string key)
        {
            return null;
        }

        /// <summary>
        /// Issues a SELECT APPLET command, to select MPCOS applet on the card.
        /// </summary>
        /// <returns>This function returns true if status bytes are 0x61XX, otherwise
        /// it returns false.</returns>
        public bool SelectApplet(ref SCReader reader)
        {
            byte[] rawResult = new byte[257];
            byte[] select_mpcos = SCLib.SCUtil.ToByteArray("00A4040010A0000000183003010000000000000000");
            reader.Transmit(select_mpcos, out rawResult);
            // Succeeds only on exactly a two-byte reply that starts with 0x61.
            return (rawResult.Length == 2 && rawResult[0] == 0x61);
        }
    }
}
