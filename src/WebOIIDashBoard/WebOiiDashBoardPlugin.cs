/*
 * Declares the Web OII user-management dashboard as an MDI plugin window and reads its URL, width
 * and height from a JSON context string, falling back to the same defaults that appear in the
 * attribute. The host sets Context, which parses the JSON into a dynamic object, and the property
 * getters look up keys in it through safeValue.
 */
using ManagedCommon.Utils;
using Newtonsoft.Json;
using System;

namespace QuickBooks.AppShell.Plugins.WebOIIDashBoard
{
    [AppShellPlugin("WebOIIDashBoard",
                "https://usermanagement.example/app/qbdt-usrmgmt/hello",
                "MDI", "QBDT_OII",
                WindowTitle = "Intuit Account User Management",
                Width = "750", Height = "580", MinHeight = "580", MinWidth = "750",
                BringMDIWindowToTop = "true", IsWindowResizable = "True",
                CalloutControlId = "14352",
                HapId = "article000008")]
    class WebOIIDashBoard
    {
        /// <summary>
        /// Holds the last successfully parsed context. A failed parse leaves the previous value
        /// here, and it is null until the first good parse.
        /// </summary>
        dynamic jsonContext;

        public string Url
        {
            // Uses the lowercase "url" key. A missing key or an unparsed context both yield the
            // default URL.
            get { return safeValue("url", "https://usermanagement.example/app/qbdt-usrmgmt/hello"); }
        }

        public string Width
        {
            get { return safeValue("width", "750"); }
        }

        public string Height
        {
            get { return safeValue("height", "580"); }
        }

        private string contextStr = "";
        public string Context
        {
            get { return contextStr; }
            set
            {
                // The raw string is stored before parsing, so Context returns what was set even
                // when the JSON is invalid.
                contextStr = value;
                try
                {
                    jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (Exception e)
                {
                    var hResult = e.HResult;
                    // Most likely invalid or null JSON string.
                }
            }
        }

        private string safeValue(string key, string defaultValue)
        {
            try
            {
                // A missing key returns null, so the default is used. An exception, such as
                // indexing a null context, is swallowed, and the default is returned below.
                return jsonContext[key] ?? defaultValue;
            }
            catch (Exception) { }
            return defaultValue;
        }

        private int safeValueInt(string key, int defaultValue)
        {
            try
            {
                // Relies on the dynamic value converting to int; any failure, including a missing
                // key, returns defaultValue.
                return jsonContext[key];
            }
            catch (Exception) { }
            return defaultValue;
        }
    }
}
