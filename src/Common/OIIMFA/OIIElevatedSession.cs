using System;
using Newtonsoft.Json;
using System.Web;
using QuickBooks.Browser;
namespace QuickBooks.AppShell.Plugins.Common.OIIMFA
{
    /// <summary>
    /// Class to hold the authenticated session.  We need 2 parameters to hold the sesison:
    /// 1. Auth Id
    /// 2. User Ticket
    /// </summary>
    class OIIElevatedSession
    {
        private string _authId;
        private string _ticket;
        private string _trackerId;
        public OIIElevatedSession(string authId, string ticket, string trackerId)
        {
            _authId = authId;
            _ticket = ticket;
            _trackerId = trackerId;
        }

        /// <summary>
        /// function to determine if the session we have is a stepped up user session or not.
        /// </summary>
        public bool isSteppedUp()
        {
            return QBProxy.isTicketSteppedUpForUser(_ticket, _authId);
        }

        /// <summary>
        /// Function to revoke the session.  Revokes only if the current session is a stepped up session.
        /// </summary>
        public bool revokeIfSteppedUp()
        {
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, 
                "revokeIfSteppedUp", "Requesting revoke of a ticket.",
                _trackerId, _authId, false, "");

            // When we enter this flow, initialize to true
            bool bIsTicketRevoked = true;
            if((!String.IsNullOrEmpty(_authId)) && (!String.IsNullOrEmpty(_ticket)))
            {
                if (isSteppedUp())
                {
                    bIsTicketRevoked = QBProxy.revokeTicketForUser(_ticket, _authId);
                    if (bIsTicketRevoked)
                    {
                        OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "revokeIfSteppedUp",
                            "Revoke of ticket succeeded.", _trackerId, _authId, true, "");
                    }
                }
                else
                {
                    bIsTicketRevoked = false;
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "revokeIfSteppedUp",
                        "Failed revoke of a non elevated ticket.", _trackerId, _authId, true, "");
                }
            }
            else
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "revokeIfSteppedUp",
                        "Failed revoke. Elevated session details are not available", _trackerId, null, false, "");
            }
            return bIsTicketRevoked;
        }

        /// <summary>
        /// function to retrieve the elevated session details - Auth Id and ticket.
        /// </summary>
        public bool getElevatedSessionDetails(ref string authIdentifierVal, ref string userTicketVal)
        {
            bool bIsEleavatedSessionDetailsPresent = false;
            authIdentifierVal = _authId;
            userTicketVal = _ticket;
            if (String.IsNullOrEmpty(authIdentifierVal) || String.IsNullOrEmpty(userTicketVal))
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "getElevatedSessionDetails",
                    "Failed to get AuthId and/or ticket", _trackerId, null, false, "");
            }
            else
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "getElevatedSessionDetails",
                    "Obtained AuthId and ticket", _trackerId, null, false, "");
                bIsEleavatedSessionDetailsPresent = true;
            }

            return bIsEleavatedSessionDetailsPresent;
        }

        /// <summary>
        /// COmmunicates the completion to QB.  This is required in cases where the partner does not have JIT enabled.  We need to set a state 'mfa-completed'
        /// in a xml config file.
        /// </summary>
        public bool setMFAStatusInQB(bool isMFAComplete, bool canShareDetails, int pluginType)
        {
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "setMFAStatusInQB", "Entering", _trackerId, null, false, "");
			bool bIsMFAStatusSetInQB = false;

            try
            {

                if(OIIMFAConfig._isSetStateInQBEnabled)
                {
                    bIsMFAStatusSetInQB = QBProxy.setMFAComplete(isMFAComplete, _authId, _ticket, canShareDetails, pluginType, OIIMFAConfig._isTicketOfRevocableType, _trackerId);
                    if (!bIsMFAStatusSetInQB)
                    {
                        OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "setMFAStatusInQB", "Failed to set state in QB for user.", _trackerId, _authId, true, "");
                    }
                }
                else
                {
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "setMFAStatusInQB", "Not setting state in QB as per DCE flag", _trackerId, null, false, "");
                    bIsMFAStatusSetInQB = true;
                }
            }
            catch(Exception e)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "setMFAStatusInQB", "Exception occured", _trackerId, e.ToString(), false, "");
            }

            return bIsMFAStatusSetInQB; 
        }


    }
}
