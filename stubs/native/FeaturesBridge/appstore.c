/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the functions of Shipping Manager, the QB App Store
 * (Web Connector apps), the approvals workflow and product registration.
 * Reads answer from [FeaturesBridge]; writes are recorded and answered from the key of the same name. */
#include "standin.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

FB_STR(GetMMAUserIdOfRealm)
FB_STR(GetSybaseAdminName)
FB_BOOL(isOutlookAvailableAndConfigured)
FB_STR(GetCompanyFileNameAndPath)
FB_BOOL(IsOAuth2HeaderValid)
FB_STR(GetWC3MachineIdentifierFromConfigDataFile)
FB_STR(GetVendorList)
FB_STR(GetMachineID)

void WriteToDBSOFW(const char *args)
{
    si_record(FB, "WriteToDBSOFW", "%s", args ? args : "");
}

/* The company as JSON ({"CompanyInfo":{...}}), kept by the bridge: the caller reads it and does not free it. */
char *GetCompanyInfo(void)
{
    static char *info = NULL;
    free(info);
    info = si_str(FB, "GetCompanyInfo");
    return info;
}

/* A realm id among the comma-separated ids of [FeaturesBridge] <key>. */
static int realm_listed(const char *key, uint16_t **realmId)
{
    char *realm = si_from_bstr(realmId ? *realmId : NULL), *list = si_str(FB, "%s", key);
    int found = 0;
    for (char *id = strtok(list, ", "); id && *realm && !found; id = strtok(NULL, ", "))
        found = strcmp(id, realm) == 0;
    free(realm);
    free(list);
    return found;
}

/* [FeaturesBridge] IsUserMasterAdminOfRealm / IsUserPartOfRealm: the realm ids where the user is it, comma-separated. */
int IsUserMasterAdminOfRealm(uint16_t **realmId)
{
    return realm_listed("IsUserMasterAdminOfRealm", realmId);
}

int IsUserPartOfRealm(uint16_t **realmId)
{
    return realm_listed("IsUserPartOfRealm", realmId);
}

/* [FeaturesBridge] GetWC3AppsRegisteredStatusAsJson.<app ids as given> */
char *GetWC3AppsRegisteredStatusAsJson(const char *appIds)
{
    return si_str(FB, "GetWC3AppsRegisteredStatusAsJson.%s", appIds ? appIds : "");
}

/* [FeaturesBridge] IsValidTransfer.<app id>.<source machine id>=1 and GetAppName.<app id>.<source machine id>=<name> */
int IsValidTransfer(const char *appId, const char *machineId)
{
    return si_bool(FB, "IsValidTransfer.%s.%s", appId ? appId : "", machineId ? machineId : "");
}

char *GetAppName(const char *appId, const char *machineId)
{
    return si_str(FB, "GetAppName.%s.%s", appId ? appId : "", machineId ? machineId : "");
}

/* The transfer-app lock, held in memory per app id: acquiring a held lock or releasing a free one fails. */
static char *locked[64];

int AquireTransferAppLock(const char *appId, const char *machineId)
{
    si_record(FB, "AquireTransferAppLock", "%s %s", appId ? appId : "", machineId ? machineId : "");
    int free_slot = -1;
    for (int i = 0; i < 64; i++) {
        if (locked[i] && strcmp(locked[i], appId ? appId : "") == 0) return 0;
        if (!locked[i] && free_slot < 0) free_slot = i;
    }
    if (free_slot < 0) return 0;
    locked[free_slot] = strdup(appId ? appId : "");
    return 1;
}

int ReleaseTransferAppLock(const char *appId, const char *machineId)
{
    si_record(FB, "ReleaseTransferAppLock", "%s %s", appId ? appId : "", machineId ? machineId : "");
    for (int i = 0; i < 64; i++) {
        if (locked[i] && strcmp(locked[i], appId ? appId : "") == 0) {
            free(locked[i]);
            locked[i] = NULL;
            return 1;
        }
    }
    return 0;
}

int UpdateToCurrentHost(const char *appId, const char *machineId)
{
    si_record(FB, "UpdateToCurrentHost", "%s %s", appId ? appId : "", machineId ? machineId : "");
    return si_bool(FB, "UpdateToCurrentHost");
}

/* [FeaturesBridge] GetInventorySiteList.<include bins> */
char *GetInventorySiteList(int includeBins)
{
    return si_str(FB, "GetInventorySiteList.%d", includeBins);
}
