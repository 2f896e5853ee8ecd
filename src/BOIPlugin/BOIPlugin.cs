/*
 * Describes the BOI report window through the plugin attribute and computes three values from host
 * configuration: the page URL, a pre-ROA v3 flag as the string "true" or "false", and a help id.
 * The URL comes from the QBEnvironment base-URL lookup first, then from a DCE key, and otherwise
 * from a fixed address. The help id comes from ConfigEngine, with BOIDefaults.HAP_ID as the
 * fallback. Each getter reads configuration again on every access, because nothing here stores the
 * result.
 */
using ManagedCommon.QBEnvironment;
using ManagedCommon.Utils.Tracing;
using ManagedConfigEngine;
using QuickBooks.AppShell.Plugins.Common;
using System;

namespace QuickBooks.AppShell.Plugins.BOIPlugin
{
  [AppShellPlugin("BOIPlugin", EntryUri: "https://boi.example/company-ui/boirc", HostType: "MDI", Auth: "QBDT_OII",
        AuthRealmRequired = "true",
        AuthMMACARoleCheckRequired = "true",
        WindowTitle = "Beneficial Ownership Information Report",
        Width = "1024", Height = "768", MinWidth = "1024", MinHeight = "768", BringMDIWindowToTop = "true",
        IsWindowResizable = "True",
        HapId = "",
        EnableFileDownload = "True")]
  class BOIPlugin
  {

    public string Url
    {
      get
      {
        return GetBOIPluginURL();
      }
    }

    /// <summary>
    /// Fetch the pre-ROA v3 flag from Host's config
    /// </summary>
    public string IsPreROAV3Enabled
    {
      get
      {
        return getIsPreROAV3Enabled();
      }
    }
  
    /// <summary>
    /// Fetches the pre-ROA v3 flag value from config
    /// </summary>
    /// <returns></returns>
    public string getIsPreROAV3Enabled()
    {
      string pfillEnabled = ConfigHelper.GetValueFromDCE(BOIConsts.DCEBaseKey, "IsPreROAV3Enabled");

      // Any value other than "0" counts as enabled, so "1" or "yes" both give "true". A missing or
      // empty value gives "false".
      if (!String.IsNullOrEmpty(pfillEnabled))
      {
        if (String.Equals(pfillEnabled, "0"))
        {
          return "false";
        }
        else
        {
          return "true";
        }
      }
      else
      {
        return "false";
      }
    }
    /// <summary>
    /// Fetches the BOI plugin url from hosts Config
    /// </summary>
    /// <returns></returns>
    private string GetBOIPluginURL()
    {
      try
      {
        string strBOIPluginUrl = "https://boi.example/company-ui/boirc";
        string strFetchedFromConfig = string.Empty;

        // strFetchedFromConfig stays empty if env is null or the lookup returns nothing, and that
        // empty value is what lets the DCE lookup below run.
        QBEnvironment env = QBEnvironment.CreateQBEnvironment();

        if (env != null)
        {
          strFetchedFromConfig = env.ReadBaseURLForKey(BOIConsts.BOI_CLOUD_SERVICE_ENDPOINT);

          if (!string.IsNullOrEmpty(strFetchedFromConfig))
          {
            strBOIPluginUrl = strFetchedFromConfig;
          }
        }

        // The DCE key is consulted only when the environment lookup gave nothing, so an
        // environment URL takes precedence over DCE.
        if (string.IsNullOrEmpty(strFetchedFromConfig))
        {
          strFetchedFromConfig = ConfigHelper.GetValueFromDCE(BOIConsts.DCEBaseKey, BOIConsts.DCEURLKey);

          if (!string.IsNullOrEmpty(strFetchedFromConfig))
          {
            strBOIPluginUrl = strFetchedFromConfig;
          }
        }

        return strBOIPluginUrl;
      }
      catch (Exception e)
      {
        // If any call above throws, the trace is written and the fixed default address below is
        // returned.
        TraceMessage.Error($"BOI::GetBOIPluginURL, some problem occured, will return default url!! Exception:{e.Message}");
      }

      return "https://boi.example/company-ui/boirc";
    }

    public string HapId
    {
      get
      {
        return GetHapId();
      }
    }
    private string GetHapId()
    {
      // The value starts at the default, so both an empty config value and an exception leave
      // BOIDefaults.HAP_ID in place.
      string hapValue = BOIDefaults.HAP_ID;
      try
      {
        string hapIdFetchedFromConfig = ConfigEngine.Instance.GetValue(BOIConsts.DCEBaseKey, BOIConsts.DCEHAPIDKey);

        if (!string.IsNullOrEmpty(hapIdFetchedFromConfig))
        {
          hapValue = hapIdFetchedFromConfig;
        }
      }
      catch (Exception e)
      {
        TraceMessage.Error($"BOI::GetHapId, some problem occured, will returning default HapId Exception:{e.Message}");
      }
      return hapValue;
    }
  }
}
