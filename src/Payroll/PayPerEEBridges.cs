/*
 * Registers script-visible objects for the four PayPerEE plugins. Each PluginId gets a bridge
 * derived from PayPerEEBridgeBase and a preferences object derived from PrefsBizObject. The
 * classes add no members; the AppShellJSObject attribute alone supplies the script name and the
 * owning plugin. Renaming either string changes what page script must reference, and the PluginId
 * must keep matching the plugin's registered id.
 */
using System.Security.Cryptography;
using System.Web;

using BrowserCore;
using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;
using QuickBooks.AppShell.Plugins.Common;
using ManagedCommon.Utils.Tracing;
using ManagedCommon.Utils;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    /// <summary>
    /// This pair serves the base PayrollPayPerEmployeePlugin; the pairs below follow the same
    /// pattern for post-expiration, soft block and hard block.
    /// </summary>
    [AppShellJSObject("PayPerEEBridge", PluginId = "PayrollPayPerEmployeePlugin")]
    class PayPerEEBridge : PayPerEEBridgeBase { }

    [AppShellJSObject("PayPerEEPrefsBizObject", PluginId = "PayrollPayPerEmployeePlugin")]
    class PayPerEEPrefsBizObject : PrefsBizObject{ }

    [AppShellJSObject("PayPerEEPostExpirationBridge", PluginId = "PayPerEmployeePostExpirationPlugin")]
    class PayPerEEPostExpirationBridge : PayPerEEBridgeBase { }

    [AppShellJSObject("PayPerEEPostExpirationPrefsBizObject", PluginId = "PayPerEmployeePostExpirationPlugin")]
    class PayPerEEPostExpirationPrefsBizObject : PrefsBizObject{ }

    [AppShellJSObject("PayPerEESoftBlockBridge", PluginId = "PayPerEmployeeSoftBlockPlugin")]
    class PayPerEESoftBlockBridge : PayPerEEBridgeBase { }

    [AppShellJSObject("PayPerEESoftBlockPrefsBizObject", PluginId = "PayPerEmployeeSoftBlockPlugin")]
    class PayPerEESoftBlockPrefsBizObject : PrefsBizObject{ }

    [AppShellJSObject("PayPerEEHardBlockBridge", PluginId = "PayPerEmployeeHardBlockPlugin")]
    class PayPerEEHardBlockBridge : PayPerEEBridgeBase { }

    [AppShellJSObject("PayPerEEHardBlockPrefsBizObject", PluginId = "PayPerEmployeeHardBlockPlugin")]
    class PayPerEEHardBlockPrefsBizObject : PrefsBizObject{ }
}
