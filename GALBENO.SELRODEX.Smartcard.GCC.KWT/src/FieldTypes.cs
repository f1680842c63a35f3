namespace KW.MIVAVEL.KuwaitIDCard
{
    /// <summary>
    /// How a data group field's bytes are decoded: UTF-8 text, UTF-8 Arabic text (two bytes for
    /// each character of the field's length), or raw bytes.
    /// </summary>
    public enum FieldTypes
    {
        ASCII,
        UTF8Arabic,
        Binary
    }
}
