using System.Runtime.InteropServices;

namespace GemCardExLib
{
    /// <summary>
    /// The coclass interface of SCardDatabaseExClass, as its type library declares it.
    /// </summary>
    [ComImport]
    [Guid("FF1B206D-D909-4B7D-B82F-D7D6549815E3")]
    [CoClass(typeof(SCardDatabaseExClass))]
    public interface SCardDatabaseEx : ISCardDatabaseEx
    {
    }
}
