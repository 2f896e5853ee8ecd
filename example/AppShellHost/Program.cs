namespace AppShellHost
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>Does the AppShell's part for one plug-in:
    /// AppShellHost PluginId [--context text] [--download url] [JSObject.method [args...]]...</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: AppShellHost <PluginId> [--context <text>] [--download <url>] [<JSObjectName>.<method> [args...]]...");
                return 2;
            }

            List<string> rest = args.Skip(1).ToList();
            string context = TakeOption(rest, "--context");
            string download = TakeOption(rest, "--download");

            PluginWindow window = PluginWindow.Open(args[0], context);
            if (window.Window != null)
            {
                Console.WriteLine("Window " + window.PluginId + " (" + window.Window.GetType().FullName + ")");
                foreach (var setting in window.Settings)
                {
                    Console.WriteLine("  " + setting.Key + " = " + setting.Value);
                }
            }
            else
            {
                Console.WriteLine("Plug-in " + window.PluginId + " has no window class");
            }
            Console.WriteLine("Browser id: " + window.BrowserId);
            Console.WriteLine("Callback: " + (window.Callback == null ? "none" : window.Callback.GetType().FullName));
            Console.WriteLine("JS objects: " + string.Join(", ", window.JSObjects.Keys));

            int status = 0;
            for (int i = 0; i < rest.Count;)
            {
                string[] call = rest[i].Split(new[] { '.' }, 2);
                int end = i + 1;
                while (end < rest.Count && !IsCall(window, rest[end]))
                {
                    end++;
                }
                string[] callArgs = rest.Skip(i + 1).Take(end - i - 1).ToArray();
                Console.WriteLine(rest[i] + "(" + string.Join(", ", callArgs) + ")");
                try
                {
                    Console.WriteLine("  => " + PluginWindow.Show(window.Call(call[0], call.Length > 1 ? call[1] : string.Empty, callArgs)));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("  !! " + ex.GetType().Name + ": " + ex.Message);
                    status = 1;
                }
                i = end;
            }

            if (download != null)
            {
                bool accepted = window.Download(download, out BrowserCore.Interfaces.IBrowserDownload answer);
                Console.WriteLine("Download " + download + ": " + (accepted ? "accepted" : "refused") +
                    (answer == null ? string.Empty : ", path = " + answer.DownloadFilePath + ", silent = " + answer.SilentDownloadEnable));
            }

            window.Close();
            Console.WriteLine("Closed " + window.PluginId);
            return status;
        }

        private static string TakeOption(List<string> rest, string name)
        {
            int at = rest.IndexOf(name);
            if (at < 0 || at + 1 >= rest.Count)
            {
                return null;
            }
            string value = rest[at + 1];
            rest.RemoveRange(at, 2);
            return value;
        }

        private static bool IsCall(PluginWindow window, string token)
        {
            int dot = token.IndexOf('.');
            return dot > 0 && window.JSObjects.ContainsKey(token.Substring(0, dot));
        }
    }
}
