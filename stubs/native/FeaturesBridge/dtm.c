/* Stand-in for FeaturesBridge.DLL (QuickBooks' native bridge): the migration (DTM) functions of FEATURESBRIDGE.
 * Reads answer from [FeaturesBridge], one key per function (Name.<argument> for a function of an argument); calls that
 * change QuickBooks or reach a server are recorded. Exports are written into real folders under the temp directory:
 * $TMPDIR/qbdt-standin/BulkMigrationExport/<company GUID> and .../Templates/<company GUID>. */
#define _XOPEN_SOURCE 700
#include "standin.h"
#include <ftw.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

FB_BOOL(IsStandAloneToolEnabled)
FB_BOOL(IsSATMigrationPending)
FB_STR(GetConnectedAppsData)
FB_STR(GetIndustryName)
FB_STR(GetCompanyType)
FB_STR(GetEncryptedKeyList)
FB_STR(BMOpenFileSaveDialog)
FB_STR(BMGetCyclicExpId)
FB_BOOL(BMIsExtAccountant)
FB_BOOL(BMIsSecAdmin)
FB_STR(BMGetUserPermissionSet)
FB_BOOL(BMIsDTMEncryptionEnabled)
FB_BOOL(BMDidEncryptionFailForAnyField)
FB_STR(GetBatchMigrationV2ExpId)
FB_BOOL(GetBatchMigrationV2InProgress)
FB_STR(ExportAllFixDataToXlsx)
FB_STR(tangoVersionInstalledInPC)
FB_BOOL(GetSandboxMigrationInProgress)
FB_STR(ExportEmployeeDataToExcel)
FB_STR(ExportRecentCompanyFilesList)
FB_STR(ExportHomeCurrencyDetails)
FB_WRITE_STR(SetBatchMigrationV2ExpId)

/* [FeaturesBridge] <name>.<argument> */
char *GetQBValue(const char *varReqd, const char *url) { return si_str(FB, "GetQBValue.%s", varReqd ? varReqd : ""); }
char *GetFactsValue(const char *varReqd) { return si_str(FB, "GetFactsValue.%s", varReqd ? varReqd : ""); }
char *GetPreMigrationReadinessJson(const char *version, const char *skipTaskIds) { return si_str(FB, "GetPreMigrationReadinessJson.%s", version ? version : ""); }
char *GetPreMigrationTaskDataJson(int taskId, const char *cutOffDate) { return si_str(FB, "GetPreMigrationTaskDataJson.%d", taskId); }
char *GetPreMigrationCompletedTaskDataJson(int taskId) { return si_str(FB, "GetPreMigrationCompletedTaskDataJson.%d", taskId); }
char *GetAdditionalInfo(int taskId) { return si_str(FB, "GetAdditionalInfo.%d", taskId); }
int IsPreMigrationTaskMarkedDone(int taskId) { return si_bool(FB, "IsPreMigrationTaskMarkedDone.%d", taskId); }

/* [FeaturesBridge] GetPayRollData.<year>, or GetPayRollData.<year>.Encrypted */
char *GetPayRollData(const char *year, int isEncrypted)
{
    return si_str(FB, "GetPayRollData.%s%s", year ? year : "", isEncrypted ? ".Encrypted" : "");
}

/* Stand-in encryption: the hex of the data (the key is QuickBooks'). */
char *BMEncryptData(const char *data)
{
    size_t n = data ? strlen(data) : 0;
    char *hex = malloc(2 * n + 1);
    for (size_t i = 0; i < n; i++) sprintf(hex + 2 * i, "%02x", (unsigned char)data[i]);
    hex[2 * n] = 0;
    return hex;
}

/* ---- calls that change QuickBooks or reach a server: recorded, answered from the key of the same name ---- */

char *UploadQBDataToQBO(const char *url, const char *parts, const char *tkt, const char *id)
{
    si_record(FB, "UploadQBDataToQBO", "%s %s", url ? url : "", parts ? parts : "");
    return si_str(FB, "UploadQBDataToQBO");
}

void UpdateUploadStatusToQBDT(int status) { si_record(FB, "UpdateUploadStatusToQBDT", "%d", status); }

int BMInitializeEncryptionKeys(void)
{
    si_record(FB, "BMInitializeEncryptionKeys", "");
    return si_bool(FB, "BMInitializeEncryptionKeys");
}

int BMSetCyclicExpId(const char *id)
{
    si_record(FB, "BMSetCyclicExpId", "%s", id ? id : "");
    return si_bool(FB, "BMSetCyclicExpId");
}

int GoToActionTab(int taskId)
{
    si_record(FB, "GoToActionTab", "%d", taskId);
    return si_bool(FB, "GoToActionTab");
}

char *PerformFixAction(int taskId, const char *fixData)
{
    si_record(FB, "PerformFixAction", "%d %s", taskId, fixData ? fixData : "");
    return si_str(FB, "PerformFixAction.%d", taskId);
}

int PerformFullPreMigrationFix(int type)
{
    si_record(FB, "PerformFullPreMigrationFix", "%d", type);
    return si_bool(FB, "PerformFullPreMigrationFix");
}

int MarkPreMigrationTask(int taskId, int isDone)
{
    si_record(FB, "MarkPreMigrationTask", "%d %s", taskId, isDone ? "done" : "not done");
    return si_bool(FB, "MarkPreMigrationTask");
}

void SetSandboxMigrationInProgress(int value) { si_record(FB, "SetSandboxMigrationInProgress", "%s", value ? "true" : "false"); }

char *ImportEmployeeDataToDB(int continueFlag)
{
    si_record(FB, "ImportEmployeeDataToDB", "%s", continueFlag ? "continue" : "stop");
    return si_str(FB, "ImportEmployeeDataToDB");
}

/* A dialog: the file the user picks is [FeaturesBridge] OpenFileDialog. Returns its length. */
int OpenFileDialog(char *filePath, int length)
{
    char *v = si_str(FB, "OpenFileDialog");
    snprintf(filePath, length, "%s", v);
    int n = (int)strlen(filePath);
    free(v);
    return n;
}

/* ---- paths handed out through a char** (the caller reads them as ANSI) ---- */

void BMGetCompanyFileName(char **name) { *name = si_str(FB, "BMGetCompanyFileName"); }
void GetAttachDocumentFolderPath(char **path) { *path = si_str(FB, "GetAttachDocumentFolderPath"); }
void BMGetTemplateImageFolderPath(char **path) { *path = si_str(FB, "BMGetTemplateImageFolderPath"); }

static int json_out(const char *name, char **json)
{
    *json = si_str(FB, "%s", name);
    return **json != 0;
}

int BMGetTemplateDetailsByTransactionType(char **json) { return json_out("BMGetTemplateDetailsByTransactionType", json); }
int BMGetTemplateCountsByTransactionType(char **json) { return json_out("BMGetTemplateCountsByTransactionType", json); }

/* ---- export folders ---- */

/* $TMPDIR/qbdt-standin/<kind>/<company GUID>, malloc'd */
static char *export_folder(const char *kind)
{
    const char *tmp = getenv("TMPDIR");
    char *guid = si_str(FB, "GetCompanyGuid");
    size_t n = strlen(tmp && *tmp ? tmp : "/tmp") + strlen(kind) + strlen(guid) + 32;
    char *path = malloc(n);
    snprintf(path, n, "%s/qbdt-standin/%s/%s", tmp && *tmp ? tmp : "/tmp", kind, guid);
    free(guid);
    return path;
}

static void make_dirs(const char *path)
{
    char *p = strdup(path);
    for (char *s = strchr(p + 1, '/'); s; s = strchr(s + 1, '/')) {
        *s = 0;
        mkdir(p, 0755);
        *s = '/';
    }
    mkdir(p, 0755);
    free(p);
}

static int remove_entry(const char *path, const struct stat *st, int flag, struct FTW *ftw) { return remove(path); }

/* Deletes a folder with all it holds; 1 when it was there. */
static int remove_tree(const char *path)
{
    struct stat st;
    if (stat(path, &st) != 0) return 0;
    return nftw(path, remove_entry, 16, FTW_DEPTH | FTW_PHYS) == 0;
}

/* Writes folder/relative (making its folders) with the given content; returns the file's path, malloc'd. */
static char *write_file(const char *folder, const char *relative, const char *content)
{
    size_t n = strlen(folder) + strlen(relative) + 2;
    char *path = malloc(n);
    snprintf(path, n, "%s/%s", folder, relative);
    char *slash = strrchr(path, '/');
    *slash = 0;
    make_dirs(path);
    *slash = '/';
    FILE *f = fopen(path, "wb");
    if (f) {
        fputs(content, f);
        fclose(f);
    }
    return path;
}

char *BMGetExportFolderPath(int createFolderIfAbsent)
{
    char *folder = export_folder("BulkMigrationExport");
    if (createFolderIfAbsent) make_dirs(folder);
    return folder;
}

void BMCleanUpExportFolder(void)
{
    char *folder = export_folder("BulkMigrationExport");
    si_record(FB, "BMCleanUpExportFolder", "%s", folder);
    remove_tree(folder);
    free(folder);
}

/* Exports one file into the export folder: its content is the key's value; returns the file's path. */
static char *export_file(const char *relative, char *content)
{
    char *folder = export_folder("BulkMigrationExport");
    char *path = write_file(folder, relative, content);
    free(folder);
    free(content);
    return path;
}

char *BMExportAccountingData(void) { return export_file("Beanstalk.zlib", si_str(FB, "BMExportAccountingData")); }
char *BMExportMetadata(const char *metadata) { return export_file("Metadata.json", strdup(metadata ? metadata : "")); }

/* [FeaturesBridge] BMExportPayRollData.<year>, or BMExportPayRollData.<year>.Encrypted */
char *BMExportPayRollData(const char *year, int isEncrypted)
{
    return export_file("Payroll_data.xml", si_str(FB, "BMExportPayRollData.%s%s", year ? year : "", isEncrypted ? ".Encrypted" : ""));
}

/* The company's templates: the key lists files as <transaction type>/<name>.DES, comma separated; each is written
 * (its content is its own name) into the templates folder. No list: no export (false). */
static int export_templates(const char *name, char **folderOut)
{
    char *list = si_str(FB, "%s", name);
    if (!*list) {
        free(list);
        *folderOut = NULL;
        return 0;
    }
    char *folder = export_folder("Templates");
    make_dirs(folder);
    for (char *save = NULL, *item = strtok_r(list, ",", &save); item; item = strtok_r(NULL, ",", &save)) {
        while (*item == ' ') item++;
        if (*item) free(write_file(folder, item, item));
    }
    free(list);
    *folderOut = folder;
    return 1;
}

int BMExportTemplateFolder(char **templateFolderPath) { return export_templates("BMExportTemplateFolder", templateFolderPath); }

int BMExportTemplateFolderByTransactionType(char **templateFolderPath, int exportAttributes)
{
    return export_templates("BMExportTemplateFolderByTransactionType", templateFolderPath);
}

int BMDeleteExportTemplateFolder(void)
{
    char *folder = export_folder("Templates");
    int removed = remove_tree(folder);
    free(folder);
    return removed;
}
