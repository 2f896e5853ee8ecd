/*
 * Registers a modal web page plugin and builds its start URL from a DCE setting, the JSON context
 * the host supplies, and a built-in default. The Context setter keeps the raw string, copies it
 * into the shared static ContextString and parses it into a dynamic JSON object. Url then picks
 * the DCE ShippingEngineMgr/URL value, else the context's URL field, else the default, and appends
 * a Launch parameter taken from the context, or Dashboard when the context has none.
 */
using BrowserCore.Interfaces;
using Newtonsoft.Json;
using QuickBooks.AppShell;
using QuickBooks.AppShell.Plugins.Common;
using System;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Windows.Media.Animation;

using ManagedCommon.Utils.Tracing;
using System.Windows;


namespace QuickBooks.AppShell.Plugins.ShippingManager
{
	public static class ShippingManagerPluginDefaults
	{

		/// <summary>
		/// Static and shared by every plugin instance, so the Context set most recently wins.
		/// </summary>
		public static string ContextString = "";

		public const string Width = "1200";
		public const string Height = "800";
		public const string Title = "Shipping Manager";
		public const string WindowType = "MODAL";
		public const string Auth = "QBDT_OII";
		public const string Url = "https://shipping.example/qbdt-ship-fulfillment-ui/shipmanager?appSource=qbdt";
		public const string SHIPPING_MANAGER_PLUGIN_VERSION = "1.0";
		public const string DCEBaseKey = "ShippingEngineMgr";
		public const string DCEURLKey = "URL";
	}

	[AppShellPlugin("ShippingManagerSetupPlugin", ShippingManagerPluginDefaults.Url, ShippingManagerPluginDefaults.WindowType, ShippingManagerPluginDefaults.Auth,AuthRealmRequired = "true",
		WindowTitle = ShippingManagerPluginDefaults.Title, Width = ShippingManagerPluginDefaults.Width, Height = ShippingManagerPluginDefaults.Height, MinWidth = ShippingManagerPluginDefaults.Width, MinHeight = ShippingManagerPluginDefaults.Height,BringMDIWindowToTop = "true",IsWindowResizable="true", HapId = "article000008")]
    internal class ShippingManagerSetupPlugin
    {
                
		private string _contextStr = string.Empty;
        private dynamic _jsonContext;

		public string Context
		{
			get { return _contextStr; }
			set 
			{ 
				_contextStr = value;
				try
				{
					ShippingManagerPluginDefaults.ContextString = value;
					_jsonContext = Newtonsoft.Json.JsonConvert.DeserializeObject(value); ;
				}
				catch (Exception ex)
				{
					TraceMessage.Error("Error in DeserializeObject in ShippingManagerSetupPlugin " + ex.Message);
				}
			}
		}
		private dynamic SafeValue(string key, object defaultValue)
		{
			try
			{
				// A missing key gives null and falls back to defaultValue; if no context has been
				// parsed, the indexing throws inside the try and the default is returned too.
				return _jsonContext[key] ?? defaultValue;
			}
			catch (Exception e)
			{
				TraceMessage.Warning($"Exception in SafeValue: {e}");
			}
			return defaultValue;
		}

		public string Url
        {
            get {
				string URL = "";
				try
				{
					URL = ConfigHelper.GetValueFromDCE(ShippingManagerPluginDefaults.DCEBaseKey, ShippingManagerPluginDefaults.DCEURLKey);
					if (string.IsNullOrEmpty(URL))
					{
						URL = _jsonContext?[ShippingManagerPluginDefaults.DCEURLKey] ?? ShippingManagerPluginDefaults.Url;
					}
					string startPageToLoad = SafeValue("Launch", "Dashboard");
					if (!string.IsNullOrEmpty(startPageToLoad))
					{
						// Uses & when the URL already carries a query string, so the default URL
						// gets &Launch=Dashboard appended.
						string delim = URL.Contains("?") ? "&" : "?";
						URL = URL + delim + "Launch=" + startPageToLoad;
					}
				}
				catch (Exception e)
				{
					TraceMessage.Error("Error in retrieving jsonContext value in ShippingManagerSetupPlugin " + e.Message);
					// After any failure the plain default is returned, with no Launch parameter.
					URL = ShippingManagerPluginDefaults.Url;
				}
				return URL;               
            }
        }
    }
}
