namespace MediaPortal.GUI.ShowTimesGUI
{
    #region "Includes"
    using System;
    using System.IO;
    using System.Xml;
    #endregion

    class MovieInfo
    {
        private const String NA = "N/A";
        public static String[] Movies = new String[200];
        public static Int32 NumMovies;

        // get all movies that have showtimes
        public static void GetAllMovies()
        {
            System.Xml.XmlNodeList RecentChildNodes = ShowTimesGUI.movieXML.SelectNodes("/MediaLibrary/Locations/MediaName");
            String[] Names = new String[RecentChildNodes.Count];

            Int32 i = 0;
            foreach (XmlNode RecentNode in RecentChildNodes)
            {
                Names[i] = RecentNode.InnerText;
                i++;
            }
            Movies = ShowTimesGUI.RemoveDups(Names, true);
            NumMovies = Movies.Length;
        }

        // get one element of a movie's details
        private static String GetMovieElement(String MovieName, String Element)
        {
            String XPath = String.Format("/MediaLibrary/Movies[contains(MediaName,{0})]/{1}", ShowTimesGUI.XPathLiteral(MovieName), Element);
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

        // a file named in a movie's details is found in the folder given
        private static String InFolder(String FileName, String Folder)
        {
            if (FileName == NA || FileName == "")
                return FileName;
            return Path.Combine(Folder, FileName);
        }

        public static String GetActors(String MovieName)
        {
            return GetMovieElement(MovieName, "Actors");
        }

        public static String GetCriticsGrade(String MovieName)
        {
            return GetMovieElement(MovieName, "CriticsGrade");
        }

        public static String GetDirector(String MovieName)
        {
            return GetMovieElement(MovieName, "Director");
        }

        public static String GetGenre(String MovieName)
        {
            return GetMovieElement(MovieName, "Genre");
        }

        public static String GetPlot(String MovieName)
        {
            return GetMovieElement(MovieName, "Plot");
        }

        public static String GetRating(String MovieName)
        {
            return GetMovieElement(MovieName, "Rating");
        }

        public static String GetReleaseDate(String MovieName)
        {
            return GetMovieElement(MovieName, "ReleaseDate");
        }

        public static String GetRunTime(String MovieName)
        {
            return GetMovieElement(MovieName, "RunTime");
        }

        public static String GetTrailerExists(String MovieName)
        {
            return GetMovieElement(MovieName, "TrailerExists");
        }

        public static String GetPosterImage(String MovieName)
        {
            return InFolder(GetMovieElement(MovieName, "PosterImage"), ShowTimesGUI.POSTER_LOC);
        }

        public static String GetBackdropImage(String MovieName)
        {
            return InFolder(GetMovieElement(MovieName, "BackdropImage"), ShowTimesGUI.POSTER_LOC);
        }

        // an http trailer is streamed from where it is, else it is a file in the trailer folder
        public static String GetTrailerLoc(String MovieName)
        {
            String TrailerLoc = GetMovieElement(MovieName, "TrailerLoc");
            if (TrailerLoc.ToLower().StartsWith("http://"))
                return TrailerLoc;
            return InFolder(TrailerLoc, ShowTimesGUI.TRAILER_LOC);
        }

        // get showtimes of a movie at every theater, one line per theater and date
        public static String GetShowTimes(String MovieName)
        {
            String ShowTimes = "";
            String XPath = String.Format("/MediaLibrary/Locations[contains(MediaName,{0})]", ShowTimesGUI.XPathLiteral(MovieName));
            System.Xml.XmlNodeList RecentChildNodes = null;
            try
            {
                RecentChildNodes = ShowTimesGUI.movieXML.SelectNodes(XPath);
            }
            catch { }
            foreach (XmlNode RecentNode in RecentChildNodes)
            {
                ShowTimes += RecentNode.SelectSingleNode("Name").InnerText + ", " + RecentNode.SelectSingleNode("Date").InnerText + ": " + RecentNode.SelectSingleNode("Times").InnerText + "\n";
            }
            if (ShowTimes == "")
                return NA;
            return ShowTimes.TrimEnd('\n');
        }
    }   // End class MovieInfo
}	// End namespace
