/*
 * Runs an action synchronously on the dispatcher of the browser control registered under an
 * instance id, and silently skips it when no control is found.
 */
using System.Windows.Controls;
using System;
using QuickBooks.Browser;

namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    internal static class DispatchHelper
    {
        public static void GenericDispatcherDelegate(string browserInstanceId, Action action)
        {
            UserControl bInstance = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
            if (bInstance != null)
            {
                bInstance.Dispatcher.Invoke(action);
            }
        }
    }
}
