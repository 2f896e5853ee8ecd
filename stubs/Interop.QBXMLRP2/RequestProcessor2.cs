// Stand-in for QuickBooks' qbXML request processor (the COM class of QBXMLRP2): it answers each request element XxxRq
// of a qbXML request with an XxxRs that carries its requestID and statusCode="0", and records the request.
namespace Interop.QBXMLRP2
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using StandIns;

    public class RequestProcessor2
    {
        private string openApp;
        private string openTicket;

        public void OpenConnection(string appId, string appName)
        {
            openApp = appName;
        }

        /// <summary>Starts a session on the open company file (mode: a QBFileMode); the ticket names it.</summary>
        public string BeginSession(string qbFile, Enum mode)
        {
            if (openApp == null)
            {
                throw new InvalidOperationException("BeginSession before OpenConnection");
            }
            openTicket = Guid.NewGuid().ToString();
            return openTicket;
        }

        public string ProcessRequest(string ticket, string request)
        {
            if (ticket == null || ticket != openTicket)
            {
                throw new InvalidOperationException("ProcessRequest with a ticket of no open session");
            }

            XDocument doc = XDocument.Parse(request);
            StandIn.Record("QuickBooks", "ProcessRequest " + openApp + " " + doc.Root.ToString(SaveOptions.DisableFormatting));
            XElement msgsRq = doc.Descendants("QBXMLMsgsRq").First();
            XElement msgsRs = new XElement("QBXMLMsgsRs",
                msgsRq.Elements().Where(rq => rq.Name.LocalName.EndsWith("Rq")).Select(rq =>
                {
                    XElement rs = new XElement(rq.Name.LocalName.Substring(0, rq.Name.LocalName.Length - 2) + "Rs",
                        new XAttribute("statusCode", "0"), new XAttribute("statusSeverity", "Info"), new XAttribute("statusMessage", "Status OK"));
                    if (rq.Attribute("requestID") != null)
                    {
                        rs.Add(new XAttribute("requestID", rq.Attribute("requestID").Value));
                    }
                    return rs;
                }));
            return "<?xml version=\"1.0\" ?>\n" + new XElement("QBXML", msgsRs);
        }

        public void EndSession(string ticket)
        {
            openTicket = null;
        }

        public void CloseConnection()
        {
            openApp = null;
        }
    }
}
