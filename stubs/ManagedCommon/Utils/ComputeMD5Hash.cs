// Stand-in for QuickBooks' managed helpers: the MD5 of a file's content as an S3 upload sends it (Content-MD5, base64).
namespace ManagedCommon.Utils
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    public partial class ComputeMD5Hash
    {
        public string GetFileContentMD5HashForAwsS3Upload(string filePath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                return Convert.ToBase64String(md5.ComputeHash(stream));
            }
        }
    }
}
