namespace MediaPortal.GUI.ShowTimesGUI
{
    #region "Includes"
    using System;
    using System.Globalization;
    #endregion

    class PluginSettings
    {
        // the grabber plugin's settings, as it keeps them in the host's settings file
        private static String GetValue(String Entry, String DefaultValue)
        {
            using (MediaPortal.Profile.Settings xmlreader = new MediaPortal.Profile.Settings("MediaPortal.xml"))
            {
                return xmlreader.GetValueAsString(ShowTimesGUI.PLUGIN_NAME, Entry, DefaultValue);
            }
        }

        public static String grabberCfgXml
        {
            get { return GetValue("grabberCfgXml", ""); }
        }

        // when the grabber updates next; without one the data counts as stale
        public static DateTime NextPoll
        {
            get
            {
                DateTime Value;
                if (DateTime.TryParse(GetValue("NextPoll", ""), CultureInfo.InvariantCulture, DateTimeStyles.None, out Value))
                    return Value;
                return DateTime.MinValue;
            }
        }

        public static Int32 UpdateDays
        {
            get
            {
                Int32 Value;
                if (Int32.TryParse(GetValue("UpdateDays", ""), out Value))
                    return Value;
                return 1;
            }
        }
    }   // End class PluginSettings
}	// End namespace
