// Stand-in for QuickBooks' licence and company identity (QBBizObjects, the NAAuthTool ActiveX): values from
// [NAuthBizLogic] of the settings file.
namespace QBBizObjects.BizInterOps
{
    using StandIns;

    public partial class NAuthBizLogic
    {
        public string RegistrationNumber
        {
            get
            {
                return StandIn.Value("NAuthBizLogic", "RegistrationNumber");
            }
        }

        public string LicenseNumber
        {
            get
            {
                return StandIn.Value("NAuthBizLogic", "LicenseNumber");
            }
        }

        public string InstallId
        {
            get
            {
                return StandIn.Value("NAuthBizLogic", "InstallId");
            }
        }

        public string CompanyName
        {
            get
            {
                return StandIn.Value("NAuthBizLogic", "CompanyName");
            }
        }

        public string AuthID
        {
            get
            {
                return StandIn.Value("NAuthBizLogic", "AuthID");
            }
        }

        public bool IsAdmin
        {
            get
            {
                return StandIn.Flag("NAuthBizLogic", "IsAdmin");
            }
        }
    }
}
