using System;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    internal static class CEFBizObjectConstants
    {
        /// <summary>
        /// executeQBCommand only ever returns these two strings. The getters return FailureMsg for
        /// a blank argument but otherwise pass the bridge's result through, so a caller can't tell
        /// a blank argument from a bridge value of "FAIL".
        /// </summary>
        public static string SuccessMsg = "OK";
        public static string FailureMsg = "FAIL";
    }
    public class CEFBizObject
    {
        public string executeQBCommand(string qbcommand, bool isDelayed = true)
        {
            // Only commands starting with "qbw:", in any letter case, reach the bridge. Null,
            // blank or other-prefixed commands return FailureMsg without calling it.
            if (!string.IsNullOrWhiteSpace(qbcommand) && qbcommand.StartsWith("qbw:", StringComparison.OrdinalIgnoreCase))
            {
                if (!CEFBrowserNativeBridge.ExecuteQBCommand(qbcommand, isDelayed))
                {
                    return CEFBizObjectConstants.FailureMsg;
                }
                else
                {
                    return CEFBizObjectConstants.SuccessMsg;
                }
            }

            return CEFBizObjectConstants.FailureMsg;

        }

        /// <summary>
        /// Retrieves the ACE value for the requested ACE item.
        /// </summary>
        /// <param name="aceValue"> A string that holds the ACE item whose value has to be fetched.</param>
        /// <returns>Returns the ACE value of the requested ACE item </returns>
        public string getACEValue(string aceValue)
        {
            // A null or whitespace name returns FailureMsg and never calls the bridge.
            if (!string.IsNullOrWhiteSpace(aceValue))
            {
                return CEFBrowserNativeBridge.GetACEValue(aceValue);
            }
            return CEFBizObjectConstants.FailureMsg;
        }

        /// <summary>
        /// Retrieves the preference value
        /// </summary>
        /// <param name="preferenceName">A System.String. Must specify valid preference name.</param>
        /// <param name="isUserPreference">A System.Boolean. Default is false. Utilized when preferenceName specifies a user-centric preference name, in
        /// which case must set to true.</param>
        /// <returns>A String that holds the preference value.</returns>
        public string readPreferenceValue(string preferenceName, bool isUserPreference = false)
        {
            if (!string.IsNullOrWhiteSpace(preferenceName))
            {
                return CEFBrowserNativeBridge.ReadPreferenceValue(preferenceName, isUserPreference);
            }
            return CEFBizObjectConstants.FailureMsg;
        }

        /// <summary>
        /// Retrieves Generic data
        /// </summary>
        /// <param name="flagName">A System.String. Must specify valid generic data flag name.</param>		
        /// <returns>Returns Generic data value for the requested flag </returns>
        public string getGenericData(string flagName)
        {
            if (!string.IsNullOrWhiteSpace(flagName))
            {
                return CEFBrowserNativeBridge.GetGenericData(flagName);
            }
            return CEFBizObjectConstants.FailureMsg;    
        }
    }
}
