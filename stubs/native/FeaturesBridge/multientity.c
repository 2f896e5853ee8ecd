/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the intercompany (multi-entity) functions of the
 * MultiEntityPlugin's FEATURESBRIDGE. Reads answer from [FeaturesBridge] (a function of a realm, type or id takes
 * Name.<argument>); a list's status is 1 when the key has a value, else 0. Writes are recorded and answered from the
 * key of the same name. Locks on requests are kept here. */
#include "standin.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdint.h>

/* the answer of name.arg (or of name when arg is NULL); *status 1 when there is one */
static char *listed(const char *name, const char *arg, int *status)
{
    char *v = arg ? si_str(FB, "%s.%s", name, arg) : si_str(FB, "%s", name);
    if (status) *status = *v ? 1 : 0;
    return v;
}

#define S(p) ((p) ? (p) : "")

FB_STR(GetLoggedInProperties)
FB_INT(SybaseRelationsPersonaForUser)
FB_INT(SybaseTransactionsPersonaForUser)

char *GetAccountListByType(short type, int *retStatus)
{
    char t[16];
    snprintf(t, sizeof t, "%d", type);
    return listed("GetAccountListByType", t, retStatus);
}

char *GetAllAccountList(int *retStatus) { return listed("GetAllAccountList", NULL, retStatus); }
char *GetUnusedAccountList(int *retStatus) { return listed("GetUnusedAccountList", NULL, retStatus); }
char *GetUnusedAccountListForRealm(const char *realmId, int *retStatus) { return listed("GetUnusedAccountListForRealm", S(realmId), retStatus); }

/* [FeaturesBridge] GetRealmIdList (rejected relations left out) and GetRealmIdList.All */
char *GetRealmIdList(int *retStatus, int skipRejected)
{
    return skipRejected ? listed("GetRealmIdList", NULL, retStatus) : listed("GetRealmIdList", "All", retStatus);
}

char *GetAllRelationsInJSON(int *retStatus, int *retWarningStatus)
{
    *retWarningStatus = si_int(FB, "GetAllRelationsInJSON.Warning");
    return listed("GetAllRelationsInJSON", NULL, retStatus);
}

char *GetRelation(int *retStatus, const char *partnerRealm, int *retWarningStatus)
{
    *retWarningStatus = 0;
    return listed("GetRelation", S(partnerRealm), retStatus);
}

char *GetTxnListForPeriodInJSON(int *retStatus, int period)
{
    char p[16];
    snprintf(p, sizeof p, "%d", period);
    return listed("GetTxnListForPeriodInJSON", p, retStatus);
}

char *GetRelationLiabilityAccount(const char *partnerRealm, int *retStatus) { return listed("GetRelationLiabilityAccount", S(partnerRealm), retStatus); }
int DoesRelationExist(const char *partnerRealm) { return si_bool(FB, "DoesRelationExist.%s", S(partnerRealm)); }
int DoesTransactionExist(const char *partnerRealm, const char *requestId) { return si_bool(FB, "DoesTransactionExist.%s", S(requestId)); }

int DoesTransactionIdExists(int txnId)
{
    return si_int(FB, "DoesTransactionIdExists.%d", txnId);
}

/* [FeaturesBridge] GetRelationTypeAndState.<partner realm>=<type>,<state> */
void GetRelationTypeAndState(int *retStatus, int *relationType, int *relationState, const char *partnerRealmId)
{
    char *v = listed("GetRelationTypeAndState", S(partnerRealmId), retStatus);
    if (sscanf(v, "%d,%d", relationType, relationState) != 2) *retStatus = 0;
    free(v);
}

char *GetMECacheRealmId(int *retStatus) { return listed("GetMECacheRealmId", NULL, retStatus); }

/* writes */
int CreateMERelation(const char *partnerRealm, const char *partnerCompanyName, int relationType, int relationState,
                     const char *assetAccountName, const char *liabilityAccountName, int assetRecNum, int liabilityRecNum)
{
    si_record(FB, "CreateMERelation", "%s \"%s\" type=%d state=%d asset=\"%s\"(%d) liability=\"%s\"(%d)", S(partnerRealm),
              S(partnerCompanyName), relationType, relationState, S(assetAccountName), assetRecNum, S(liabilityAccountName), liabilityRecNum);
    return si_int(FB, "CreateMERelation");
}

int UpdateRelationState(const char *partnerRealm, int relationState)
{
    si_record(FB, "UpdateRelationState", "%s %d", S(partnerRealm), relationState);
    return si_int(FB, "UpdateRelationState");
}

int UpdateRelationRealm(const char *partnerRealm, const char *updatedRealm)
{
    si_record(FB, "UpdateRelationRealm", "%s %s", S(partnerRealm), S(updatedRealm));
    return si_int(FB, "UpdateRelationRealm");
}

int UpdateRelationAccount(const char *partnerRealm, const char *liabilityAccount, const char *assetAccount, int liabilityRecNum, int assetRecNum)
{
    si_record(FB, "UpdateRelationAccount", "%s liability=\"%s\"(%d) asset=\"%s\"(%d)", S(partnerRealm), S(liabilityAccount),
              liabilityRecNum, S(assetAccount), assetRecNum);
    return si_int(FB, "UpdateRelationAccount");
}

int UpdateTransaction(const char *partnerRealm, const char *requestId, int state)
{
    si_record(FB, "UpdateTransaction", "%s %s %d", S(partnerRealm), S(requestId), state);
    return si_int(FB, "UpdateTransaction");
}

/* the new transaction's id from [FeaturesBridge] CreateNativeTransaction.TxnId */
int CreateNativeTransaction(const char *partnerRealm, const char *expenseAccountName, int expenseRecNum, int creditRecNum,
                            const char *amount, const char *requestId, const char *toName, int toNameRecNum, short txnType, int *txnId)
{
    si_record(FB, "CreateNativeTransaction", "%s %s expense=\"%s\"(%d) credit=%d amount=%s to=\"%s\"(%d) type=%d", S(partnerRealm),
              S(requestId), S(expenseAccountName), expenseRecNum, creditRecNum, S(amount), S(toName), toNameRecNum, txnType);
    int ok = si_int(FB, "CreateNativeTransaction");
    if (ok == 1) *txnId = si_int(FB, "CreateNativeTransaction.TxnId");
    return ok;
}

int DeleteNativeTransaction(int txnId)
{
    si_record(FB, "DeleteNativeTransaction", "%d", txnId);
    return si_int(FB, "DeleteNativeTransaction");
}

int SaveRejectedTransaction(const char *requestId, short txnType, const char *partnerRealm, const char *amount, const char *recipient)
{
    si_record(FB, "SaveRejectedTransaction", "%s type=%d %s amount=%s to=\"%s\"", S(requestId), txnType, S(partnerRealm), S(amount), S(recipient));
    return si_int(FB, "SaveRejectedTransaction");
}

int DeleteRejectedTransaction(const char *requestId)
{
    si_record(FB, "DeleteRejectedTransaction", "%s", S(requestId));
    return si_int(FB, "DeleteRejectedTransaction");
}

int SendTransactionsToServiceandUpdateState(int64_t txnId, int isResendFromPlugin)
{
    si_record(FB, "SendTransactionsToServiceandUpdateState", "%lld%s", (long long)txnId, isResendFromPlugin ? " resend" : "");
    return si_int(FB, "SendTransactionsToServiceandUpdateState");
}

int SetMECacheRealmId(const char *updatedRealm)
{
    si_record(FB, "SetMECacheRealmId", "%s", S(updatedRealm));
    return si_bool(FB, "SetMECacheRealmId");
}

int CreateNewAccount(const char *accountName)
{
    si_record(FB, "CreateNewAccount", "%s", S(accountName));
    return si_bool(FB, "CreateNewAccount");
}

/* one lock per request id, held until released: a second lock on a held request fails (0) */
static char *locks[64];

int AcquireLockOnRequest(const char *request)
{
    int free_slot = -1;
    for (int i = 0; i < 64; i++) {
        if (locks[i] && strcmp(locks[i], S(request)) == 0) return 0;
        if (!locks[i] && free_slot < 0) free_slot = i;
    }
    if (free_slot < 0) return 0;
    locks[free_slot] = strdup(S(request));
    si_record(FB, "AcquireLockOnRequest", "%s", S(request));
    return 1;
}

void ReleaseLockOnRequest(const char *request)
{
    si_record(FB, "ReleaseLockOnRequest", "%s", S(request));
    for (int i = 0; i < 64; i++) {
        if (locks[i] && strcmp(locks[i], S(request)) == 0) { free(locks[i]); locks[i] = NULL; }
    }
}
