namespace MediaPortal.GUI.ShowTimesGUI
{
    #region "Includes"
    using System;
    #endregion

    /// <summary>
    /// Holds the box office list read from ShowTimesGUI.movieXML in static arrays, so each
    /// GetMovies call replaces the previous result for every caller.
    /// </summary>
    class BoxOffice
    {
        // returns a list of movies in the BoxOffice
        private const String NA = "N/A";
        public static String[] Values = new String[200];
        public static String[] Movies = new String[200];
        public static Int32 NumMovies;

        public static void GetMovies()
        {
            Int32 i = 0;
            Array.Resize(ref Movies, 200);      // ensure valid size if previous call had many movies
            Array.Resize(ref Values, 200);

            System.Xml.XmlNodeList RecentChildNodes = ShowTimesGUI.movieXML.SelectNodes("/MediaLibrary/BoxOffice/MediaName");
            NumMovies = RecentChildNodes.Count;
            foreach (System.Xml.XmlNode RecentNode in RecentChildNodes)
            {
                Movies[i] = RecentNode.InnerText;
                // The number is the 1-based position in document order; for example, the second
                // node "Foo" with Receipts "$12M" gives "2: Foo - $12M".
                Values[i] = (i + 1).ToString() + ": " + RecentNode.InnerText + " - " + RecentNode.ParentNode.SelectSingleNode("Receipts").InnerText;
                i++;
            }

            Movies[i] = null;       // make sure last element is blank
            Values[i] = null;       // make sure last element is blank
            // After this, Movies and Values each have exactly NumMovies entries.
            Array.Resize(ref Movies, i);       // remove trailing elements no used
            Array.Resize(ref Values, i);       // remove trailing elements no used
        }

        // returns week that BoxOffice
        public static String Date()
        {
            // The date comes from the parent of the first MediaName. With no entries a single
            // space is returned, and otherwise a trailing space is added.
            System.Xml.XmlNode sn = ShowTimesGUI.movieXML.SelectSingleNode("/MediaLibrary/BoxOffice/MediaName");
            if (sn != null)
                return (sn.ParentNode.SelectSingleNode("Date").InnerText + " ");
            else
                return " ";
        }
    }	// End class BoxOffice
}	// End namespace
