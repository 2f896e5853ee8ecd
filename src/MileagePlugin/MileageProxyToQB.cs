/*
 * Declares native entry points in FeaturesBridge.dll for the mileage feature, each as a static
 * extern using the cdecl calling convention. No CharSet or MarshalAs attributes are given, so
 * default P/Invoke marshalling applies. String arguments go out as ANSI, and bools cross as 4-byte
 * Win32 BOOL values. The library name is spelled both FeaturesBridge.DLL and FeaturesBridge.dll.
 * Windows file lookup ignores case, so both spellings resolve to the same module. Only the close
 * notification is called from the code here.
 */
namespace QuickBooks.AppShell.Plugins.MileagePlugin
{
    using System.Runtime.InteropServices;


    class MileageProxyToQB
    {
        /// <summary>
        /// For a string return, the default marshaller reads a native char pointer and then frees
        /// it with CoTaskMemFree. The native side must therefore allocate returned strings in a way
        /// compatible with that.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string MileageGetUserControlError();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string CreateVehicle(string param);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string EditVehicle(string param);
        /// <summary>
        /// The only entry point here taking an int, passed as a 32-bit value. Under cdecl the
        /// managed caller cleans up the stack.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetUserDataForMileage(int param);
        
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetClassesDataForMileage();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetItemsDataForMileage();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetItemsListForMileage();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetVehiclesDataForMileage();
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetMileageRatesData();
    
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string AddOrUpdateMileageRate(string param, bool isUpdate);
        
        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string OnIsMileageRateEditable();

        /// <summary>
        /// Called from MileagePluginCallback.onClose, which ignores the returned string.
        /// </summary>
        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string OnMileageRateEditableClosed();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string DeleteMileageRate(string param);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetApprovedTripsData();
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string AddOrUpdateApprovedTrip(string param, bool isUpdate);
       
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern string DeleteApprovedTrip(string param);
        
        /// <summary>
        /// Under default BOOL marshalling any nonzero native result reads as true.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsMileageDataMigrationNeeded();        
        
        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsUserVehicleViewPermission();

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsUserVehicleAllPermission();

        /// <summary>
        /// Both the bool parameter and the bool result use the default 4-byte BOOL marshalling.
        /// </summary>
        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetTMFeatureFlagToDB(bool isActive);

        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsTrackMileageUsed();

        /// <summary>
        /// Both dates cross as plain ANSI strings, and no parsing or format check happens on the
        /// managed side.
        /// </summary>
        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string FetchSnapshotData(string beginDate,string endDate);


        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetMileageQBDTData();


        /// <summary>
        /// Returns a raw 32-bit integer with no conversion on the managed side.
        /// </summary>
        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFiscalBegin();


    }
}
