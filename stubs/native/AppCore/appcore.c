/* Stand-in for AppCore.DLL (QuickBooks' application core): the browser life-cycle notices are recorded. */
#include "standin.h"

void OnBrowserContextCreated(const char *browserInstanceId)
{
    si_record("AppCore", "OnBrowserContextCreated", "%s", browserInstanceId ? browserInstanceId : "");
}
