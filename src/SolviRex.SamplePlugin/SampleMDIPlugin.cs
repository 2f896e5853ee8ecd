using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Dynamic;

using BrowserCore.Interfaces;

using ManagedCommon.Utils.Tracing;
using ManagedCommon.Utils;
using System.Runtime.InteropServices;
using BrowserCore;

namespace SolviRex.SamplePlugin
{
	[QuickBooks.AppShell.AppShellCallback("SampleMDIPlugin")]
	class SampleMDIPluginCallback : IBrowserCallback
	{
		public void onBrowserContextCreated(string bIId)
		{
			SamplePluginNativeBridge.OnBrowserContextCreated(bIId);
		}
		void IBrowserCallback.onPageLoaded()
		{
		}
		bool IBrowserCallback.onBeforeNavigate(string url, ref string redirected)
		{
			return false; // emty
		}
		void IBrowserCallback.onPageLoadError(string error, string url)
		{
		}
		void IBrowserCallback.onPageLoading()
		{
		}

		/// 
		/// Enables a plugin to support downloads.
		/// 
		public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
		{
			try
			{
				string fileName = browserDownloadItem.OriginalUrl; // just dummpy statement. Since it's a sample code
				browserDownload = new SamplePluginDownload(browserDownloadItem);
				return true;
			}
			catch (Exception exception)
			{
				TraceMessage.Error(string.Format("SampleMDIPlugin::canDownload exception occurred, message={0}, trace={1}", exception.Message, exception.StackTrace));
				browserDownload = null;
				return false;
			}
		}

		public void onBrowserTitleChanged(ref string browserTitle)
		{
		}

		/// 
		/// Plugin close notification.
		/// Called when the plugin is being closed or destroyed.
		/// This method is called in the context of the plugin, so it can be used to for last-minute cleanup.
		/// 
		public void onClose()
		{
		}

		public void onPagePopUp(string url, bool isModalWindow)
		{
		}

		public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
		{
		}

		/***
		 * In this callback you will recieve configuration as key-value pair from AppShell. You can use it to set 
		 * various configuration values.If your application does not need particular configuration value set by AppShell 
		 * then you should remove the configuration value sent by AppShell.
		 */
		public void SetConfiguration(ExpandoObject _eo)
		{
		}

		/***
		 * Plugin developer may wish to send some configuration to AppShell based on a certain condition. In this callback you can put all such configuration and AppShell will call this callback when required and will retrieve configuration put in this method 
		 */
		public ExpandoObject GetConfiguration()
		{
			return null;
		}
	}

	/**
	 * Plugin callbacks should be tagged, typically using the AppShellCallback tag attribute (a .NET feature), such that the AppShell extensibility can discover and associate the callback with the plugin. 
	 */
	[QuickBooks.AppShell.AppShellCallback("SampleModalPlugin")]
	class SampleModalPluginCallback : IBrowserCallback
	{
		public void onBrowserContextCreated(string bIId)
		{
			SamplePluginNativeBridge.OnBrowserContextCreated(bIId);
		}
		void IBrowserCallback.onPageLoaded()
		{
		}
		bool IBrowserCallback.onBeforeNavigate(string url, ref string redirected)
		{
			return false; // emty
		}
		void IBrowserCallback.onPageLoadError(string error, string url)
		{
		}
		void IBrowserCallback.onPageLoading()
		{
		}
		/// 
		/// Enables a plugin to support downloads.
		/// 
		public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
		{
			try
			{
				string fileName = browserDownloadItem.OriginalUrl;  // just dummpy statement. Since it's a sample code

				browserDownload = new SamplePluginDownload(browserDownloadItem);
				return true;
			}
			catch (Exception exception)
			{
				TraceMessage.Error(string.Format("SampleModalPlugin::canDownload exception occurred, message={0}, trace={1}", exception.Message, exception.StackTrace));
				browserDownload = null;
				return false;
			}
		}
		public void onBrowserTitleChanged(ref string browserTitle)
		{
		}
		/// 
		/// Plugin close notification.
		/// Called when the plugin is being closed or destroyed.
		/// This method is called in the context of the plugin, so it can be used to for last-minute cleanup.
		/// 
		public void onClose()
		{
		}

		public void onPagePopUp(string url, bool isModalWindow)
		{
		}

		public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
		{
		}

		/***
		 * In this callback you will recieve configuration as key-value pair from AppShell. You can use it to set 
		 * various configuration values.If your application does not need particular configuration value set by AppShell 
		 * then you should remove the configuration value sent by AppShell.
		 */
		public void SetConfiguration(ExpandoObject _eo)
		{
		}
		/***
		 * Plugin developer may wish to send some configuration to AppShell based on a certain condition. In this callback you can put all such configuration and AppShell will call this callback when required and will retrieve configuration put in this method 
		 */
		public ExpandoObject GetConfiguration()
		{
			return null;
		}
	}

	/***
	 * AppShell needs to be able to instruct the lower level native functions about what happens during the life cycle of the browser process. The AppShellNativeBridge object caries this messages down from AppShell.
	 */
	public class SamplePluginNativeBridge
	{
		[DllImport("AppCore.DLL", EntryPoint = "OnBrowserContextCreated", CallingConvention = CallingConvention.Cdecl)]
		public static extern void OnBrowserContextCreated(string bIId);
	}

	/***
	 * Your plugin will automatically have an instances of the following helper objects available, for use in various callbacks.
	 */
	internal class SamplePluginDownload : IBrowserDownload
	{
		public string DownloadFilePath
		{
			get
			{
				return string.Empty;
			}
		}

		public bool SilentDownloadEnable { set; get; }

		public SamplePluginDownload(IBrowserDownloadItem downloadItem)
		{
			this.SilentDownloadEnable = false;
		}
	}
}
