/*
 * Declares interop types: a structure with a browse callback, laid out like the shell's BROWSEINFO
 * for folder browsing, and the MSHTML edit-services interface. That interface adds and removes
 * edit designers, reaches selection services, and moves or sets the selection through markup
 * pointers. The file also declares the selection kinds that SelectRange accepts.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using mshtml;

namespace Quabeto.VisualClearWin
{
    /// <summary>
    /// Sequential layout passes fields in declaration order, so they must stay in this order to
    /// match the native structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct BrowseInfo
    {
        public IntPtr hwndOwner;
        public IntPtr pidlRoot;
        [MarshalAs(UnmanagedType.LPTStr)] public string displayname;
        [MarshalAs(UnmanagedType.LPTStr)] public string title;
        public int flags;
        /// <summary>
        /// Native code calls this delegate through a function pointer, so it must stay referenced
        /// until browsing ends, or the garbage collector may free it.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)] public BrowseCallBackProc callback;
        public IntPtr lparam;
        public int image;
    };
    internal delegate int BrowseCallBackProc(IntPtr hwnd, int msg, IntPtr lp, IntPtr wp);
    [ComImport, Guid("3050f663-98b5-11cf-bb82-00aa00bdce0b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IHTMLEditServices
    {
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int AddDesigner([In, MarshalAs(UnmanagedType.Interface)] IHTMLEditDesigner pIDesigner);
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int RemoveDesigner([In, MarshalAs(UnmanagedType.Interface)] IHTMLEditDesigner pIDesigner);
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int GetSelectionServices(
            [In, MarshalAs(UnmanagedType.Interface)]
            IMarkupContainer pIContainer, out IntPtr ppSelSvc);
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int MoveToSelectionAnchor([In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer pIStartAnchor);
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int MoveToSelectionEnd([In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer pIEndAnchor);
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int SelectRange(
            [In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer pStart,
            [In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer pEnd,
            [In, MarshalAs(UnmanagedType.U4)]SELECTION_TYPE eType);
    }
    /// <summary>
    /// Values count up from zero: None is 0, Caret 1, Text 2 and Control 3. Max keeps the enum 32
    /// bits wide to match the U4 marshaling in SelectRange.
    /// </summary>
    public enum SELECTION_TYPE
    {
        SELECTION_TYPE_None = 0,
        SELECTION_TYPE_Caret = (SELECTION_TYPE_None + 1),
        SELECTION_TYPE_Text = (SELECTION_TYPE_Caret + 1),
        SELECTION_TYPE_Control = (SELECTION_TYPE_Text + 1),
        SELECTION_TYPE_Max = 0x7fffffff
    }
}
