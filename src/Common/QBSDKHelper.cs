/*
 * Sends one qbXML request through the SDK request processor COM object. ProcessSDKRequest opens a
 * connection and a session, processes the request with the session ticket, and closes both in a
 * finally. QBSDKUtility wraps this in a call that returns the response string, left empty on any
 * failure. The processor and ticket fields live only for the span of one ProcessSDKRequest call.
 */
using System;
using Interop.QBXMLRP2;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.Common
{
    class QBSDKHelper
    {
        /// <summary>
        /// Null between calls; OpenConnection sets it and CloseConnection clears it.
        /// </summary>
        RequestProcessor2 requestProcessor;
        /// <summary>
        /// An empty ticket means no session is open, and CloseConnection ends a session only when
        /// it holds a ticket.
        /// </summary>
        private string ticket = string.Empty;

        private bool OpenConnection(string appId, string appName)
        {
            bool success = false;

            try
            {
                TraceMessage.Info("QBSDKHelper::OpenConnection -- Opening SDK connection for QBAppShellPlugin");
                
                requestProcessor = new RequestProcessor2();

                if (requestProcessor != null)
                {
                    requestProcessor.OpenConnection(appId, appName);

                    // An empty path with the DoNotCare mode asks for the company file that is
                    // currently open.
                    ticket = requestProcessor.BeginSession(string.Empty, Interop.QBXMLRP2.QBFileMode.qbFileOpenDoNotCare);

                    // Success requires a non-empty ticket. A connection opened without a session
                    // is still closed by the caller's finally.
                    if (string.IsNullOrEmpty(ticket))
                    {
                        TraceMessage.Error("QBSDKHelper::OpenConnection::Empty ticket");
                    }

                    else
                    {
                        success = true;
                    }
                }

                else
                {
                    TraceMessage.Error("QBSDKHelper::OpenConnection Request processor is NULL");
                }
            }

            catch (Exception ex)
            {
                TraceMessage.Error("QBSDKHelper::OpenConnection -- Exception while Opening connecton for " + appName + "--" + ex.ToString());
            }

            return success;

        }

        /// <summary>
        /// EndSession sits inside try/finally, so the connection is still closed and the field
        /// nulled if EndSession throws. That exception is then logged by the outer catch.
        /// </summary>
        private void CloseConnection()
        {
            TraceMessage.Info("QBSDKHelper::CloseConnection -- Closing SDK connection for QBAppShellPlugin");
            try
            {
                if (requestProcessor != null)
                {       
                    try
                    {
                        if (ticket != string.Empty)
                        {
                            requestProcessor.EndSession(ticket);
                            ticket = string.Empty;
                        }
                    }
                    finally
                    {
                        requestProcessor.CloseConnection();
                        requestProcessor = null;
                    }
                }
            }

            catch (Exception ex)
            {
                TraceMessage.Error("QBSDKHelper::CloseConnection:: Exception while Closeconnection --" + ex.ToString());
            }
        }

        public bool ProcessSDKRequest(string appId, string appName, string requestStr, out string responseStr)
        {
            responseStr = string.Empty;
            bool success = false;                      

            // An empty request returns false with an empty response and never opens a connection.
            if (string.IsNullOrEmpty(requestStr))
            {
                TraceMessage.Error("QBSDKHelper::ProcessSDKRequest::Empty SDK Request");
            }

            else
            {
                try
                {
                    // The finally calls CloseConnection even when OpenConnection failed, tearing
                    // down a half-opened processor.
                    if (OpenConnection(appId, appName))
                    {
                        responseStr = requestProcessor.ProcessRequest(ticket, requestStr);

                        if (string.IsNullOrEmpty(responseStr))
                        {
                            TraceMessage.Error("QBSDKHelper::ProcessSDKRequest:: Failed to get SDK QBXML response. Request Str: " + requestStr);
                        }

                        else
                        {
                            success = true;
                        }
                    }
                }

                catch (Exception ex)
                {
                    TraceMessage.Error("QBSDKHelper::ProcessSDKRequest:: SDK Request: " + requestStr + " Exception in SDK response: " + ex?.ToString());
                }
                finally
                {
                    CloseConnection();
                }
            }
           
            return success;
        }

    }

    class QBSDKUtility
    {
        /// <summary>
        /// The bool result is discarded, so callers see only the response string. It stays empty
        /// when the request is empty, the connection fails or an exception occurs. Each call uses a
        /// new helper, so calls never share a session.
        /// </summary>
        public static string ExecuteSDKRequest(string appId, string appName, string request)
        {
            string response = string.Empty;
            QBSDKHelper qbSDKHelper = null;

            try
            {
                qbSDKHelper = new QBSDKHelper();

                if (qbSDKHelper != null)
                {
                        qbSDKHelper.ProcessSDKRequest(appId, appName, request, out response);
                }
            }
            catch(Exception ex)
            {
                TraceMessage.Error("Exception while processing SDK request :" + ex.Message);
            }

            return response;
        }
    }
}
