/*
 * Declares two managed views of the OLE command-target interface, which asks whether commands are
 * available and runs them by command-group GUID and numeric ID. It also declares the OLECMD and
 * OLECMDTEXT structures that QueryStatus fills. Both interfaces carry the same GUID, so one COM
 * object can be cast to either. The X form takes raw integers and a pointer where the first form
 * takes an array, a structure or an object, so callers can pass zero instead.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using mshtml;

namespace Quabeto.VisualClearWin
{
    [ComImport()]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("b722bccb-4e68-101b-a2bc-00aa00404770")]    
    public interface IOleCommandTarget
    {
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int QueryStatus(
            [In, MarshalAs(UnmanagedType.Struct)] ref Guid pguidCmdGroup,
            uint cCmds2,
            [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] OLECMD[] prgCmds,
            ref OLECMDTEXT pCmdText);
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int Exec(
            [In, MarshalAs(UnmanagedType.Struct)] ref Guid pguidCmdGroup,
            [MarshalAs(UnmanagedType.U4)] uint nCmdId,
            [MarshalAs(UnmanagedType.U4)] uint nCmdExecOpt,
            ref object pvaIn, ref object pvaOut);
    }
    
    [ComImport()]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("b722bccb-4e68-101b-a2bc-00aa00404770")]
    public interface IOleCommandTargetX
    {
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int QueryStatus(
            [In, MarshalAs(UnmanagedType.Struct)] ref Guid pguidCmdGroup,
            uint cCmds2,
            IntPtr prgCmds,
            uint pCmdText);
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int Exec(
            [In, MarshalAs(UnmanagedType.Struct)] ref Guid pguidCmdGroup, 
            [MarshalAs(UnmanagedType.U4)] uint nCmdId, 
            [MarshalAs(UnmanagedType.U4)] uint nCmdExecOpt, 
            uint pvaIn, ref object pvaOut);
    }
    
    [ComVisible(true)]
    public struct OLECMD
    {
        [MarshalAs(UnmanagedType.U4)]
        public int cmdID;
        [MarshalAs(UnmanagedType.U4)]
        public int cmdf;
    }
    
    public struct OLECMDTEXT
    {
        public uint cmdtextf;
        public uint cwActual;
        public uint cwBuf;
        /// <summary>
        /// Holds only the first character of the command text; the structure has no room for more.
        /// </summary>
        public char rgwz;
    }
}
