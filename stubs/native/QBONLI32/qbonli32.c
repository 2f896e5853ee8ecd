/* Stand-in for QBONLI32.DLL (QuickBooks' online banking): the bank-feed and direct-connect functions.
 * Values come from [QBONLI32] of the QBDT_STANDIN settings file; calls that reach the bank are recorded. */
#include "standin.h"

#define ONLI "QBONLI32"

int IsAcquireTransactionCompleted(void)
{
    return si_bool(ONLI, "IsAcquireTransactionCompleted");
}

/* Downloads a direct-connect account's transactions: recorded; the answer from the settings. */
int QBOLBCenter_RefreshDirectConnect(const char *bankName, const char *recId)
{
    si_record(ONLI, "QBOLBCenter_RefreshDirectConnect", "%s %s", bankName ? bankName : "", recId ? recId : "");
    return si_int(ONLI, "QBOLBCenter_RefreshDirectConnect");
}

void QBOLBCenter_Reset(void)
{
    si_record(ONLI, "QBOLBCenter_Reset", "");
}

/* The direct-connect accounts as JSON, handed back in the caller's string (Mono frees it). */
int GetAllDirectConnectAccounts(char **jsonString)
{
    *jsonString = si_str(ONLI, "GetAllDirectConnectAccounts");
    return 1;
}
