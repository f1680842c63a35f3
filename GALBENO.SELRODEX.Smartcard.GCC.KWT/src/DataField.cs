using System;

namespace KW.MIVAVEL.KuwaitIDCard
{
    /// <summary>
    /// Represents a single Data Group Field.
    /// </summary>
    public class DataField
    {
        /// <summary>
        /// Binary Data of the Field.
        /// </summary>
        public byte[] BinValue;
        /// <summary>
        /// Field Data Type.
        /// </summary>
        public FieldTypes Type;
        /// <summary>
        /// Field Data Length
        /// </summary>
        public int Length;
        /// <summary>
        /// Field Name
        /// </summary>
        public string Name;
        /// <summary>
        /// String representation of the binary data, decoded as UTF8 for non-binary fields.
        /// </summary>
        public string Value;

        public DataField() { }
    }
}
