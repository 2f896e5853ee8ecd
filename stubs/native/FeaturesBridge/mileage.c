/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the Track Mileage functions of MileageProxyToQB.
 * Reads answer from [FeaturesBridge]; writes are recorded and answered from the key of the same name. */
#include "standin.h"
#include <stdio.h>

FB_STR(MileageGetUserControlError)
FB_WRITE_STR(CreateVehicle)
FB_WRITE_STR(EditVehicle)
FB_WRITE_STR(DeleteMileageRate)
FB_WRITE_STR(DeleteApprovedTrip)
FB_STR(GetClassesDataForMileage)
FB_STR(GetItemsDataForMileage)
FB_STR(GetItemsListForMileage)
FB_STR(GetVehiclesDataForMileage)
FB_STR(GetMileageRatesData)
FB_STR(GetApprovedTripsData)
FB_STR(OnIsMileageRateEditable)
FB_STR(GetMileageQBDTData)
FB_BOOL(IsMileageDataMigrationNeeded)
FB_BOOL(IsTrackMileageUsed)
FB_INT(GetFiscalBegin)

/* [FeaturesBridge] GetUserDataForMileage.<data service type> */
char *GetUserDataForMileage(int type)
{
    return si_str(FB, "GetUserDataForMileage.%d", type);
}

char *AddOrUpdateMileageRate(const char *param, int isUpdate)
{
    si_record(FB, "AddOrUpdateMileageRate", "%s %s", param, isUpdate ? "update" : "add");
    return si_str(FB, "AddOrUpdateMileageRate");
}

char *AddOrUpdateApprovedTrip(const char *param, int isUpdate)
{
    si_record(FB, "AddOrUpdateApprovedTrip", "%s %s", param, isUpdate ? "update" : "add");
    return si_str(FB, "AddOrUpdateApprovedTrip");
}

char *OnMileageRateEditableClosed(void)
{
    si_record(FB, "OnMileageRateEditableClosed", "");
    return si_str(FB, "OnMileageRateEditableClosed");
}

int SetTMFeatureFlagToDB(int isActive)
{
    si_record(FB, "SetTMFeatureFlagToDB", "%s", isActive ? "true" : "false");
    return si_bool(FB, "SetTMFeatureFlagToDB");
}

char *FetchSnapshotData(const char *beginDate, const char *endDate)
{
    return si_str(FB, "FetchSnapshotData");
}
