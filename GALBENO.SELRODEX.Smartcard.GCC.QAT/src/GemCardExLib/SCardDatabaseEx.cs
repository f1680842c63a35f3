/*
 * Declares COM interop bindings for an object that lists card readers: a dual, dispatchable
 * interface and a creatable class, each identified by its fixed GUID. The runtime forwards each
 * ListReaders call to the registered COM server and marshals the returned VARIANT to object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GemCardExLib
{
    [ComImport]
    [Guid("FF1B206D-D909-4B7D-B82F-D7D6549815E3")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ISCardDatabaseEx
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ListReaders();
    }

    /// <summary>
    /// Creating this class with new asks COM to instantiate the server registered under this GUID,
    /// so creation fails when no such server is registered.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("CF6EC0CE-086E-409D-9B5F-B7AFF2434721")]
    public class SCardDatabaseExClass : SCardDatabaseEx, ISCardDatabaseEx
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ListReaders();
    }
}
