/*
 * Formats step-up log lines as semicolon-separated fields and writes them to the trace at the
 * requested level. When the tracking flag is set, the same text, with user and realm ids added,
 * also goes to the proxy's step-up event tracking.
 */
using ManagedCommon.Utils.Tracing;
using System.Text;

namespace QuickBooks.AppShell.Plugins.Common.OIIMFA
{
    class OIIMFALogger
    {
        /// <summary>
        /// DEBUG is 0 and each later level is one higher.
        /// </summary>
        internal enum MessageType
        {
            DEBUG = 0,
            INFO,
            WARNING,
            ERROR
        }

        /// <summary>
        /// For example, INFO with "addCustomParams", "Adding Policy" and tracker "t1" traces
        /// "Messenger=OIIMFAProvider; FN =addCustomParams; MSG =Adding Policy; PI =; TID =t1". A
        /// null argument appends nothing after its label.
        /// </summary>
        public static void LogOIIMFAMessage(MessageType messageType, string functionality, string message, string trackerId = null, string exceptionDetail = null, bool logToSplunk =false, string classTypeName = "")
        {
            StringBuilder consolidatedMessage = new StringBuilder();

            try
            {
               consolidatedMessage.Append("Messenger=OIIMFAProvider");
            
                // UID, CID and the optional CLS come before FN, and only in tracked messages.
                if (logToSplunk)
                {
                    //append realm id & uid only when logToSplunk is set to true
                    string uid = null;
                    QBProxy.getAuthId(ref uid);
                    consolidatedMessage.Append("; UID =");
                    consolidatedMessage.Append(uid);
                    string realmId = QBProxy.GetRealmId();
                    consolidatedMessage.Append("; CID =");
                    consolidatedMessage.Append(realmId);

                    if (!string.IsNullOrEmpty(classTypeName))
                    {
                        consolidatedMessage.Append("; CLS =");
                        consolidatedMessage.Append(classTypeName);
                    }
                }

                consolidatedMessage.Append("; FN =");
                consolidatedMessage.Append(functionality);
                consolidatedMessage.Append("; MSG =");
                consolidatedMessage.Append(message);
                consolidatedMessage.Append("; PI =");
                consolidatedMessage.Append(exceptionDetail);
                consolidatedMessage.Append("; TID =");
                consolidatedMessage.Append(trackerId);

                // "; MT = ..." is appended after the trace call, so the level tag reaches only the
                // tracked text and never the trace. An undefined level value traces nothing.
                switch (messageType)
                {
                    case MessageType.DEBUG:
                        TraceMessage.Debug(consolidatedMessage.ToString());
                        consolidatedMessage.Append("; MT = Debug");
                        break;
                    case MessageType.INFO:
                        TraceMessage.Info(consolidatedMessage.ToString());
                        consolidatedMessage.Append("; MT = Info");
                        break;
                    case MessageType.WARNING:
                        TraceMessage.Warning(consolidatedMessage.ToString());
                        consolidatedMessage.Append("; MT = Warning");
                        break;
                    case MessageType.ERROR:
                        TraceMessage.Error(consolidatedMessage.ToString());
                        consolidatedMessage.Append("; MT = Error");
                        break;
                }
            }
            catch (System.Exception ex)
            {
                TraceMessage.Error("StepUp : OIIMFAProvider Exception occured in LogOIIMFAMessage" + ex.ToString());
            }

            // This sits outside the try, so tracking still runs after a failure above, sending
            // whatever part of the message was built.
            if (logToSplunk)
            {
                QBProxy.trackStepUpEvents(consolidatedMessage.ToString());
            }
        }
    }
}
