/*
 * Registers a class that adds nothing to its base CompanyFileInfoReader as the QBBOIInfo script
 * object of BOIPlugin.
 */
using ManagedCommon.Utils.Tracing;
using QBNativeBridge.DataAccess;

namespace QuickBooks.AppShell.Plugins.BOIPlugin
{
  [AppShellJSObject("QBBOIInfo", PluginId = "BOIPlugin")]
  internal class BOIBusinessLogic : CompanyFileInfoReader
  {

  }
}
