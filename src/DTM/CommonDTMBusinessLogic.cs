/*
 * DTMDispatch decides whether calls into the native bridge are marshalled onto a WPF control's
 * dispatcher, FEATURESBRIDGE declares the exports of FeaturesBridge.DLL, and
 * CommonDTMBusinessLogic wraps some of those exports in DTMDispatch. A call goes from a
 * CommonDTMBusinessLogic method into Run or OnUI. OnUI checks the cached kill switch in
 * IsDispatcherEnabled, then uses a resolved UserControl's Dispatcher, a fallback control, or the
 * caller's thread. Each body runs inside ExecuteWithReporting, which reports a failure and
 * rethrows it, so the wrapper methods catch and trace it. State is static and process-wide: two
 * DCE caches guarded by s_killswitchLock, one-shot report flags flipped with Interlocked, and a
 * per-method dedup set under its own lock.
 */
using System;
using QuickBooks.AppShell.Plugins.Common;


namespace QuickBooks.AppShell.Plugins.DTM
{
	/// <summary>
	/// Every member is static, so the caches and report flags live for the whole process and are
	/// shared by all callers and threads.
	/// </summary>
	internal static class DTMDispatch
	{
		/// <summary>
		/// Null until the first evaluation; after that it holds the last computed kill-switch
		/// result.
		/// </summary>
		private static bool? s_dispatcherEnabledCache = null;
		/// <summary>
		/// Access point that the cached result was computed for; stored only when readiness
		/// hardening is on, otherwise null.
		/// </summary>
		private static string s_dispatcherEnabledCacheAccessPoint = null;
		/// <summary>
		/// Guards both caches; IsDispatcherEnabled and IsReadinessHardeningEnabled take it, and the
		/// Unlocked helper assumes the caller already holds it.
		/// </summary>
		private static readonly object s_killswitchLock = new object();
		/// <summary>
		/// Once set, it is never cleared, so the first DCE read decides readiness hardening for the
		/// rest of the process.
		/// </summary>
		private static bool? s_readinessHardeningEnabledCache = null;
		/// <summary>
		/// Caller must hold s_killswitchLock, because the check-then-set of the cache is not atomic
		/// on its own.
		/// </summary>
		private static bool IsReadinessHardeningEnabledUnlocked()
		{
			if (s_readinessHardeningEnabledCache.HasValue)
			{
				return s_readinessHardeningEnabledCache.Value;
			}

			// Defaults to enabled; only an exact "0" turns it off, so a missing row, "", "false"
			// or " 0" all leave it on.
			bool result = true;
			try
			{
				string val = ConfigHelper.GetValueFromDCE(DTMConsts.DCEMigrationSectionKey, DTMConsts.DCEReadinessHardeningEnabledKey);
				if (!string.IsNullOrEmpty(val) && val == "0")
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				ManagedCommon.Utils.Tracing.TraceMessage.Error("DTMDispatch::IsReadinessHardeningEnabled - DCE read failed, defaulting to ENABLED. ex=" + ex.Message);
				// A failed read is cached as enabled too, so a later successful read never happens
				// in this process.
				result = true;
			}

			s_readinessHardeningEnabledCache = result;
			return result;
		}

		/// <summary>
		/// Public entry that takes the lock; IsDispatcherEnabled calls the Unlocked form because it
		/// already holds the same lock.
		/// </summary>
		public static bool IsReadinessHardeningEnabled()
		{
			lock (s_killswitchLock)
			{
				return IsReadinessHardeningEnabledUnlocked();
			}
		}

		// Internal helper for Splunk reporting. All failures are suppressed.
		// Production category "DTM_DISPATCHER"; subCategory must be one of:
		// KILLSWITCH_OFF, DCE_READ_FAILED, RESOLVE_EXCEPTION,
		// UNRESOLVED_DISPATCHER, BODY_EXCEPTION.
		private const string SplunkCategory = "DTM_DISPATCHER";
		/// <summary>
		/// Used as the source when TrySplunk gets a null or empty method name.
		/// </summary>
		private const string SplunkSourceDefault = "DTMDispatch";
		private const string SubCatKillswitchOff = "KILLSWITCH_OFF";
		private const string SubCatDceReadFailed = "DCE_READ_FAILED";
		private const string SubCatResolveException = "RESOLVE_EXCEPTION";
		private const string SubCatUnresolvedDispatcher = "UNRESOLVED_DISPATCHER";
		private const string SubCatBodyException = "BODY_EXCEPTION";

		/// <summary>
		/// Reporting must never break the caller, so every failure is caught; the trace fallback is
		/// itself wrapped, and a failure there is dropped silently.
		/// </summary>
		private static void TrySplunk(string subCategory, string method, string detail)
		{
			try
			{
				string src = string.IsNullOrEmpty(method) ? SplunkSourceDefault : method;
				// Null detail becomes an empty string so the tracking call never receives null.
				ManagedCommon.Utils.Helper.TrackingToSplunkAndDataLake(SplunkCategory, subCategory, src, detail ?? string.Empty);
			}
			catch (Exception ex)
			{
				try { ManagedCommon.Utils.Tracing.TraceMessage.Error("DTMDispatch::TrySplunk failed subCat=" + subCategory + " method=" + method + " ex=" + ex.Message); }
				catch { }
			}
		}

		// (1) DCE read failure -> one-shot
		private static int s_dceReadFailureReported = 0;
		// (2) killswitch OFF -> one-shot
		private static int s_killswitchOffReported = 0;
		// (5) Resolve exception -> one-shot
		private static int s_resolveExceptionReported = 0;
		// (3) per-method UNRESOLVED_DISPATCHER -> dedup once per method
		private static readonly System.Collections.Generic.HashSet<string> s_unresolvedReported = new System.Collections.Generic.HashSet<string>();
		/// <summary>
		/// Guards s_unresolvedReported, because a HashSet is not safe for concurrent Add and
		/// Contains.
		/// </summary>
		private static readonly object s_unresolvedReportedLock = new object();

		/// <summary>
		/// Wraps every body run by this class; codePath records which route ran it, for example
		/// "dispatcher_invoke" or "unresolved_inline", so a report shows where the failure
		/// happened.
		/// </summary>
		private static void ExecuteWithReporting(string method, string codePath, Action body)
		{
			try
			{
				body();
			}
			catch (Exception ex)
			{
				// (4) body exception -> log and rethrow
				TrySplunk(SubCatBodyException, method, "path=" + codePath + " ex=" + ex.GetType().Name + " msg=" + (ex.Message ?? string.Empty));
				// The bare throw keeps the original stack; inside Dispatcher.Invoke the exception
				// comes back out of Invoke on the calling thread, where the wrappers below catch
				// it.
				throw;
			}
		}

		/// <summary>
		/// Runtime kill-switch. Cached after first read.
		/// Reads DCE Settings table Settings_Id='DTM', Key='DispatcherEnabled'.
		/// ON  (missing row OR value != '0') -> dispatcher marshaling is active.
		/// OFF (value == '0') -> disabled unless the access-point specific override is '1'.
		/// </summary>
		public static bool IsDispatcherEnabled()
		{
			// The whole evaluation, including DCE reads and tracing, runs under the lock, so
			// concurrent first callers wait and see one consistent cached value.
			lock (s_killswitchLock)
			{
				// Read first because it decides whether the cache is keyed by access point.
				bool readinessHardeningEnabled = IsReadinessHardeningEnabledUnlocked();

				// Capture the current access point for cache invalidation.
				string currentAccessPoint = DTMInstance.AccessPoint ?? string.Empty;

				// If we have a cached result, check if we need to invalidate it.
				// Cache invalidation: when readinessHardeningEnabled is true AND cached access point differs from current.
				if (s_dispatcherEnabledCache.HasValue)
				{
					if (!readinessHardeningEnabled)
					{
						// With hardening off, the first result is reused forever, whatever access
						// point is current later.
						return s_dispatcherEnabledCache.Value;
					}
					// Ordinal and case-sensitive, so "Menu" and "MENU" count as different access
					// points and force a re-evaluation.
					if (string.Equals(s_dispatcherEnabledCacheAccessPoint, currentAccessPoint, System.StringComparison.Ordinal))
					{
						return s_dispatcherEnabledCache.Value;
					}
					// Access point changed — invalidate the cache and re-evaluate.
				}

				// Starts enabled; only an exact "0" from DispatcherEnabled can turn it off, and
				// only an exact "1" from an override turns it back on.
				bool result = true;
				try
				{
					string val = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEDispatcherEnabledKey);
					if (!string.IsNullOrEmpty(val) && val == "0")
					{
						result = false;
						ManagedCommon.Utils.Tracing.TraceMessage.Error("DTMDispatch::IsDispatcherEnabled - DCE killswitch DTM/DispatcherEnabled is '0'. Falling back to legacy un-marshalled bridge behavior.");
						// CompareExchange returns 0 only to the first caller that flips the flag,
						// so the OFF report is sent once per process even when the access point
						// changes and this branch runs again.
						if (System.Threading.Interlocked.CompareExchange(ref s_killswitchOffReported, 1, 0) == 0)
						{
							TrySplunk(SubCatKillswitchOff, SplunkSourceDefault, "dceKey=DTM/DispatcherEnabled value=" + val);
						}

						// Reached only when DispatcherEnabled is "0"; the override key chosen
						// depends on the access point and on the hardening flag.
						if (readinessHardeningEnabled)
						{
							// If access point starts with "IESUpgrade" (case-insensitive), key off DispatcherEnabledIES.
							if (!string.IsNullOrEmpty(currentAccessPoint) && currentAccessPoint.StartsWith("IESUpgrade", System.StringComparison.OrdinalIgnoreCase))
							{
								// Example: the access point "iesupgrade_x" matches this
								// case-insensitive prefix, so a DispatcherEnabledIES value of "1"
								// returns true, and any other value leaves false.
								string val3 = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEIESDispatcherEnabledKey);
								if (!string.IsNullOrEmpty(val3) && val3 == "1")
								{
									result = true;
								}
							}
							// Otherwise, key off DispatcherEnabledBeanstalk.
							else
							{
								// With hardening on, any other access point, including an empty
								// one, reads the Beanstalk override.
								string val2 = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEBeanstalkDispatcherEnabledKey);
								if (!string.IsNullOrEmpty(val2) && val2 == "1")
								{
									result = true;
								}
							}
						}
						else
						{
							// PREVIOUS-BEHAVIOR ACCESS-POINT PATH (ReadinessHardeningEnabled = OFF).
							string val2;
							// With hardening off, the mapping differs: only the exact "SHORTCUT"
							// or "MENU" reads the Beanstalk key, and everything else, empty
							// included, reads the IES key.
							if (!string.IsNullOrEmpty(currentAccessPoint) && (currentAccessPoint == "SHORTCUT" || currentAccessPoint == "MENU"))
							{
								val2 = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEBeanstalkDispatcherEnabledKey);
								if (!string.IsNullOrEmpty(val2) && val2 == "1")
								{
									result = true;
								}
							}
							else
							{
								val2 = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEIESDispatcherEnabledKey);
								if (!string.IsNullOrEmpty(val2) && val2 == "1")
								{
									result = true;
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					ManagedCommon.Utils.Tracing.TraceMessage.Error("DTMDispatch::IsDispatcherEnabled - DCE read failed, defaulting to ENABLED. ex=" + ex.Message);
					// The read-failure report is one-shot per process, but the error trace above
					// is written on every failed evaluation.
					if (System.Threading.Interlocked.CompareExchange(ref s_dceReadFailureReported, 1, 0) == 0)
					{
						TrySplunk(SubCatDceReadFailed, SplunkSourceDefault, "ex=" + ex.GetType().Name + " msg=" + (ex.Message ?? string.Empty));
					}
				}

				// The result is cached even after an exception, so a failed read is not retried
				// until the access point changes under hardening.
				s_dispatcherEnabledCache = result;
				// A null stored access point never matters when hardening is off, because the
				// early return above skips the comparison.
				s_dispatcherEnabledCacheAccessPoint = readinessHardeningEnabled ? currentAccessPoint : null;
				return result;
			}
		}

		/// <summary>
		/// Resolve the dispatch target UserControl. Prefers the active browser instance.
		/// </summary>
		public static System.Windows.Controls.UserControl Resolve(string browserInstanceId)
		{
			// Returns null for a null or empty id without calling the browser; the caller then
			// gets OnUI's fallback handling.
			try
			{
				if (!string.IsNullOrEmpty(browserInstanceId))
				{
					return QuickBooks.Browser.QBBrowser.Instance.GetBrowserControl(browserInstanceId);
				}
			}
			catch (Exception ex)
			{
				ManagedCommon.Utils.Tracing.TraceMessage.Error("DTMDispatch::Resolve failed for browserInstanceId='" + browserInstanceId + "' ex=" + ex.Message);
				// Only the first resolve exception in the process is reported; later ones are only
				// traced.
				if (System.Threading.Interlocked.CompareExchange(ref s_resolveExceptionReported, 1, 0) == 0)
				{
					TrySplunk(SubCatResolveException, SplunkSourceDefault, "ex=" + ex.GetType().Name + " msg=" + (ex.Message ?? string.Empty));
				}
			}
			return null;
		}

		/// <summary>
		/// Resolve the currently active DTM UserControl.
		/// Readiness hardening fallback resolver.
		/// </summary>
		private static System.Windows.Controls.UserControl ResolveActiveDtmControl()
		{
			// Uses the browser id held in DTMPluginCallback instead of one passed by the caller;
			// errors are traced but never reported, and give null.
			try
			{
				string activeBrowserId = DTMPluginCallback.browserInstanceId;
				if (!string.IsNullOrEmpty(activeBrowserId))
				{
					return QuickBooks.Browser.QBBrowser.Instance.GetBrowserControl(activeBrowserId);
				}
			}
			catch (Exception ex)
			{
				ManagedCommon.Utils.Tracing.TraceMessage.Error("DTMDispatch::ResolveActiveDtmControl failed ex=" + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Marshal a body onto the UserControl's UI dispatcher (sync WPF).
		/// When the killswitch is OFF, runs inline (legacy bridge behavior).
		/// When uc is null but the killswitch is ON, attempts readiness-hardening fallback.
		/// </summary>
		public static void OnUI(System.Windows.Controls.UserControl uc, string method, Action body)
		{
			// A null body is a silent no-op, with no report and no kill-switch read.
			if (body == null) return;
			// The kill switch is checked before uc is used, so with the switch off even a valid
			// control is ignored and the body runs on the caller's thread.
			if (!IsDispatcherEnabled())
			{
				ExecuteWithReporting(method, "killswitch_off_inline", body);
				return;
			}

			if (uc != null)
			{
				// On the dispatcher's own thread the body runs directly, so it is labelled
				// "dispatcher_sync" rather than going through Invoke.
				if (uc.Dispatcher.CheckAccess())
				{
					ExecuteWithReporting(method, "dispatcher_sync", body);
				}
				else
				{
					// Invoke blocks until the body finishes, which lets Run read its captured
					// result as soon as OnUI returns.
					uc.Dispatcher.Invoke(new Action(() => ExecuteWithReporting(method, "dispatcher_invoke", body)));
				}
				return;
			}

			// uc is null - attempt readiness-hardening fallback if enabled.
			bool readinessHardeningEnabled = IsReadinessHardeningEnabled();
			// Readiness hardening is read again here under the lock; the value is already cached,
			// so no new DCE read occurs.
			if (readinessHardeningEnabled)
			{
				System.Windows.Controls.UserControl activeUc = ResolveActiveDtmControl();
				if (activeUc != null)
				{
					if (activeUc.Dispatcher.CheckAccess())
					{
						ExecuteWithReporting(method, "dispatcher_sync_fallback", body);
					}
					else
					{
						activeUc.Dispatcher.Invoke(new Action(() => ExecuteWithReporting(method, "dispatcher_invoke_fallback", body)));
					}
					return;
				}
			}

			// Resolver still returned null - genuinely unresolved.
			ManagedCommon.Utils.Tracing.TraceMessage.Error("DTMDispatch::WARN unresolved dispatcher; running on caller thread (RACE RISK) method=" + method + " tid=" + System.Threading.Thread.CurrentThread.ManagedThreadId);
			// The decision is made inside the lock, but TrySplunk runs after the lock is released,
			// so slow reporting does not hold up other threads.
			bool shouldReport = false;
			lock (s_unresolvedReportedLock)
			{
				// A null method is recorded as the empty string, so every null-method call shares
				// one report.
				if (!s_unresolvedReported.Contains(method ?? string.Empty))
				{
					s_unresolvedReported.Add(method ?? string.Empty);
					shouldReport = true;
				}
			}
			if (shouldReport)
			{
				// Sent at most once per distinct method name; the set grows by one entry for each
				// new name.
				TrySplunk(SubCatUnresolvedDispatcher, method, "tid=" + System.Threading.Thread.CurrentThread.ManagedThreadId + " killswitchEnabled=true");
			}
			ExecuteWithReporting(method, "unresolved_inline", body);
		}

		/// <summary>
		/// Run a body that returns a value, marshaled onto the UI thread.
		/// </summary>
		public static T Run<T>(string browserInstanceId, string method, System.Func<T> body)
		{
			// A null body gives default(T) without running anything.
			if (body == null) return default(T);
		// With the switch off, Resolve is skipped entirely; OnUI would check the switch again, so
		// this path avoids a second lock round trip and the browser lookup.
		if (!IsDispatcherEnabled())
		{
			T fastResult = default(T);
			// The lambda writes into the local, and since the body runs synchronously the value is
			// set when ExecuteWithReporting returns; if the body throws, the exception propagates
			// instead.
			ExecuteWithReporting(method, "killswitch_off_inline_run", () => fastResult = body());
			return fastResult;
		}

			T result = default(T);
			// Resolve runs first, so a bad id gives a null control and OnUI's fallback; result is
			// set either on the UI thread via Invoke or inline, and in both cases before OnUI
			// returns.
			OnUI(Resolve(browserInstanceId), method, () => result = body());
			return result;
		}

		/// <summary>
		/// Run a body that returns a value directly on the caller thread.
		/// </summary>
		public static T RunDirect<T>(string browserInstanceId, string method, System.Func<T> body)
		{
			// Ignores the kill switch and the dispatcher; it only adds exception reporting,
			// labelled "direct_com".
			if (body == null) return default(T);
			T result = default(T);
			ExecuteWithReporting(method, "direct_com", () => result = body());
			return result;
		}

		/// <summary>
		/// Run a body that returns nothing directly on the caller thread.
		/// </summary>
		public static void RunDirectAction(string browserInstanceId, string method, System.Action body)
		{
			if (body == null) return;
			// Like RunDirect, it runs on the calling thread whatever the kill switch says.
			ExecuteWithReporting(method, "direct_com", body);
		}
	}

	/// <summary>
	/// Native entry points exported by FeaturesBridge.DLL
	/// </summary>
	internal class FEATURESBRIDGE
	{
		// Import function from the DLL
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetQBValue")]
		public static extern string GetQBValue(string varReqd, string url);

		/// <summary>
		/// Entries without a CallingConvention use the DllImport default (Winapi); those marked
		/// Cdecl must match how the native export was built.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetFactsValue")]
		public static extern string GetFactsValue(string varReqd);

		/// <summary>
		/// The optional isEncrypted is a C# default, so callers that omit it pass 0 across the
		/// boundary.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetPayRollData")]
		public static extern string GetPayRollData(string yearReqd, int isEncrypted = 0);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMExportPayRollData")]
		public static extern string BMExportPayRollData(string yearReqd, int isEncrypted = 0);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMExportMetadata")]
		public static extern string BMExportMetadata(string metadata);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMExportAccountingData")]
		public static extern string BMExportAccountingData();

		/// <summary>
		/// A bool return without MarshalAs is marshalled as a 4-byte Win32 BOOL.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "IsAdminUser")]
		public static extern bool IsAdminUser();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "UploadQBDataToQBO")]
		public static extern string UploadQBDataToQBO(string url, string parts, string tkt, string id);

		/// <summary>
		/// The native side writes a pointer into companyGuid; the managed caller must turn that
		/// IntPtr into a string itself.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetCompanyGuid", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern void GetCompanyGuid(ref IntPtr companyGuid);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "DeleteString", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern bool DeleteString(IntPtr ptrString);


		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "IsStandAloneToolEnabled")]
		public static extern bool IsStandAloneToolEnabled();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "IsSATMigrationPending")]
		public static extern bool IsSATMigrationPending();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetConnectedAppsData")]
		public static extern string GetConnectedAppsData();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetIndustryName", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern string GetIndustryName();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetCompanyType", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern string GetCompanyType();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetEncryptedKeyList", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern string GetEncryptedKeyList();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "UpdateUploadStatusToQBDT", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern void UpdateUploadStatusToQBDT(int status);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMOpenFileSaveDialog")]
		public static extern string BMOpenFileSaveDialog();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMGetExportFolderPath")]
		public static extern string BMGetExportFolderPath(Boolean createFolderIfAbsent = false);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMCleanUpExportFolder")]
		public static extern void BMCleanUpExportFolder();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMInitializeEncryptionKeys")]
		public static extern Boolean BMInitializeEncryptionKeys();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMEncryptData")]
		public static extern string BMEncryptData(string toBeEncrypted);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMGetCyclicExpId")]
		public static extern string BMGetCyclicExpId();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMSetCyclicExpId")]
		public static extern Boolean BMSetCyclicExpId(string cyclicExpId);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMIsExtAccountant")]
		public static extern Boolean BMIsExtAccountant();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMIsSecAdmin")]
		public static extern Boolean BMIsSecAdmin();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMGetUserPermissionSet")]
		public static extern string BMGetUserPermissionSet();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMIsDTMEncryptionEnabled")]
		public static extern Boolean BMIsDTMEncryptionEnabled();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMDidEncryptionFailForAnyField")]
		public static extern Boolean BMDidEncryptionFailForAnyField();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMGetCompanyFileName")]
		public static extern void BMGetCompanyFileName(ref IntPtr companyFileName);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "SetBatchMigrationV2ExpId")]
		public static extern void SetBatchMigrationV2ExpId(string value);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetBatchMigrationV2ExpId")]
		public static extern string GetBatchMigrationV2ExpId();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetBatchMigrationV2InProgress")]
		public static extern Boolean GetBatchMigrationV2InProgress();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetPreMigrationReadinessJson")]
		public static extern string GetPreMigrationReadinessJson(string preMigrationVersion, string skipTaskIds);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetPreMigrationTaskDataJson")]
		public static extern string GetPreMigrationTaskDataJson(int taskId, string cutOffDate);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetPreMigrationCompletedTaskDataJson")]
		public static extern string GetPreMigrationCompletedTaskDataJson(int taskId);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GoToActionTab")]
		public static extern Boolean GoToActionTab(int taskId);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "PerformFixAction")]
		public static extern string PerformFixAction(int taskId, string fixData);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "PerformFullPreMigrationFix")]
		public static extern Boolean PerformFullPreMigrationFix(int type);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "ExportAllFixDataToXlsx")]
		public static extern string ExportAllFixDataToXlsx();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "MarkPreMigrationTask")]
		public static extern Boolean MarkPreMigrationTask(int taskId, Boolean isDone);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "IsPreMigrationTaskMarkedDone")]
		public static extern Boolean IsPreMigrationTaskMarkedDone(int taskId);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetAdditionalInfo")]
		public static extern string GetAdditionalInfo(int taskId);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetAttachDocumentFolderPath")]
		public static extern void GetAttachDocumentFolderPath(ref IntPtr attachmentFolderPath);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "tangoVersionInstalledInPC")]
		public static extern string tangoVersionInstalledInPC();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "incrementR4IESSBLandedPageDisplayed")]
		public static extern Boolean incrementR4IESSBLandedPageDisplayed();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "getR4IESSBLandedPageCount")]
		public static extern int getR4IESSBLandedPageCount();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "GetSandboxMigrationInProgress")]
		public static extern Boolean GetSandboxMigrationInProgress();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "SetSandboxMigrationInProgress")]
		public static extern void SetSandboxMigrationInProgress(Boolean value);

		/// <summary>
		/// The caller provides a StringBuilder whose capacity must be at least length, because the
		/// native side writes ANSI (LPStr) characters into it.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "OpenFileDialog")]
		public static extern int OpenFileDialog([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] System.Text.StringBuilder filePath, int length);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "ExportEmployeeDataToExcel")]
		public static extern string ExportEmployeeDataToExcel();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "ImportEmployeeDataToDB")]
		public static extern string ImportEmployeeDataToDB(bool continue_flag);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "ExportRecentCompanyFilesList")]
		public static extern string ExportRecentCompanyFilesList();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "ExportHomeCurrencyDetails")]
		public static extern string ExportHomeCurrencyDetails();

		/// <summary>
		/// The folder path comes back through the ref IntPtr, and the Boolean return reports
		/// success.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMExportTemplateFolder")]
		public static extern Boolean BMExportTemplateFolder(ref IntPtr templateFolderPath);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMExportTemplateFolderByTransactionType")]
		public static extern Boolean BMExportTemplateFolderByTransactionType(ref IntPtr templateFolderPath, Boolean bExportAttr);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMDeleteExportTemplateFolder")]
		public static extern Boolean BMDeleteExportTemplateFolder();

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMGetTemplateDetailsByTransactionType")]
		public static extern Boolean BMGetTemplateDetailsByTransactionType(ref IntPtr templateDetailsJson);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMGetTemplateCountsByTransactionType")]
		public static extern Boolean BMGetTemplateCountsByTransactionType(ref IntPtr templateCountJson);

		[System.Runtime.InteropServices.DllImport("FeaturesBridge.DLL", EntryPoint = "BMGetTemplateImageFolderPath")]
		public static extern void BMGetTemplateImageFolderPath(ref IntPtr templateImageFolder);
	}

	/// <summary>
	/// Each bridge wrapper catches and traces its own exceptions, so callers receive a value or
	/// nothing and never an exception.
	/// </summary>
	internal class CommonDTMBusinessLogic : CommonBusinessLogic
	{
		/// <summary>
		/// Gets the pre migration version to be used for migrating
		/// Returns "V4" as the default version for DTM migration.
		/// </summary>
		/// <returns>Pre migration version string</returns>
		public string getPreMigrationVersion()
		{
			// Constant "V4"; there is no configuration lookup.
			return "V4";
		}

		// Call FEATURESBRIDGE to export the data.
		public string getQBValue(string varReqd, string browserInstanceId = "")
		{
			// Stays "" if Run throws, because the assignment below never completes.
			string ret = "";
			try
			{
				// DTMInstance.URL is read inside the lambda, so it takes the value current when
				// the body runs, which may be on the UI thread.
				ret = DTMDispatch.Run(browserInstanceId, "getQBValue", () => FEATURESBRIDGE.GetQBValue(varReqd, DTMInstance.URL));
			}
			catch (Exception ex)
			{
				ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=getQBValue, Severe_Error=False, varReqd=" + varReqd + ", Error_Message=CommonDTMBusinessLogic::GetQBValue caught exception :" + ex.Message);
			}
			// A null string from the native call is turned into "", so callers never see null.
			return ret ?? "";
		}

		public void executeQbCmd(string url, string browserInstanceId = "")
		{
			// Resolve is evaluated before OnUI checks the kill switch, so the browser lookup
			// happens even when the switch is off; the second argument to ExecQBCommand here is
			// true.
			try { DTMDispatch.OnUI(DTMDispatch.Resolve(browserInstanceId), "executeQbCmd", () => new ManagedCommon.Utils.ProxyToQb().ExecQBCommand(url, true)); }
			catch (Exception exception)
			{
				ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=executeQbCmd, Severe_Error=False, Error_Message=CommonDTMBusinessLogic::executeQbCmd caught exception :" + exception.Message);
			}
		}

		/// <summary>
		/// Same as executeQbCmd but passes false as the second argument of ExecQBCommand.
		/// </summary>
		public void executeDelayedQbCmd(string url, string browserInstanceId = "")
		{
			// Same routing as executeQbCmd; only the method label and the false argument to
			// ExecQBCommand differ, and exceptions are traced here, not rethrown.
			try { DTMDispatch.OnUI(DTMDispatch.Resolve(browserInstanceId), "executeDelayedQbCmd", () => new ManagedCommon.Utils.ProxyToQb().ExecQBCommand(url, false)); }
			catch (Exception exception)
			{
				ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=executeDelayedQbCmd, Severe_Error=False, Error_Message=CommonDTMBusinessLogic::executeDelayedQbCmd caught exception :" + exception.Message);
			}
		}
	}
}
