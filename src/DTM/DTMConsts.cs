/*
 * String constants for one plugin. Setting key names are grouped under a main base key and a bulk
 * migration base key, with a migration section key, a cloud endpoint key, status texts, ticket and
 * auth-id names, and file names. Three more classes hold window defaults for three windows. Sizes
 * and the resizable flag are strings, and the window type is written in capitals.
 */
namespace QuickBooks.AppShell.Plugins.DTM
{
    public static class DTMConsts
    {
        public const string DCEBaseKey = "DTM";
        public const string DCEURLKey = "URL";
        public const string DCEHeightKey = "Height";
        public const string DCEWidthKey = "Width";
        public const string DCEHydrationKey = "Hydration";
        public const string DCEIESUpgradeTitleDisabled = "IESUpgradeTitleDisabled";
        public const string DCEModernizationEnabledKey = "ModernisationEnabled";
        public const string DCEModernizationBackupBeanstalkKey = "BackupBeanstalk";
        public const string DCEPayrollPIIEncryptionEnabledKey = "PayrollPIIEncryptionEnabled";

        /// <summary>
        /// Keys from here through the file persistence time use the bulk migration base key in
        /// their names.
        /// </summary>
        public const string DCEBulkMigrationBaseKey = "BulkMigration";
        public const string DCEBulkMigrationDisabled = "BulkMigrationDisabled";
        public const string DCEBulkMigrationCyclicExpDisabled = "CyclicExperienceDisabled";
        public const string DCENewBulkMigrationFlowEnabled = "BulkMigrationFlowV2Enabled";
        public const string DCEBulkMigrationCrashWaitTime = "BulkMigrationCrashWaitTime";
        public const string DCEBulkMigrationFilePersistenceTime = "BulkMigrationV2FilePersistenceTime";


        public const string DCETemplateExportByTransactionTypeEnabledKey = "TemplateExportByTransactionTypeEnabled";
        public const string DCEDispatcherEnabledKey = "DispatcherEnabled";
        public const string DCEIESDispatcherEnabledKey = "DispatcherEnabledIES";
        public const string DCEBeanstalkDispatcherEnabledKey = "DispatcherEnabledBeanstalk";
        public const string DCEMigrationSectionKey = "DTMMigration";
        public const string DCEReadinessHardeningEnabledKey = "ReadinessHardeningEnabled";
        public const string DTMCloudServiceEndPointKey  = "DTM_PLUGIN";
        /// <summary>
        /// "401 Unauthorized" matches the HTTP status line text, and "FAILED" is a plain status
        /// word.
        /// </summary>
        public const string Unauthorized = "401 Unauthorized";
        public const string Failed = "FAILED";
        /// <summary>
        /// Production and E2E use separate ticket and auth-id names. The E2E ones add ".ptc" after
        /// "qbn".
        /// </summary>
        public const string ProdTicketName = "qbn.ticket";
        public const string ProdAuthIDName = "qbn.authid";
        public const string E2ETicketName = "qbn.ptc.ticket";
        public const string E2EAuthIDName = "qbn.ptc.authid";
        /// <summary>
        /// Both end with "=", so a value can be appended directly to form a key=value pair.
        /// </summary>
        public const string IamTicket = "x_intuit_ticket=";
        public const string IamAuthID = "x_intuit_authid=";
        /// <summary>
        /// File names only, without directory parts.
        /// </summary>
        public const string checksumFile = "checksum.txt";
        public const string filenameFile = "FileName.txt";
        public const string metadataFile = "Metadata.json";
        public const string payrollFile = "Payroll_data.xml";
        public const string beanstalkFile = "Beanstalk.zlib";
        public const string DCESkipHydrationForIESUpgradeKey = "SkipHydrationForIESUpgrade";
    }
    /// <summary>
    /// Window defaults: a 1200 by 900 resizable modal window.
    /// </summary>
    public static class Defaults
    {
        public const string MINWIDTH = "1200";
        public const string MINHEIGHT = "900";
        public const string TITLE = "Export to QuickBooks Online";
        public const string ISWINDOWRESIZEABLE = "true";
        public const string WINDOWTYPE = "MODAL";
    }
    /// <summary>
    /// A 792 by 664 window that cannot be resized. No window type is given here.
    /// </summary>
    public static class PreMigrationChecklistDefaults
    {
        public const string MINWIDTH = "792";
        public const string MINHEIGHT = "664";
        public const string TITLE = "Checklist of things to do";
        public const string ISWINDOWRESIZEABLE = "false";
    }

    /// <summary>
    /// A 1420 by 940 MDI window that cannot be resized.
    /// </summary>
    public static class PreMigrationDefaults
    {
        public const string MINWIDTH = "1420";
        public const string MINHEIGHT = "940";
        public const string TITLE = "Explore QuickBooks Online";
        public const string ISWINDOWRESIZEABLE = "false";
        public const string WINDOWTYPE = "MDI";
    }



}
