/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the Payroll functions (FEATURESBRIDGE, Featuresbridge).
 * Values come from [FeaturesBridge] of the QBDT_STANDIN settings file; tracking events are recorded. */
#include "standin.h"
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

/* A native call of QuickBooks that fails: the caller gets an SEHException, raised through the Mono runtime that hosts
 * this library (the managed stand-ins run under Mono). */
static void fail_call(const char *name)
{
    void *(*corlib)(void) = (void *(*)(void))dlsym(RTLD_DEFAULT, "mono_get_corlib");
    void *(*exception)(void *, const char *, const char *, const char *) =
        (void *(*)(void *, const char *, const char *, const char *))dlsym(RTLD_DEFAULT, "mono_exception_from_name_msg");
    void (*raise_exception)(void *) = (void (*)(void *))dlsym(RTLD_DEFAULT, "mono_raise_exception");
    if (corlib && exception && raise_exception)
        raise_exception(exception(corlib(), "System.Runtime.InteropServices", "SEHException", name));
}

void TrackLoginSync(const char *code)
{
    si_record(FB, "TrackLoginSync", "%s", code ? code : "");
}

void TrackPayrollGenericEvent(const char *message)
{
    si_record(FB, "TrackPayrollGenericEvent", "%s", message ? message : "");
}

/* The payroll prospect status kept by QuickBooks for the Guideline (HCM) offer: recorded. */
void UpdateProspectStatus(void)
{
    si_record(FB, "UpdateProspectStatus", "");
}

/* The primary contact as JSON ({"firstName":..,"lastName":..,"maskedEmailAddress":..}), cut to the caller's buffer. */
void getPrimaryContactDetails(char *str, int strlen_)
{
    char *v = si_str(FB, "getPrimaryContactDetails");
    if (str && strlen_ > 0) {
        strncpy(str, v, strlen_ - 1);
        str[strlen_ - 1] = 0;
    }
    free(v);
}

/* The payroll subscription's end date. The caller hands a StringBuilder of the default capacity (16 characters).
 * [FeaturesBridge] getPayrollSubEndDate.Fails=1: QuickBooks cannot read it and the call fails. */
void getPayrollSubEndDate(char *str)
{
    if (si_bool(FB, "getPayrollSubEndDate.Fails"))
        fail_call("getPayrollSubEndDate failed");
    char *v = si_str(FB, "getPayrollSubEndDate");
    if (str) {
        strncpy(str, v, 16);
        str[16] = 0;
    }
    free(v);
}
