/* Stand-in for AppVR.DLL (QuickBooks' installed-version registry): [AppVR] <binary name>=<versions, comma-separated>. */
#include "standin.h"
#include <stdlib.h>
#include <string.h>

/* The installed versions of a binary, serialized into versions; returns how many there are. */
int getInstalledBinaryVersionsForProductOrgSerialized(const uint16_t *orgName, const uint16_t *productName,
    const uint16_t *binaryName, int format, const uint16_t *responseParams, uint16_t **versions, int *retCode)
{
    char *binary = si_from_bstr(binaryName);
    char *list = si_str("AppVR", "%s", binary);
    int count = 0;
    for (char *p = list; *p; p++)
        if (p == list || p[-1] == ',') count++;
    *versions = si_bstr(list);
    *retCode = 0;
    free(binary);
    free(list);
    return count;
}
