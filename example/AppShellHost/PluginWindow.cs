namespace AppShellHost
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using BrowserCore.Interfaces;
    using Newtonsoft.Json;
    using QuickBooks.AppShell;

    /// <summary>One plug-in window as the AppShell opens it: the [AppShellPlugin] class of the id with its Context,
    /// a browser id, the [AppShellCallback] IBrowserCallback, and the [AppShellJSObject] objects of the id.</summary>
    public class PluginWindow
    {
        private static int browserCount;

        public static Assembly Plugins { get; } = Assembly.Load("AppShellPlugins");

        public string PluginId { get; private set; }
        public object Window { get; private set; }
        /// <summary>The window as the AppShell would open it: the attribute's values, each overridden by the class's
        /// property of the same name.</summary>
        public IDictionary<string, string> Settings { get; } = new Dictionary<string, string>();
        public string BrowserId { get; private set; }
        public IBrowserCallback Callback { get; private set; }
        public IDictionary<string, object> JSObjects { get; } = new Dictionary<string, object>();

        public static PluginWindow Open(string pluginId, string context = null)
        {
            var window = new PluginWindow { PluginId = pluginId, BrowserId = "browser-" + (++browserCount) };
            Type[] types = Plugins.GetTypes();

            Type windowType = types.FirstOrDefault(t => t.GetCustomAttributes<AppShellPluginAttribute>().Any(a => a.PluginId == pluginId));
            if (windowType != null)
            {
                window.Window = Activator.CreateInstance(windowType, true);
                PropertyInfo contextProperty = windowType.GetProperty("Context");
                if (contextProperty != null && contextProperty.CanWrite)
                {
                    contextProperty.SetValue(window.Window, context ?? string.Empty);
                }
                window.ReadSettings(windowType.GetCustomAttributes<AppShellPluginAttribute>().First(a => a.PluginId == pluginId));
            }

            // the attribute first: IsAssignableFrom loads the type's fields, and a field of a WPF type fails under Mono
            Type callbackType = types.FirstOrDefault(t => t.GetCustomAttributes<AppShellCallbackAttribute>().Any(a => a.PluginId == pluginId) &&
                typeof(IBrowserCallback).IsAssignableFrom(t));
            if (callbackType != null)
            {
                window.Callback = (IBrowserCallback)Activator.CreateInstance(callbackType, true);
                window.Callback.onBrowserContextCreated(window.BrowserId);
                string redirected = null;
                window.Callback.onBeforeNavigate(window.Settings.TryGetValue("Url", out string url) ? url : string.Empty, ref redirected);
                window.Callback.onPageLoading();
                window.Callback.onPageLoaded();
            }

            foreach (Type type in types)
            {
                foreach (AppShellJSObjectAttribute js in type.GetCustomAttributes<AppShellJSObjectAttribute>().Where(a => a.PluginId == pluginId))
                {
                    window.JSObjects[js.Name] = Activator.CreateInstance(type, true);
                }
            }

            if (window.Window == null && window.Callback == null && window.JSObjects.Count == 0)
            {
                throw new ArgumentException("No plug-in has the id " + pluginId);
            }
            return window;
        }

        private void ReadSettings(AppShellPluginAttribute attribute)
        {
            Settings["PluginId"] = attribute.PluginId;
            Settings["Url"] = attribute.EntryUri;
            Settings["WindowType"] = attribute.HostType;
            Settings["Auth"] = attribute.Auth;
            foreach (PropertyInfo named in typeof(AppShellPluginAttribute).GetProperties().Where(p => p.CanWrite))
            {
                if (named.GetValue(attribute) is string value)
                {
                    Settings[named.Name] = value;
                }
            }

            foreach (PropertyInfo own in Window.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                if (own.CanRead && own.GetIndexParameters().Length == 0 && own.Name != "Context")
                {
                    try
                    {
                        Settings[own.Name] = Convert.ToString(own.GetValue(Window), CultureInfo.InvariantCulture);
                    }
                    catch (TargetInvocationException ex)
                    {
                        Settings[own.Name] = "<" + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message + ">";
                    }
                }
            }
        }

        /// <summary>Calls a JS object's method the way the page does: by name and argument count, with text arguments
        /// converted to the parameter types.</summary>
        public object Call(string objectName, string methodName, params string[] args)
        {
            if (!JSObjects.TryGetValue(objectName, out object target))
            {
                throw new ArgumentException(PluginId + " has no JS object " + objectName);
            }

            MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new ArgumentException(objectName + " has no method " + methodName + " with " + args.Length + " arguments");
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = ConvertArgument(args[i], parameters[i].ParameterType);
            }

            try
            {
                return method.Invoke(target, values);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>A call's result as the page gets it: text as it is, objects as JSON.</summary>
        public static string Show(object result)
        {
            if (result == null || result is string || result.GetType().IsPrimitive)
            {
                return result == null ? "null" : Convert.ToString(result, CultureInfo.InvariantCulture);
            }
            return JsonConvert.SerializeObject(result);
        }

        /// <summary>Offers the window's callback a file that the page downloads; false when it refuses or has no callback.</summary>
        public bool Download(string url, out IBrowserDownload download)
        {
            download = null;
            return Callback != null && Callback.canDownload(new DownloadItem(url), out download);
        }

        public void Close()
        {
            Callback?.onClose();
        }

        private static object ConvertArgument(string text, Type type)
        {
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            return JsonConvert.DeserializeObject(text, type);
        }
    }
}
