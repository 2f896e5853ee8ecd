/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the functions of TaskManagerProxyToQB (transaction
 * approvals) and of the Web OII dashboard's QBProxy. Reads answer from [FeaturesBridge]; approvals are recorded and
 * answered from the key of the same name. The merchant service (IsMASEnable), a paid one, is off. */
#include "standin.h"
#include <stdio.h>
#include <stdint.h>

FB_STR(GetApproversList)
FB_STR(GetUserList)
FB_INT(GetQBMajorVersion)
FB_STR(GetReleaseString)
FB_STR(GetCompanyName)
FB_STR(GetActiveSku)

int ApproveTxn(int txnId, int tView, const char *comments)
{
    si_record(FB, "ApproveTxn", "%d %d %s", txnId, tView, comments ? comments : "");
    return si_int(FB, "ApproveTxn");
}

int RejectTxn(int txnId, int tView, const char *comments)
{
    si_record(FB, "RejectTxn", "%d %d %s", txnId, tView, comments ? comments : "");
    return si_int(FB, "RejectTxn");
}

/* [FeaturesBridge] GetApprovalData.<txnId> */
char *GetApprovalData(int64_t txnId)
{
    return si_str(FB, "GetApprovalData.%lld", (long long)txnId);
}

int syncAutoRejectedData(int txnId, int tView)
{
    si_record(FB, "syncAutoRejectedData", "%d %d", txnId, tView);
    return si_bool(FB, "syncAutoRejectedData");
}

int IsMASEnable(void)
{
    return 0;
}
