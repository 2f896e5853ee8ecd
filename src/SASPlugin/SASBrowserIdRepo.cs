/*
 * Holds one process-wide browser id and runs JavaScript in the browser it names. Both plugin
 * callbacks write to it, so the id of the most recently created context wins.
 */
using BrowserCore.Interfaces;
using ManagedCommon.Utils.Tracing;
using System;

namespace QuickBooks.AppShell.Plugins.SASPlugin
{
    public sealed class SASBrowserIdRepo
    {
        public SASBrowserIdRepo() { }
        private static readonly object _lockObject = new object();

        /// <summary>
        /// volatile together with the lock in Instance gives double-checked creation, so concurrent
        /// first reads share one object. The constructor is public, so other instances, each with
        /// its own empty id, can still be made.
        /// </summary>
        private static volatile SASBrowserIdRepo _instance;
        public static SASBrowserIdRepo Instance
        {
            get
            {

                if (_instance == null)
                {
                    lock (_lockObject)
                    {

                        if (_instance == null)
                        {
                            _instance = new SASBrowserIdRepo();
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
        /// <summary>
        /// Does nothing until an id is set and a browser control exists for it. Any exception is
        /// logged at debug level and swallowed.
        /// </summary>
        public void ExecuteJavaScript(string jsScript)
        {
            try
            {
                if (QuickBooks.Browser.QBBrowser.Instance.GetBrowserControl(_browserInstanceId) != null)
                {
                    QuickBooks.Browser.QBBrowser.Instance.ExecuteJavaScript(_browserInstanceId, jsScript);
                }
            }
            catch (Exception Ex)
            {
                TraceMessage.Debug("Exception occured in SASBrowserIdRepo while excuting script.Ex:" + Ex.Message);
            }
        }

        private string _browserInstanceId = "";
    }
}
