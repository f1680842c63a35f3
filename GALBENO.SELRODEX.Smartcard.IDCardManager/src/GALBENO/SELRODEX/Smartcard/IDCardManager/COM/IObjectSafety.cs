using System.Runtime.InteropServices;
using System;

namespace GALBENO.SELRODEX.Smartcard.IDCardManager.COM { 
    /// <summary>
    /// These are bit flags, and values combine with bitwise OR.
    /// </summary>
    [Serializable, ComVisible(true)]
    public enum ObjectSafetyOptions {
        INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001, // Caller of interface may be untrusted
        INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002, // Data passed into interface may be untrusted
        INTERFACE_USES_DISPEX = 0x00000004, // Object uses IDispatchEx
        INTERFACE_USES_SECURITY_MANAGER = 0x00000008 // Object calls IInternetHostSecurityManager
    }

    /// <summary>
    /// This is an imported COM interface, so method order and signatures must stay as declared.
    /// With PreserveSig the HRESULT comes back as the return value, and a failure does not raise an
    /// exception.
    /// </summary>
    [ComImport]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety {

        [PreserveSig]
        long GetInterfaceSafetyOptions(ref Guid iid, out int pdwSupportedOptions, out int pdwEnabledOptions);

        [PreserveSig]
        long SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions);
    }
}
