namespace MediaPortal.GUI.ShowTimesGUI
{
    using System;

    /// <summary>
    /// Keeps the coming-soon titles in the static Movies array, so each GetMovies call replaces the
    /// previous list for every caller.
    /// </summary>
    class ComingSoon
    {
        // returns a list of movies in the ComingSoon list
        private const String NA = "N/A";
        public static String[] Movies = new String[200];
        public static Int32 NumMovies;

        public static void GetMovies()
        {
            Int32 i = 0;
            Array.Resize(ref Movies, 200);      // ensure valid size if previous call had many movies

            System.Xml.XmlNodeList RecentChildNodes = ShowTimesGUI.movieXML.SelectNodes("/MediaLibrary/ComingSoon/MediaName");
            NumMovies = RecentChildNodes.Count;
            foreach (System.Xml.XmlNode RecentNode in RecentChildNodes)
            {
                Movies[i] = RecentNode.InnerText;
                i++;
            }

            Movies[i] = null;       // make sure last element is blank
            Array.Resize(ref Movies, i);     // remove trailing elements no used
        }

        // get release date for a movie
        public static String GetReleaseDate(String MovieName)
        {
            // XPathLiteral quotes the title so it can sit inside the predicate. Only an exact
            // MediaName match selects a Date.
            String XPath = String.Format("/MediaLibrary/ComingSoon[MediaName={0}]/Date", ShowTimesGUI.XPathLiteral(MovieName));
            System.Xml.XmlNode xn = null;
            // Any XPath error is swallowed and reported like a missing node, as "N/A".
            try
            {
                xn = ShowTimesGUI.movieXML.SelectSingleNode(XPath);
            }
            catch { }
            if (xn == null)
                return NA;
            return xn.InnerText;
        }
    } // end Class ComingSoon
}   // end namespace
