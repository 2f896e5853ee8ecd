/*
 * Serves vendor, inventory site and user lists and the realm ID of the open company to the
 * approvals web page through the script object WorkflowNative, and registers that page as an MDI
 * plugin with a fixed start URL. Each WorkflowBusinessLogic method makes one call, through
 * WorkflowProxyToQB into FeaturesBridge.DLL or through ProxyToQb for the realm. It traces any
 * exception and returns a fallback: null for the list methods, an empty string for the realm ID.
 * No state is kept between calls.
 */
using System;
using BrowserCore.Interfaces;
using QuickBooks.AppShell;
using System.Runtime.InteropServices;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;


namespace QuickBooks.AppShell.Plugins.WorkflowPlugin
{
	[AppShellJSObject("WorkflowNative", PluginId = "qbdt-approvals-plugin")]
	public class WorkflowBusinessLogic
	{
		public string GetVendorList()
		{
			// On failure the page receives null, not an empty JSON list, so callers must test for
			// it.
			string vendorListAsJson = null;

			try
			{
				vendorListAsJson = WorkflowProxyToQB.GetVendorList();
			}
			catch (Exception exception)
			{
				TraceMessage.Error("WorkflowBusinessLogic::GetVendorList - Exception:" + exception.Message);
			}

			return vendorListAsJson;
		}

		public string GetInventorySiteList()
		{
			string siteListAsJson = null;

			try
			{
				// Passes 0 for iIncludeBins, the only value this code ever sends.
				siteListAsJson = WorkflowProxyToQB.GetInventorySiteList(0);
			}
			catch (Exception exception)
			{
				TraceMessage.Error("WorkflowBusinessLogic::GetInventorySiteList - Exception:" + exception.Message);
			}

			return siteListAsJson;
		}

		public string GetUserList()
		{
			string userListAsJson = null;

			try
			{
				userListAsJson = WorkflowProxyToQB.GetUserList();
			}
			catch (Exception exception)
			{
				TraceMessage.Error("WorkflowBusinessLogic::GetUserList - Exception:" + exception.Message);
			}

			return userListAsJson;
		}

		public string GetRealmID()
		{
			string realmId = string.Empty;

			try
			{
				ProxyToQb proxy = new ManagedCommon.Utils.ProxyToQb();
				realmId = proxy.GetIUSRealmId();
			}
			catch (Exception exception)
			{
				TraceMessage.Error("WorkflowBusinessLogic::GetRealmID - Exception:" + exception.Message);
			}

			return realmId;
		}
	}

	[AppShellPlugin("qbdt-approvals-plugin",
		"https://approvals.example/app/approval-templates",
		"MDI",
		"QBDT_OII",
		AuthRealmRequired = "true",
		WindowTitle = "Set Up Approval Processes",
		Width = "1024",
		Height = "768",
		MinWidth = "1024",
		MinHeight = "768",
		BringMDIWindowToTop = "true",
		IsWindowResizable = "True",
        HapId = "article000008",
        EnableFileDownload = "False"
        )]

	class WorkflowPlugin
	{
		/// <summary>
		/// Must stay equal to the start URL in the attribute above; the two literals are separate
		/// and must be changed together.
		/// </summary>
		public string Url
		{
			get
			{
				return "https://approvals.example/app/approval-templates";
			}
		}
	}

	/// 
	/// collection of function call to Qb to support above plugin functioniality
	/// 
	internal class WorkflowProxyToQB
	{
		/// 
		/// Query Qb and return vendor list in json format
		/// 
		/// 
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetVendorList")]
		public static extern string GetVendorList();

		/// 
		/// Query Qb and return inventory site/location list in json format
		/// 
		/// 
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetInventorySiteList")]
		public static extern string GetInventorySiteList([MarshalAs(UnmanagedType.I4)] int iIncludeBins);

		/// 
		/// Query Qb and return user list in json format
		/// 
		/// 
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetUserList")]
		public static extern string GetUserList();

		/// <summary>
		/// Uses Cdecl, unlike the other imports here, which take the default Winapi convention
		/// (StdCall on x86); the convention must match the native export.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetQBDataFolder", CallingConvention = CallingConvention.Cdecl)]
		public static extern string GetQBDataFolder();

		/// <summary>
		/// Windows INI reader: copies the value of key under section in filePath into retVal, up to
		/// size characters including the terminator, or def when the key is absent, and returns the
		/// number of characters copied.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32")]
		public static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);
	}
}
