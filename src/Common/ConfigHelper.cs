using System;
using ManagedCommon.Utils.Tracing;
using Newtonsoft.Json.Linq;
using QuickBooks.Browser.Utils;

namespace QuickBooks.AppShell.Plugins.Common
{
    /// <summary>The host's configuration, as the plug-ins read it: DCE values and QBW.INI values.</summary>
    static class ConfigHelper
    {
        public static string GetValueFromDCE(string feature, string property)
        {
            return new ProxyToQB().GetValueFromDCE(feature, property);
        }

        public static void GetValueFromINI(string section, string key, out string value)
        {
            value = string.Empty;
            new ProxyToQB().GetValueFromINI(section, key, ref value);
        }

        /// <summary>The value under subKey in the JSON object that DCE holds for section/key; empty when there is none.</summary>
        public static string GetNestedValueFromDCE(string section, string key, string subKey)
        {
            string json = GetValueFromDCE(section, key);
            try
            {
                if (!string.IsNullOrEmpty(json))
                {
                    return (string)JObject.Parse(json)[subKey] ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("ConfigHelper::GetNestedValueFromDCE, " + section + "/" + key + " is no JSON object: " + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>The INI value when it is set, else the DCE value; null when neither holds one.</summary>
        public static string GetConfigValue(string section, string key)
        {
            GetValueFromINI(section, key, out string value);
            if (string.IsNullOrEmpty(value))
            {
                value = GetValueFromDCE(section, key);
            }
            return string.IsNullOrEmpty(value) ? null : value;
        }

        public static void LogMessage(string message)
        {
            TraceMessage.Info(message);
        }
    }
}
