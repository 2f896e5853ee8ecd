/*
 * Supplies the fixed fallback settings for one plugin window. These are its configuration key, two
 * size pairs (950 by 800 for the pre-MFA phase and 500 by 700 otherwise), a 350 by 400 minimum
 * size, a modal window type, a title and string-valued flags. Every member returns a constant, so
 * the class holds no state. The adapter uses these values only when neither the caller's context
 * nor remote configuration supplies one.
 */
namespace QuickBooks.AppShell.Plugins.OTPChallangePlugin
{
    class OIIMFAPluginAttrib : IOTPPluginAttribs
    {
        private const string OIIMFAPluginKey = "OIIMFAPlugin";
        private const string WindowType = "MODAL";
        private const string PreMFAWIDTH = "950";
        private const string PreMFAHEIGHT = "800";
        private const string MFAWIDTH = "500";
        private const string MFAHEIGHT = "700";
        private const string MINWIDTH = "350";
        private const string MINHEIGHT = "400";
        private const string PluginWindowTitle = "Phone Verification";
        /// <summary>
        /// Flags are kept as strings because the adapter returns them unchanged as the default for
        /// a string lookup in the caller's context.
        /// </summary>
        private const string RFASHOWRFA = "true";
        private const string RFASHOWEDUCATIONPOPUP = "false";

        public string getConfigKey()
        {
            return OIIMFAPluginKey;
        }

        public string getDefaultMFAHeight()
        {
            return MFAHEIGHT;
        }

        public string getDefaultMFAWidth()
        {
            return MFAWIDTH;
        }

        public string getDefaultPreMFAHeight()
        {
            return PreMFAHEIGHT;
        }

        public string getDefaultPreMFAWidth()
        {
            return PreMFAWIDTH;
        }

        public string getTitle()
        {
            return PluginWindowTitle;
        }

        public string getMinHeight()
        {
            return MINHEIGHT;
        }

        public string getMinWidth()
        {
            return MINWIDTH;
        }
        /// <summary>
        /// The adapter's getAuthRequired and isCollectionOnly never call these two members; its own
        /// defaults are required and collection-only.
        /// </summary>
        public bool getAuthRequired()
        {
            return true;
        }

        public string getWindowType()
        {
            return WindowType;
        }

        public string getRFAShowRFA()
        {
            return RFASHOWRFA;
        }
        public bool isCollectionOnly()
        {
            return false;
        }

        public string getShowEducationPopup()
        {
            return RFASHOWEDUCATIONPOPUP;
        }

        /// <summary>
        /// Returning null means the adapter's point-of-need lookup yields null whenever the
        /// caller's context lacks that key.
        /// </summary>
        public string getPointOfNeedVal()
        {
            return null;
        }

    }
}
