using System;
using SCLib = GALBENO.SELRODEX.Smartcard.PCSC;

namespace KW.MIVAVEL.KuwaitIDCard
{
    /// <summary>
    /// Represents a connection to the smartcard. It handles the instantiation of the reader
    /// and CivilIDApplication, and card manager.
    /// </summary>
    public class GemCard
    {
        /// <summary>
        /// Holds the raw ATR data for the card and/or smartcard reader.
        /// </summary>
        private string m_AtrResponse;
        /// <summary>
        /// Holds the chip serial number.
        /// </summary>
        private string m_ChipSerial;
        /// <summary>
        /// Holds the raw tag 0101 value in card manager.
        /// </summary>
        private string m_Tag0101;
        /// <summary>
        /// Holds the raw tag 9F7F value in card manager.
        /// </summary>
        private string m_Tag9F7F;
        /// <summary>
        /// Holds the MPCOS Smartcard Applet instance to simplify coding.
        /// </summary>
        private MPCOSApplet m_MPCOSApplet = new MPCOSApplet();


        private SCLib.SCReader reader;
        /// <summary>
        /// Returns the ATR string for the card and/or smartcard reader.
        /// </summary>
        public string AtrValue
        {
            get
            {
                return m_AtrResponse;
            }
        }
        /// <summary>
        /// Returns the card class from the ATR data.
        /// </summary>
        public string CardClass
        {
            get
            {
                // The card class is taken from the ninth ATR byte, which sits at hex characters 16
                // to 17.
                if (m_AtrResponse.Length < 18)
                {
                    return "Invalid";
                }
                switch (m_AtrResponse.Substring(16, 2))
                {
                    case "42":
                        return "Citizen Card";
                    case "45":
                        return "Resident Card";
                    case "47":
                        return "Sample Citizen Card";
                    case "48":
                        return "Sample Resident Card";
                    default:
                        return "Unknown Card";
                }
            }
        }
        /// <summary>
        /// Returns the card serial number.
        /// </summary>
        public string CardSerial
        {
            get
            {
                // Throws while m_Tag0101 is null, that is, before a read has succeeded.
                return m_Tag0101.Substring(0, 10);
            }
        }
        /// <summary>
        /// Returns the chip serial number. 
        /// </summary>
        public string ChipSerial
        {
            get
            {
                // Takes 16 hex characters, eight bytes, from offset 20 of tag 9F7F. Throws if the
                // tag was never read.
                return m_Tag9F7F.Substring(20, 16);
            }


        }
        /// <summary>
        /// Holds the Civil ID Application Data
        /// </summary>
        private CivilIDApplication _CivilIDApp = new CivilIDApplication();
        /// <summary>
        /// Returns the Civil ID Application Data (DG 0201, 0202, 0203, and 0204)
        /// </summary>
        public CivilIDApplication CivilIDApp
        {
            get
            {
                return _CivilIDApp;
            }
        }
        /// <summary>
        /// Returns the raw tag 0101 value in card manager.
        /// </summary>
        public string Tag0101
        {
            get
            {
                return m_Tag0101;
            }
        }
        /// <summary>
        /// Returns the raw tag 9F7F value in card manager.
        /// </summary>
        public string Tag9F7F
        {
            get
            {
                return m_Tag9F7F;
            }
        }
        /// <summary>
        /// Reads card data, and picture.
        /// </summary>
        /// <returns>True if data read successfully, otherwise false.</returns>
        public bool ReadCard()
        {
            return ReadCard(null,true);
        }

        
        /// <summary>
        /// Reads card data and the picture.
        /// </summary>
        /// <param name="fetchPhoto">Passed on to the civil ID read; the picture is read in any case.
        /// </param>
        /// <returns>True if data read successfully, otherwise false.</returns>
        public bool ReadCard(string readerName,bool fetchPhoto)
        {
            try
            {

                if (!InitCard(readerName))
                {
                    throw new System.InvalidOperationException("Card can't be connected.");
                }
                reader.BeginTransaction();

                if (!ReadCardManagerData())
                {
                    throw new System.InvalidOperationException("No valid Kuwait CivilID detected.");
                }

                if (!OpenMPCOSApplet())
                {
                    throw new System.InvalidOperationException("Error Selecting the applet");

                }
                if (!ReadCivilIdData(fetchPhoto))
                {
                    throw new System.InvalidOperationException("Error Reading CivilID Data");

                }


            }
            catch (Exception ex)
            {
               // Rethrowing with "throw ex" resets the stack trace to this line.
               throw ex;
            }
            finally
            {
                try
                {
                    
                    // reader is null when InitCard failed before creating it. The resulting
                    // exception is swallowed here.
                    reader.Disconnect(SCLib.SCardDisposition.Leave); 
                }
                catch (Exception)
                {
                    
                }
            }

            return true;
        }

        /// <summary>
        /// Connects to the smartcard. 
        /// </summary>
        private bool InitCard()
        {
            var resMgr = new SCLib.SCReader();
            var readers = new System.Collections.ArrayList();

            resMgr.EstablishContext(SCLib.SCardContextScope.System);
            resMgr.ListReaders(readers);
            this.reader = new SCLib.SCReader(resMgr);

            var readerName = readers[0].ToString();
            

            return this.reader.Connect(readerName, SCLib.SCardAccessMode.Shared, SCLib.SCardProtocolIdentifiers.T0 | SCLib.SCardProtocolIdentifiers.T1);


        }
        private bool InitCard(string readerName)
        {
            if (readerName == null)
                return InitCard();

            var resMgr = new SCLib.SCReader();

            resMgr.EstablishContext(SCLib.SCardContextScope.System);
            this.reader = new SCLib.SCReader(resMgr);

            return this.reader.Connect(readerName, SCLib.SCardAccessMode.Shared, SCLib.SCardProtocolIdentifiers.T0 | SCLib.SCardProtocolIdentifiers.T1);


        }

        private bool OpenMPCOSApplet()
        {
            return m_MPCOSApplet.SelectApplet(ref reader);
        }

        /// <summary>
        /// Processes the card manager, and reads the CUID and Chip Number for the card.
        /// </summary>
        /// <returns>True if processed successfully, otherwise false.</returns>
        private bool ReadCardManagerData()
        {
            byte[] rawResult = new byte[257];
            reader.GetReaderCapabilities(SCLib.SCardReaderCapability.ATRString, out rawResult);
            m_AtrResponse = SCLib.SCUtil.FromByteArray(rawResult);


            // This ATR is accepted without reading tags, so Tag0101 and Tag9F7F stay unset and
            // CardSerial and ChipSerial throw.
            if (m_AtrResponse == "3B6D000080318065B0840A00CF83009000")
            {

            }
            else if (m_AtrResponse == "3B6A00008065A20142013D72D643"
            || m_AtrResponse == "3B6A00008065A20145013D72D643"
            || m_AtrResponse == "3B6A00008065A20147013D72D643"
            || m_AtrResponse == "3B6A00008065A20148013D72D643")
            {
                byte[] sel_mf_command = SCLib.SCUtil.ToByteArray("00A40400");
                reader.Transmit(sel_mf_command, out rawResult);

                byte[] sel_cmdm_command = SCLib.SCUtil.ToByteArray("00CA01010D");
                reader.Transmit(sel_cmdm_command, out rawResult);
                // 15 bytes means 13 data bytes, as requested by Le 0D, plus two status bytes. The
                // status bytes are dropped from the stored tag.
                if (rawResult.Length == 15)
                {
                    m_Tag0101 = SCLib.SCUtil.FromByteArray(rawResult, 0, rawResult.Length - 2);
                    byte[] sel_9f7f_command = SCLib.SCUtil.ToByteArray("00CA9F7F2A");
                    reader.Transmit(sel_9f7f_command, out rawResult);
                    // 44 bytes means 42 data bytes, as requested by Le 2A, plus status. On any
                    // other length, the raw response including status bytes is kept.
                    if (rawResult.Length == 44)
                    {
                        m_Tag9F7F = SCLib.SCUtil.FromByteArray(rawResult, 0, rawResult.Length - 2);

                    }
                    else
                    {
                        m_Tag9F7F = SCLib.SCUtil.FromByteArray(rawResult);
                        return false;
                    }
                }
                else
                {
                    m_Tag0101 = SCLib.SCUtil.FromByteArray(rawResult);
                    return false;
                }


            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads Civil ID Data.
        /// </summary>
        /// <returns>True if processed successfully, otherwise false.</returns>
        private bool ReadCivilIdData(bool isFetchPhoto)
        {
            byte[] result;

            result = m_MPCOSApplet.ReadEF("0200", "0201", ref reader);
            if (result == null)
            {

                return false;
            }
            if (!_CivilIDApp.ApplicationVersion.LoadData(result))
            {
                return false;
            }

            result = m_MPCOSApplet.ReadEF("0200", "0202", ref reader);
            if (result == null)
            {

                return false;
            }
            if (!_CivilIDApp.CivilInfo.LoadData(result))
            {

                return false;
            }
            result = m_MPCOSApplet.ReadEF("0200", "0203", ref reader);
            if (result == null)
            {

                return false;
            }
            if (!_CivilIDApp.ContactInfo.LoadData(result))
            {
                return false;
            }

                    result = m_MPCOSApplet.ReadEF("0200", "0204", ref reader);
                    if (result == null)
                    {

                        return false;
                    }
                    if (!_CivilIDApp.Photo.LoadData(result))
                    {

                        return false;
                    }
            return true;
        }
    }
}
