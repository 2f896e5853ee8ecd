namespace QuickBooks.AppShell.Plugins.DTM
{
	/// <summary>
	/// Bulk-migration helpers shared by the DTM callback and JS objects.
	/// </summary>
	internal static class DTMStaticUtils
	{
		/// <summary>
		/// Removes the bulk-migration export folder of the company.
		/// </summary>
		public static void bmCleanUpExportFolder()
		{
			FEATURESBRIDGE.BMCleanUpExportFolder();
		}
	}
}
