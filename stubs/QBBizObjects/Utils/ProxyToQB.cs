// Stand-in for QuickBooks' business-object proxy (QBBizObjects): user preferences from [UserPreferences], the auth id
// and the master-admin role from [ProxyToQb] of the settings file; preference writes are recorded.
namespace QBBizObjects.Utils
{
    using System.Text;
    using StandIns;

    public partial class ProxyToQB
    {
        public void GetUserPreferences(string prefKey, StringBuilder prefValue)
        {
            prefValue.Append(StandIn.Value("UserPreferences", prefKey));
        }

        public void SetUserPreferences(string prefKey, string prefValue)
        {
            StandIn.Record("QuickBooks", "SetUserPreferences " + prefKey + "=" + prefValue);
        }

        public string GetAuthId()
        {
            return StandIn.Value("ProxyToQb", "AuthId");
        }

        public bool IsUserMasterAdmin(ref string authId)
        {
            return StandIn.Flag("ProxyToQb", "IsUserMasterAdmin");
        }
    }
}
