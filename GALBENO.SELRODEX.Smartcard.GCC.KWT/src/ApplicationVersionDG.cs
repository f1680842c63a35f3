namespace KW.MIVAVEL.KuwaitIDCard
{
    /// <summary>
    /// Represents DG 0201 ApplicationVersion.
    /// </summary>
    public class ApplicationVersionDG : DataGroup
    {
        /// <summary>
        /// Initialize an ApplicationVersion Data Group
        /// </summary>
        public ApplicationVersionDG()
        {
            // One ASCII field of 9 bytes, matching the expected length of 9.
            DGName = "0201";
            AddNewDataField("APPLICATION VERSION", FieldTypes.ASCII, 9);
            m_ExpectedDataLength = 9;
        }
    }
}
