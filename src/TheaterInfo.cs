namespace MediaPortal.GUI.ShowTimesGUI
{
    #region "Includes"
    using System;
    using System.Xml;
    #endregion

    /// <summary>
    /// Answers theater and showtime queries from ShowTimesGUI.movieXML. Theaters and Movies are
    /// static and shared, so each filling call replaces them for all callers.
    /// </summary>
    class TheaterInfo
    {
        private const String NA = "N/A";
        public static String[] Theaters = new String[200];
        public static String[] Movies = new String[200];
        public static Int32 NumMovies;

        public static void GetTheaters()
        {
            System.Xml.XmlDocument ThisConfig = new XmlDocument();
            // LOCFILE is read again on every call, so edits to the location list are picked up on
            // the next call.
            ThisConfig.Load(ShowTimesGUI.LOCFILE);

            // Xml has changed - active theatres are listed in a seperate node
            System.Xml.XmlNode ActiveNode = ThisConfig.SelectSingleNode("/child::LocationList/child::LocationDetails/child::Active");
            // Without an Active node, Theaters keeps whatever it held before, which at first is
            // 200 null slots.
            if (ActiveNode == null)
                return;

            // For example, "Odeon|Rex" gives two entries, and an empty text gives one empty entry.
            Theaters = ActiveNode.InnerText.Split('|');
        }

        // get showtimes by moviename
        public static String GetShowTimes(String MovieName)
        {
            // contains() matches substrings, so a title that is part of a longer one also matches.
            // The first matching Locations node in document order is used.
            String XPath = String.Format("/MediaLibrary/Locations[contains(MediaName,{0})]/Times", ShowTimesGUI.XPathLiteral(MovieName));
            System.Xml.XmlNode xn = null;
            // An XPath error ends as "N/A", the same as no match.
            try
            {
                xn = ShowTimesGUI.movieXML.SelectSingleNode(XPath);
            }
            catch { }
            if (xn == null)
                return NA;
            return xn.InnerText;
        }

        // get showtimes by moviename and theatername
        public static String GetShowTimes(String MovieName, String TheaterName)
        {
            String XPath = String.Format("/MediaLibrary/Locations[contains(MediaName,{0})][contains(Name,{1})]/Times", ShowTimesGUI.XPathLiteral(MovieName), ShowTimesGUI.XPathLiteral(TheaterName));
            System.Xml.XmlNode xn = null;
            try
            {
                xn = ShowTimesGUI.movieXML.SelectSingleNode(XPath);
            }
            catch { }
            if (xn == null)
                return NA;
            return xn.InnerText;
        }

        // get showtimes by moviename, theatername and date
        public static String GetShowTimes(String MovieName, String TheaterName, String showDate)
        {
            // All three predicates apply to the same Locations node, so one entry must contain the
            // movie, the theater and the date.
            String XPath = String.Format("/MediaLibrary/Locations[contains(MediaName,{0})][contains(Name,{1})][contains(Date,{2})]/Times", ShowTimesGUI.XPathLiteral(MovieName), ShowTimesGUI.XPathLiteral(TheaterName), ShowTimesGUI.XPathLiteral(showDate));
            System.Xml.XmlNode xn = null;
            try
            {
                xn = ShowTimesGUI.movieXML.SelectSingleNode(XPath);
            }
            catch { }
            if (xn == null)
                return NA;
            return xn.InnerText;
        }

        // get all dates available for a movie
        public static String[] GetShowDates(String MovieName)
        {
            String[] Dates = new String[200];

            Int32 i = 0;
            String XPath = String.Format("/MediaLibrary/Locations[contains(MediaName,{0})]/Date", ShowTimesGUI.XPathLiteral(MovieName));
            System.Xml.XmlNodeList RecentChildNodes = null;
            try
            {
                RecentChildNodes = ShowTimesGUI.movieXML.SelectNodes(XPath);
            }
            catch { }
            // The array is sized to the node count, so the loop fills every slot and the second
            // resize changes nothing.
            Array.Resize(ref Dates, RecentChildNodes.Count);      // room for every node
            foreach (XmlNode RecentNode in RecentChildNodes)
            {
                Dates[i] = RecentNode.InnerText;
                i++;
            }
            Array.Resize(ref Dates, i);     // remove trailing elements no used
            // Several Locations entries can share a date, so RemoveDups is applied before
            // returning.
            return (ShowTimesGUI.RemoveDups(Dates, true));
        }

        // get all unique dates for a theater
        public static String[] GetUniqueShowDates(String TheaterName)
        {
            String[] Dates = new String[200];

            Int32 i = 0;
            String XPath = String.Format("/MediaLibrary/Locations[contains(Name,{0})]/Date", ShowTimesGUI.XPathLiteral(TheaterName));
            System.Xml.XmlNodeList RecentChildNodes = null;
            try
            {
                RecentChildNodes = ShowTimesGUI.movieXML.SelectNodes(XPath);
            }
            catch { }
            Array.Resize(ref Dates, RecentChildNodes.Count + 1);      // room for every node and the blank last element
            foreach (XmlNode RecentNode in RecentChildNodes)
            {
                Dates[i] = RecentNode.InnerText;
                i++;
            }

            Dates[i] = null;       // make sure last element is blank
            Array.Resize(ref Dates, i);     // remove trailing elements no used
            return (ShowTimesGUI.RemoveDups(Dates, true));
        }



        // get all show dates for a movie at a theater
        public static String[] GetShowDates(String MovieName, String TheaterName)
        {
            String[] Dates = new String[200];

            Int32 i = 0;
            String XPath = String.Format("/MediaLibrary/Locations[contains(MediaName,{0})][contains(Name,{1})]/Date", ShowTimesGUI.XPathLiteral(MovieName), ShowTimesGUI.XPathLiteral(TheaterName));
            System.Xml.XmlNodeList RecentChildNodes = null;
            try
            {
                RecentChildNodes = ShowTimesGUI.movieXML.SelectNodes(XPath);
            }
            catch { }
            // Dates is sized one past the node count so that the null write after the loop stays
            // in range even when every date passes.
            Array.Resize(ref Dates, RecentChildNodes.Count + 1);      // room for every node and the blank last element
            foreach (XmlNode RecentNode in RecentChildNodes)
            {
                // movie must have showtimes else NA
                if (GetShowTimes(MovieName, TheaterName, RecentNode.InnerText) != "")
                {
                    Dates[i] = RecentNode.InnerText;
                    i++;
                }
            }

            Dates[i] = null;       // make sure last element is blank
            Array.Resize(ref Dates, i);     // remove trailing elements no used
            // Unlike the other date lists, duplicates are kept here.
            return (Dates);
        }

        // get FIRST show date for a theater
        public static String GetFirstShowDate(String TheaterName)
        {
            // position() = 1 applies after the Name filter, so this is the first Locations entry
            // for the theater. "" means there is none.
            String XPath = String.Format("/MediaLibrary/Locations[contains(Name,{0})][position() = 1]/Date", ShowTimesGUI.XPathLiteral(TheaterName));
            System.Xml.XmlNode xn = null;
            try
            {
                xn = ShowTimesGUI.movieXML.SelectSingleNode(XPath);
            }
            catch { }
            if (xn != null)
                return xn.InnerText;
            return ("");
        }

        // get list of theaters that are showing a movie
        public static String[] GetTheatersByMovie(String MovieName)
        {
            String[] Theaters = new String[200];

            Int32 i = 0;
            String XPath = String.Format("/MediaLibrary/Locations[contains(MediaName,{0})]/Name", ShowTimesGUI.XPathLiteral(MovieName));
            System.Xml.XmlNodeList RecentChildNodes = null;
            try
            {
                RecentChildNodes = ShowTimesGUI.movieXML.SelectNodes(XPath);
            }
            catch { }
            Array.Resize(ref Theaters, RecentChildNodes.Count + 1);      // room for every node and the blank last element
            foreach (XmlNode RecentNode in RecentChildNodes)
            {
                Theaters[i] = RecentNode.InnerText;
                i++;
            }

            Theaters[i] = null;       // make sure last element is blank
            Array.Resize(ref Theaters, i);     // remove trailing elements no used
            // A theater listed for several dates of the movie appears only once after RemoveDups.
            return (ShowTimesGUI.RemoveDups(Theaters, true));
        }

        // get list of movies at a theater
        public static void GetMoviesByTheater(String TheaterName, String firstDate)
        {
            Int32 i = 0;
            // NumMovies and the final length of Movies both equal the node count.
            Array.Resize(ref Movies, 200);      // ensure valid size if previous call had many movies

            // firstDate is matched with contains(), so a partial date string selects every entry
            // whose date holds it.
            String XPath = String.Format("/MediaLibrary/Locations[contains(Name,{0})][contains(Date,{1})]/MediaName", ShowTimesGUI.XPathLiteral(TheaterName), ShowTimesGUI.XPathLiteral(firstDate));
            System.Xml.XmlNodeList RecentChildNodes = null;
            try
            {
                RecentChildNodes = ShowTimesGUI.movieXML.SelectNodes(XPath);
            }
            catch { }

            NumMovies = RecentChildNodes.Count;
            foreach (XmlNode RecentNode in RecentChildNodes)
            {
                Movies[i] = RecentNode.InnerText;
                i++;
            }
            Array.Resize(ref Movies, i);     // remove trailing elements no used
        }
    }   // End class TheaterInfo
}	// End namespace
