/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the functions of the bank-feeds widgets and of the FTU
 * dashboard (FeaturesBridgeInvocation). Reads answer from [FeaturesBridge]; writes are recorded. */
#include "standin.h"
#include <stdio.h>

FB_STR(GetLogFileDirectory)
FB_STR(GetFeatureDiscoveryDashboardConfig)
FB_STR(GetQBVersionYear)

/* [FeaturesBridge] GetSurveyVisibility.<survey id> */
int GetSurveyVisibility(const char *surveyId)
{
    return si_int(FB, "GetSurveyVisibility.%s", surveyId ? surveyId : "");
}

/* [FeaturesBridge] GetSurveyDataFromId.<survey id> */
char *GetSurveyDataFromId(const char *surveyId)
{
    return si_str(FB, "GetSurveyDataFromId.%s", surveyId ? surveyId : "");
}

int PushSurveyData(const char *surveyId, const char *surveyData)
{
    si_record(FB, "PushSurveyData", "%s %s", surveyId ? surveyId : "", surveyData ? surveyData : "");
    return si_int(FB, "PushSurveyData");
}

/* [FeaturesBridge] GetDiscoveryWalkthroughName.<rule> */
char *GetDiscoveryWalkthroughName(const char *walkthroughRule)
{
    return si_str(FB, "GetDiscoveryWalkthroughName.%s", walkthroughRule ? walkthroughRule : "");
}

void MarkGuidedWalkthroughSeen(const char *walkthroughName)
{
    si_record(FB, "MarkGuidedWalkthroughSeen", "%s", walkthroughName ? walkthroughName : "");
}
