/* Stand-in for the host's native DLLs (FeaturesBridge.DLL and the others): shared helpers.
 * Every value comes from the settings file named by QBDT_STANDIN (INI: [Section] key=value);
 * every call that would change QuickBooks is printed on one line and kept in a list. */
#ifndef STANDIN_H
#define STANDIN_H
#include <stdint.h>

/* The value of key in [section], as a malloc'd string ("" when missing): Mono frees returned strings with free().
 * The key is formatted as printf does: a function whose answer depends on an argument reads "Name.<argument>". */
#define SI_KEY __attribute__((format(printf, 2, 3)))
char *si_str(const char *section, const char *key, ...) SI_KEY;
int si_int(const char *section, const char *key, ...) SI_KEY;
/* "1" or "true" (any case) */
int si_bool(const char *section, const char *key, ...) SI_KEY;
/* Prints "<host>: <name> <args>" and keeps it. */
void si_record(const char *host, const char *name, const char *fmt, ...);
/* BStr parameters as Mono marshals them: UTF-16 with a 4-byte byte length before it. */
uint16_t *si_bstr(const char *utf8);
char *si_from_bstr(const uint16_t *bstr);

/* FeaturesBridge functions: values from [FeaturesBridge], one key per function. */
#define FB "FeaturesBridge"
#define FB_STR(name) char *name(void) { return si_str(FB, #name); }
#define FB_BOOL(name) int name(void) { return si_bool(FB, #name); }
#define FB_INT(name) int name(void) { return si_int(FB, #name); }
/* A write that takes one string: recorded, answered from the settings. */
#define FB_WRITE_STR(name) char *name(const char *p) { si_record(FB, #name, "%s", p ? p : ""); return si_str(FB, #name); }
#endif
