// Stand-in for QuickBooks' managed proxy: values from [ProxyToQb] of the settings file; commands are recorded.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class ProxyToQb
    {
        public string GetIUSUserId()
        {
            return StandIn.Value("ProxyToQb", "IUSUserId");
        }

        /// <summary>Runs a QuickBooks command (qbw:...): recorded; true when QuickBooks is set to take it.</summary>
        public bool ExecQBCommand(string command, bool synchronous = true)
        {
            StandIn.Record("QuickBooks", "ExecQBCommand " + command);
            return !StandIn.Flag("ProxyToQb", "RefuseCommands");
        }
    }
}
