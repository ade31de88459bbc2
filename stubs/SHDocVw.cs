// Stand-in for the SHDocVw interop of the Internet Explorer browser control: the enums that the
// library names. The values are those of the OLECMDID, OLECMDEXECOPT and OLECMDF constants.
namespace SHDocVw
{
	public enum OLECMDID
	{
		OLECMDID_PRINT = 6,
		OLECMDID_REFRESH = 22,
		OLECMDID_STOP = 23
	}

	public enum OLECMDEXECOPT
	{
		OLECMDEXECOPT_DODEFAULT = 0
	}

	public enum OLECMDF
	{
		OLECMDF_SUPPORTED = 1,
		OLECMDF_ENABLED = 2
	}
}
