/* Stand-in for qbmas32.dll (QuickBooks' company-file library): the company file's auth id from [qbmas32]. */
#include "standin.h"
#include <stdlib.h>

/* Returned as a BStr, which Mono frees. */
uint16_t *GetCompanyFileAuthId(void)
{
    char *v = si_str("qbmas32", "GetCompanyFileAuthId");
    uint16_t *b = si_bstr(v);
    free(v);
    return b;
}
