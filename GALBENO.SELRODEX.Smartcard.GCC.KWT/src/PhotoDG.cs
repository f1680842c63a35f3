namespace KW.MIVAVEL.KuwaitIDCard
{
    /// <summary>
    /// Represents DG 0204 Picture (JPEG2000). 
    /// </summary>

    public class PhotoDG : DataGroup
    {

        /// <summary>
        /// Initialize a PhotoDG Data Group
        /// </summary>
        public PhotoDG()
        {
            // Two bytes of length followed by a fixed 4096-byte PHOTO field, giving 4098. The
            // photo is not cut to the stored length, so PHOTO can carry trailing padding.
            DGName = "0204";
            AddNewDataField("PHOTO-LENGTH", FieldTypes.Binary, 2);
            AddNewDataField("PHOTO", FieldTypes.Binary, 4096);

            m_ExpectedDataLength = 4098;
        }
    }
}
