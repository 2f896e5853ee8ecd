/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the receipt-capture (Snap and Store) functions of
 * SNSProxyToNativeMethods. Reads answer from [FeaturesBridge]; writes are recorded and answered from the key of the
 * same name. Offering grants are refused unless a test grants the offering (StandInGrant, see FeaturesBridgeGrants). */
#include "standin.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

FB_STR(SNSGetUserControlError)
FB_STR(SNSGetClosingDate)
FB_STR(SNSGetInitData)
FB_STR(SNSGetClassesData)
FB_STR(SNSGetMatchingTxns)
FB_STR(SNSGetMatchingTxnsForBatch)
FB_WRITE_STR(SNSAttachDocToTxn)
FB_WRITE_STR(SNSCreateNewTxn)
FB_WRITE_STR(SNSOpenTxn)

/* [FeaturesBridge] SNSGetUserData.<name type> */
char *SNSGetUserData(int nameType)
{
    return si_str(FB, "SNSGetUserData.%d", nameType);
}

/* [FeaturesBridge] SNSGetAccountsData.<account type> */
char *SNSGetAccountsData(int accountType)
{
    return si_str(FB, "SNSGetAccountsData.%d", accountType);
}

int SetSNSFeatureFlagToDB(int isActive, int snsFeature)
{
    si_record(FB, "SetSNSFeatureFlagToDB", "%d %s", snsFeature, isActive ? "true" : "false");
    return si_bool(FB, "SetSNSFeatureFlagToDB");
}

/* [FeaturesBridge] IsSNSFeatureUsed.<feature> */
int IsSNSFeatureUsed(int snsFeature)
{
    return si_bool(FB, "IsSNSFeatureUsed.%d", snsFeature);
}

/* The personas of the realm (a BStr); true when there are any. */
int GetPersonasOfRealm(uint16_t **retPersonas)
{
    char *v = si_str(FB, "GetPersonasOfRealm");
    int found = v[0] != '\0';
    *retPersonas = si_bstr(v);
    free(v);
    return found;
}

/* What tests granted ("offering:<id>") and the offering grants created from them: kept in memory only. */
#define MAX_GRANTS 64
static char *grants[MAX_GRANTS];
static int grantCount;

static int StandInGranted(const char *name)
{
    for (int i = 0; i < grantCount; i++)
        if (strcmp(grants[i], name) == 0)
            return 1;
    return 0;
}

void StandInGrant(const char *name)
{
    if (name && grantCount < MAX_GRANTS && !StandInGranted(name))
        grants[grantCount++] = strdup(name);
}

void StandInRevokeGrants(void)
{
    while (grantCount > 0)
        free(grants[--grantCount]);
}

/* OfferingGrantIDStatus: 1 created, 2 exists; 0 refused (no test granted the offering). */
int CreateGrantforOffering(const char *realmId, const char *iamUserId, const char *offeringId)
{
    char granted[512], created[512];
    si_record(FB, "CreateGrantforOffering", "%s %s %s", realmId ? realmId : "", iamUserId ? iamUserId : "",
              offeringId ? offeringId : "");
    snprintf(granted, sizeof granted, "offering:%s", offeringId ? offeringId : "");
    snprintf(created, sizeof created, "created:%s:%s:%s", realmId ? realmId : "", iamUserId ? iamUserId : "",
             offeringId ? offeringId : "");
    if (!StandInGranted(granted))
        return 0;
    if (StandInGranted(created))
        return 2;
    StandInGrant(created);
    return 1;
}
