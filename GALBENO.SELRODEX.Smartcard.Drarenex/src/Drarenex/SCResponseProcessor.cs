/*
 * Splits a card reply into data bytes and the two trailing status bytes. The caller clears it,
 * lets Transmit fill SCResponseData, then calls ParseResponseData. That call replaces
 * SCResponseData with the data part alone and records whether the status counts as success.
 */
using GALBENO.SELRODEX.Smartcard.Extension;
using GALBENO.SELRODEX.Smartcard.PCSC;
using System;

namespace GALBENO.SELRODEX.Smartcard.Drarenex
{
    public class SCResponseProcessor
    {
        internal bool LastOpsStatus;
        internal string ResponseMessage;
        internal Byte[] SCResponseData;
        internal byte SW1;
        internal byte SW2;
        internal byte[] _ResponseData;
        int _ResponseDataLength;




        /// <summary>
        /// Brings the Member variables to initial state
        /// </summary>
        public void ClearData()
        {

            SCResponseData = null;
            SW1 = 0;
            SW2 = 0;
            SCResponseData = null;
            ResponseMessage = "";
        }

        /// <summary>
        /// Splits the Response data into SW& remaining Data bytes
        /// </summary>
        /// <returns></returns>
        internal bool ParseResponseData()
        {
            // A two-byte reply leaves an empty data array; a shorter or null reply throws here.
            _ResponseDataLength = SCResponseData.Length;
            SW1 = SCResponseData[_ResponseDataLength - 2];
            SW2 = SCResponseData[_ResponseDataLength - 1];
            string StatusDescription = SW1.FromByte() + SW2.FromByte();
            _ResponseData = new Byte[_ResponseDataLength - 2];
            //extract only data bytes
            Array.Copy(SCResponseData, 0, _ResponseData, 0, _ResponseDataLength - 2);
            //reassign ResponseData to _Responsedata
            SCResponseData = _ResponseData;
            ResponseMessage = String.Format("Response Message : SW1 & SW2 ={0}", StatusDescription);
            // Success depends on SW1 alone being 0x90, 0x61 or 0x6C, with SW2 ignored. For
            // example, 6C 10 counts as success while 62 82 does not.
            LastOpsStatus = SW1 == 0x90 || SW1 == 0x61 || SW1 == 0x6C;
            return LastOpsStatus;
        }


    }
}
