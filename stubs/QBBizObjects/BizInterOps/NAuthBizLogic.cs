// Stand-in for QuickBooks' licence and company identity (QBBizObjects, the NAAuthTool ActiveX): values from
// [NAuthBizLogic] of the settings file.
namespace QBBizObjects.BizInterOps
{
    using StandIns;

    public partial class NAuthBizLogic
    {
        public string RegistrationNumber => StandIn.Value("NAuthBizLogic", "RegistrationNumber");
        public string LicenseNumber => StandIn.Value("NAuthBizLogic", "LicenseNumber");
        public string InstallId => StandIn.Value("NAuthBizLogic", "InstallId");
        public string CompanyName => StandIn.Value("NAuthBizLogic", "CompanyName");
        public string AuthID => StandIn.Value("NAuthBizLogic", "AuthID");
        public bool IsAdmin => StandIn.Flag("NAuthBizLogic", "IsAdmin");
    }
}
