/*
 * Describes the fixed layout of the civil information group as an ordered list of named fields,
 * which DataGroup.LoadData later cuts out of the raw file bytes. Each field starts where the one
 * added before it ends, so its offset is the sum of the byte lengths of all earlier fields.
 */
namespace KW.MIVAVEL.KuwaitIDCard
{
    /// <summary>
    /// Represents DG 0202 CivilInfo.
    /// </summary>

    public class CivilInfoDG : DataGroup
    {
        /// <summary>
        /// Initialize a CivilInfo Data Group
        /// </summary>
        public CivilInfoDG()
        {
            DGName = "0202";
            // Order matters: LoadData walks the fields in enumeration order and advances its
            // offset after each one, so inserting or reordering a line here shifts every later
            // field. Example: CIVIL-NO takes bytes 0 to 11 and A-TITLE bytes 12 to 31.
            AddNewDataField("CIVIL-NO", FieldTypes.ASCII, 12);
            // UTF8Arabic lengths count two-byte units; LoadData doubles them, so the 10 here reads
            // 20 bytes.
            AddNewDataField("A-TITLE", FieldTypes.UTF8Arabic, 10);
            AddNewDataField("ARABIC NAME-1", FieldTypes.UTF8Arabic, 20);
            AddNewDataField("ARABIC NAME-2", FieldTypes.UTF8Arabic, 20);
            AddNewDataField("ARABIC NAME-3", FieldTypes.UTF8Arabic, 20);
            AddNewDataField("ARABIC NAME-4", FieldTypes.UTF8Arabic, 20);
            AddNewDataField("LATIN-NAME-1", FieldTypes.ASCII, 20);
            AddNewDataField("LATIN-NAME-2", FieldTypes.ASCII, 20);
            AddNewDataField("LATIN-NAME-3", FieldTypes.ASCII, 20);
            AddNewDataField("LATIN-NAME-4", FieldTypes.ASCII, 20);
            AddNewDataField("SEX-ARABIC-TEXT", FieldTypes.UTF8Arabic, 4);
            // A single ASCII byte, copied by KWTCardManager as the gender value.
            AddNewDataField("SEX-LATIN-TEXT", FieldTypes.ASCII, 1);
            AddNewDataField("NATIONALITY-ARABIC-TEXT", FieldTypes.UTF8Arabic, 16);
            AddNewDataField("NATIONALITY-LATIN-ALPHA-CODE", FieldTypes.ASCII, 3);
            AddNewDataField("BIRTH-DATE", FieldTypes.ASCII, 8);
            AddNewDataField("CARD-ISSUE-DATE", FieldTypes.ASCII, 8);
            AddNewDataField("CARD-EXPIRY-DATE", FieldTypes.ASCII, 8);
            AddNewDataField("DOCUMENT-NO", FieldTypes.ASCII, 9);
            AddNewDataField("CARD-SERIAL-NO", FieldTypes.ASCII, 10);
            AddNewDataField("MOI-REFERENCE", FieldTypes.ASCII, 9);
            AddNewDataField("MOI-REFERENCE-INDIC", FieldTypes.UTF8Arabic, 4);
            AddNewDataField("ADDRESS-UNIQUE-KEY", FieldTypes.ASCII, 8);
            AddNewDataField("DESTRICT", FieldTypes.UTF8Arabic, 20);
            AddNewDataField("BLOCK-NO", FieldTypes.UTF8Arabic, 3);
            AddNewDataField("STREET-NAME", FieldTypes.UTF8Arabic, 38);
            AddNewDataField("BUILDING-PLOT-NO", FieldTypes.UTF8Arabic, 6);
            AddNewDataField("UNIT-TYPE", FieldTypes.UTF8Arabic, 10);
            AddNewDataField("UNIT-NO", FieldTypes.UTF8Arabic, 5);
            AddNewDataField("FLOOR-NO", FieldTypes.UTF8Arabic, 5);
            AddNewDataField("BLOOD-TYPE", FieldTypes.ASCII, 5);
            // Field names are dictionary keys, so a repeated name makes the constructor throw, and
            // KWTCardManager reads several of these fields by their exact names.
            AddNewDataField("GUARDIAN-CIVIL-ID-NO", FieldTypes.ASCII, 12);
            // The ASCII fields total 173 bytes and the UTF8Arabic fields total 201 characters,
            // which is 402 bytes. The sum is 575.
            m_ExpectedDataLength = 575;
        }
    }
}
