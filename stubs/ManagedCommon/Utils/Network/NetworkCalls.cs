// Stand-in for QuickBooks' network helper: uploads really send the file to the URL they are given (HTTP PUT) and keep
// the status of the answer; each upload is recorded.
namespace ManagedCommon.Utils.Network
{
    using System.IO;
    using System.Net;
    using Newtonsoft.Json.Linq;
    using StandIns;

    public partial class NetworkCalls
    {
        /// <summary>The HTTP status of the last call; -1 when no answer came.</summary>
        public int NetworkCallStatus { get; private set; } = -1;

        /// <summary>PUTs the file to a pre-signed URL. requestHeaders: a JSON object of header names and values.</summary>
        public void UploadFileToAWSS3UsingPreSignedUrl(string preSignedUrl, string filePath, string requestHeaders, int retryCount, int timeoutSeconds)
        {
            byte[] content = File.ReadAllBytes(filePath);
            StandIn.Record("Network", "PUT " + preSignedUrl + " " + Path.GetFileName(filePath) + " (" + content.Length + " bytes)");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(preSignedUrl);
            request.Method = "PUT";
            if (timeoutSeconds > 0)
            {
                request.Timeout = timeoutSeconds * 1000;
            }
            if (!string.IsNullOrWhiteSpace(requestHeaders))
            {
                foreach (JProperty header in JObject.Parse(requestHeaders).Properties())
                {
                    if (string.Equals(header.Name, "Content-Type", System.StringComparison.OrdinalIgnoreCase))
                    {
                        request.ContentType = (string)header.Value;
                    }
                    else
                    {
                        request.Headers[header.Name] = (string)header.Value;
                    }
                }
            }

            NetworkCallStatus = -1;
            try
            {
                using (Stream body = request.GetRequestStream())
                {
                    body.Write(content, 0, content.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    NetworkCallStatus = (int)response.StatusCode;
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                NetworkCallStatus = (int)response.StatusCode;
                response.Dispose();
            }
            catch (WebException)
            {
            }
        }
    }
}
