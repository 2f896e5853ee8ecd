/*
 * Bridges script-facing calls to native export routines and the local file system for a migration
 * flow. It uploads files to presigned URLs, finds attachment and template folders and zips them,
 * builds JSON reports of template exports grouped by transaction type, and manages bulk-migration
 * export folders under a per-version root. Native calls go through FEATURESBRIDGE, many of them
 * wrapped by DTMDispatch with a browser instance id and an operation label, and unmanaged string
 * pointers are converted with Marshal.PtrToStringAnsi. Bulk-migration folders are named by a GUID
 * and guarded by a checksum file that bmSaveExportFile writes and IsFolderIntact checks before any
 * read. The only shared state is the static s_templateZipPath, which the attributes template
 * export sets and deleteTemplateFolderPath reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using ManagedCommon.Utils.Network;
using ManagedCommon.Utils.Tracing;
using ManagedCommon.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuickBooks.AppShell.Plugins.Common;
using QuickBooks.Browser.Utils;

namespace QuickBooks.AppShell.Plugins.DTM
{
    /// <summary>
    /// Most public methods here catch and log their own exceptions and return a value such as the
    /// empty string, 0, -1, false or null instead. A few, such as bmGetExportMetaData,
    /// deleteAttachmentZipFolderPath, bmCleanupFile, bmCleanupOlderFiles and
    /// bmGetBatchMigrationRootFolder, let file or lookup exceptions reach the caller.
    /// </summary>
    [AppShellJSObject ("DTMAsync", PluginId = "DTM")]
    class DTMAsyncBusinessLogic : CommonDTMAsyncBusinessLogic
    {

        /// <summary>
        /// Path of the last template zip made by
        /// getTemplateExportByTransactionTypeInfoWithAttributes. Being static, it is shared by
        /// every instance. Only SetCreatedTemplateZipPath writes it and deleteTemplateFolderPath
        /// reads it. It is not cleared after the file is deleted, so a later delete call simply
        /// finds no file.
        /// </summary>
        private static string s_templateZipPath;
        /// <summary>
        /// Reads the instance token and id through DTMInstance.getCookie and, only if that
        /// succeeds, passes them with url and parts to the native upload under DTMDispatch.Run.
        /// Returns DTMConsts.Unauthorized when no cookie is found and the dispatched call's status
        /// otherwise. Returns DTMConsts.Failed if anything throws, because status starts at Failed
        /// and only a completed Run overwrites it.
        /// </summary>
        public string uploadData(String url, String parts, String browserInstanceId = "")
        {
            String status = DTMConsts.Failed;          
            try 
            {   
                
                String instanceId = "";
                String instanceToken = ""; 
                // The boolean result, not the contents of the two strings, decides whether the
                // upload goes ahead.
                bool isCookie = DTMInstance.getCookie(ref instanceToken, ref instanceId);

                if(false == isCookie)
                {
                    TraceMessage.Error ("DesktopMigration::Error - MethodName=uploadData, Severe_Error=True, Error_Message=DTMBusinessLogic::uploadData not able to retrieve info");
                    // Unauthorized is returned without dispatching any upload.
                    status = DTMConsts.Unauthorized;
                    return status;
                }

                String capturedToken = instanceToken;
                String capturedId    = instanceId;
                // Run receives the browser instance id and the label uploadData along with the
                // native call, and its string result becomes the method's return value.
                status = DTMDispatch.Run(browserInstanceId, "uploadData", () =>
                    FEATURESBRIDGE.UploadQBDataToQBO(url, parts, capturedToken, capturedId));

            }  
            catch (Exception ex)
            {
                TraceMessage.Error ("DesktopMigration::Error - MethodName=uploadData, Severe_Error=True, Error_Message=DTMAsyncBusinessLogic::uploadData caught exception :"+ex.Message);
            }
            return status;
        }


        /// <summary>
        /// Uploads one file to a presigned URL through NetworkCalls and returns its
        /// NetworkCallStatus, or -1 if an exception escapes before the status is read. The elapsed
        /// time and file size are logged and tracked. After a 200 status the local file is removed,
        /// unless the caller passed deleteBeanstalkFile false or the INI backup flag read by
        /// CanBackupBeanstalkFile is set.
        /// </summary>
        public int UploadFileToAWSS3UsingPreSignedUrl(String strPresignedUrl, String strFilePath, String requestHeaders, int timeoutSeconds, Boolean deleteBeanstalkFile = true)
        {
            int retVal = -1;
            // The stopwatch starts before the upload, so TimeTaken covers the network call and the
            // size lookup.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            try
            {   
                NetworkCalls networkCalls = new NetworkCalls ();
                // The timeout is passed straight through. NetworkCallStatus is read after the call
                // returns, and only 200 is treated as success further down.
                networkCalls.UploadFileToAWSS3UsingPreSignedUrl (strPresignedUrl, strFilePath, requestHeaders, 0, timeoutSeconds);
                retVal = networkCalls.NetworkCallStatus;
                                        
                // The size is read after the upload and stays 0 when the file is gone, so the log
                // line is still written for a missing file.
                long fileSize = 0;
                if (File.Exists (strFilePath))
                {
                    FileInfo fileInfo = new FileInfo (strFilePath);
                    fileSize = fileInfo.Length;
                }

                // Elapsed milliseconds are formatted with no decimals; for example 1534.7 is
                // written as 1535.
                String infoMessage = string.Format ("DesktopMigration::DTM Upload TimeTaken={0}, FileSize={1}", sw.Elapsed.TotalMilliseconds.ToString ("0"),fileSize);

                TraceMessage.Info (infoMessage);
                Helper.TrackingToSplunkAndDataLake ("DTM_MIGRATION", "UPLOAD_TO_S3", "MENU", infoMessage);
         
                // All four conditions must hold: the caller opts in, the status is 200, the file
                // is still present, and no backup is requested. bmUploadAccountingDataToIDX passes
                // false, so its saved export copy survives the upload.
                if (deleteBeanstalkFile && retVal == 200 && File.Exists(strFilePath) && false == CanBackupBeanstalkFile())
                {
                    File.Delete(strFilePath);
                }      
            }
            catch(Exception ex)
            {
                TraceMessage.Error ("DesktopMigration::Error - MethodName=UploadFileToAWSS3UsingPreSignedUrl, Severe_Error=False, Error_Message=UploadFileToAWSS3UsingPreSignedUrl caught exception :"+ex.Message);
            }
            return retVal;
        }
        
         /// <summary>
         /// Copies two known log files from a folder into a payrollLogs staging subfolder and zips
         /// that subfolder to payrollLogs.zip beside it. It then uploads the zip to the presigned
         /// URL and returns the NetworkCallStatus, or -1 on any exception. The finally block
         /// removes both the staging folder and the zip whether or not the upload worked.
         /// </summary>
         public int UploadPayrollLogs(String strPresignedUrl, String folderPath, String requestHeaders, int timeoutSeconds, String companyId)
        {
            int retVal = -1;
            string payrollLogs = null;
            string destinationPath = null;
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            try
            {   
                string payrollFolderpath = "";
                // An empty folderPath means the user's Personal folder. A null one reaches
                // Path.Combine, which throws, so the method returns -1 through the catch.
                if (folderPath != null && folderPath == "")
                {
                    payrollFolderpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                else
                {
                    payrollFolderpath = folderPath;
                }
                
                string strInofFilePath = Path.Combine(payrollFolderpath, "QBXLAdinExport.log");
                string strPayrollDataFile = Path.Combine(payrollFolderpath, "ExcelPayrollDataExport.log");
                
                payrollLogs = Path.Combine(payrollFolderpath,"payrollLogs");
                
                // The staging folder is created if it is missing. A missing log is simply left
                // out, so the zip may hold one, both or neither of the two files.
                if (!Directory.Exists(payrollLogs))
                {
                    Directory.CreateDirectory(payrollLogs);
                }

                if (File.Exists(strInofFilePath))
                {
                    File.Copy(strInofFilePath, Path.Combine(payrollLogs, "QBXLAdinExport.log"));
                }

                if (File.Exists(strPayrollDataFile))
                {
                    File.Copy(strPayrollDataFile, Path.Combine(payrollLogs, "ExcelPayrollDataExport.log"));
                }

                destinationPath = Path.Combine(payrollFolderpath, "payrollLogs.zip");
                // includeBaseDirectory is true, so the entries sit under a payrollLogs folder
                // inside the archive.
                ZipFile.CreateFromDirectory(payrollLogs, destinationPath, CompressionLevel.Optimal, true);

                NetworkCalls networkCalls = new NetworkCalls ();
                networkCalls.UploadFileToAWSS3UsingPreSignedUrl (strPresignedUrl, destinationPath, requestHeaders, 0, timeoutSeconds);
                retVal = networkCalls.NetworkCallStatus;
                                        
                string infoMessage = string.Format ("DesktopMigration::PayrollFile TimeTaken={0}", sw.Elapsed.TotalMilliseconds.ToString ("0"));

                TraceMessage.Info (infoMessage);
                Helper.TrackingToSplunkAndDataLake ("DTM_MIGRATION", "UPLOAD_PAYROLL_FILE_TO_S3", "MENU", infoMessage);
             
            }
            catch(Exception ex)
            {
                TraceMessage.Error ("DesktopMigration::Error - MethodName=UploadFileToAWSS3UsingPreSignedUrl, Severe_Error=False, Error_Message=UploadFileToAWSS3UsingPreSignedUrl caught exception :"+ex.Message);
            }
            finally
            {
                // payrollLogs and destinationPath stay null until their paths are built, so an
                // early failure skips the matching cleanup. File.Delete on a path with no file
                // does not throw.
                if (payrollLogs != null && Directory.Exists(payrollLogs))
                {
                    Directory.Delete(payrollLogs, true);
                }
                if (destinationPath != null)
                {
                    File.Delete(destinationPath);
                }
            }
            return retVal;
        }
   

        //This function is to check if the user has opted to backup the beanstalk file
        //In that case we will not delete this file from the file system
        private bool CanBackupBeanstalkFile()
        {
            ProxyToQB proxyToQB = new ProxyToQB();
            string strConfigValue = "";
            bool canBackupBeanstalkFile = false;
            
            // Returns true only when GetValueFromINI returns a positive value for the backup key
            // and the text read is exactly "1". Any other text, or a non-positive return, keeps
            // the default false and allows the uploaded file to be deleted.
            if (proxyToQB.GetValueFromINI (DTMConsts.DCEBaseKey, DTMConsts.DCEModernizationBackupBeanstalkKey, ref strConfigValue) > 0)
            {
                if ("1" == strConfigValue)
                {
                    canBackupBeanstalkFile = true;
                }
            }
            
            return canBackupBeanstalkFile;
        }

        /// <summary>
        /// Runs the native accounting export through DTMDispatch.RunDirect and returns its string
        /// result, or null when the call throws.
        /// </summary>
        public String bmExportAccountingData(String browserInstanceId = "")
        {
            String strPackageName = null;
            try
            {
                strPackageName = DTMDispatch.RunDirect<String>(browserInstanceId, "bmExportAccountingData", () => FEATURESBRIDGE.BMExportAccountingData());
            }
            catch (Exception ex)
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmExportAccountingData, Severe_Error=True, Error_Message=DTMBusinessLogic::bmExportAccountingData caught exception :" + ex.Message);
            }
            return strPackageName;
        }
        /// <summary>
        /// Passes the metadata text unchanged to the native export and returns its result, or null
        /// on an exception.
        /// </summary>
        public String bmExportMetadata(String metadata, String browserInstanceId = "")
        {
            String strPackageName = null;
            try
            {
                strPackageName = DTMDispatch.RunDirect<String>(browserInstanceId, "bmExportMetadata", () => FEATURESBRIDGE.BMExportMetadata(metadata));
            }
            catch (Exception ex)
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmExportMetadata, Error_Message=DTMBusinessLogic::bmExportMetadata caught exception :" + ex.Message);
            }
            return strPackageName;
        }

        //this function would decide if encrypted export of payroll data should be used or not
        public String bmExportPayRollData(String yearReqd, bool isEncrypted = true, String browserInstanceId = "")
        {
            String strPackageName = null;
            // The native call takes the flag as an integer: true becomes 1 and false becomes 0.
            int returnIsEncrypted = isEncrypted == true ? 1 : 0;
            try
            {
                strPackageName = DTMDispatch.RunDirect<String>(browserInstanceId, "bmExportPayRollData",
                    () => FEATURESBRIDGE.BMExportPayRollData(yearReqd, returnIsEncrypted));
            }
            catch (Exception ex)
            {
                TraceMessage.Error(
                    "BulkMigration::Error - MethodName=bmExportPayRollData, Severe_Error=True, Error_Message=DTMBusinessLogic::bmExportPayRollData caught exception :" + ex.Message);
            }

            return strPackageName;
        }

        /// <summary>
        /// Builds the path from LocalApplicationData, then two fixed folder names, then the major
        /// version number as the last segment, for example
        /// LocalApplicationData\...\BatchMigration\N. Nothing is created on disk, and exceptions
        /// from the version lookup are not caught.
        /// </summary>
        public String bmGetBatchMigrationRootFolder()
        {
            ProxyToQb proxyToQb = new ProxyToQb();
            String profileDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string productNumber = proxyToQb.GetQBMajorVersion().ToString();

	        return Path.Combine(
                profileDirectory,
                "Intuit",
                "BatchMigration",
                productNumber);
        }

        /// <summary>
        /// Opens the native save dialog and returns the chosen path. An exception leaves the empty
        /// string.
        /// </summary>
        public String bmGetExportFileSaveLocation()
        {
            String strPackageName = string.Empty;
            try
            {
                strPackageName = FEATURESBRIDGE.BMOpenFileSaveDialog();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmGetExportFileSaveLocation, Error_Message=DTMBusinessLogic::bmGetExportFileSaveLocation caught exception :" + ex.Message);
                return strPackageName;
            }

            return strPackageName;
        }
        public String bmGetExportFileSaveLocationV2()
        {
            String strPackageName = string.Empty;
            try
            {
                // When the DCE flag for the new bulk migration flow reads "0", the empty string is
                // returned. Otherwise the location is the batch migration root joined with the
                // current company GUID, which bmSaveExportFile can then fill. The folder is not
                // created here.
                if (ConfigHelper.GetValueFromDCE(DTMConsts.DCEBulkMigrationBaseKey, DTMConsts.DCENewBulkMigrationFlowEnabled) == "0")
                {
                    return strPackageName;
                }
                strPackageName = Path.Combine(bmGetBatchMigrationRootFolder(), GetCompanyGUID());
            }
            catch (Exception ex)
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmGetExportFileSaveLocationV2, Error_Message=DTMBusinessLogic::bmGetExportFileSaveLocationV2 caught exception :" + ex.Message);
                return strPackageName;
            }

            return strPackageName;
        }


        /// <summary>
        /// Sums the lengths of every file under the attachment folder, subfolders included, so an
        /// empty folder gives 0. getAttachmentFolderPath can return a path that does not exist;
        /// EnumerateFiles then throws and the catch turns the result into 0.
        /// </summary>
        public Int64 getAttachmentSize()
        {
            Int64 totalFileSize = 0;
            try
            {
                String attachmentFolderPath = getAttachmentFolderPath();

                if (string.IsNullOrEmpty(attachmentFolderPath))
                {
                    TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentSize attachmentFolderPath is empty");
                    return totalFileSize;
                }

                // The anonymous object pairing each path with its FileInfo is only a step to reach
                // Length.
                totalFileSize = Directory.EnumerateFiles(attachmentFolderPath, "*", SearchOption.AllDirectories)
                                  .Select(file => new { file, fileInfo = new FileInfo(file) })
                                  .Select(d => d.fileInfo.Length)
                                  .Sum();
            }catch (Exception ex){ 
                totalFileSize = 0;
                TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentSize, Error_Message=DTMBusinessLogic::getAttachmentSize caught exception :"+ex.Message);
            }

            return totalFileSize;
        }

        /// <summary>
        /// Counts files recursively in the same folder that getAttachmentSize measures. The result
        /// is 0 on an empty path or any exception.
        /// </summary>
        public int getAttachmentCount()
        {
            int fileCount = 0;
            try
            {
                String attachmentFolderPath = getAttachmentFolderPath();

                if (string.IsNullOrEmpty(attachmentFolderPath))
                {
                    TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentCount attachmentFolderPath is empty");
                    return fileCount;
                }

                fileCount = Directory.EnumerateFiles(attachmentFolderPath, "*", SearchOption.AllDirectories).Count();
            }
            catch (Exception ex)
            {
                fileCount = 0;
                TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentCount, Error_Message=DTMBusinessLogic::getAttachmentCount caught exception :" + ex.Message);
            }

            return fileCount;
        }

        /// <summary>
        /// Asks the native layer for the attachment folder pointer and converts it to a string
        /// inside DTMDispatch.Run. A zero pointer yields the empty string. An empty or nonexistent
        /// directory is only logged, and its path is still returned, so callers must check that it
        /// exists. A null from Run is mapped to the empty string.
        /// </summary>
        public String getAttachmentFolderPath(String browserInstanceId = "")
        {
            string attachmentFolderPath = "";
            try
            {
                attachmentFolderPath = DTMDispatch.Run(browserInstanceId, "getAttachmentFolderPath", () =>
                {
                    String path = string.Empty;
                    IntPtr attachFolderPath = IntPtr.Zero;
                    
                    FEATURESBRIDGE.GetAttachDocumentFolderPath(ref attachFolderPath);
                    if (attachFolderPath == IntPtr.Zero)
                    {
                        TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentFolderPath unable to fetch attachment folder path");
                        return path;
                    }

                    //converting attachment folder path from unmanaged to managed.
                    path = Marshal.PtrToStringAnsi(attachFolderPath);
                    if (string.IsNullOrEmpty(path))
                    {
                        TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentFolderPath attachmentFolderPath is empty");
                        return path;
                    }

                    if (!Directory.Exists(path))
                    {
                        TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentFolderPath attachmentFolderPath directory is invalid, attachmentFolderPath=" + path);
                        return path;
                    }
                    return path;
                });
            }
            catch (Exception ex)
            {
                attachmentFolderPath = "";
                TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentFolderPath, Error_Message=DTMBusinessLogic::getAttachmentFolderPath caught exception :" + ex.Message);
            }

            return attachmentFolderPath ?? "";
        }

        /// <summary>
        /// Zips the whole attachment folder to a sibling file named after it with .zip appended,
        /// for example C:\Data\Attach becomes C:\Data\Attach.zip. Returns that path, or the empty
        /// string on failure.
        /// </summary>
        public String getAttachmentZipFolderPath()
        {
            string attachmentZipPath = "";
            try
            {
                String attachmentFolderPath = getAttachmentFolderPath();
                if (string.IsNullOrEmpty(attachmentFolderPath))
                {
                    TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentZipFolderPath attachmentFolderPath is empty");
                    return attachmentZipPath;
                }

                attachmentZipPath = attachmentFolderPath;
                attachmentZipPath = attachmentZipPath + ".zip";

                // Any older zip is removed first because ZipFile.CreateFromDirectory throws when
                // the destination file already exists.
                if (File.Exists(attachmentZipPath))
                {
                    File.Delete(attachmentZipPath);
                }

                // With includeBaseDirectory true, every entry is stored under the folder's own
                // name inside the archive.
                ZipFile.CreateFromDirectory(attachmentFolderPath, attachmentZipPath, CompressionLevel.Optimal, true);

                TraceMessage.Info(String.Format("AttachmentMigration::info - MethodName=getAttachmentZipFolderPath attachmentZipPath Path is created"));

            }
            catch (Exception ex)
            {
                attachmentZipPath = "";
                TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentZipFolderPath, Error_Message=DTMBusinessLogic::getAttachmentZipFolderPath caught exception :" + ex.Message);
            }

            return attachmentZipPath;
        }

        /// <summary>
        /// Returns the length of the file at the given path, normally the zip path from
        /// getAttachmentZipFolderPath. A missing file makes FileInfo.Length throw, and the result
        /// is then 0.
        /// </summary>
        public Int64 getAttachmentZipFolderSize(string attachmentFolderPath)
        {
            Int64 size = 0;
            try
            {
                FileInfo zipInfo = new FileInfo(attachmentFolderPath);
                size = zipInfo.Length;
            }
            catch (Exception ex)
            {
                size = 0;
                TraceMessage.Error("AttachmentMigration::Error - MethodName=getAttachmentZipFolderSize, Error_Message=DTMBusinessLogic::getAttachmentZipFolderSize caught exception :" + ex.Message);
            }

            return size;
        }

        /// <summary>
        /// Returns true only when the file existed and File.Delete returned. Exceptions from the
        /// delete are not caught here.
        /// </summary>
        public Boolean deleteAttachmentZipFolderPath(string attachmentZipPath)
        {
            Boolean isDeleted = false;
            if (string.IsNullOrEmpty(attachmentZipPath))
            {
                TraceMessage.Error(String.Format("AttachmentMigration::Error - MethodName=deleteAttachmentZipFolderPath attachmentZipPath Path is empty"));
                return isDeleted;
            }
            
            if (File.Exists(attachmentZipPath))
            {
                File.Delete(attachmentZipPath);
                isDeleted = true;
                TraceMessage.Info(String.Format("AttachmentMigration::info - MethodName=deleteAttachmentZipFolderPath attachmentZipPath Path is deleted"));
                return isDeleted;
            }
            return isDeleted;
        }

        /// <summary>
        /// Zips the native bulk-migration export folder into destinationPath after removing any
        /// file already there. Unlike the attachment zip it uses the default compression and no
        /// base directory, so files sit at the archive root. Returns true only once the archive has
        /// been written.
        /// </summary>
        public bool bmCreateZipFile(string destinationPath)
        {
            bool retVal = false;
            try
            {
                if (string.IsNullOrEmpty(destinationPath))
                {
                    TraceMessage.Error(String.Format("BulkMigration::Error - MethodName=bmCreateZipFile failed to create zip as destination Path is empty"));
                    return retVal;
                }
                String exportFilePath = FEATURESBRIDGE.BMGetExportFolderPath(false);
                if (string.IsNullOrEmpty(exportFilePath))
                {
                    TraceMessage.Error("BulkMigration::Error - MethodName=bmCreateZipFile unable to fetch exportFilePath");
                    return retVal;
                }

                if (!Directory.Exists(exportFilePath))
                {
                    TraceMessage.Error("BulkMigration::Error - MethodName=bmCreateZipFile exportFilePath directory is invalid, exportFilePath="+ exportFilePath);
                    return retVal;
                }

                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }

                // Without includeBaseDirectory, the export folder's own name does not appear in
                // the archive.
                ZipFile.CreateFromDirectory(exportFilePath, destinationPath);
                retVal = true;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmCreateZipFile, Error_Message=DTMBusinessLogic::bmCreateZipFile caught exception :" + ex.Message);
            }

            return retVal;
        }

        /// <summary>
        /// Uses the same recursive size sum as getAttachmentSize, over the folder from
        /// getTemplateFolderPath, with 0 for an empty path or any exception.
        /// </summary>
        public Int64 getTemplateSize()
        {
            Int64 totalFileSize = 0;
            try
            {
                String templateFolderPath = getTemplateFolderPath();

                if (string.IsNullOrEmpty(templateFolderPath))
                {
                    TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateSize templateFolderPath is empty");
                    return totalFileSize;
                }

                totalFileSize = Directory.EnumerateFiles(templateFolderPath, "*", SearchOption.AllDirectories)
                    .Select(file => new { file, fileInfo = new FileInfo(file) })
                    .Select(d => d.fileInfo.Length)
                    .Sum();
            }
            catch (Exception ex)
            {
                totalFileSize = 0;
                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateSize, Error_Message=DTMBusinessLogic::getTemplateSize caught exception :" + ex.Message);
            }

            return totalFileSize;
        }

        /// <summary>
        /// Counts files recursively in the template folder, giving 0 when the path is empty or
        /// enumeration fails.
        /// </summary>
        public int getTemplateCount()
        {
            int fileCount = 0;
            try
            {
                String templateFolderPath = getTemplateFolderPath();

                if (string.IsNullOrEmpty(templateFolderPath))
                {
                    TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateCount templateFolderPath is empty");
                    return fileCount;
                }

                fileCount = Directory.EnumerateFiles(templateFolderPath, "*", SearchOption.AllDirectories).Count();
            }
            catch (Exception ex)
            {
                fileCount = 0;
                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateCount, Error_Message=DTMBusinessLogic::getTemplateCount caught exception :" + ex.Message);
            }

            return fileCount;
        }

        /// <summary>
        /// Unlike the attachment lookup, the native template export reports success as a bool. Only
        /// a true result lets the pointer be read, and false leaves the empty string. A nonexistent
        /// directory is logged, but its path is still returned.
        /// </summary>
        public String getTemplateFolderPath(String browserInstanceId = "")
        {
            string templateFolderPath = "";
            try
            {
                templateFolderPath = DTMDispatch.Run(browserInstanceId, "templateFolderPath", () =>
                {
                    String path = string.Empty;
                    IntPtr templateFolder = IntPtr.Zero;

                    if (FEATURESBRIDGE.BMExportTemplateFolder(ref templateFolder))
                    {
                        //converting template folder path from unmanaged to managed.
                        if (templateFolder == IntPtr.Zero)
                        {
                            TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateFolderPath unable to fetch template folder path");
                            return path;
                        }

                        path = Marshal.PtrToStringAnsi(templateFolder);
                        if (string.IsNullOrEmpty(path))
                        {
                            TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateFolderPath template folder path is empty");
                            return path;
                        }

                        if (!Directory.Exists(path))
                        {
                            TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateFolderPath template directory is invalid, templateFolderPath=" + path);
                            return path;
                        }
                    }
                    return path;
                });
            }
            catch (Exception ex)
            {
                templateFolderPath = "";
                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateFolderPath, Error_Message=DTMBusinessLogic::gettemplateFolderPath caught exception :" + ex.Message);
            }

            return templateFolderPath ?? "";
        }

        /// <summary>
        /// Follows the same flow as getTemplateFolderPath, but uses the by-transaction-type native
        /// export and forwards bExportAttr unchanged. BuildGroupedTemplateExportInfo treats each
        /// subfolder of the returned folder as one transaction type.
        /// </summary>
        public String getTemplateFolderPathByTransactionType(bool bExportAttr, String browserInstanceId = "")
        {
            string templateFolderPath = "";
            try
            {
                templateFolderPath = DTMDispatch.Run(browserInstanceId, "templateFolderPathByTransactionType", () =>
                {
                    String path = string.Empty;
                    IntPtr templateFolder = IntPtr.Zero;

                    if (FEATURESBRIDGE.BMExportTemplateFolderByTransactionType(ref templateFolder, bExportAttr))
                    {
                        //converting template folder path from unmanaged to managed.
                        if (templateFolder == IntPtr.Zero)
                        {
                            TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateFolderPathByTransactionType unable to fetch template folder path");
                            return path;
                        }

                        path = Marshal.PtrToStringAnsi(templateFolder);
                        if (string.IsNullOrEmpty(path))
                        {
                            TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateFolderPathByTransactionType template folder path is empty");
                            return path;
                        }

                        if (!Directory.Exists(path))
                        {
                            TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateFolderPathByTransactionType template directory is invalid, templateFolderPath=" + path);
                            return path;
                        }
                    }
                    return path;
                });
            }
            catch (Exception ex)
            {
                templateFolderPath = "";
                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateFolderPathByTransactionType, Error_Message=DTMBusinessLogic::getTemplateFolderPathByTransactionType caught exception :" + ex.Message);
            }

            return templateFolderPath ?? "";
        }

        /// <summary>
        /// Fetches a native JSON string describing templates per transaction type and parses it
        /// into a JObject. Returns null when the native call fails, the pointer is zero, the string
        /// is empty, Run throws, or the text does not parse as a JSON object.
        /// BuildGroupedTemplateExportInfo treats null as no details.
        /// </summary>
        private JObject getTemplateDetailsByTransactionType(String browserInstanceId = "")
        {
            string templateDetailsJson = "";
            try
            {
                templateDetailsJson = DTMDispatch.Run(browserInstanceId, "templateDetailsByTransactionType", () =>
                {
                    String templateDetails = string.Empty;
                    IntPtr templateDetailsPtr = IntPtr.Zero;

                    if (!FEATURESBRIDGE.BMGetTemplateDetailsByTransactionType(ref templateDetailsPtr))
                    {
                        TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateDetailsByTransactionType native call returned false");
                        return templateDetails;
                    }

                    if (templateDetailsPtr == IntPtr.Zero)
                    {
                        TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateDetailsByTransactionType unable to fetch template details");
                        return templateDetails;
                    }

                    templateDetails = Marshal.PtrToStringAnsi(templateDetailsPtr);
                    return templateDetails;
                });
            }
            catch (Exception ex)
            {
                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateDetailsByTransactionType, Error_Message=DTMBusinessLogic::getTemplateDetailsByTransactionType caught exception :" + ex.Message);
                return null;
            }

            // Run can yield null as well as an empty string, and both mean no details.
            if (string.IsNullOrEmpty(templateDetailsJson))
            {
                return null;
            }

            try
            {
                // JObject.Parse rejects a top-level JSON array as well as malformed text, and
                // either case becomes null below.
                return JObject.Parse(templateDetailsJson);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateDetailsByTransactionType, Error_Message=Unable to parse template details JSON :" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Produces a JSON report of the grouped template export. The report is serialized even on
        /// failure, so the caller reads success and the error fields instead of catching. With the
        /// config switch off or no usable folder, exportSucceeded stays false and success ends
        /// false. This variant neither clears the earlier native export folder nor writes the info
        /// file, and its zip is not recorded for deleteTemplateFolderPath.
        /// </summary>
        public String getTemplateExportByTransactionTypeInfo(bool includeTemplateZipPath = false, String browserInstanceId = "")
        {
            JObject exportInfo = CreateEmptyTemplateExportInfo();
            // zipRequested is set again after the grouped info replaces this object, because
            // BuildGroupedTemplateExportInfo starts from a fresh empty report.
            exportInfo["zipRequested"] = includeTemplateZipPath;

            try
            {
                if (!IsTemplateExportByTransactionTypeEnabled())
                {
                    exportInfo["exportError"] = "Template export by transaction type is disabled. Set [DTM] TemplateExportByTransactionTypeEnabled=1.";
                    FinalizeTemplateExportInfoSuccess(exportInfo, includeTemplateZipPath);
                    return JsonConvert.SerializeObject(exportInfo);
                }

                String templateFolderPath = getTemplateFolderPathByTransactionType(false, browserInstanceId);
                if (string.IsNullOrEmpty(templateFolderPath) || !Directory.Exists(templateFolderPath))
                {
                    exportInfo["exportError"] = "Template export failed or template folder is unavailable. See TemplateMigration logs.";
                    FinalizeTemplateExportInfoSuccess(exportInfo, includeTemplateZipPath);
                    return JsonConvert.SerializeObject(exportInfo);
                }

                // No details are passed, so no templates arrays are added and
                // totalMissingImageCount stays 0.
                exportInfo = BuildGroupedTemplateExportInfo(templateFolderPath);
                exportInfo["zipRequested"] = includeTemplateZipPath;
                exportInfo["zipCreated"] = false;
                exportInfo["zipError"] = "";

                if (includeTemplateZipPath)
                {
                    KeyValuePair<string, string> zipResult = CreateTemplateZipFromFolder(templateFolderPath, "getTemplateExportByTransactionTypeInfo");
                    // An empty Key means the zip failed. The Value then carries the error, and a
                    // generic message is used if it is empty too.
                    if (!string.IsNullOrEmpty(zipResult.Key))
                    {
                        exportInfo["templateZipPath"] = zipResult.Key;
                        // The zip size is read from disk right after creation.
                        exportInfo["zipSizeBytes"] = new FileInfo(zipResult.Key).Length;
                        exportInfo["zipCreated"] = true;
                        exportInfo["zipError"] = "";
                    }
                    else
                    {
                        exportInfo["zipCreated"] = false;
                        exportInfo["zipError"] = string.IsNullOrEmpty(zipResult.Value) ? "Failed to create template zip file." : zipResult.Value;
                    }
                }

                // Recomputes success from exportSucceeded and, when a zip was requested, from
                // zipCreated.
                FinalizeTemplateExportInfoSuccess(exportInfo, includeTemplateZipPath);
                return JsonConvert.SerializeObject(exportInfo);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateExportByTransactionTypeInfo, Error_Message=DTMBusinessLogic::getTemplateExportByTransactionTypeInfo caught exception :" + ex.Message);
                exportInfo["exportError"] = ex.Message;
                FinalizeTemplateExportInfoSuccess(exportInfo, includeTemplateZipPath);
                return JsonConvert.SerializeObject(exportInfo);
            } 
        }

        /// <summary>
        /// Runs the full template export with attributes. It clears the previous native export
        /// folder, exports into a fresh one, and merges per-template details. It then records the
        /// image folder, writes the report as TemplateExportInfo.json inside the template folder
        /// and, if requested, zips that folder. Any exception marks the zip as not created and runs
        /// deleteTemplateFolderPath, which removes the recorded zip and the native export folder.
        /// </summary>
        public String getTemplateExportByTransactionTypeInfoWithAttributes(bool bExportAttr, bool includeTemplateZipPath = false, String browserInstanceId = "")
        {
            JObject exportInfo = CreateEmptyTemplateExportInfo();
            exportInfo["zipRequested"] = includeTemplateZipPath;
            String templateFolderPath = "";

            try
            {
                if (!IsTemplateExportByTransactionTypeEnabled())
                {
                    exportInfo["exportError"] = "Template export by transaction type is disabled. Set [DTM] TemplateExportByTransactionTypeEnabled=1.";
                    FinalizeTemplateExportInfoSuccess(exportInfo, includeTemplateZipPath);
                    return JsonConvert.SerializeObject(exportInfo);
                }

                // Deleting first means the counts and sizes gathered below come only from this
                // export and not from an earlier one.
                FEATURESBRIDGE.BMDeleteExportTemplateFolder();

                templateFolderPath = getTemplateFolderPathByTransactionType(bExportAttr, browserInstanceId);
                if (string.IsNullOrEmpty(templateFolderPath) || !Directory.Exists(templateFolderPath))
                {
                    exportInfo["exportError"] = "Template export failed or template folder is unavailable. See TemplateMigration logs.";
                    FinalizeTemplateExportInfoSuccess(exportInfo, includeTemplateZipPath);
                    return JsonConvert.SerializeObject(exportInfo);
                }

                // A null result from the details call leaves each type without a templates array
                // and the missing-image total at 0.
                JObject templateDetails = getTemplateDetailsByTransactionType(browserInstanceId);
                exportInfo = BuildGroupedTemplateExportInfo(templateFolderPath, templateDetails);
                exportInfo["zipRequested"] = includeTemplateZipPath;
                // zipCreated starts equal to zipRequested, so the report saved to disk below,
                // which is written before the zip exists, already shows the requested zip. The
                // real outcome replaces it once zipping has been tried.
                exportInfo["zipCreated"] = includeTemplateZipPath;
                exportInfo["zipError"] = "";

                String imageFolderPath = "";
                IntPtr imageFolder = IntPtr.Zero;
                FEATURESBRIDGE.BMGetTemplateImageFolderPath(ref imageFolder);
                // PtrToStringAnsi yields null for a zero pointer, and that null is what gets
                // stored in imageFolderPath.
                imageFolderPath = Marshal.PtrToStringAnsi(imageFolder);
                exportInfo["imageFolderPath"] = imageFolderPath;

                // The report is written before zipping so that TemplateExportInfo.json ends up
                // inside the archive. The saved file therefore has an empty templateZipPath, a
                // zero zipSizeBytes, and the success value set by BuildGroupedTemplateExportInfo.
                WriteTemplateExportInfoToFile(exportInfo, templateFolderPath); 

                if (includeTemplateZipPath)
                {
                    KeyValuePair<string, string> zipResult = CreateTemplateZipFromFolder(templateFolderPath, "getTemplateExportByTransactionTypeInfoWithAttributes");
                    if (!string.IsNullOrEmpty(zipResult.Key))
                    {
                        exportInfo["templateZipPath"] = zipResult.Key;
                        // Recording the path lets deleteTemplateFolderPath remove this zip later,
                        // including the call in the catch below.
                        SetCreatedTemplateZipPath(zipResult.Key);
                        exportInfo["zipSizeBytes"] = new FileInfo(zipResult.Key).Length;
                        exportInfo["zipCreated"] = true;
                        exportInfo["zipError"] = "";
                    }
                    else
                    {
                        exportInfo["zipCreated"] = false;
                        exportInfo["zipError"] = string.IsNullOrEmpty(zipResult.Value) ? "Failed to create template zip file." : zipResult.Value;
                    }
                }

                FinalizeTemplateExportInfoSuccess(exportInfo, includeTemplateZipPath);
                return JsonConvert.SerializeObject(exportInfo); 
            }
            catch (Exception ex)
            {
                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateExportByTransactionTypeInfo, Error_Message=DTMBusinessLogic::getTemplateExportByTransactionTypeInfo caught exception :" + ex.Message);
                exportInfo["exportError"] = ex.Message;
                exportInfo["zipCreated"] = false;
                FinalizeTemplateExportInfoSuccess(exportInfo, includeTemplateZipPath);
                // Cleanup runs only on an exception. The early returns for a disabled switch or a
                // missing folder leave files as they are.
                deleteTemplateFolderPath();
                return JsonConvert.SerializeObject(exportInfo);
            }   
        }

        /// <summary>
        /// Returns the native per-type template counts as JSON text with success and error added,
        /// and each object in the types array gains a readable transactionTypeName. When the counts
        /// are unavailable, a fallback object is returned instead, with success false, empty totals
        /// and an empty types array.
        /// </summary>
        public String getTemplateCountsByTransactionType(String browserInstanceId = "")
        {
            JObject counts = fetchTemplateCountsByTransactionType(browserInstanceId);

            if (counts == null)
            {
                counts = new JObject
                {
                    ["success"] = false,
                    ["error"] = "Template counts are unavailable. See TemplateMigration logs.",
                    ["totals"] = new JObject(),
                    ["types"] = new JArray()
                };
            }
            else
            {
                counts["success"] = true;
                counts["error"] = "";

                // A types value that is not an array, and entries in it that are not objects, are
                // left untouched.
                if (counts["types"] is JArray typeArray)
                {
                    foreach (JToken typeToken in typeArray)
                    {
                        if (typeToken is JObject typeObject)
                        {
                            int transactionType;
                            // transactionType is read as text, so both numbers and numeric strings
                            // parse, and anything else becomes -1 and maps to Unknown. For example
                            // {"transactionType":3} gains "transactionTypeName":"PO".
                            if (!int.TryParse(typeObject["transactionType"]?.ToString(), out transactionType))
                            {
                                transactionType = -1;
                                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateCountsByTransactionType unable to parse transactionType");
                            }

                            typeObject["transactionTypeName"] = GetTemplateTransactionTypeName(transactionType);
                        }
                    }
                }
            }

            return JsonConvert.SerializeObject(counts);
        }

        /// <summary>
        /// Uses the same native-pointer-to-JObject pattern as getTemplateDetailsByTransactionType,
        /// for the counts export, and returns null on any failure.
        /// </summary>
        private JObject fetchTemplateCountsByTransactionType(String browserInstanceId = "")
        {
            string templateCountsJson = "";
            try
            {
                templateCountsJson = DTMDispatch.Run(browserInstanceId, "templateCountsByTransactionType", () =>
                {
                    String templateCounts = string.Empty;
                    IntPtr templateCountsPtr = IntPtr.Zero;

                    if (!FEATURESBRIDGE.BMGetTemplateCountsByTransactionType(ref templateCountsPtr))
                    {
                        TraceMessage.Error("TemplateMigration::Error - MethodName=fetchTemplateCountsByTransactionType native call returned false");
                        return templateCounts;
                    }

                    if (templateCountsPtr == IntPtr.Zero)
                    {
                        TraceMessage.Error("TemplateMigration::Error - MethodName=fetchTemplateCountsByTransactionType unable to fetch template counts");
                        return templateCounts;
                    }

                    templateCounts = Marshal.PtrToStringAnsi(templateCountsPtr);
                    return templateCounts;
                });
            }
            catch (Exception ex)
            {
                TraceMessage.Error("TemplateMigration::Error - MethodName=fetchTemplateCountsByTransactionType, Error_Message=DTMBusinessLogic::fetchTemplateCountsByTransactionType caught exception :" + ex.Message);
                return null;
            }

            if (string.IsNullOrEmpty(templateCountsJson))
            {
                return null;
            }

            try
            {
                return JObject.Parse(templateCountsJson);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("TemplateMigration::Error - MethodName=fetchTemplateCountsByTransactionType, Error_Message=Unable to parse template counts JSON :" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The switch is on only when the config value is exactly "1". A missing or different value
        /// disables both template-by-type exports.
        /// </summary>
        private static bool IsTemplateExportByTransactionTypeEnabled()
        {
            return ConfigHelper.GetConfigValue(DTMConsts.DCEBaseKey, DTMConsts.DCETemplateExportByTransactionTypeEnabledKey) == "1";
        }

        /// <summary>
        /// Writes the report as indented JSON, UTF-8 without a byte order mark, to
        /// TemplateExportInfo.json in the template folder, overwriting any earlier copy.
        /// exportInfoFilePath and exportInfoFileError are set on the same JObject before
        /// serializing, so they appear both in the file and in the JSON the caller returns. Returns
        /// the file path, or the empty string on failure.
        /// </summary>
        private static string WriteTemplateExportInfoToFile(JObject info, string templateFolderPath)
        {
            string exportInfoFilePath = "";
            try
            {
                if (string.IsNullOrEmpty(templateFolderPath) || !Directory.Exists(templateFolderPath))
                {
                    info["exportInfoFileError"] = "Template folder is unavailable.";
                    TraceMessage.Error("TemplateMigration::Error - MethodName=WriteTemplateExportInfoToFile template folder is unavailable, templateFolderPath=" + templateFolderPath);
                    return exportInfoFilePath;
                }

                exportInfoFilePath = Path.Combine(templateFolderPath, "TemplateExportInfo.json");
                // Resetting the attributes to Normal clears a read-only flag, which would
                // otherwise make WriteAllText throw when overwriting.
                if (File.Exists(exportInfoFilePath))
                {
                    File.SetAttributes(exportInfoFilePath, FileAttributes.Normal);
                }
                info["exportInfoFilePath"] = exportInfoFilePath;
                info["exportInfoFileError"] = "";

                File.WriteAllText(
                    exportInfoFilePath,
                    JsonConvert.SerializeObject(info, Newtonsoft.Json.Formatting.Indented),
                    new UTF8Encoding(false));

                TraceMessage.Info("TemplateMigration::info - MethodName=WriteTemplateExportInfoToFile export info written");
                return exportInfoFilePath;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("TemplateMigration::Error - MethodName=WriteTemplateExportInfoToFile, Error_Message=DTMBusinessLogic::WriteTemplateExportInfoToFile caught exception :" + ex.Message);
                // The error is stored on the report object so that the caller's JSON shows why the
                // file is missing.
                info["exportInfoFilePath"] = "";
                info["exportInfoFileError"] = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// success is true only when exportSucceeded is true and either no zip was requested or
        /// zipCreated is true. For example, exportSucceeded true, zipRequested true and zipCreated
        /// false gives false. A missing field counts as false.
        /// </summary>
        private static void FinalizeTemplateExportInfoSuccess(JObject info, bool zipRequested)
        {
            bool exportSucceeded = info["exportSucceeded"]?.Value<bool>() ?? false;
            bool zipCreated = info["zipCreated"]?.Value<bool>() ?? false;
            info["success"] = exportSucceeded && (!zipRequested || zipCreated);
        }

        /// <summary>
        /// Builds a new report containing every field the callers read, so absent data serializes
        /// as empty strings, zeros and an empty array. The 0L literals keep the byte totals typed
        /// as 64-bit values.
        /// </summary>
        private static JObject CreateEmptyTemplateExportInfo()
        {
            return new JObject
            {
                ["success"] = false,
                ["exportSucceeded"] = false,
                ["zipRequested"] = false,
                ["zipCreated"] = false,
                ["exportError"] = "",
                ["zipError"] = "",
                ["templateFolderPath"] = "",
                ["templateZipPath"] = "",
                ["totalTemplateCount"] = 0,
                ["totalSizeBytes"] = 0L,
                ["zipSizeBytes"] = 0L,
                ["totalMissingImageCount"] = 0,
                ["imageFolderPath"] = "",
                ["templateTypes"] = new JArray()
            };
        }

        private static void SetCreatedTemplateZipPath(string zipPath)
        {
            s_templateZipPath = zipPath;
        }

        public static string GetCreatedTemplateZipPath()
        {
            return s_templateZipPath;
        }

        /// <summary>
        /// Zips a folder to a sibling .zip, with the folder itself as the archive's top entry. The
        /// Key holds the zip path on success and the empty string otherwise. The Value holds the
        /// error text on failure and the empty string on success.
        /// </summary>
        private static KeyValuePair<string, string> CreateTemplateZipFromFolder(string templateFolderPath, string methodName)
        {
            string templateZipPath = "";
            try
            {
                if (string.IsNullOrEmpty(templateFolderPath))
                {
                    string error = "Template folder path is empty.";
                    TraceMessage.Error("TemplateMigration::Error - MethodName=" + methodName + " " + error);
                    return new KeyValuePair<string, string>(templateZipPath, error);
                }

                if (!Directory.Exists(templateFolderPath))
                {
                    string error = "Template folder does not exist.";
                    TraceMessage.Error("TemplateMigration::Error - MethodName=" + methodName + " " + error);
                    return new KeyValuePair<string, string>(templateZipPath, error);
                }

                // For example, a folder C:\T\Templates yields C:\T\Templates.zip. An existing file
                // of that name is deleted first because CreateFromDirectory does not overwrite.
                templateZipPath = templateFolderPath + ".zip";
                if (File.Exists(templateZipPath))
                {
                    File.Delete(templateZipPath);
                }

                ZipFile.CreateFromDirectory(templateFolderPath, templateZipPath, CompressionLevel.Optimal, true);
                TraceMessage.Info(String.Format("TemplateMigration::info - MethodName={0} templateZipPath Path is created", methodName));
                return new KeyValuePair<string, string>(templateZipPath, "");
            }
            catch (Exception ex)
            {
                templateZipPath = "";
                TraceMessage.Error("TemplateMigration::Error - MethodName=" + methodName + ", Error_Message=DTMBusinessLogic::CreateTemplateZipFromFolder caught exception :" + ex.Message);
                return new KeyValuePair<string, string>(templateZipPath, ex.Message);
            }
        } 

        /// <summary>
        /// Maps the numeric transaction types, used as folder names and in the native counts JSON,
        /// to names. Only 0 through 9 are known; every other value, including the -1 used for
        /// unparsable input, gives Unknown.
        /// </summary>
        private static string GetTemplateTransactionTypeName(int transactionType)
        {
            switch (transactionType)
            {
                case 0: return "Invoice";
                case 1: return "CreditMemo";
                case 2: return "CashSale";
                case 3: return "PO";
                case 4: return "Statement";
                case 5: return "Estimate";
                case 6: return "SalesOrder";
                case 7: return "BuildAssembly";
                case 8: return "PaymentRcpt";
                case 9: return "BillPayment";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// Walks the immediate subfolders of the template folder, treating each folder's name as a
        /// transaction type number and its top-level .DES files as templates, and builds per-type
        /// entries plus totals. A missing folder returns an empty report with exportSucceeded
        /// false. When templateDetails is given, each type's templates array is copied from the key
        /// equal to the type number, and their imagesMissing values are summed.
        /// </summary>
        private static JObject BuildGroupedTemplateExportInfo(string templateFolderPath, JObject templateDetails = null)
        {
            JObject exportInfo = CreateEmptyTemplateExportInfo();
            if (string.IsNullOrEmpty(templateFolderPath) || !Directory.Exists(templateFolderPath))
            {
                return exportInfo;
            }

            // success is set here but is recomputed by FinalizeTemplateExportInfoSuccess before
            // either caller returns the report.
            exportInfo["success"] = true;
            exportInfo["exportSucceeded"] = true;
            exportInfo["exportError"] = "";
            exportInfo["templateFolderPath"] = templateFolderPath;

            JArray templateTypes = new JArray();
            long totalTemplateCount = 0;
            long totalSizeBytes = 0;
            long totalMissingImageCount = 0;

            string[] transactionTypeFolders = Directory.GetDirectories(templateFolderPath);
            foreach (string transactionTypeFolder in transactionTypeFolders)
            {
                // Only .DES files directly inside the type folder count; nested folders and other
                // file types are ignored. A folder with no such files is skipped entirely, so it
                // appears neither in templateTypes nor in the totals.
                List<string> files = Directory.EnumerateFiles(transactionTypeFolder, "*.DES", SearchOption.TopDirectoryOnly).ToList();
                if (files.Count == 0)
                {
                    continue;
                }

                long sizeBytes = files.Sum(file => new FileInfo(file).Length);
                int templateCount = files.Count;
                int transactionType;
                // A folder named 5 holding three .DES files of 4000 bytes each gives
                // transactionType 5, transactionTypeName Estimate, templateCount 3 and sizeBytes
                // 12000. A non-numeric folder name gives -1 and Unknown.
                if (!int.TryParse(Path.GetFileName(transactionTypeFolder), out transactionType))
                {
                    transactionType = -1;
                }

                JObject typeInfo = new JObject
                {
                    ["transactionType"] = transactionType,
                    ["transactionTypeName"] = GetTemplateTransactionTypeName(transactionType),
                    ["templateCount"] = templateCount,
                    ["sizeBytes"] = sizeBytes,
                    ["folderPath"] = transactionTypeFolder
                };

                if (templateDetails != null)
                {
                    // The lookup key is the type number as text, for example "5". A missing key,
                    // or a value that is not an array, becomes an empty templates array.
                    JArray templates = templateDetails[transactionType.ToString()] as JArray;
                    typeInfo["templates"] = templates ?? new JArray();
                    if (templates != null)
                    {
                        foreach (JToken template in templates)
                        {
                            int imageMissing;
                            // imagesMissing values that do not parse as integers are skipped
                            // rather than counted.
                            if (int.TryParse(template["imagesMissing"]?.ToString(), out imageMissing))
                            {
                                totalMissingImageCount += imageMissing;
                            }
                        }
                    }
                }

                templateTypes.Add(typeInfo);
                // The totals are long, so many large folders do not overflow the running sums.
                totalTemplateCount += templateCount;
                totalSizeBytes += sizeBytes;
            }

            exportInfo["templateTypes"] = templateTypes;
            exportInfo["totalTemplateCount"] = totalTemplateCount;
            exportInfo["totalSizeBytes"] = totalSizeBytes;
            exportInfo["totalMissingImageCount"] = totalMissingImageCount;
            return exportInfo;
        }

        /// <summary>
        /// Zips the folder from getTemplateFolderPath through CreateTemplateZipFromFolder and
        /// returns only the path. On failure the error text is dropped and the empty string is
        /// returned. This zip is not recorded for deleteTemplateFolderPath.
        /// </summary>
        public String getTemplateZipFolderPath()
        {
            string templateZipPath = "";
            try
            {
                String templateFolderPath = getTemplateFolderPath();
                if (string.IsNullOrEmpty(templateFolderPath))
                {
                    TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateZipFolderPath templateFolderPath is empty");
                    return templateZipPath;
                }

                templateZipPath = CreateTemplateZipFromFolder(templateFolderPath, "getTemplateZipFolderPath").Key;
            }
            catch (Exception ex)
            {
                templateZipPath = "";
                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateZipFolderPath, Error_Message=DTMBusinessLogic::getTemplateZipFolderPath caught exception :" + ex.Message);
            }

            return templateZipPath;
        }

        /// <summary>
        /// Despite the parameter name, the argument is read as a file path, normally the zip path.
        /// A missing file gives 0.
        /// </summary>
        public Int64 getTemplateZipFolderSize(string templateFolderPath)
        {
            Int64 size = 0;
            try
            {
                FileInfo templateZipInfo = new FileInfo(templateFolderPath);
                size = templateZipInfo.Length;
            }
            catch (Exception ex)
            {
                size = 0;
                TraceMessage.Error("TemplateMigration::Error - MethodName=getTemplateZipFolderSize, Error_Message=DTMBusinessLogic::getTemplateZipFolderSize caught exception :" + ex.Message);
            }

            return size;
        }

        /// <summary>
        /// Deletes the zip recorded in s_templateZipPath if it still exists, then asks the native
        /// layer to delete its export folder. A failure deleting the zip is logged and does not
        /// stop the folder deletion. The return value reflects only the native folder deletion.
        /// </summary>
        public Boolean deleteTemplateFolderPath()
        {
            Boolean isDeleted = false;
            string templateZipPath = GetCreatedTemplateZipPath();
            try
            {
                if (string.IsNullOrEmpty(templateZipPath))
                {
                    TraceMessage.Warning(String.Format("TemplateMigration::Error - MethodName=deleteTemplateFolderPath templateZipPath Path is empty"));
                }
                else if (File.Exists(templateZipPath))
                {
                    File.Delete(templateZipPath);
                    TraceMessage.Info(String.Format("TemplateMigration::info - MethodName=deleteTemplateZipFolderPath templateZipPath Path is deleted"));
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("TemplateMigration::Error - MethodName=deleteTemplateFolderPath, Error_Message=DTMBusinessLogic::deleteTemplateFolderPath caught exception :" + ex.Message);
            }

            // Delete template folder created by the native caller.
            if (FEATURESBRIDGE.BMDeleteExportTemplateFolder())
            {
                isDeleted = true;
                TraceMessage.Info(String.Format("TemplateMigration::info - MethodName=deleteTemplateZipFolderPath template folder is deleted"));
            }

            return isDeleted;
        }
        
        /// <summary>
        /// Copies the native bulk-migration export into destinationPath as a self-checking folder.
        /// It holds the top-level export files except those whose path contains Beanstalk.txt, a
        /// file with the company file name, and a hidden checksum file with CreateMd5ForFolder's
        /// hash of everything else. Any earlier file or folder at destinationPath is removed first.
        /// Returns false when the new flow flag reads "0", the inputs are missing, or any step
        /// throws.
        /// </summary>
        public bool bmSaveExportFile(string destinationPath)
        {
            bool retVal = false;
            if (ConfigHelper.GetValueFromDCE(DTMConsts.DCEBulkMigrationBaseKey, DTMConsts.DCENewBulkMigrationFlowEnabled) == "0")
            {
                return retVal;
            }
            try
            {
                if (string.IsNullOrEmpty(destinationPath))
                {
                    TraceMessage.Error(String.Format("BulkMigration::Error - MethodName=bmCreateZipFile failed to create zip as destination Path is empty"));
                    return retVal;
                }
                String exportFilePath = FEATURESBRIDGE.BMGetExportFolderPath(false);
                if (string.IsNullOrEmpty(exportFilePath))
                {
                    TraceMessage.Error("BulkMigration::Error - MethodName=bmCreateZipFile unable to fetch exportFilePath");
                    return retVal;
                }

                if (!Directory.Exists(exportFilePath))
                {
                    TraceMessage.Error("BulkMigration::Error - MethodName=bmCreateZipFile exportFilePath directory is invalid, exportFilePath=" + exportFilePath);
                    return retVal;
                }

                // Both a folder and a plain file at the destination are cleared, so the directory
                // can be created fresh.
                if (Directory.Exists(destinationPath))
                {
                    Directory.Delete(destinationPath, true);
                }
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }

                Directory.CreateDirectory(destinationPath);
                // GetFiles is not recursive, so subfolders of the export are not copied.
                string[] files = Directory.GetFiles(exportFilePath);
                foreach(string file in files)
                {
                    // The exclusion is a substring test on the full path.
                    if(!file.Contains("Beanstalk.txt"))
                        File.Copy(file, Path.Combine(destinationPath, Path.GetFileName(file)));
                }

                string fileNamePath = Path.Combine(destinationPath, DTMConsts.filenameFile);
                // The file is created empty, then the company file name is appended as one line. A
                // zero pointer from the native call makes PtrToStringAnsi return null, and then
                // only a line break is written.
                FileStream fs = File.Create(fileNamePath);
                fs.Close();

                IntPtr ptrCompanyFileName = IntPtr.Zero;

                FEATURESBRIDGE.BMGetCompanyFileName(ref ptrCompanyFileName);

                String companyFileName = Marshal.PtrToStringAnsi(ptrCompanyFileName);

                using (StreamWriter file = new StreamWriter(fileNamePath, true))
                {
                    file.WriteLine(companyFileName);
                    file.Close();
                }
        
                string md5FilePath = Path.Combine(destinationPath, DTMConsts.checksumFile);

                // The checksum file is created empty and hidden before hashing. CreateMd5ForFolder
                // skips it by name, and the hash covers every other file already in the folder, so
                // adding any file afterwards makes IsFolderIntact fail.
                fs = File.Create(md5FilePath);
                File.SetAttributes(md5FilePath,File.GetAttributes(md5FilePath) | FileAttributes.Hidden);
                fs.Close();
                string hash = CreateMd5ForFolder(destinationPath);
                        
                // Appending to the empty file leaves the hash as its first line, which
                // IsFolderIntact reads back with ReadLine.
                using (StreamWriter file = new StreamWriter(md5FilePath, true))
                {
                    file.WriteLine(hash);
                    file.Close();
                }
                
                retVal = true;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmSaveExportFile, Error_Message=DTMBusinessLogic::bmSaveExportFile caught exception :" + ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Computes one MD5 over the top-level files of a folder, sorted by full path. For each
        /// file it feeds the lowercased path relative to the folder as UTF-8, then the file's
        /// bytes. Files whose path contains the checksum file name are skipped. The result is 32
        /// lowercase hex digits with no dashes, and renaming, adding, removing or editing any other
        /// top-level file changes it.
        /// </summary>
        public static string CreateMd5ForFolder(string path)
        {
            List<string> files = Directory.GetFiles(path).OrderBy(p => p).ToList();

            MD5 md5 = MD5.Create();

            for (int i = 0; i < files.Count; i++)
            {
                string filepath = files[i];
                if(!filepath.Contains(DTMConsts.checksumFile))
                {
                      // hash path
                    string relativePath = filepath.Substring(path.Length + 1);
                    byte[] pathBytes = Encoding.UTF8.GetBytes(relativePath.ToLower());
                    md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

                    // hash contents
                    byte[] contentBytes = File.ReadAllBytes(filepath);
                    // TransformFinalBlock runs when the loop reaches the last file in the sorted
                    // list, and md5.Hash is available only after that call.
                    if (i == files.Count - 1)
                        md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                    else
                        md5.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);
                }
            }

            return BitConverter.ToString(md5.Hash).Replace("-", "").ToLower();
        }

        /// <summary>
        /// Status codes reported in bmGetListOfSavedFiles: 1 for an intact folder, 2 for a failed
        /// checksum when a company file name is known, and 3 for a failed checksum without one.
        /// </summary>
        private enum BMERRORCODES : UInt16
        {
            BM_SUCCESS = 1,         /* No Error */
            BM_FOLDER_CORRUPTED = 2, /* folder path is corrupted */
            BM_FAIL = 3
        };

        /// <summary>
        /// Returns the payroll export text from the GUID folder under the batch migration root. It
        /// does so only when the new flow is on and the folder's checksum still matches. Otherwise,
        /// or when the file is absent or unreadable, it returns the empty string. The reader
        /// detects the encoding from a byte order mark.
        /// </summary>
        public String bmGetPayrollExportData(String guid)
        {
            String retVal = "";
            try
            {
                if (ConfigHelper.GetValueFromDCE(DTMConsts.DCEBulkMigrationBaseKey, DTMConsts.DCENewBulkMigrationFlowEnabled) == "0")
                {
                    return retVal;
                }
                string expFilePath = Path.Combine(bmGetBatchMigrationRootFolder(), guid);
                if (!IsFolderIntact(expFilePath)) return retVal;
                string expMdFilePath = Path.Combine(expFilePath, DTMConsts.payrollFile);
                if (!File.Exists(expMdFilePath))
                {
                    TraceMessage.Error("BulkMigration::Error - MethodName=bmGetPayrollExportData, Error_Message=DTMBusinessLogic::bmGetPayrollExportData No payroll data exists");
                    return retVal;
                }
                using (StreamReader file = new StreamReader(expMdFilePath, true))
                {
                    retVal = file.ReadToEnd();
                    file.Close();
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmGetPayrollExportData, Error_Message=DTMBusinessLogic::bmGetPayrollExportData couldnt fetch payroll file " + ex.Message);
            }
            return retVal;
        }
        /// <summary>
        /// Makes the same flag and checksum checks as bmGetPayrollExportData, but reads the
        /// metadata file and has no try block, so file errors reach the caller.
        /// </summary>
        public String bmGetExportMetaData(String guid)
        {
            String retVal = "";
            if (ConfigHelper.GetValueFromDCE(DTMConsts.DCEBulkMigrationBaseKey, DTMConsts.DCENewBulkMigrationFlowEnabled) == "0")
            {
                return retVal;
            }
            string batchMigrationRootFolder = bmGetBatchMigrationRootFolder();
            string expFilePath = Path.Combine(batchMigrationRootFolder, guid);
            if (!IsFolderIntact(expFilePath)) return retVal;
            string expMdFilePath = Path.Combine(batchMigrationRootFolder, guid, DTMConsts.metadataFile);
            if (!File.Exists(expMdFilePath))
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmGetPayrollExportData, Error_Message=DTMBusinessLogic::bmGetPayrollExportData No payroll data exists");
                return retVal;
            }
            using (StreamReader file = new StreamReader(expMdFilePath, true))
            {
                retVal = file.ReadToEnd();
                file.Close();
            }
            return retVal;
        }

        /// <summary>
        /// Reads the first line of the checksum file and compares it with a fresh
        /// CreateMd5ForFolder hash of the same folder. A missing checksum file, or any difference
        /// including a difference in case, returns false.
        /// </summary>
        public bool IsFolderIntact(string path)
        {
            string preHash = "";
            if (!File.Exists(Path.Combine(path, DTMConsts.checksumFile)))
            {
                return false;
            }
            using (StreamReader file = new StreamReader(Path.Combine(path, DTMConsts.checksumFile), true))
            {
                preHash = file.ReadLine();
                file.Close();
            }
            string currHash = DTMAsyncBusinessLogic.CreateMd5ForFolder(path);
            if (preHash == currHash) return true;
            return false;
        }

        /// <summary>
        /// A bulk-migration folder is one whose name parses as a GUID and which holds a checksum
        /// file. The checksum itself is not verified here.
        /// </summary>
        public bool isBMFolder(string folderPath)
        {
            Guid guid;
            if(Guid.TryParse(Path.GetFileName(folderPath),out guid) && File.Exists(Path.Combine(folderPath, DTMConsts.checksumFile)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes the GUID-named folder under the root together with everything in it. Returns
        /// false without deleting when the folder is absent or its name is not a GUID. Deletion
        /// errors are not caught here.
        /// </summary>
        public bool bmCleanupFile(String guid)
        {
            bool retVal = true;
            string filePath = Path.Combine(bmGetBatchMigrationRootFolder(), guid);
            if (!Directory.Exists(filePath))
            {
                retVal = false;
                return retVal;
            }
            Guid result = Guid.Empty;
            if (Guid.TryParse(guid, out result))
            {
                Directory.Delete(filePath, true);
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Deletes every bulk-migration folder under the root whose last write is more than the
        /// configured number of hours old, and returns their names as a comma-separated
        /// olderDeletedGuids value. The hours come from the DCE persistence setting, falling back
        /// to 48 when it is empty or not an integer. The root must exist, because GetDirectories
        /// throws otherwise; bmCleanupAllFiles checks this before calling.
        /// </summary>
        public JObject bmCleanupOlderFiles(String jsonString)
        {
            string rootPath = bmGetBatchMigrationRootFolder();
            long currentTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            string expiryWindow = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBulkMigrationBaseKey, DTMConsts.DCEBulkMigrationFilePersistenceTime);
            int hours = 48;
            JObject result = new JObject();
            if (expiryWindow != null && expiryWindow != "")
            {
                if(!int.TryParse(expiryWindow,out hours))
                {
                    hours = 48;
                }
            }
            List<String> deletedFolderGuids = new List<String>();
            foreach (string folderPath in Directory.GetDirectories(rootPath))
            {
                if (isBMFolder(folderPath))
                {
                    long lastWriteTimeMillis = new DateTimeOffset(Directory.GetLastWriteTime(folderPath)).ToUnixTimeMilliseconds();
                    // Integer division floors the age to whole hours. With 48 hours, a folder 48 h
                    // 59 min old gives 48, which is not more than 48, so it is kept; a folder 49
                    // hours old is deleted.
                    if (((currentTime - lastWriteTimeMillis) / (1000 * 60 * 60)) > hours)
                    {
                        // Inserting at the front lists the names in reverse of the enumeration
                        // order.
                        deletedFolderGuids.Insert(0, Path.GetFileName(folderPath));
                        Directory.Delete(folderPath, true);
                        TraceMessage.Info("BulkMigration::Info - MethodName=bmCleanupOlderFiles, Error_Message=DTMBusinessLogic::bmCleanupOlderFiles deleted an older folder " + folderPath);
                    }
                }
            }
            result["olderDeletedGuids"] = String.Join(",",deletedFolderGuids);
            return result;
        }

        /// <summary>
        /// Cleans the batch migration root and returns a JSON object string naming what was
        /// deleted. Returns "{}" when the root is missing, on an exception, or when a pre-check
        /// stops early. With doPreChecks, old folders are purged first, a non-empty
        /// GetBatchMigrationV2ExpId value ends the call, and a heartbeat file marks a normal exit.
        /// Without a heartbeat, a recent folder write within the crash wait time keeps all folders
        /// and reports crashRecovered. Otherwise every GUID folder is removed.
        /// </summary>
        public String bmCleanupAllFiles(bool doPreChecks)
        {
            string batchMigrationRootFolder = bmGetBatchMigrationRootFolder();
            bool crashFree = true; 
            string retVal = "{}";
            try
            {
                if (!Directory.Exists(batchMigrationRootFolder)) return retVal;
                bool crashCheck = true;
                JObject deletedGuids = new JObject();   
                if(doPreChecks == true)
                {
                    deletedGuids = bmCleanupOlderFiles(retVal);
                    // A non-empty value ends the call with "{}", so the olderDeletedGuids result
                    // collected just above is not returned.
                    if (FEATURESBRIDGE.GetBatchMigrationV2ExpId() != "")
                    {
                        return retVal;
                    }
                    // The heartbeat file is consumed here, so the next call without a new
                    // heartbeat takes the crash path.
                    if (File.Exists(Path.Combine(batchMigrationRootFolder, "heartbeat")))
                    {
                        File.Delete(Path.Combine(batchMigrationRootFolder, "heartbeat"));
                        crashCheck = false;
                    }

                    string crashWaitTime = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBulkMigrationBaseKey, DTMConsts.DCEBulkMigrationCrashWaitTime);
                    // Only a parsable wait time, in minutes, enables the recent-activity check. A
                    // missing or non-integer setting goes straight to deletion.
                    if (crashCheck == true && (crashWaitTime) != null)
                    {
                        int waitTime = 0;
                        long lastCreatedFolderTime = 0;
                        if (int.TryParse(crashWaitTime, out waitTime))
                        {
                            foreach ( string folderPath in Directory.GetDirectories(batchMigrationRootFolder))
                            {
                                if (isBMFolder(folderPath))
                                {
                                    long lastWriteTimeMillis = new DateTimeOffset(Directory.GetLastWriteTime(folderPath)).ToUnixTimeMilliseconds();
                                    if (lastWriteTimeMillis > lastCreatedFolderTime)
                                    {
                                        lastCreatedFolderTime = lastWriteTimeMillis;
                                    }
                                }
                            }
                            // Age is measured in whole minutes from the newest GUID folder write.
                            // With a wait time of 30 and the newest folder written 10 minutes ago,
                            // 10 < 30, so nothing is deleted. With no GUID folders the newest time
                            // stays 0, the age is huge, and deletion goes ahead.
                            if(((DateTimeOffset.Now.ToUnixTimeMilliseconds() - lastCreatedFolderTime) / 60000) < waitTime)
                            {
                                deletedGuids["crashRecovered"] = "true";
                                retVal = deletedGuids.ToString();
                                return retVal;
                            }
                        }
                    }
                }
                List<String> deletedGuidList = new List<String>();
                foreach (string folderPath in Directory.GetDirectories(batchMigrationRootFolder))
                {
                    string folderName = Path.GetFileName(folderPath);
                    if(isBMFolder(folderPath))
                    {
                        deletedGuidList.Add(folderName);
                        crashFree &= bmCleanupFile(folderName);
                    }
                }
                // Without pre-checks crashCheck stays true, so the names are reported under
                // crashDeletedGuids.
                if(crashCheck == false)
                {
                    deletedGuids["normalDeletedGuids"] = String.Join(",", deletedGuidList);
                }
                else
                {
                    deletedGuids["crashDeletedGuids"] = String.Join(",", deletedGuidList);
                }
                retVal = deletedGuids.ToString();
                // crashFree turns false when bmCleanupFile reports a folder missing or not a GUID,
                // and in that case the V2 id value is left as it is.
                if(crashFree == true)
                {
                    FEATURESBRIDGE.SetBatchMigrationV2ExpId("");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmDeleteAllFiles, Error_Message=DTMBusinessLogic::bmDeleteAllFiles caught exception :" + ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Lists every GUID-named folder with a checksum file under the root as a JSON array. Each
        /// object has guid, currentCompany ("1" when it matches GetCompanyGUID), CompanyFileName
        /// and a statusCode from BMERRORCODES. Intact folders also get LastWriteTime in Unix
        /// milliseconds. Corrupted folders omit it, and omit CompanyFileName when none was read.
        /// Returns the empty string, not an empty array, when the listing throws, for example when
        /// the root does not exist.
        /// </summary>
        public String bmGetListOfSavedFiles()
        {
            String retVal = "";
            string batchMigrationRootFolder = bmGetBatchMigrationRootFolder();
            try
            {
                string[] folders = Directory.GetDirectories(batchMigrationRootFolder);
                JArray infos = new JArray();
                foreach (string folder in folders)
                {
                    if (!File.Exists(Path.Combine(folder, DTMConsts.checksumFile)))
                    {
                        TraceMessage.Error("BulkMigration::Error - MethodName=bmGetListOfSavedFiles, Error_Message=DTMBusinessLogic::bmGetListOfSavedFiles couldnt fild md5 file");
                        continue;
                    }
                    String writeTime = new DateTimeOffset(Directory.GetLastWriteTime(folder)).ToUnixTimeMilliseconds().ToString();
                    String guid = Path.GetFileName(folder);
                    Guid folderGuid = new System.Guid();
                    if (!Guid.TryParse(guid, out folderGuid))
                    {
                        TraceMessage.Error("BulkMigration::Error - MethodName=bmGetListOfSavedFiles, Error_Message=DTMBusinessLogic::bmGetListOfSavedFiles found non bm folder");
                        continue;
                    }
                    String companyFileName = "";
                    JObject info = new JObject();
                    info["guid"] = guid;
                    // GetCompanyGUID is called once per listed folder.
                    if (guid == GetCompanyGUID())
                    {
                        info["currentCompany"] = "1";
                    }
                    else
                    {
                        info["currentCompany"] = "0";
                    }
                    if (File.Exists(Path.Combine(folder, DTMConsts.filenameFile)))
                    {
                        using (StreamReader file = new StreamReader(Path.Combine(folder, DTMConsts.filenameFile), true))
                        {
                            // Only the first line is used, which matches the single line written
                            // by bmSaveExportFile.
                            companyFileName = file.ReadLine();
                            file.Close();
                        }
                    }
                    else
                    {
                        TraceMessage.Error("BulkMigration::Error - MethodName=bmGetListOfSavedFiles, Error_Message=DTMBusinessLogic::bmGetListOfSavedFiles couldnt fetch filename");
                    }
                    if (!IsFolderIntact(folder))
                    {
                        if(companyFileName != "")
                        {
                            info["CompanyFileName"] = companyFileName;
                            info["statusCode"] = Convert.ToInt32(BMERRORCODES.BM_FOLDER_CORRUPTED);
                        }
                        else
                        {
                            info["statusCode"] = Convert.ToInt32(BMERRORCODES.BM_FAIL);
                        }
                        infos.Add(info);
                        continue;
                    }
                    info["LastWriteTime"] = writeTime;
                    info["CompanyFileName"] = companyFileName;
                    info["statusCode"] = Convert.ToInt32(BMERRORCODES.BM_SUCCESS);
                    infos.Add(info);
                }
                retVal = infos.ToString();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmGetListOfSavedFiles, Error_Message=DTMBusinessLogic::bmGetListOfSavedFiles caught exception :" + ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Uploads the saved export file of a GUID folder to a presigned URL through
        /// UploadFileToAWSS3UsingPreSignedUrl with deletion turned off, so the saved folder still
        /// matches its checksum afterwards. Returns -1 when the new flow is off, the file is
        /// absent, or the upload throws, and the network status otherwise. The folder's checksum is
        /// not verified before the upload.
        /// </summary>
        public int bmUploadAccountingDataToIDX(String strPresignedUrl, String guid, String requestHeaders, int timeoutSeconds)
        {
            int retVal = -1;
            if (ConfigHelper.GetValueFromDCE(DTMConsts.DCEBulkMigrationBaseKey, DTMConsts.DCENewBulkMigrationFlowEnabled) == "0")
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmUploadAccountingDataToIDX, Error_Message=DTMBusinessLogic::bmUploadAccountingDataToIDX attempt to call idx upload in non-idx flow.");
                return retVal;
            }
            string filePath = bmGetBatchMigrationRootFolder();
            string expFilePath = Path.Combine(bmGetBatchMigrationRootFolder(), guid, DTMConsts.beanstalkFile);
            if (!File.Exists(expFilePath))
            {
                return retVal;
            }
            retVal = UploadFileToAWSS3UsingPreSignedUrl(strPresignedUrl, expFilePath, requestHeaders, timeoutSeconds, false);
            if(retVal == -1)
            {
                TraceMessage.Error("BulkMigration::Error - MethodName=bmUploadAccountingDataToIDX, Error_Message=DTMBusinessLogic::bmUploadAccountingDataToIDX upload failed");
            }
            return retVal;

        }
        
        /// <summary>
        /// Delegates to DTMStaticUtils.bmCleanUpExportFolder and returns false only if that call
        /// throws.
        /// </summary>
        public bool bmCleanUpExportFolder()
        {
            bool retVal = true;
            try
            {
                DTMStaticUtils.bmCleanUpExportFolder();
                
            }
            catch (Exception ex)
            {
                retVal = false;
                TraceMessage.Error("BulkMigration::Error - MethodName=bmCleanUpExportFolder, Error_Message=DTMBusinessLogic::bmCleanUpExportFolder caught exception :" + ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the native version string through DTMDispatch.Run, mapping a null or failed
        /// result to the empty string.
        /// </summary>
        public String getTangoVersionInstalledInPC (String browserInstanceId = "")
        {
            String strTangoVersion = ""; 
            try
            {
                strTangoVersion = DTMDispatch.Run(browserInstanceId, "getTangoVersionInstalledInPC",
                    () => FEATURESBRIDGE.tangoVersionInstalledInPC());
            }
            catch (Exception ex)
            {
                TraceMessage.Error("DesktopMigration::Error - MethodName=getTangoVersionInstalledInPC, Error_Message=DTMBusinessLogic::getTangoVersionInstalledInPC caught exception :" + ex.Message);
            }
            return strTangoVersion ?? "";
        }

        /// <summary>
        /// Runs the native employee export through DTMDispatch.RunDirect; a null result or an
        /// exception yields the empty string.
        /// </summary>
        public String exportEmployeeDataToExcel(String browserInstanceId = "")
        {
            String retVal = "";
            try
            {
                retVal = DTMDispatch.RunDirect<String>(browserInstanceId, "exportEmployeeDataToExcel",
                    () => FEATURESBRIDGE.ExportEmployeeDataToExcel());
            }
            catch (Exception ex)
            {
                TraceMessage.Error("DesktopMigration::Error - MethodName=exportEmployeeDataToExcel, Error_Message=DTMBusinessLogic::exportEmployeeDataToExce caught exception :" + ex.Message);
            }
            return retVal ?? "";
        }

        /// <summary>
        /// Forwards continue_flag unchanged to the native employee import and returns its string,
        /// or the empty string on null or an exception.
        /// </summary>
        public String importEmployeeDataToDB(bool continue_flag, String browserInstanceId = "")
        {
            String retVal = "";
            try
            {
                retVal = DTMDispatch.RunDirect<String>(browserInstanceId, "importEmployeeDataToDB",
                    () => FEATURESBRIDGE.ImportEmployeeDataToDB(continue_flag));
            }
            catch (Exception ex)
            {
                TraceMessage.Error("DesktopMigration::Error - MethodName=importEmployeeDataToDB, Error_Message=DTMBusinessLogic::importEmployeeDataToDB caught exception :" + ex.Message);
            }
            return retVal ?? "";
        }

        /// <summary>
        /// Returns the native recent company file list text, or the empty string on null or an
        /// exception.
        /// </summary>
        public String exportRecentCompanyFilesList(String browserInstanceId = "")
        {
            String retVal = "";
            try
            {
                retVal = DTMDispatch.Run(browserInstanceId, "exportRecentCompanyFilesList",
                    () => FEATURESBRIDGE.ExportRecentCompanyFilesList());
            }
            catch (Exception ex)
            {
                TraceMessage.Error("DesktopMigration::Error - MethodName=exportRecentCompanyFilesList, Error_Message=DTMBusinessLogic::importEmployeeDataToDB caught exception :" + ex.Message);
            }
            return retVal ?? "";
        }
    
        /// <summary>
        /// Returns the native home currency details string through DTMDispatch.Run, or the empty
        /// string on null or an exception.
        /// </summary>
        public String exportHomeCurrencyDetails(String browserInstanceId = "")
        {
            String strHomeCurrencyDetailsJSON = "";
            try
            {
                strHomeCurrencyDetailsJSON = DTMDispatch.Run(browserInstanceId, "exportHomeCurrencyDetails",
                    () => FEATURESBRIDGE.ExportHomeCurrencyDetails());
                
            }
            catch (Exception ex)
            {
                TraceMessage.Error("DesktopMigration::Error - MethodName=exportHomeCurrencyDetails, caught exception :" + ex.Message);
            }
            return strHomeCurrencyDetailsJSON ?? "";
        }
    }
}
