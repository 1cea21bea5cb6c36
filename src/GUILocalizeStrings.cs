namespace MediaPortal.GUI.ShowTimesGUI
{
    #region "Includes"
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using MediaPortal.Configuration;
    #endregion

    // the plugin's own strings, from ShowTimes/<language>.xml in the host's language folder
    class GUILocalizeStrings
    {
        private static Dictionary<Int32, String> Strings = new Dictionary<Int32, String>();

        public static void Load(String Language)
        {
            String Folder = Path.Combine(Config.GetFolder(Config.Dir.Language), "ShowTimes");
            String FileName = Path.Combine(Folder, Language + ".xml");
            if (!File.Exists(FileName))
                FileName = Path.Combine(Folder, "English.xml");

            System.Xml.XmlDocument ThisLanguage = new XmlDocument();
            ThisLanguage.Load(FileName);
            Strings.Clear();
            foreach (XmlNode RecentNode in ThisLanguage.SelectNodes("/Language/String"))
            {
                Strings[Int32.Parse(RecentNode.Attributes["id"].Value)] = RecentNode.InnerText;
            }
        }

        public static String Get(Int32 Id)
        {
            String Value;
            if (Strings.TryGetValue(Id, out Value))
                return Value;
            return "";
        }
    }   // End class GUILocalizeStrings
}	// End namespace
