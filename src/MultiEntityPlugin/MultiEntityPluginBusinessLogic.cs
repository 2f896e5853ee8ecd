/*
 * Declares the entry points into the native FeaturesBridge library and a business-logic class that
 * calls some of them and returns their results as strings. The entry points cover realms,
 * accounts, relations and transactions. Each business method that reaches native code runs the
 * call inside DispatchHelper.GenericDispatcherDelegate, and the lambda writes the result and
 * status into local variables. Those locals are read right after GenericDispatcherDelegate
 * returns, so the code relies on the delegate having run by then. The account and realm methods
 * put the native string and status into a GenericResponse and serialize it with Json.NET.
 * getLoggedInProperties returns the native string as it is, and doesTransactionIdExists serializes
 * a bare StatusCode.
 */
using System;

using ManagedCommon.Utils.Tracing;


using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Newtonsoft.Json;
using QuickBooks.AppShell;
using QuickBooks.AppShell.Plugins.Common;
using ManagedCommon.Utils;

using MultiEntity.Managed.DataModel;
using MultiEntity.Managed;

namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    /// <summary>
    /// This class is responsible for calling native code
    /// </summary>
    class FEATURESBRIDGE
    {
        #region Common Methods
        /// <summary>
        /// Cdecl is set explicitly here, but several declarations below omit CallingConvention and
        /// so use the DllImport platform default. Each attribute must match how the native export
        /// was built, or a 32-bit process gets an unbalanced stack. For string return types the
        /// marshaller builds a managed string from the pointer the native side returns.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetRealmId", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetRealmId();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetLoggedInProperties")]
        public static extern string GetLoggedInProperties();

        /// <summary>
        /// Check whether given realm is part of same domain or not
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "IsUserPartOfRealm")]
        public static extern bool IsUserPartOfRealm([MarshalAs(UnmanagedType.BStr)] ref string realmId);

        /// <summary>
        /// The account type crosses as a 16-bit short, and getAccountListByType narrows its int
        /// argument to fit. For example, 70000 wraps to 4464. The status comes back separately
        /// through retStatus, not in the returned string.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetAccountListByType")]
        public static extern string GetAccountListByType(short type, ref int retStatus);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetAllAccountList")]
        public static extern string GetAllAccountList(ref int retStatus);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetUnusedAccountList")]
        public static extern string GetUnusedAccountList(ref int retStatus);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetUnusedAccountListForRealm")]
        public static extern string GetUnusedAccountListForRealm(string realmId, ref int retStatus);

        /// <summary>
        /// The compiler fills in the bSkipRejected default at each call site, so GetRealmIdList(ref
        /// s) passes true. A bool with default marshalling crosses as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetRealmIdList")]
        public static extern string GetRealmIdList(ref int retStatus, bool bSkipRejected = true);
        #endregion


        #region Relations Methods
        /// <summary>
        /// Each account is passed twice, by name and by record number, and the result comes back as
        /// an int status code.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "CreateMERelation")]
        public static extern int CreateMERelation(
                                                    string partnerRealm, /* partner realm Id */
                                                    string partnerCompanyName, /* Partner Company name*/
                                                    int relationShipType,
                                                    int relationShipState,
                                                    string assetAccountName,
                                                    string liabilityAccntName,
                                                    int assetRecNum,
                                                    int liabilityRecNum);

        /// <summary>
        /// Errors and warnings come back through two separate ref ints, alongside the JSON string.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetAllRelationsInJSON")]
        public static extern string GetAllRelationsInJSON(ref int retStatusCode, ref int retWarningStatusCode);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetRelation")]
        public static extern string GetRelation(
                                                ref int retStatusCode,
                                                 string partnerRealm,
                                                 ref int retWarningStatusCode
                                                );

        [DllImport("FeaturesBridge.DLL", EntryPoint = "UpdateRelationState")]
        public static extern int UpdateRelationState(string partnerRealm, int relationShipState);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "UpdateRelationRealm")]
        public static extern int UpdateRelationRealm(string partnerRealm, string updatedRealm);

        /// <summary>
        /// At call sites that omit the trailing arguments, the compiler passes "" for both account
        /// names and -1 for both record numbers.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "UpdateRelationAccount")]
        public static extern int UpdateRelationAccount(  string partnerRealm,
                                                         string liabilityAccountSelected = "", 
                                                         string assetAccountSelected = "",
                                                         int liabilityAccountRecNum = -1,
                                                         int assetAccountRecNum = -1) ;

        /// <summary>
        /// forceDelete is false unless the caller passes it.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "DeleteRelation")]
        public static extern int DeleteRelation(string partnerRealm, bool forceDelete = false);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "DoesRelationExist")]
        public static extern bool DoesRelationExist(string partnerRealm);
        #endregion


        #region Transactions methods
        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetTxnListForPeriodInJSON")]
        public static extern string GetTxnListForPeriodInJSON
        (
            ref int retStatusCode,
            int period
        );

        [DllImport("FeaturesBridge.DLL", EntryPoint = "UpdateTransaction")]
        public static extern int UpdateTransaction(string partnerRealm, string requestId, int relationshipState);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetRelationLiabilityAccount")]
        public static extern string GetRelationLiabilityAccount(
            string partnerRealm,
            ref int retStatus
        );

        /// <summary>
        /// The amount crosses as a string, not a number. The native side writes the new transaction
        /// id into txnId, and the I4 attributes fix every integer here at 32 bits.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "CreateNativeTransaction", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateNativeTransaction(
            string partnerRealm, /* partner realm Id */
            string expenseAccountName, /* Expense account name */
            [MarshalAsAttribute(UnmanagedType.I4)] int expenseAccountRecNum, /* RecNum of expense account name */
            [MarshalAsAttribute(UnmanagedType.I4)] int creditAccountRecNum, /* RecNum of the liability account */
            string amountString, /* amount of payment */
            string requestId, /* unique request id */
            string toName, /* recipient name */
            [MarshalAsAttribute(UnmanagedType.I4)] int toNameRecnum, /* recipient recnum */
            short txnType, /* transaction type */
            [MarshalAsAttribute(UnmanagedType.I4)] ref int txnId        /* output : native transaction id */
        );

        /// <summary>
        /// The id is passed in the same 32-bit form that CreateNativeTransaction writes to its
        /// txnId output.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "DeleteNativeTransaction", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeleteNativeTransaction([MarshalAsAttribute(UnmanagedType.I4)] int txnId);

		[DllImport("FeaturesBridge.DLL", EntryPoint = "DoesTransactionExist")]
        public static extern bool DoesTransactionExist(string partnerRealm, string requestId);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "SybaseRelationsPersonaForUser", CallingConvention = CallingConvention.Cdecl)]
        public static extern SybaseRelationsUserPersona SybaseRelationsPersonaForUser();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "SybaseTransactionsPersonaForUser", CallingConvention = CallingConvention.Cdecl)]
        public static extern SybaseTransactionsUserPersona SybaseTransactionsPersonaForUser();

        [DllImport("FeaturesBridge.DLL", EntryPoint = "SaveRejectedTransaction", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SaveRejectedTransaction(
            string requestId, 
            short txnType,
            string partnerRealm,
            string amount,
            string txnRecipient);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetAllRejectedTransactionInJSON")]
        public static extern string GetAllRejectedTransactionInJSON(ref int retStatusCode);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "DeleteRejectedTransaction", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeleteRejectedTransaction(string requestId);

        /// <summary>
        /// The native call returns a StatusCode directly, and doesTransactionIdExists below passes
        /// it through unchanged.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "DoesTransactionIdExists", CallingConvention = CallingConvention.Cdecl)]
        public static extern StatusCode DoesTransactionIdExists([MarshalAs(UnmanagedType.I4)]int txnId);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "AcquireLockOnRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AcquireLockOnRequest(string request);

        [DllImport("FeaturesBridge.DLL", EntryPoint = "ReleaseLockOnRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseLockOnRequest(string request);

        /// <summary>
        /// This txnId is a 64-bit long, while the other transaction-id parameters in this class are
        /// 32-bit ints.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "SendTransactionsToServiceandUpdateState", CallingConvention = CallingConvention.Cdecl)]
        public static extern StatusCode SendTransactionsToServiceandUpdateState(long txnId, bool isResendFromPlugin);

        #endregion

        #region Interface Methods
        /// <summary>
        /// This returns void, so any failure shows only in retStatusCode, next to the type and
        /// state written through the other refs.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetRelationTypeAndState", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetRelationTypeAndState(ref int retStatusCode, ref int relationType, ref int relationState, string partnerRealmId) ;

        /// <summary>
        /// The success flag here comes back as a ref bool, not as the int status codes used
        /// elsewhere.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "GetMECacheRealmId", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetMECacheRealmId(ref bool retStatusCode) ;

        [DllImport("FeaturesBridge.DLL", EntryPoint = "SetMECacheRealmId", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetMECacheRealmId(string updatedRealm) ;

        [DllImport("FeaturesBridge.DLL", EntryPoint = "CreateNewAccount", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CreateNewAccount(string accountName) ;

        // Permissions
        [DllImport("FeaturesBridge.DLL", EntryPoint = "HasMEPermission", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool HasMEPermission([MarshalAs(UnmanagedType.I4)] int permissionType, [MarshalAs(UnmanagedType.I4)] int feature) ;

        #endregion

    }

	/// <summary>
	/// Every method except multiEntityPluginVersion follows the same shape: a native call inside
	/// the dispatcher delegate, wrapped in try/catch. An exception is logged through TraceMessage
	/// and turned into an error result rather than thrown to the caller.
	/// </summary>
	[AppShellJSObject("MultiEntity", PluginId = "MultiEntityPlugin")]
	class MultiEntityBusinessLogic : CommonBusinessLogic
	{
		// Common Methods

		public string getLoggedInProperties(string browserInstanceId = "", bool callOnDispatcher = false)
		{
			// The empty string is what the caller gets if the dispatcher or the native call
			// throws.
			string loggedInProps = string.Empty;
			try
			{
                // The lambda can only hand its result back through the captured loggedInProps
                // variable.
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    loggedInProps = FEATURESBRIDGE.GetLoggedInProperties();
                });
			}
			catch (Exception ex)
			{
				TraceMessage.Error("MULTIENTITY_ERROR : getLoggedInProperties caught exception :" + ex.Message);
			}
			return loggedInProps;
		}

		public string getAccountListByType(int accountType, string browserInstanceId = "", bool callOnDispatcher = true)
		{
			string respStr = string.Empty;
            // -1 is a sentinel. If the native side never writes the status, the response carries
            // (StatusCode)-1.
            int retStatus = -1;
			GenericResponse ret = new GenericResponse();
			try
			{
				DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
				{
					// Any int argument is accepted here, but the cast keeps only its low 16 bits.
					respStr = FEATURESBRIDGE.GetAccountListByType((short)accountType, ref retStatus);
				});

				// On success, Message holds the raw native string, which the client has to parse
				// again inside the outer JSON.
				ret.Message = respStr;
				// An enum cast accepts any int, so a native code with no named StatusCode member
				// still passes through as that number.
				ret.StatusCode = (StatusCode)retStatus;
			}
			catch (Exception ex)
			{
				TraceMessage.Error("MULTIENTITY_ERROR : GetAccountList caught exception :" + ex.Message);
				// A caught exception replaces whatever partial status was set, and its message
				// goes back in Message.
				ret.StatusCode = StatusCode.STATUS_UNKNOWN_ERROR;
				ret.Message = ex.Message;
			}
			// The caller always gets serialized JSON, on success and on failure alike.
			return JsonConvert.SerializeObject(ret);
		}

		public string getAllAccountList(string browserInstanceId = "", bool callOnDispatcher = true)
		{
			GenericResponse ret = new GenericResponse();
			try
			{
				// These locals live inside the try, unlike those in getAccountListByType. The
				// returned shape is the same either way.
				string respStr = string.Empty;
                int retStatus = -1;
				DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
				{
					respStr = FEATURESBRIDGE.GetAllAccountList(ref retStatus);
				});

				ret.Message = respStr;
				ret.StatusCode = (StatusCode)retStatus;
			}
			catch (Exception ex)
			{
				TraceMessage.Error("MULTIENTITY_ERROR : GetAllAccountList caught exception :" + ex.Message);
				ret.StatusCode = StatusCode.STATUS_UNKNOWN_ERROR;
				ret.Message = ex.Message;
			}
			return JsonConvert.SerializeObject(ret);
		}

		public string getUnusedAccountList(string browserInstanceId = "", bool callOnDispatcher = true)
		{
			GenericResponse ret = new GenericResponse();
			try
			{
				// The unused-account list follows the same sentinel-status and wrapping rules as
				// getAllAccountList.
				string respStr = string.Empty;
                int retStatus = -1;
				DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
				{
					respStr = FEATURESBRIDGE.GetUnusedAccountList(ref retStatus);
				});

				ret.Message = respStr;
				ret.StatusCode = (StatusCode)retStatus;
			}
			catch (Exception ex)
			{
				TraceMessage.Error("MULTIENTITY_ERROR : GetAllAccountList caught exception :" + ex.Message);
				ret.StatusCode = StatusCode.STATUS_UNKNOWN_ERROR;
				ret.Message = ex.Message;
			}
			return JsonConvert.SerializeObject(ret);
		}
		public string getUnusedAccountListForRealm(string realmId, string browserInstanceId = "", bool callOnDispatcher = true)
		{
			string respStr = string.Empty;
            int retStatus = -1;
			GenericResponse ret = new GenericResponse();
			try
			{
				DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
				{
					// realmId goes to the native side as it is, with no check on the managed side.
					respStr = FEATURESBRIDGE.GetUnusedAccountListForRealm(realmId, ref retStatus);
				});

				ret.Message = respStr;
				ret.StatusCode = (StatusCode)retStatus;
			}
			catch (Exception ex)
			{
				TraceMessage.Error("MULTIENTITY_ERROR : GetAllAccountList caught exception :" + ex.Message);
				ret.StatusCode = StatusCode.STATUS_UNKNOWN_ERROR;
				ret.Message = ex.Message;
			}
			return JsonConvert.SerializeObject(ret);
		}

		public string getRealmIdExcludeList(string browserInstanceId = "", bool callOnDispatcher = true)
		{
			GenericResponse ret = new GenericResponse();
			try
			{
				string respStr = string.Empty;
                int retStatus = -1;
				DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
				{
					// bSkipRejected is left at its default of true.
					respStr = FEATURESBRIDGE.GetRealmIdList(ref retStatus);
				});

				ret.Message = respStr;
				ret.StatusCode = (StatusCode)retStatus;
			}
			catch (Exception ex)
			{
				TraceMessage.Error("MULTIENTITY_ERROR : GetRealmIdExcludeList caught exception :" + ex.Message);
				ret.StatusCode = StatusCode.STATUS_UNKNOWN_ERROR;
				ret.Message = ex.Message;
			}
			return JsonConvert.SerializeObject(ret);
		}

        /// <summary>
        /// The id arrives as a string and is parsed before any native call. For example, "42"
        /// becomes 42. Input such as "", "abc" or "3000000000", which is beyond int range, fails
        /// TryParse and returns ERR_INVALID_INPUT without reaching the dispatcher.
        /// </summary>
        public string doesTransactionIdExists(string browserInstanceId = "", bool callOnDispatcher = true, string txnId = "")
        {
            int txnIdParse = -1;
            // STATUS_SUCCESS is only a starting value. On every path it is replaced by the parse
            // failure, the native result or the exception status.
            StatusCode ret = StatusCode.STATUS_SUCCESS;
            if(!int.TryParse(txnId, out txnIdParse))
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::doesTransactionIdExists failed to parse txn id");
                ret = StatusCode.ERR_INVALID_INPUT;
                return JsonConvert.SerializeObject(ret);
            }
            try
            {
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    // The native StatusCode is stored as it comes, with no mapping.
                    ret = FEATURESBRIDGE.DoesTransactionIdExists(txnIdParse);
                });

            }
            catch(Exception ex)
            {
                // This logs ex.ToString(), which includes the stack trace, while the other methods
                // log only ex.Message.
                TraceMessage.Error("MULTIENTITY_ERROR : doesTransactionIdexist caught exception :" + ex.ToString());
                ret = StatusCode.STATUS_UNKNOWN_ERROR;
            }

            // This result is a bare StatusCode, not a GenericResponse, so callers get no Message
            // field from this method.
            return JsonConvert.SerializeObject(ret);
        }
		/// <summary>
		/// This returns a constant and makes no dispatcher or native call, so it cannot fail.
		/// </summary>
		public string multiEntityPluginVersion()
		{
			return "2.0";
		}
	}
}
