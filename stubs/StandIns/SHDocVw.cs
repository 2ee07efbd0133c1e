// Stand-in for SHDocVw, the COM interop of Internet Explorer's WebBrowser (Interop.SHDocVw.dll):
// only the members ToolsUtils.Zoom names, so that the program compiles where IE is not there.
namespace SHDocVw
{
    public enum OLECMDID
    {
        OLECMDID_OPTICAL_ZOOM = 63
    }

    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DONTPROMPTUSER = 2
    }

    public interface IWebBrowser2
    {
        void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut);
    }
}
