/*
 * Declares the FeaturesBridge.DLL entry points that the OII MFA code calls through platform
 * invoke; the class holds no state and no managed logic. Returns marked MarshalAs I1 are read as a
 * single byte, and strings marked BStr cross as COM BSTRs. Entries marked Cdecl use the C calling
 * convention, while the rest use the platform default. A missing DLL or entry point surfaces as an
 * exception at the first call, which several provider methods catch and turn into error codes.
 */
using System.Runtime.InteropServices;

/// <summary>
/// This class encapsulates  calls of FeaturesBridge for OII MFA
/// None of these calls can be used widely.
/// </summary>

namespace QuickBooks.AppShell.Plugins.Common.OIIMFA
{
    class QBProxy
    {

        [DllImport("FeaturesBridge.DLL")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool revokeTicketForUser([MarshalAs(UnmanagedType.BStr)]string ticket, [MarshalAs(UnmanagedType.BStr)] string authIdentifier);

        [DllImport("FeaturesBridge.DLL")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool isTicketSteppedUpForUser([MarshalAs(UnmanagedType.BStr)]string ticket, [MarshalAs(UnmanagedType.BStr)] string authIdentifier);

        /// <summary>
        /// A string return with no MarshalAs is taken as a native char pointer, which the
        /// marshaller copies and then frees with CoTaskMemFree.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetRealmId();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetIAMUserId();

        /// <summary>
        /// Parameters without MarshalAs use the defaults: bool crosses as a 4-byte BOOL and string
        /// as an ANSI char pointer.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool setMFAComplete(bool mfaComplete, string authIdentifier, string ticket, bool canShareDetails, int flowType, bool isTicketRevocableByCaller, string trackerId);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void trackStepUpEvents(string eventMessage);

        /// <summary>
        /// authId is a BSTR passed by ref, so the native side can replace the string;
        /// OIIMFAProvider reads it after the call.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool getAuthId([MarshalAs(UnmanagedType.BStr)] ref string authId);

        [DllImport("FeaturesBridge.DLL")]
        public static extern int getRegisteredPhoneCount();

        [DllImport("FeaturesBridge.DLL")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool isStepUpEnabled();

        [DllImport("FeaturesBridge.DLL")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool isStepUpAllowedForLoggedInOIIUser(int flowType, ref int errorCode, bool checkPhone, ref int phoneCount, ref bool unVerifiedPhoneExists, string trackerId);

        [DllImport("FeaturesBridge.DLL")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool isLoggedInUserSteppedUp();

        [DllImport("FeaturesBridge.DLL")]
        public static extern int getRealmUserCountInRoles([MarshalAs(UnmanagedType.BStr)] string  roles, ref int usersScanned, bool performCheckForMMAOrCA);

        [DllImport("FeaturesBridge.DLL")]
        public static extern int getPhoneStatus(ref bool bHasUnverifiedPhones);

        /// <summary>
        /// These two have no return MarshalAs, so bool is marshalled as a 4-byte Win32 BOOL, unlike
        /// the I1 returns above.
        /// </summary>
        [DllImport("FeaturesBridge.DLL")]
        public static extern bool IsUserMasterAdminOfRealm([MarshalAs(UnmanagedType.BStr)] ref string realmId);

        [DllImport("FeaturesBridge.DLL")]
        public static extern bool IsUserAdminOfRealm([MarshalAs(UnmanagedType.BStr)] ref string realmId);

    }

}
