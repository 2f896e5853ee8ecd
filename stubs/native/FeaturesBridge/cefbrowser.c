/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the browser events of the QB Browser
 * (NativeCallbackForwarder) and its custom browser commands. Each event is recorded; its answer is
 * [FeaturesBridge] BrowserEventForwarder.<event code> (the return code) and BrowserEventForwarder.<event code>.Data
 * (the event data handed back; the page's own data when not set). */
#include "standin.h"
#include <stdio.h>
#include <stdlib.h>

int BrowserEventForwarder(int eventType, char **eventData, const char *caller)
{
    char *data;
    si_record(FB, "BrowserEventForwarder", "%d %s %s", eventType, caller ? caller : "", *eventData ? *eventData : "");
    data = si_str(FB, "BrowserEventForwarder.%d.Data", eventType);
    if (*data)
        *eventData = data;
    else
        free(data);
    return si_int(FB, "BrowserEventForwarder.%d", eventType);
}

int ProcessCustomBrowserCommand(const char *qbCmd, int bModalWindow)
{
    si_record(FB, "ProcessCustomBrowserCommand", "%s%s", qbCmd ? qbCmd : "", bModalWindow ? " modal" : "");
    return si_bool(FB, "ProcessCustomBrowserCommand");
}
