/*
 * Declares the COM memory allocator interface, through which native blocks are allocated, resized,
 * measured, checked and freed; PreserveSig hands back each raw result instead of raising
 * exceptions.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Quabeto.VisualClearWin
{
    [ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000002-0000-0000-C000-000000000046")]
    internal interface IMalloc
    {
        [PreserveSig]
        IntPtr Alloc(IntPtr cb);
        [PreserveSig]  
        IntPtr Realloc(IntPtr pv, IntPtr cb);
        [PreserveSig]     
        void Free(IntPtr pv);
        [PreserveSig]      
        IntPtr GetSize(IntPtr pv);
        [PreserveSig]
        int DidAlloc(IntPtr pv); 
        [PreserveSig]         
        void HeapMinimize();  
    }
}
