// Stand-in for the host's Web Connector bridge: the status codes of the Web Connector's local service.
namespace Intuit.QBDT.WebconnectorBridge.BusinessModel.LocalService
{
    public enum ResponseStatusCodes
    {
        Success,
        General_GenericError,
        Unauthorized,
        Authentication_AuthExpired,
    }
}
