/*
 * Declares the COM interface through which an object's state is loaded from a stream, saved to
 * one, or initialized empty; the integer results are HRESULT codes.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using mshtml;

namespace Quabeto.VisualClearWin
{
    /// <summary>
    /// Vtable order matters; GetClassID and GetSizeMax lack PreserveSig, so their failures surface
    /// as exceptions.
    /// </summary>
    [ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    [Guid("7FD52380-4E07-101B-AE2D-08002B2EC713")]
    public interface IPersistStreamInit
    {
        void GetClassID([In, Out] ref Guid pClassID);
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int IsDirty();
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int Load([In] IStream pstm);
        /// <summary>
        /// Passing true for fClearDirty asks the object to reset its dirty flag, so IsDirty reports
        /// no changes until it is edited again.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int Save([In] IStream pstm, [In, MarshalAs(UnmanagedType.Bool)] bool fClearDirty);
        /// <summary>
        /// pcbSize receives the most bytes a Save may need.
        /// </summary>
        void GetSizeMax(out long pcbSize);
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int InitNew();
    }
}
