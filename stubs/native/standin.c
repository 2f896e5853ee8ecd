/* Stand-in for the host's native DLLs: the settings reader and the record shared by every C stand-in. */
#include "standin.h"
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *records = NULL;
static size_t records_len = 0;

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

static char *lookup(const char *section, const char *key)
{
    const char *path = getenv("QBDT_STANDIN");
    FILE *f = path && *path ? fopen(path, "r") : NULL;
    char line[8192], *found = NULL;
    int in_section = 0;
    while (f && !found && fgets(line, sizeof line, f)) {
        char *l = trim(line);
        if (*l == '[') {
            char *end = strrchr(l, ']');
            if (end) *end = 0;
            in_section = strcasecmp(l + 1, section) == 0;
        } else if (in_section && *l != ';' && *l != '#') {
            char *eq = strchr(l, '=');
            if (eq) {
                *eq = 0;
                if (strcasecmp(trim(l), key) == 0) found = strdup(trim(eq + 1));
            }
        }
    }
    if (f) fclose(f);
    return found ? found : strdup("");
}

/* the value of the key that fmt and its arguments make */
static char *vlookup(const char *section, const char *fmt, va_list ap)
{
    char key[4096];
    vsnprintf(key, sizeof key, fmt, ap);
    return lookup(section, key);
}

char *si_str(const char *section, const char *key, ...)
{
    va_list ap;
    va_start(ap, key);
    char *v = vlookup(section, key, ap);
    va_end(ap);
    return v;
}

int si_int(const char *section, const char *key, ...)
{
    va_list ap;
    va_start(ap, key);
    char *v = vlookup(section, key, ap);
    va_end(ap);
    int n = atoi(v);
    free(v);
    return n;
}

int si_bool(const char *section, const char *key, ...)
{
    va_list ap;
    va_start(ap, key);
    char *v = vlookup(section, key, ap);
    va_end(ap);
    int b = strcmp(v, "1") == 0 || strcasecmp(v, "true") == 0;
    free(v);
    return b;
}

void si_record(const char *host, const char *name, const char *fmt, ...)
{
    char args[16384];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(args, sizeof args, fmt, ap);
    va_end(ap);
    size_t n = strlen(host) + strlen(name) + strlen(args) + 5;
    records = realloc(records, records_len + n);
    records_len += snprintf(records + records_len, n, "%s: %s%s%s\n", host, name, *args ? " " : "", args);
    printf("%s: %s%s%s\n", host, name, *args ? " " : "", args);
    fflush(stdout);
}

/* The record so far, one call a line (read by the tests through the managed stand-in). */
char *StandInRecords(void)
{
    return strdup(records ? records : "");
}

void StandInClearRecords(void)
{
    free(records);
    records = NULL;
    records_len = 0;
}

uint16_t *si_bstr(const char *utf8)
{
    size_t n = strlen(utf8);
    uint32_t *mem = malloc(4 + 2 * n + 2);
    uint16_t *w = (uint16_t *)(mem + 1);
    size_t len = 0;
    for (const unsigned char *p = (const unsigned char *)utf8; *p;) {
        unsigned c = *p++;
        if (c >= 0xC0 && (*p & 0xC0) == 0x80) {
            int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : 1;
            c &= 0x3F >> more;
            while (more-- && (*p & 0xC0) == 0x80) c = (c << 6) | (*p++ & 0x3F);
        }
        if (c > 0xFFFF) c = '?';
        w[len++] = (uint16_t)c;
    }
    w[len] = 0;
    mem[0] = (uint32_t)(len * 2);
    return w;
}

char *si_from_bstr(const uint16_t *bstr)
{
    size_t n = 0;
    while (bstr && bstr[n]) n++;
    char *s = malloc(3 * n + 1), *o = s;
    for (size_t i = 0; i < n; i++) {
        unsigned c = bstr[i];
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = (char)(0xC0 | c >> 6); *o++ = (char)(0x80 | (c & 0x3F)); }
        else { *o++ = (char)(0xE0 | c >> 12); *o++ = (char)(0x80 | ((c >> 6) & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
    }
    *o = 0;
    return s;
}
