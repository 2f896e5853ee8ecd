/*
 * Keeps one process-wide browser instance id for the mileage feature and runs JavaScript in that
 * browser. MileagePluginCallback stores the id through setBrowserId when the browser context is
 * created. ExecuteJavaScript then looks up the browser control by that id and runs the script only
 * when a control is found, logging and swallowing any exception.
 */
namespace QuickBooks.AppShell.Plugins.MileagePlugin
{
    using System;
    using System.Windows;
    using BrowserCore.Interfaces;
    using ManagedCommon.Utils.Tracing;
    using QuickBooks.Browser;

    public sealed class MileageBrowserIdRepo
    {
        private static readonly object _lockObject = new object();
        /// <summary>
        /// Holds an empty string until setBrowserId is first called.
        /// </summary>
        private string _browserInstanceId = "";
        /// <summary>
        /// Marked volatile so that a thread passing the unlocked null check in Instance sees a
        /// fully constructed object.
        /// </summary>
        private static volatile MileageBrowserIdRepo _instance;

        public static MileageBrowserIdRepo Instance
        {
            get
            {
                // Double-checked locking. The outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new MileageBrowserIdRepo();
                        }
                    }
                }
                return _instance;
            }
        }

        public void setBrowserId(string browserId)
        {
            _browserInstanceId = browserId;
        }

        public string getBrowserId()
        {
            return _browserInstanceId;
        }

        public void ExecuteJavaScript(string jsScript)
        {
            try
            {
                // Skips the script when no browser control is registered under the stored id, for
                // example before the id is set or after that browser is gone.
                if (QBBrowser.Instance.GetBrowserControl(_browserInstanceId) != null)
                {
                    QBBrowser.Instance.ExecuteJavaScript(_browserInstanceId, jsScript);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Debug("Exception occured in MileageBrowserIdRepo while excuting script.Ex:" + ex.Message);
            }
        }
    }
}
