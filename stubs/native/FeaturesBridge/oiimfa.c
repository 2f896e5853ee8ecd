/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the phone verification (OII MFA / step-up) functions of
 * QBProxy. Values come from [FeaturesBridge] of the QBDT_STANDIN settings file, one key per function; the step-ups that
 * QuickBooks is told of (setMFAComplete) and the tickets revoked are kept while the process runs. */
#include "standin.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

FB_STR(GetIAMUserId)
FB_INT(getRegisteredPhoneCount)
FB_BOOL(isStepUpEnabled)
FB_BOOL(isLoggedInUserSteppedUp)

/* tickets ("<authId> <ticket>") marked stepped up by setMFAComplete, and those revoked since */
struct tickets { char **items; int n; };
static struct tickets elevated, revoked;

static int has_ticket(struct tickets *t, const char *key)
{
    for (int i = 0; i < t->n; i++)
        if (strcmp(t->items[i], key) == 0) return 1;
    return 0;
}

static void keep_ticket(struct tickets *t, const char *key)
{
    if (has_ticket(t, key)) return;
    t->items = realloc(t->items, (t->n + 1) * sizeof *t->items);
    t->items[t->n++] = strdup(key);
}

static void drop_ticket(struct tickets *t, const char *key)
{
    for (int i = 0; i < t->n; i++)
        if (strcmp(t->items[i], key) == 0) { free(t->items[i]); t->items[i] = t->items[--t->n]; return; }
}

static char *ticket_key(const char *authId, const char *ticket)
{
    char *key = malloc(strlen(authId) + strlen(ticket) + 2);
    sprintf(key, "%s %s", authId, ticket);
    return key;
}

/* Stepped up: marked by setMFAComplete, or [FeaturesBridge] isTicketSteppedUpForUser.<ticket>=1; not when revoked. */
static int stepped_up(const char *authId, const char *ticket)
{
    char *key = ticket_key(authId, ticket);
    int up = !has_ticket(&revoked, key) && (has_ticket(&elevated, key) || si_bool(FB, "isTicketSteppedUpForUser.%s", ticket));
    free(key);
    return up;
}

int isTicketSteppedUpForUser(const uint16_t *ticket, const uint16_t *authIdentifier)
{
    char *t = si_from_bstr(ticket), *a = si_from_bstr(authIdentifier);
    int up = stepped_up(a, t);
    free(t);
    free(a);
    return up;
}

/* Revokes a stepped-up ticket: recorded; false when the ticket was not stepped up. */
int revokeTicketForUser(const uint16_t *ticket, const uint16_t *authIdentifier)
{
    char *t = si_from_bstr(ticket), *a = si_from_bstr(authIdentifier), *key = ticket_key(a, t);
    si_record(FB, "revokeTicketForUser", "%s %s", a, t);
    int done = stepped_up(a, t);
    if (done) keep_ticket(&revoked, key);
    free(t);
    free(a);
    free(key);
    return done;
}

/* Tells QuickBooks how the step-up ended: recorded; the answer is [FeaturesBridge] setMFAComplete. */
int setMFAComplete(int mfaComplete, const char *authIdentifier, const char *ticket, int canShareDetails, int flowType,
                   int isTicketRevocableByCaller, const char *trackerId)
{
    const char *a = authIdentifier ? authIdentifier : "", *t = ticket ? ticket : "";
    si_record(FB, "setMFAComplete", "%s %s %s csd=%d flow=%d revocable=%d %s", mfaComplete ? "complete" : "failed", a, t,
              canShareDetails, flowType, isTicketRevocableByCaller, trackerId ? trackerId : "");
    int ok = si_bool(FB, "setMFAComplete");
    if (ok && mfaComplete) {
        char *key = ticket_key(a, t);
        keep_ticket(&elevated, key);
        drop_ticket(&revoked, key);
        free(key);
    }
    return ok;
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
