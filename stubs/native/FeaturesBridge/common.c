/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the company and user functions of CommonPluginHelper.
 * Values come from [FeaturesBridge] of the QBDT_STANDIN settings file, one key per function. */
#include "standin.h"
#include <stdlib.h>
#include <string.h>
#include <stdio.h>

FB_STR(GetRealmId)
FB_BOOL(IsAdminUser)
FB_STR(GetQBVersionAsJSON)

/* The company file's GUID, handed out as a string that the caller gives back to DeleteString. */
void GetCompanyGuid(char **companyGuid)
{
    *companyGuid = si_str(FB, "GetCompanyGuid");
}

int DeleteString(char *ptrString)
{
    free(ptrString);
    return 1;
}

/* [FeaturesBridge] GetInternalRecNumFromListIDForCOA.<listId>=<record number> */
int GetInternalRecNumFromListIDForCOA(const char *sdkListId)
{
    return si_int(FB, "GetInternalRecNumFromListIDForCOA.%s", sdkListId ? sdkListId : "");
}

/* [FeaturesBridge] GetInstalledQBVersionsAsJson (all versions) and GetInstalledQBVersionsAsJson.Major. */
void GetInstalledQBVersionsAsJson(uint16_t **installedQBVersionsJson, int onlyMajorVersions)
{
    char *v = si_str(FB, onlyMajorVersions ? "GetInstalledQBVersionsAsJson.Major" : "GetInstalledQBVersionsAsJson");
    *installedQBVersionsJson = si_bstr(v);
    free(v);
}
