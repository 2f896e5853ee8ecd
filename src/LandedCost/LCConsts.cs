/*
 * Constants for two operations, Setup and CalculateLandedCost. Each has its own help article id,
 * query parameter key and default height and width keys, and all of these sit under one settings
 * base key alongside a URL key and a cloud endpoint key.
 */
namespace QuickBooks.AppShell.Plugins.LandedCost
{
    public static class LCConsts
    {
        public const string Setup = "Setup";
        public const string CalculateLandedCost = "CalculateLandedCost";

        /// <summary>
        /// HelpSetup goes with Setup and HelpCalcLC with CalculateLandedCost.
        /// </summary>
        public const string HelpSetup = "article000171";
        public const string HelpCalcLC = "article000170";
        public const string DCEBaseKey = "LandedCost";
        public const string DCEURLKey = "URL";
        public const string DCESetupQueryKey = "SetupLandedCostQueryParam";
        public const string DCECalcLCQueryKey = "CalculateLandedCostQueryParam";
        public const string DCESetupHeightKey = "DefaultSetupHeight";
        public const string DCESetupWidthKey = "DefaultSetupWidth";
        public const string DCECalcLCHeightKey = "DefaultWizardHeight";
        public const string DCECalcLCWidthKey = "DefaultWizardWidth";
        public const string LCCloudServiceEndPointKey = "LANDEDCOST_PLUGIN";
    }
}
