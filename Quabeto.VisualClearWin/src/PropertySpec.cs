/*
 * Declares the kinds of property values, the handler signature for property-spec events, and
 * HRESULT codes to compare against raw PreserveSig results.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;

namespace Quabeto.VisualClearWin
{
    public enum DataType
    {
        typeInteger, typeDouble, typeText, typeBoolean, typeColor, typeFont
    }
    
    public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);
    
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct HRESULT
    {      
        public const int S_OK = 0;
        /// <summary>
        /// S_FALSE also counts as success, so testing result &gt;= 0 accepts it while testing ==
        /// S_OK does not.
        /// </summary>
        public const int S_FALSE = 1;
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int E_NOINTERFACE = unchecked((int)0x80004002);
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
    }
}
