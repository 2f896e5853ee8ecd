/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the phone verification (OII MFA / step-up) functions of
 * QBProxy. Values come from [FeaturesBridge] of the QBDT_STANDIN settings file, one key per function. */
#include "standin.h"
#include <stdlib.h>

FB_STR(GetIAMUserId)
FB_INT(getRegisteredPhoneCount)
FB_BOOL(isStepUpEnabled)
FB_BOOL(isLoggedInUserSteppedUp)

/* [FeaturesBridge] isTicketSteppedUpForUser.<ticket> */
int isTicketSteppedUpForUser(const uint16_t *ticket, const uint16_t *authIdentifier)
{
    char *t = si_from_bstr(ticket);
    int up = si_bool(FB, "isTicketSteppedUpForUser.%s", t);
    free(t);
    return up;
}

/* Revokes a stepped-up ticket: recorded; the answer is [FeaturesBridge] revokeTicketForUser. */
int revokeTicketForUser(const uint16_t *ticket, const uint16_t *authIdentifier)
{
    char *t = si_from_bstr(ticket), *a = si_from_bstr(authIdentifier);
    si_record(FB, "revokeTicketForUser", "%s %s", a, t);
    free(t);
    free(a);
    return si_bool(FB, "revokeTicketForUser");
}

/* Tells QuickBooks how the step-up ended: recorded; the answer is [FeaturesBridge] setMFAComplete. */
int setMFAComplete(int mfaComplete, const char *authIdentifier, const char *ticket, int canShareDetails, int flowType,
                   int isTicketRevocableByCaller, const char *trackerId)
{
    si_record(FB, "setMFAComplete", "%s %s %s csd=%d flow=%d revocable=%d %s", mfaComplete ? "complete" : "failed",
              authIdentifier ? authIdentifier : "", ticket ? ticket : "", canShareDetails, flowType,
              isTicketRevocableByCaller, trackerId ? trackerId : "");
    return si_bool(FB, "setMFAComplete");
}

/* Splunk events of the step-up: recorded. */
void trackStepUpEvents(const char *eventMessage)
{
    si_record(FB, "trackStepUpEvents", "%s", eventMessage ? eventMessage : "");
}

/* The signed-in user's auth id: [FeaturesBridge] getAuthId; false when there is none. */
int getAuthId(uint16_t **authId)
{
    char *v = si_str(FB, "getAuthId");
    int found = *v != 0;
    *authId = si_bstr(v);
    free(v);
    return found;
}

/* [FeaturesBridge] isStepUpAllowedForLoggedInOIIUser: the error code (0 allowed, 1 no phone registered, 2 user not
 * allowed); with checkPhone the phones too: getRegisteredPhoneCount and HasUnverifiedPhones. */
int isStepUpAllowedForLoggedInOIIUser(int flowType, int *errorCode, int checkPhone, int *phoneCount,
                                      int *unVerifiedPhoneExists, const char *trackerId)
{
    *errorCode = si_int(FB, "isStepUpAllowedForLoggedInOIIUser");
    if (checkPhone) {
        *phoneCount = si_int(FB, "getRegisteredPhoneCount");
        *unVerifiedPhoneExists = si_bool(FB, "HasUnverifiedPhones");
    }
    return *errorCode == 0;
}

/* The phone count (getRegisteredPhoneCount), and whether one is unverified (HasUnverifiedPhones). */
int getPhoneStatus(int *bHasUnverifiedPhones)
{
    *bHasUnverifiedPhones = si_bool(FB, "HasUnverifiedPhones");
    return si_int(FB, "getRegisteredPhoneCount");
}

/* [FeaturesBridge] getRealmUserCountInRoles.<roles>: the realm's users in those roles;
 * getRealmUserCountInRoles.usersScanned: all its users. */
int getRealmUserCountInRoles(const uint16_t *roles, int *usersScanned, int performCheckForMMAOrCA)
{
    char *r = si_from_bstr(roles);
    int count = si_int(FB, "getRealmUserCountInRoles.%s", r);
    free(r);
    *usersScanned = si_int(FB, "getRealmUserCountInRoles.usersScanned");
    return count;
}

/* Role answers of the signed-in user in the company's realm (plain settings). */
int IsUserAdminOfRealm(uint16_t **realmId)
{
    return si_bool(FB, "IsUserAdminOfRealm");
}
