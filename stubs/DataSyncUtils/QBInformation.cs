// Stand-in for QuickBooks' product information: the licence key from [QBInformation] of the settings file.
namespace DataSyncUtils
{
    using StandIns;

    public partial class QBInformation
    {
        public static string GetLicenseKey()
        {
            return StandIn.Value("QBInformation", "LicenseKey");
        }
    }
}
