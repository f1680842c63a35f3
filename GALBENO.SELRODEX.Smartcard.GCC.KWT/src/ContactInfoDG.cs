/*
 * Declares the contact information layout of two phone fields, an email field and two UTF8Arabic
 * free-text fields, for LoadData to slice in order.
 */
namespace KW.MIVAVEL.KuwaitIDCard
{
    /// <summary>
    /// Represents DG 0203 ContactInfo.
    /// </summary>

    public class ContactInfoDG : DataGroup
    {
        /// <summary>
        /// Initialize a ContactInfoDG Data Group
        /// </summary>
        public ContactInfoDG()
        {
            DGName = "0203";
            AddNewDataField("TEL-1", FieldTypes.ASCII, 8);
            AddNewDataField("TEL-2", FieldTypes.ASCII, 8);
            AddNewDataField("E-MAIL-ADDRESS", FieldTypes.ASCII, 50);
            AddNewDataField("ADDITIONAL-F-1", FieldTypes.UTF8Arabic, 60);
            AddNewDataField("ADDITIONAL-F-2", FieldTypes.UTF8Arabic, 60);
            // The ASCII fields total 66 bytes and the UTF8Arabic fields 120 characters, or 240
            // bytes, giving 306.
            m_ExpectedDataLength = 306;
        }

    }
}
