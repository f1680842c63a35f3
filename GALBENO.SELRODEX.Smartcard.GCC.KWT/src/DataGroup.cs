using System;
using System.Collections.Generic;
using System.Text;

namespace KW.MIVAVEL.KuwaitIDCard
{
    /// <summary>
    /// Represents an abstract data group
    /// </summary>
    public abstract class DataGroup
    {
        /// <summary>
        /// Returns Data Group Name.
        /// </summary>
        public string DGName;
        /// <summary>
        /// Holds Data Group Data.
        /// </summary>
        protected byte[] m_Data;
        /// <summary>
        /// Holds the expected data length.
        /// </summary>
        protected int m_ExpectedDataLength;
        /// <summary>
        /// Holds data group fields.
        /// </summary>
        protected Dictionary<string, DataField> m_DataFields = new Dictionary<string, DataField>();

        /// <summary>
        /// Initial representation of a smartcard card data group
        /// </summary>
        protected DataGroup() { }

        /// <summary>
        /// Returns binary representation of Data Group Content.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return m_Data;
            }
        }
        /// <summary>
        /// Returns Data Group Fields.
        /// </summary>
        public Dictionary<string, DataField>.ValueCollection Fields
        {
            get
            {
                return m_DataFields.Values;
            }
        }
        /// <summary>
        /// Returns Data Group Field.
        /// </summary>
        public DataField this[string fieldName]
        {
            get
            {
                return m_DataFields[fieldName];
            }
        }
        /// <summary>
        /// Returns Data Group Field.
        /// </summary>
        public DataField GetField(string strFieldName)
        {
            return m_DataFields[strFieldName];
        }
        /// <summary>
        /// Slices EF into fields in the order they were added. UTF8Arabic lengths count as two
        /// bytes each, e.g. Length 20 reads 40 bytes. Returns false when the buffer is too short
        /// for a field or for m_ExpectedDataLength. Fields already filled before a failure keep
        /// their new values.
        /// </summary>
        internal bool LoadData(byte[] EF)
        {
            this.m_Data = EF;
            int fieldStart = 0;
            int fieldLength;
            try
            {
                foreach (DataField field in m_DataFields.Values)
                {
                    // Dictionary enumeration order is used as the field layout order.
                    fieldLength = field.Length;
                    if (field.Type == FieldTypes.UTF8Arabic)
                    {
                        fieldLength *= 2;
                    }

                    // Array.Copy throws ArgumentException when start plus length runs past the end
                    // of EF, which is caught below.
                    byte[] binValue = GetSubRangeFromData(EF,fieldStart,fieldLength);
                    field.BinValue = binValue;
                    field.Value = TryDecodeBin(binValue,field.Type);
                    fieldStart += fieldLength;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
            
            // The length check runs after the fields are sliced, so a short buffer has usually
            // failed already inside the loop.
            if (EF.Length < m_ExpectedDataLength)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Copies length elements starting at start into a new array.
        /// </summary>
        protected static T[] GetSubRangeFromData<T>(T[] data, int start, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, start, result, 0, length);
            return result;
        }
        /// <summary>
        /// Decodes a binary array as UTF8 unless the field type is binary.
        /// </summary>
        /// <param name="bin">Input Binary Array.</param>
        /// <param name="type">Data Field Type.</param>
        /// <returns>String Representation of Binary Array Content</returns>
        protected static string TryDecodeBin(byte[] bin,FieldTypes type)
        {
            if (bin == null)
            {
                return "";
            }
            String result = String.Empty;
            if (type != FieldTypes.Binary)
            {
                UTF8Encoding UTF8 = new UTF8Encoding(true, true);
                try
                {

                    result = UTF8.GetString(bin);
                    result = result.TrimEnd('\x0');
                }
                catch (System.ArgumentException )
                {
                }

            }
            return result;
        }
        /// <summary>
        /// A Helper function to construct a new Data Group Field.
        /// </summary>
        /// <param name="name">Field Name</param>
        /// <param name="type">Field Type</param>
        /// <param name="length">Field Length</param>
        protected void AddNewDataField(string name, FieldTypes type, int length)
        {
            DataField newField = new DataField();
            newField.Name = name;
            newField.Type = type;
            newField.Length = length;
            m_DataFields.Add(name, newField);
        }
        /// <summary>
        /// A Helper function to construct a new Data Group Field.
        /// </summary>
        /// <param name="name">Field Name</param>
        /// <param name="type">Field Type</param>
        /// <param name="length">Field Length</param>
        /// <param name="bin">Binary Data Array</param>
        protected void AddNewDataField(string name, FieldTypes type, int length, byte[] bin)
        {
            DataField newField = new DataField();
            newField.Name = name;
            newField.Type = type;
            newField.Length = length;
            newField.BinValue = bin;
            newField.Value = TryDecodeBin(bin,type);
            m_DataFields.Add(name, newField);
        }
    }
}
