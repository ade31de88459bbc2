/*
 * Declares the COM service-provider interface: QueryService looks up a service by GUID and hands
 * back the requested interface as a raw pointer, returning an HRESULT.
 */
using System;
using System.Runtime.InteropServices;

namespace Quabeto.VisualClearWin
{
    [ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
    [ComVisible(true)]
    public interface IServiceProvider
    {  
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject);
    }
}
