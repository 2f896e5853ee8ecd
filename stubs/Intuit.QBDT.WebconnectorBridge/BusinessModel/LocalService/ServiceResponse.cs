// Stand-in for the host's Web Connector bridge: the answer of the Web Connector's local service.
namespace Intuit.QBDT.WebconnectorBridge.BusinessModel.LocalService
{
    public partial class ServiceResponse
    {
        public ResponseStatusCodes StatusCode { get; set; }
        public string Message { get; set; }
    }
}
