/*
 * Implements a MediaPortal window for browsing cinema listings read from XML files named in the
 * grabber configuration: a movie list, theaters, show dates and times, box-office and coming-soon
 * lists, and trailer playback. Init reads settings and loadXML parses the configuration and data
 * files. OnPageLoad, OnClicked, OnAction and OnClick then move between screens by flipping a few
 * static flags and refilling one facade control. Because the flags and selections are static, they
 * survive leaving and re-entering the window, and OnPageLoad uses their combination to rebuild the
 * last screen. Movie details reach the skin through #st_ properties set by GetMovieInfo and
 * PublishArtwork.
 */
using System;
using System.Collections.Generic;

using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Drawing;

using MediaPortal.GUI.Library;
using MediaPortal.Util;
using MediaPortal.Profile;
using MediaPortal.Configuration;
using MediaPortal.Dialogs;
using MediaPortal.Player;
using Action = MediaPortal.GUI.Library.Action;

namespace MediaPortal.GUI.ShowTimesGUI
{
    /// <summary>
    /// The class is both the window (GUIWindow) and its plugin registration entry (ISetupForm), so
    /// one type answers the setup questions and the screen events. The attribute names the enabled
    /// and disabled icons by embedded resource name.
    /// </summary>
    [PluginIcons("ShowTimesGUI.movietimes.png", "ShowTimesGUI.movietimes_disabled.png")]
    public class ShowTimesGUI : GUIWindow , ISetupForm
    {
        /// <summary>
        /// Fields tagged with SkinControlAttribute are filled from the control with the matching id
        /// when Load parses the skin in Init. A field stays null if the skin has no such control,
        /// which is why the theater-list label is always hidden or shown inside try/catch.
        /// </summary>
        [SkinControlAttribute(2)]
        protected GUIButtonControl buttonOne = null;        /* Views */

        /// <summary>
        /// Its label is localized string 2 while the full movie list is shown and string 1 on
        /// detail, theater, box-office and coming-soon screens. OnMovieTheaters disables it while
        /// the theater list is up.
        /// </summary>
        [SkinControlAttribute(3)]
        protected GUIButtonControl btnMovieTheaters = null;  /* Change Between Movies and Theaters */

        /// <summary>
        /// Enabled only when at least one of the box-office or coming-soon lists has entries (mBO
        /// or mCS). OnPageLoad and OnPropertyChanged both keep it in step after data loads.
        /// </summary>
        [SkinControlAttribute(4)]
        protected GUIButtonControl btnExtras = null;         /* Popup Menu */

        [SkinControlAttribute(23)]
        protected GUIImage posterBorder = null;              /* Border Around the Poster */

        /// <summary>
        /// OnAction treats a visible poster as meaning the detail screen of one movie is showing,
        /// so ShowMovieControls and HideMovieControls must keep its visibility in step with that
        /// screen.
        /// </summary>
        [SkinControlAttribute(24)]
        protected GUIImage poster = null;                    /* Poster for the Selected Movie */

        [SkinControlAttribute(40)]
        protected GUIButtonControl btnShowTimes = null;      /* Show Time Button */

        /// <summary>
        /// The label and the #st_showtimes property are written together wherever show times
        /// change, so the skin can use either.
        /// </summary>
        [SkinControlAttribute(41)]
        protected GUIButtonControl btnPlayTrailer = null;    /* Trailer Playback Button */

        [SkinControlAttribute(42)]
        protected GUIButtonControl btnNextMovie = null;      /* Next Movie Button */

        [SkinControlAttribute(43)]
        protected GUIButtonControl btnPreviousMovie = null;  /* Previous Movie Button */

        [SkinControlAttribute(46)]
        protected GUIFadeLabel ShowTimesCtl = null;          /* Current Showtimes for User Selection */

        [SkinControlAttribute(47)]
        protected GUIFadeLabel TheaterListCtl = null;        /* Text to the right of the Menu */

        /// <summary>
        /// The single list control reused for every list screen: movies, box office, coming soon,
        /// theaters and dates. Each Show...View method clears it before refilling, and the detail
        /// screen hides and disables it so key presses reach the buttons.
        /// </summary>
        [SkinControlAttribute(50)]
        protected GUIFacadeControl facadeView = null;        /* The Movie or Theater List */

        /// <summary>
        /// Section name under which Init reads this plugin's entries from MediaPortal.xml; if it
        /// changes, Init finds none of the saved entries and uses every default.
        /// </summary>
        internal const string PLUGIN_NAME = "ShowTimes Grabber";
        /// <summary>
        /// The default is replaced in Init by the "pluginName" setting; the value is used for the
        /// home button text and published as #currentmodule.
        /// </summary>
        internal static string GUI_PLUGIN_NAME = "ShowTimes";
        /// <summary>
        /// Compared with exactly "true" in OnPageLoad, so any other text, including "True", gives
        /// the single-line next-update text.
        /// </summary>
        internal static string GUI_NEXTREFRESH_MULTILINE = "true";

        public static string POSTER_LOC = null;
        public static string TRAILER_LOC = null;
        public static string LOCFILE = null;
        public static string MOVIEDATA = null;
        /// <summary>
        /// Holds the parsed data file. loadXML replaces it with a new empty document before
        /// checking any file, so after a failed load it is empty rather than the previous data.
        /// </summary>
        public static XmlDocument movieXML;
        /// <summary>
        /// While false, OnClicked and OnClick do nothing and OnPageLoad shows an error dialog
        /// instead of building a screen.
        /// </summary>
        static bool xmlLoaded = false;

        /// <summary>
        /// Passed to VideoProxy when OnPlayTrailer first creates it; Apple is chosen for http links
        /// that contain apple.com/.
        /// </summary>
        public enum Provider
        {
            General,
            Apple
        }

        private enum SortMethod
        {
            Name,
            Date,
            Size,
        }

        /// <summary>
        /// The members take the implicit values 0 to 3 and are stored as ints in
        /// MapSettings.ViewAs, mView and the DefaultView setting, so their order must not change: a
        /// saved 3 means Filmstrip.
        /// </summary>
        private enum View
        {
            List,
            Icons,
            BigIcons,
            Filmstrip
        }

        /// <summary>
        /// XmlSerializer-friendly holder with a parameterless constructor and public get/set
        /// properties mapped to the SortBy, ViewAs and SortAscending elements.
        /// </summary>
        [Serializable]
        public class MapSettings
        {
            protected int _SortBy;
            protected int _ViewAs;
            protected bool _SortAscending;

            public MapSettings()
            {
                _SortBy = 0;
                // BigIcons matches the static default of mView, so an unconfigured window starts
                // in the large-icon layout.
                _ViewAs = (int)View.BigIcons;
                _SortAscending = true;
            }

            [XmlElement("SortBy")]
            public int SortBy
            {
                get { return _SortBy; }
                set { _SortBy = value; }
            }

            [XmlElement("ViewAs")]
            public int ViewAs
            {
                get { return _ViewAs; }
                set { _ViewAs = value; }
            }

            [XmlElement("SortAscending")]
            public bool SortAscending
            {
                get { return _SortAscending; }
                set { _SortAscending = value; }
            }
        }

        /// <summary>
        /// Per-instance layout state. ViewAs is what the list screens restore, while the static
        /// mView is what SetButtonOne restores from; OnButtonOne updates both so they agree.
        /// </summary>
        private MapSettings mapSettings = new MapSettings();

        /// <summary>
        /// When OnClick runs, true shows the detail screen of selectedMovieName and false handles a
        /// pick in the theater or date list. Many handlers set it just before calling OnClick to
        /// choose that branch.
        /// </summary>
        static bool movOrTheater = false;
        /// <summary>
        /// True while the facade lists show dates; OnClick then treats the next pick as a date.
        /// </summary>
        static bool theaterDatesShown = false;
        /// <summary>
        /// True while movies are restricted to selectedTheaterName and selectedMovieDate. Next and
        /// previous then step through TheaterInfo.Movies instead of the full list.
        /// </summary>
        static bool showMoviesForTheater = false;
        /// <summary>
        /// Set by OnShowTimes when the user asks which theaters play a movie. A detail screen
        /// reached this way hides next/previous and disables the show-times button.
        /// </summary>
        static bool getShowTimes = false;
        /// <summary>
        /// True while the theater list from ShowTheatersView is up. OnClicked clears it on every
        /// click, and ACTION_PREVIOUS_MENU treats it as one level to back out of.
        /// </summary>
        static bool showTheater = false;
        /// <summary>
        /// At most one of these two is true: OnBoxOffice and OnComingSoon each clear the other, and
        /// OnMovieTheaters clears both.
        /// </summary>
        static bool showBoxOffice = false;
        static bool showComingSoon = false;
        /// <summary>
        /// Layout shared by every instance: loaded from DefaultView in Init, changed by OnButtonOne
        /// and applied by SetButtonOne.
        /// </summary>
        static int mView = (int)View.BigIcons;
        /// <summary>
        /// Both start true so the extras button is enabled before any data is read. loadXML then
        /// sets each from whether its list is non-empty.
        /// </summary>
        static bool mBO = true;
        static bool mCS = true;

        /// <summary>
        /// Index into whichever list the current screen steps through: box office, coming soon, the
        /// theater's movies or all movies. Next and previous wrap it at both ends.
        /// </summary>
        public static int selectedItem = 0;
        /// <summary>
        /// These selections and their #st_ properties are kept in step by hand; an empty string
        /// means nothing chosen. GetMovieInfo shows times only when both theater and date are
        /// non-empty.
        /// </summary>
        public static string selectedMovieName = "";
        public static string selectedTheaterName = "";
        public static string selectedMovieDate = "";
        /// <summary>
        /// Holds "next" or "prev". ShowMovieControls focuses the matching button, so repeated
        /// presses keep stepping in the same direction.
        /// </summary>
        public static string lastButtonPressed = "next";
        /// <summary>
        /// Raised just before this class writes #showtimes_nextupdate, so OnPropertyChanged can
        /// tell its own write from one made elsewhere. OnPropertyChanged lowers it on the next
        /// change of that property instead of reloading.
        /// </summary>
        public static bool mChangingNextUpdate = false;

        /// <summary>
        /// Created in Init and bound to #st_backdrop and #st_poster; setting Filename publishes
        /// that image to the bound property. PublishArtwork must not run before Init has created
        /// them.
        /// </summary>
        private AsyncImageResource backdrop = null;
        private AsyncImageResource cover = null;

        /// <summary>
        /// Created on the first http trailer and kept for the life of this window instance.
        /// </summary>
        private VideoProxy _videoProxy = null;
        /// <summary>
        /// Lookup results equal to this text are treated as missing, for the poster image and the
        /// trailer flag alike.
        /// </summary>
        private const string NA = "N/A";

        public ShowTimesGUI()
        {
        }

        #region ISetupForm Members
        public void Start()
        {
        }

        public void Stop()
        {
        }

        public override string GetModuleName()
        {
            return "ShowTimes";
        }

        public string PluginName()
        {
            return "ShowTimes";
        }

        public string Description()
        {
            return "ShowTimes";
        }

        public string Author()
        {
            return "John Doe";
        }
        /// <summary>
        /// HasSetup returns true, but there is no setup dialog of its own here; the message box
        /// refers users to the grabber plugin's configuration.
        /// </summary>
        public void ShowPlugin()
        {
            MessageBox.Show("Configuration done using the ShowTimes Grabber Plugin");
        }

        public bool CanEnable()
        {
            return true;
        }

        /// <summary>
        /// Must equal GetID below: the setup entry and the window report the same number, so change
        /// both together.
        /// </summary>
        public int GetWindowId()
        {
            return 7111992;
        }

        public bool DefaultEnabled()
        {
            return true;
        }

        public bool HasSetup()
        {
            return true;
        }

        /// <summary>
        /// Returns true so the plugin is offered a home-screen button. The text comes from
        /// GUI_PLUGIN_NAME, which Init overwrites from settings, and no images are supplied.
        /// </summary>
        public bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus, out string strPictureImage)
        {
            strButtonText = GUI_PLUGIN_NAME;
            strButtonImage = String.Empty;
            strButtonImageFocus = String.Empty;
            strPictureImage = String.Empty;
            return true;
        }

        #endregion

        #region Public Overrides

        /// <summary>
        /// The setter is empty, so the id cannot be changed; it must match GetWindowId.
        /// </summary>
        public override int GetID
        {
            get
            {
                return 7111992;
            }
            set
            {
            }
        }

        /// <summary>
        /// Publishes the poster and backdrop of one movie through the image resources. Null or
        /// empty clears both, which is how theater and date screens remove artwork. A poster lookup
        /// that returns empty or N/A falls back to the skin's defaultVideoBig.png, while the
        /// backdrop path is passed on as returned, with no fallback.
        /// </summary>
        private void PublishArtwork(string movie)
        {
            if (string.IsNullOrEmpty(movie))
            {
                cover.Filename = string.Empty;
                backdrop.Filename = string.Empty;
                return;
            }

            string cover_img = MovieInfo.GetPosterImage(movie);
            if (cover_img.Equals(String.Empty) || cover_img.Equals(NA)) {
                cover_img = GUIGraphicsContext.Skin + @"\media\defaultVideoBig.png";
            }

            cover.Filename = cover_img;
            backdrop.Filename = MovieInfo.GetBackdropImage(movie);
        }

        /// <summary>
        /// Runs once when the window is created, and the order matters. Settings come first so
        /// mView is known. loadXML(true) then sets movOrTheater so the first OnPageLoad opens the
        /// movie list, and the skin load binds the control fields. The image resources are made
        /// last, so nothing called earlier may publish artwork. The return value is only the skin
        /// load's result; a failed data load is reported by dialogs and by xmlLoaded.
        /// </summary>
        public override bool Init()
        {
            // The handler receives every property change and filters on #showtimes_nextupdate
            // itself; it is added here and never removed in this class.
            GUIPropertyManager.OnPropertyChanged += new GUIPropertyManager.OnPropertyChangedHandler(OnPropertyChanged);

            using (MediaPortal.Profile.Settings xmlreader = new MediaPortal.Profile.Settings("MediaPortal.xml"))
            {
                GUI_PLUGIN_NAME = xmlreader.GetValueAsString(PLUGIN_NAME, "pluginName", "ShowTimes");
                GUI_NEXTREFRESH_MULTILINE = xmlreader.GetValueAsString(PLUGIN_NAME, "NextPollMultiline", "true");
                // DefaultView is stored as the View number: 0 List, 1 Icons, 2 BigIcons, 3
                // Filmstrip. Any other number ends up as large icons in SetButtonOne.
                mView = xmlreader.GetValueAsInt(PLUGIN_NAME, "DefaultView", (int)View.BigIcons);
            }

            loadXML(true);

            bool bResult = Load(GUIGraphicsContext.Skin + @"\ShowTimesGUI.xml");

            // initialize background loaders
            backdrop = new AsyncImageResource();
            backdrop.Property = "#st_backdrop";
            backdrop.Active = true;

            cover = new AsyncImageResource();
            cover.Property = "#st_poster";
            cover.Active = true;

            return bResult;
        }

        /// <summary>
        /// True when the property is null, empty or only whitespace. The IsNullOrEmpty test runs
        /// first, so Trim is never called on null. For example, "  " counts as unset while "no"
        /// does not.
        /// </summary>
        private bool PropertyIsNull(string name)
        {
            return (String.IsNullOrEmpty(GUIPropertyManager.GetProperty(name)) || GUIPropertyManager.GetProperty(name).Trim() == "");
        }
        /// <summary>
        /// Rebuilds the window each time it is shown. It sets labels and the extras button, asks
        /// for fresh data if the last update is old, and re-reads theaters and movies. It then
        /// picks a screen from the static flags. The comments below write the flags as
        /// (movOrTheater, theaterDatesShown, getShowTimes, showMoviesForTheater) with T and F; box
        /// office and coming soon take priority over all of them.
        /// </summary>
        protected override void OnPageLoad()
        {
            base.OnPageLoad();

            // Strings are reloaded for the current language before any Get call below uses them.
            GUILocalizeStrings.Load(MediaPortal.GUI.Library.GUILocalizeStrings.CurrentLanguage());

            // Preload some labels
            GUIControl.SetControlLabel(GetID, btnPlayTrailer.GetID, GUILocalizeStrings.Get(3));
            GUIControl.SetControlLabel(GetID, btnShowTimes.GetID, GUILocalizeStrings.Get(4));
            GUIControl.SetControlLabel(GetID, btnExtras.GetID, GUILocalizeStrings.Get(9));

            // If there are no current Box Office or Coming Soon movies don't let user select
            if (!mBO && !mCS)
            {
                GUIControl.DisableControl(GetID, btnExtras.GetID);
            }
            else
            {
                GUIControl.EnableControl(GetID, btnExtras.GetID);
            }

            // If no update has been preformed in the past 24(UpdateDays) hours & Grabber is not running, start it
            if ((DateTime.Now - PluginSettings.NextPoll).Days > PluginSettings.UpdateDays + 1)
            {
                // The request is made only while #showtimes_grabber_running is "no" or blank.
                // Setting #showtimes_update to "true" is how this class asks for fresh data, here
                // and on right-click.
                if (GUIPropertyManager.GetProperty("#showtimes_grabber_running") == "no" || PropertyIsNull("#showtimes_grabber_running"))
                {
                    GUIPropertyManager.SetProperty("#showtimes_update", "true");
                }
            }

            // Set current module
            GUIPropertyManager.SetProperty("#currentmodule", GUI_PLUGIN_NAME);

            if (xmlLoaded)
            {
                // A title left in the skin property from an earlier visit is adopted only when the
                // static field has no movie.
                if (!PropertyIsNull("#st_title") && selectedMovieName == "")
                {
                    selectedMovieName = GUIPropertyManager.GetProperty("#st_title");
                }
                // Blank or whitespace-only values are reset to empty so they read back as unset.
                if (PropertyIsNull("#st_theater"))
                    GUIPropertyManager.SetProperty("#st_theater", string.Empty);

                if (PropertyIsNull("#st_moviedate"))
                    GUIPropertyManager.SetProperty("#st_moviedate", string.Empty);

                if (PropertyIsNull("#st_extra"))
                    GUIPropertyManager.SetProperty("#st_extra", string.Empty);

                // In the show-times flow, the static theater and date are refreshed from the skin
                // properties, so a non-blank property wins over the field.
                if (getShowTimes == true)
                {
                    if (!PropertyIsNull("#st_theater"))
                    {
                        selectedTheaterName = GUIPropertyManager.GetProperty("#st_theater");
                    }

                    if (!PropertyIsNull("#st_moviedate"))
                    {
                        selectedMovieDate = GUIPropertyManager.GetProperty("#st_moviedate");
                    }
                }

                // Theater and movie lists are reloaded before any screen is built, since every
                // branch below reads them.
                TheaterInfo.GetTheaters();
                MovieInfo.GetAllMovies();

                //First 'If' is used to handle BoxOffice & ComingSoon Navigation from the Context Menu
                //as well as Current Navigation through the application
                if (showBoxOffice)
                {
                    showMoviesForTheater = false;
                    movOrTheater = false;
                    OnBoxOffice();
                }
                // Coming Soon Navigation
                else if (showComingSoon)
                {
                    showMoviesForTheater = false;
                    movOrTheater = false;
                    OnComingSoon();
                }
                // Navigation for checking Movie Times on a specific Theater
                else if (movOrTheater == false && theaterDatesShown == true && getShowTimes == false && showMoviesForTheater == true)
                {
                    theaterDatesShown = false;
                    getShowTimes = false;
                    OnClick(selectedItem);
                }
                // Used for Navigation between Screens - Dates & Theaters 
                else if (movOrTheater == false && theaterDatesShown == false && getShowTimes == false && showMoviesForTheater == true)
                {
                    showMoviesForTheater = false;
                    movOrTheater = true;
                    OnMovieTheaters();
                }
                // Used for Navigation between Screens - Dates & Theaters 
                else if (movOrTheater == true && theaterDatesShown == false && getShowTimes == false && showMoviesForTheater == true)
                {
                    if (mapSettings.ViewAs != 5)
                    {
                        movOrTheater = false;
                    }
                    theaterDatesShown = true;
                    OnClick(selectedItem);
                }
                else if (movOrTheater == false && theaterDatesShown == false && getShowTimes == true && showMoviesForTheater == false)
                {
                    OnShowTimes();
                }
                else if (movOrTheater == false && theaterDatesShown == true && getShowTimes == true && showMoviesForTheater == false)
                {
                    theaterDatesShown = false;
                    OnClick(selectedItem);
                }
                else if (movOrTheater == false && theaterDatesShown == true && getShowTimes == true && showMoviesForTheater == true)
                {
                    showMoviesForTheater = false;
                    OnClick(selectedItem);
                }
                else if (movOrTheater == true && theaterDatesShown == false && getShowTimes == false && showMoviesForTheater == false)
                {
                    HideMovieControls(true);

                    GUIControl.ShowControl(GetID, buttonOne.GetID);
                    GUIControl.ShowControl(GetID, btnMovieTheaters.GetID);
                    GUIControl.EnableControl(GetID, buttonOne.GetID);
                    GUIControl.EnableControl(GetID, btnMovieTheaters.GetID);

                    GUIControl.SetControlLabel(GetID, btnMovieTheaters.GetID, GUILocalizeStrings.Get(2));

                    GUIControl.ShowControl(GetID, facadeView.GetID);

                    facadeView.Disabled = false;
                    facadeView.Focusable = true;

                    // Show movies in the list - do not alter existing movie selection
                    ShowListView(MovieInfo.Movies);

                    GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(417));

                    // The next-update text is written only when the property is blank.
                    // mChangingNextUpdate is raised first so OnPropertyChanged does not take this
                    // write as new data. The multiline form has three lines: label, long date,
                    // then @ and the short time.
                    if (PropertyIsNull("#showtimes_nextupdate"))
                    {
                        string strNextUpdate = "";
                        if (GUI_NEXTREFRESH_MULTILINE == "true")
                        {
                            strNextUpdate = GUILocalizeStrings.Get(5) + "\n" + PluginSettings.NextPoll.ToLongDateString() + "\n@" + PluginSettings.NextPoll.ToShortTimeString();
                        }
                        else {
                            strNextUpdate = GUILocalizeStrings.Get(5) + " - " + PluginSettings.NextPoll.ToLongDateString() + " @" + PluginSettings.NextPoll.ToShortTimeString();
                        }

                        mChangingNextUpdate = true;
                        GUIPropertyManager.SetProperty("#showtimes_nextupdate", strNextUpdate);
                    }
                    SetButtonOne();

                    GUIControl.FocusControl(GetID, facadeView.GetID);
                }
                // Navigation back to the main settings after changing Layouts
                else
                {
                    // Any other combination, such as (F,F,F,F) left after a plain detail screen,
                    // reopens the detail of selectedMovieName: movOrTheater is set so OnClick
                    // takes its movie branch.
                    GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(417));

                    if (PropertyIsNull("#showtimes_nextupdate"))
                    {
                        string strNextUpdate = "";
                        if (GUI_NEXTREFRESH_MULTILINE == "true")
                        {
                            strNextUpdate = GUILocalizeStrings.Get(5) + "\n" + PluginSettings.NextPoll.ToLongDateString() + "\n@" + PluginSettings.NextPoll.ToShortTimeString();
                        }
                        else {
                            strNextUpdate = GUILocalizeStrings.Get(5) + " - " + PluginSettings.NextPoll.ToLongDateString() + " @" + PluginSettings.NextPoll.ToShortTimeString();
                        }

                        mChangingNextUpdate = true;
                        GUIPropertyManager.SetProperty("#showtimes_nextupdate", strNextUpdate);
                    }

                    GUIPropertyManager.SetProperty("#selecteditem", selectedMovieName);
                    GUIPropertyManager.SetProperty("#st_title", selectedMovieName);
                    PublishArtwork(selectedMovieName);

                    movOrTheater = true;
                    OnClick(selectedItem);
                }
            }
            else
            {
                // Without data no screen is built; the dialog names every file whose failure could
                // have caused this.
                okDialog("Unable to load some required XML files", "Can't load " + PluginSettings.grabberCfgXml, "or " + LOCFILE, "or " + MOVIEDATA);
            }
        }

        #endregion

        /// <summary>
        /// Offers box office and coming soon in the menu dialog, leaving out a list that is empty
        /// or already on screen. The choice is matched by label text against the localized strings,
        /// not by ItemId, so the two entries must keep distinct labels; cancelling matches neither
        /// and changes nothing. ClearAll in finally resets the dialog even if a handler throws.
        /// </summary>
        private void ExtrasMenu()
        {
            GUIDialogMenu extrasmenu = (GUIDialogMenu)GUIWindowManager.GetWindow((int)Window.WINDOW_DIALOG_MENU);
            try
            {
                extrasmenu.Reset();
                extrasmenu.SetHeading(GUILocalizeStrings.Get(9));

                if (showBoxOffice == false && mBO == true)
                {
                    GUIListItem item = new GUIListItem(GUILocalizeStrings.Get(10));
                    item.ItemId = 1;
                    extrasmenu.Add(item);
                }

                if (showComingSoon == false && mCS == true)
                {
                    GUIListItem item = new GUIListItem(GUILocalizeStrings.Get(11));
                    item.ItemId = 2;
                    extrasmenu.Add(item);
                }

                extrasmenu.DoModal(GetID);

                if (extrasmenu.SelectedLabelText == GUILocalizeStrings.Get(10))
                {
                    OnBoxOffice();
                }
                else if (extrasmenu.SelectedLabelText == GUILocalizeStrings.Get(11))
                {
                    OnComingSoon();
                }
            }
            finally
            {
                if (extrasmenu != null)
                {
                    extrasmenu.ClearAll();
                }
            }
        }

        /// <summary>
        /// Fills the yes/no dialog, skipping any null or empty line, and returns IsConfirmed after
        /// the modal dialog closes. defaultYes selects the default button, and ClearAll in finally
        /// resets the dialog for its next use.
        /// </summary>
        private bool ShowCustomYesNo(string heading, string line1, string line2, string line3, string line4, bool defaultYes)
        {
            GUIDialogYesNo yesno = (GUIDialogYesNo)GUIWindowManager.GetWindow((int)Window.WINDOW_DIALOG_YES_NO);
            try
            {
                yesno.Reset();
                yesno.SetHeading(heading);
                if (!String.IsNullOrEmpty(line1))
                    yesno.SetLine(1, line1);
                if (!String.IsNullOrEmpty(line2))
                    yesno.SetLine(2, line2);
                if (!String.IsNullOrEmpty(line3))
                    yesno.SetLine(3, line3);
                if (!String.IsNullOrEmpty(line4))
                    yesno.SetLine(4, line4);
                yesno.SetDefaultToYes(defaultYes);
                yesno.DoModal(GetID);
                return yesno.IsConfirmed;
            }
            finally
            {
                if (yesno != null)
                {
                    yesno.ClearAll();
                }
            }
        }

        /// <summary>
        /// Same pattern as ShowCustomYesNo for a dialog with only an OK button and no result.
        /// </summary>
        private void ShowCustomOK(string heading, string line1, string line2, string line3, string line4)
        {
            GUIDialogOK msg = (GUIDialogOK)GUIWindowManager.GetWindow((int)Window.WINDOW_DIALOG_OK);
            try
            {
                msg.Reset();
                msg.SetHeading(heading);
                if (!String.IsNullOrEmpty(line1))
                    msg.SetLine(1, line1);
                if (!String.IsNullOrEmpty(line2))
                    msg.SetLine(2, line2);
                if (!String.IsNullOrEmpty(line3))
                    msg.SetLine(3, line3);
                if (!String.IsNullOrEmpty(line4))
                    msg.SetLine(4, line4);
                msg.DoModal(GetID);
            }
            finally
            {
                if (msg != null)
                {
                    msg.ClearAll();
                }
            }
        }

        /// <summary>
        /// Handler for each list item's OnItemSelected event; it refreshes the detail properties
        /// for that item. In the box-office list the labels hold BoxOffice.Values, so the movie
        /// name is looked up by ItemId in BoxOffice.Movies, while other lists use the label as the
        /// name. The current theater and date are passed, so times appear only when both are set.
        /// </summary>
        private void item_OnItemSelected(GUIListItem item, GUIControl parent)
        {
            string temp_name = "";

            if (showBoxOffice)
            {
                temp_name = BoxOffice.Movies[item.ItemId];
            }
            else
            {
                temp_name = item.Label;
            }

            if (showComingSoon)
            {
                GUIPropertyManager.SetProperty("#st_extra", GUILocalizeStrings.Get(11) + ": " + ComingSoon.GetReleaseDate(temp_name));
            }

            PublishArtwork(temp_name);
            GetMovieInfo(temp_name, selectedTheaterName, selectedMovieDate);
            return;
        }

        /// <summary>
        /// Right-click asks for a data refresh and previous-menu steps back through the navigation
        /// levels; every other action goes to the base window.
        /// </summary>
        public override void OnAction(Action action)
        {
            switch (action.wID)
            {
                case Action.ActionType.ACTION_RCLICK:
                    {
                        // The grabber state is checked before asking and again after the modal
                        // dialog returns, because the property can change while the dialog is
                        // open. Only the idle state ("no" or blank) leads to the request;
                        // otherwise an informational dialog is shown.
                        if (GUIPropertyManager.GetProperty("#showtimes_grabber_running") == "no" || PropertyIsNull("#showtimes_grabber_running"))
                        {
                            if (ShowCustomYesNo(GUILocalizeStrings.Get(6), string.Empty, GUILocalizeStrings.Get(7), string.Empty, string.Empty, false))
                            {
                                if (GUIPropertyManager.GetProperty("#showtimes_grabber_running") == "no" || PropertyIsNull("#showtimes_grabber_running"))
                                {
                                    GUIPropertyManager.SetProperty("#showtimes_update", "true");
                                }
                            }
                        }
                        else
                        {
                            ShowCustomOK(GUILocalizeStrings.Get(6), string.Empty, GUILocalizeStrings.Get(8), string.Empty, string.Empty);
                        }
                        break;
                    }
                // Backing out goes one level at a time. A detail, theater or date screen returns
                // to the list it came from; a theater-filtered, box-office or coming-soon list
                // returns to the full movie list; and the full list leaves the window with all
                // selections cleared.
                case Action.ActionType.ACTION_PREVIOUS_MENU:
                    {
                        // if movie poster is visible, we're watching trailers
                        if (poster.Visible == true || theaterDatesShown == true || showTheater == true)
                        {
                            if (theaterDatesShown == true || showTheater == true)
                            {
                                theaterDatesShown = false;
                                showTheater = false;

                                // If either the theater or the date is missing, both are cleared,
                                // so a half-made selection is not carried back to the list.
                                if (selectedMovieDate == "" || selectedTheaterName == "")
                                {
                                    selectedTheaterName = "";
                                    selectedMovieDate = "";

                                    GUIPropertyManager.SetProperty("#st_theater", selectedTheaterName);
                                    GUIPropertyManager.SetProperty("#st_moviedate", selectedMovieDate);
                                }
                                else if (getShowTimes == true)
                                {
                                    getShowTimes = false;
                                    movOrTheater = false;
                                    selectedTheaterName = "";
                                    selectedMovieDate = "";

                                    GUIPropertyManager.SetProperty("#st_theater", selectedTheaterName);
                                    GUIPropertyManager.SetProperty("#st_moviedate", selectedMovieDate);
                                }
                            }

                            // Leaving a screen reached through the show-times button returns to
                            // the movie's detail screen rather than a list. For example, open a
                            // movie, press show times, then back: the theater list is closed and
                            // OnClick reopens the detail.
                            if (getShowTimes == true && selectedItem >= 0)
                            {
                                getShowTimes = false;
                                theaterDatesShown = false;
                                movOrTheater = true;
                                OnClick(selectedItem);
                                return; 
                            }

                            // Without a chosen theater, the list shown next is not filtered by
                            // theater.
                            if (selectedTheaterName == "")
                            {
                                showMoviesForTheater = false;
                            }

                            GUIControl.EnableControl(GetID, btnMovieTheaters.GetID);
                            // Clearing the movie name makes the movie list start fresh and makes
                            // ShowTheatersView leave out the all-show-times entry.
                            selectedMovieName = "";

                            GUIPropertyManager.SetProperty("#st_title", string.Empty);
                            GUIPropertyManager.SetProperty("#st_showtimes", string.Empty);
                            GUIControl.SetControlLabel(GetID, ShowTimesCtl.GetID, "");

                            if (showBoxOffice)
                            {
                                OnBoxOffice();
                            }
                            else if (showComingSoon)
                            {
                                OnComingSoon();
                            }
                            else
                            {
                                // getShowTimes is passed as resetstate, so when it is false the
                                // theater, date and theater filter survive and a theater's movie
                                // list can be redrawn.
                                OnMovieTheaters(getShowTimes);
                            }
                        }
                        else if (showMoviesForTheater == true || showBoxOffice || showComingSoon)
                        {
                            // From a filtered, box-office or coming-soon list, back returns to the
                            // full movie list with theater and date cleared.
                            showMoviesForTheater = false;
                            movOrTheater = false;
                            selectedTheaterName = "";
                            selectedMovieDate = "";

                            GUIPropertyManager.SetProperty("#st_theater", selectedTheaterName);
                            GUIPropertyManager.SetProperty("#st_moviedate", selectedMovieDate);

                            GUIControl.EnableControl(GetID, btnMovieTheaters.GetID);
                            OnMovieTheaters();
                        }

                        // we backed to main scree, clear the logo image
                        else
                        {
                            selectedMovieName = "";
                            selectedTheaterName = "";
                            selectedMovieDate = "";

                            GUIPropertyManager.SetProperty("#st_title", selectedMovieName);
                            GUIPropertyManager.SetProperty("#st_theater", selectedTheaterName);
                            GUIPropertyManager.SetProperty("#st_moviedate", selectedMovieDate);

                            PublishArtwork(null);

                            // Leaving the window restores the start state (T,F,F,F), so the next
                            // OnPageLoad opens the movie list.
                            showMoviesForTheater = false;
                            theaterDatesShown = false;
                            getShowTimes = false;
                            movOrTheater = true;

                            GUIWindowManager.ShowPreviousWindow();
                        }

                        break;
                    }

                default:
                    {
                        base.OnAction(action);
                        break;
                    }

            } // switch

        }

        /// <summary>
        /// Dispatches clicks by comparing the sender with each bound control in separate if
        /// statements. showTheater is cleared on every click first. Nothing happens while xmlLoaded
        /// is false, and in that case the base handler is not called either.
        /// </summary>
        protected override void OnClicked(int controlId, GUIControl control, Action.ActionType actionType)
        {
            showTheater = false;

            if (xmlLoaded == true)
            {

                #region control events
                #region button_one
                if (control == buttonOne)
                {
                    OnButtonOne();
                }
                #endregion

                #region button_movieTheater_switch
                if (control == btnMovieTheaters)
                {
                    OnMovieTheaters();
                }
                #endregion

                #region button_extras
                if (control == btnExtras)
                {
                    ExtrasMenu();
                }
                #endregion

                #region button_playTrailer
                if (control == btnPlayTrailer)
                {
                    OnPlayTrailer(selectedMovieName);
                }
                #endregion

                #region button_nextMovie
                // Next steps forward through the list the user came from and wraps to the start.
                // For example, with 5 box-office movies and selectedItem 4 it goes to 0.
                if (control == btnNextMovie)
                {
                    lastButtonPressed = "next";

                    movOrTheater = true;

                    // In a theater-filtered list that was not reached through show times,
                    // selectedItem is already the position in the list being stepped. Elsewhere it
                    // is recomputed from the current name with Array.IndexOf, because the index
                    // may belong to another list.
                    if (showMoviesForTheater == true && getShowTimes != true)
                    {
                        if (showBoxOffice)
                        {
                            if (selectedItem < BoxOffice.NumMovies - 1)
                            {
                                selectedItem = selectedItem + 1;
                            }
                            else
                            {
                                selectedItem = 0;
                            }
                            selectedMovieName = BoxOffice.Movies[selectedItem];
                        }
                        else if (showComingSoon)
                        {
                            if (selectedItem < ComingSoon.NumMovies - 1)
                            {
                                selectedItem = selectedItem + 1;
                            }
                            else
                            {
                                selectedItem = 0;
                            }
                            selectedMovieName = ComingSoon.Movies[selectedItem];
                        }
                        else
                        {
                            if (selectedItem < TheaterInfo.NumMovies - 1)
                            {
                                selectedItem = selectedItem + 1;
                            }
                            else
                            {
                                selectedItem = 0;
                            }
                            selectedMovieName = TheaterInfo.Movies[selectedItem];
                        }
                    }
                    else
                    {
                        // Stepping from any other screen ends the show-times, date and
                        // theater-filter states.
                        getShowTimes = false;
                        theaterDatesShown = false;
                        showMoviesForTheater = false;

                        if (showBoxOffice)
                        {
                            // IndexOf gives -1 when the name is absent, and -1 is below NumMovies
                            // - 1 for any non-empty list, so the step lands on index 0.
                            selectedItem = Array.IndexOf(BoxOffice.Movies, selectedMovieName);
                            if (selectedItem < BoxOffice.NumMovies - 1)
                            {
                                selectedItem = selectedItem + 1;
                            }
                            else
                            {
                                selectedItem = 0;
                            }
                            selectedMovieName = BoxOffice.Movies[selectedItem];
                        }
                        else if (showComingSoon)
                        {
                            selectedItem = Array.IndexOf(ComingSoon.Movies, selectedMovieName);
                            if (selectedItem < ComingSoon.NumMovies - 1)
                            {
                                selectedItem = selectedItem + 1;
                            }
                            else
                            {
                                selectedItem = 0;
                            }
                            selectedMovieName = ComingSoon.Movies[selectedItem];
                        }
                        else
                        {
                            selectedItem = Array.IndexOf(MovieInfo.Movies, selectedMovieName);
                            if (selectedItem < MovieInfo.NumMovies - 1)
                            {
                                selectedItem = selectedItem + 1;
                            }
                            else
                            {
                                selectedItem = 0;
                            }
                            selectedMovieName = MovieInfo.Movies[selectedItem];
                        }
                    }

                    // The new name is published and its details refreshed before OnClick, which
                    // shows the detail screen because movOrTheater was set above.
                    GUIPropertyManager.SetProperty("#selecteditem", selectedMovieName);
                    GUIPropertyManager.SetProperty("#st_title", selectedMovieName);

                    PublishArtwork(selectedMovieName);
                    GetMovieInfo(selectedMovieName, selectedTheaterName, selectedMovieDate);

                    OnClick(selectedItem);
                }
                #endregion

                #region button_prevMovie
                // Mirror of next: it steps back and wraps to the last index, for example from 0 in
                // a 5-movie list to 4. An absent name gives -1, which is not above 0, so it also
                // lands on the last movie.
                if (control == btnPreviousMovie)
                {
                    lastButtonPressed = "prev";

                    movOrTheater = true;

                    if (showMoviesForTheater == true && getShowTimes != true)
                    {
                        if (showBoxOffice)
                        {
                            if (selectedItem > 0)
                            {
                                selectedItem = selectedItem - 1;
                            }
                            else
                            {
                                selectedItem = BoxOffice.NumMovies - 1;
                            }
                            selectedMovieName = BoxOffice.Movies[selectedItem];
                        }
                        else if (showComingSoon)
                        {
                            if (selectedItem > 0)
                            {
                                selectedItem = selectedItem - 1;
                            }
                            else
                            {
                                selectedItem = ComingSoon.NumMovies - 1;
                            }
                            selectedMovieName = ComingSoon.Movies[selectedItem];
                        }
                        else
                        {
                            if (selectedItem > 0)
                            {
                                selectedItem = selectedItem - 1;
                            }
                            else
                            {
                                selectedItem = TheaterInfo.NumMovies - 1;
                            }
                            selectedMovieName = TheaterInfo.Movies[selectedItem];
                        }
                    }
                    else
                    {
                        getShowTimes = false;
                        theaterDatesShown = false;
                        showMoviesForTheater = false;

                        if (showBoxOffice)
                        {
                            selectedItem = Array.IndexOf(BoxOffice.Movies, selectedMovieName);
                            if (selectedItem > 0)
                            {
                                selectedItem = selectedItem - 1;
                            }
                            else
                            {
                                selectedItem = BoxOffice.NumMovies - 1;
                            }
                            selectedMovieName = BoxOffice.Movies[selectedItem];
                        }
                        else if (showComingSoon)
                        {
                            selectedItem = Array.IndexOf(ComingSoon.Movies, selectedMovieName);
                            if (selectedItem > 0)
                            {
                                selectedItem = selectedItem - 1;
                            }
                            else
                            {
                                selectedItem = ComingSoon.NumMovies - 1;
                            }
                            selectedMovieName = ComingSoon.Movies[selectedItem];
                        }
                        else
                        {
                            selectedItem = Array.IndexOf(MovieInfo.Movies, selectedMovieName);
                            if (selectedItem > 0)
                            {
                                selectedItem = selectedItem - 1;
                            }
                            else
                            {
                                selectedItem = MovieInfo.NumMovies - 1;
                            }
                            selectedMovieName = MovieInfo.Movies[selectedItem];
                        }
                    }

                    GUIPropertyManager.SetProperty("#selecteditem", selectedMovieName);
                    GUIPropertyManager.SetProperty("#st_title", selectedMovieName);

                    PublishArtwork(selectedMovieName);
                    GetMovieInfo(selectedMovieName, selectedTheaterName, selectedMovieDate);

                    OnClick(selectedItem);
                }
                #endregion

                #region button_showTimes
                if (control == btnShowTimes)
                {
                    OnShowTimes();
                }
                #endregion

                #region facadeview
                if (control == facadeView)
                {
                    // The selected position is obtained by sending GUI_MSG_ITEM_SELECTED through
                    // OnMessage, which returns it in Param1.
                    GUIMessage msg = new GUIMessage(GUIMessage.MessageType.GUI_MSG_ITEM_SELECTED, GetID, 0, controlId, 0, 0, null);
                    OnMessage(msg);

                    int iItem = msg.Param1;


                    if (actionType == Action.ActionType.ACTION_SELECT_ITEM)
                    {

                        // This local selectedItem hides the static field of the same name, which
                        // is why the field is written as ShowTimesGUI.selectedItem below.
                        GUIListItem selectedItem = GUIControl.GetSelectedListItem(GetID, controlId);
                        // Only a movie list sets the movie. Box office maps the position through
                        // BoxOffice.Movies because its labels hold BoxOffice.Values.
                        if (movOrTheater == true)
                        {
                            ShowTimesGUI.selectedItem = iItem;
                            if (showBoxOffice == true)
                            {
                                selectedMovieName = BoxOffice.Movies[ShowTimesGUI.selectedItem];
                            }
                            else
                            {
                                selectedMovieName = selectedItem.Label;
                            }
                        }
                        // In the date list the label is the date text later passed to the
                        // TheaterInfo lookups.
                        if (theaterDatesShown == true && selectedItem != null)
                        {
                            selectedMovieDate = selectedItem.Label;
                        }

                        OnClick(iItem);
                    }
                }
                #endregion

                #endregion

                base.OnClicked(controlId, control, actionType);
            }
        }

        /// <summary>
        /// Central screen switch driven by the static flags. With movOrTheater true it shows the
        /// detail screen of selectedMovieName; otherwise it handles a pick in the theater or date
        /// list, reading the selection from the focused facade or from the stored fields.
        /// </summary>
        private void OnClick(int itemindex)
        {
            if (xmlLoaded == true)
            {
                #region getShowTimes2
                // A date picked after the show-times button ends on a detail screen with times.
                // For example: movie, show times, theater, then date leads here and shows that
                // day's times.
                if (getShowTimes == true && theaterDatesShown == true)
                {
                    movOrTheater = true;
                    showMoviesForTheater = true;
                }
                #endregion

                #region movie shows
                if (movOrTheater == true)
                {
                    // Hide theater list
                    try
                    {
                        GUIControl.HideControl(GetID, TheaterListCtl.GetID);
                    }
                    catch (Exception) { }

                    // The selection is published before the detail controls change, and #itemcount
                    // is blanked because no list is shown.
                    GUIPropertyManager.SetProperty("#selecteditem", selectedMovieName);
                    GUIPropertyManager.SetProperty("#st_title", selectedMovieName);
                    GUIPropertyManager.SetProperty("#st_moviedate", selectedMovieDate);
                    GUIPropertyManager.SetProperty("#st_theatername", selectedTheaterName);

                    GUIPropertyManager.SetProperty("#itemcount", string.Empty);

                    // The list is hidden, disabled and made unfocusable so key presses reach the
                    // detail buttons instead of the hidden list.
                    GUIControl.HideControl(GetID, facadeView.GetID);
                    facadeView.Disabled = true;
                    facadeView.Focusable = false;

                    GUIControl.ShowControl(GetID, buttonOne.GetID);
                    GUIControl.DisableControl(GetID, buttonOne.GetID);
                    GUIControl.SetControlLabel(GetID, btnMovieTheaters.GetID, GUILocalizeStrings.Get(1));
                    GUIControl.ShowControl(GetID, btnMovieTheaters.GetID);

                    // This sets the skin's poster image control directly, unlike PublishArtwork,
                    // which feeds #st_poster; the same default image is used when the lookup gives
                    // N/A or empty.
                    string cover_img = MovieInfo.GetPosterImage(selectedMovieName);
                    if (cover_img.Equals(NA) || cover_img.Equals(String.Empty))
                    {
                        poster.SetFileName(GUIGraphicsContext.Skin + @"\media\defaultVideoBig.png");
                    }
                    else
                    {
                        poster.SetFileName(cover_img);
                    }

                    // The trailer button is enabled unless the lookup returns N/A or exactly "No".
                    string trailer_exists = MovieInfo.GetTrailerExists(selectedMovieName);
                    if (trailer_exists.Equals(NA) || trailer_exists.Equals("No"))
                    {
                        GUIControl.DisableControl(GetID, btnPlayTrailer.GetID);
                    }
                    else
                    {
                        GUIControl.EnableControl(GetID, btnPlayTrailer.GetID);
                    }

                    ShowMovieControls();

                    // Times are shown when the movie was reached from a theater's list or through
                    // show times. GetMoviesByTheater refreshes TheaterInfo.Movies, so next and
                    // previous step within the same theater and date.
                    if (showMoviesForTheater == true || getShowTimes == true)
                    {
                        string showTimes = TheaterInfo.GetShowTimes(selectedMovieName, selectedTheaterName, selectedMovieDate);
                        if (showTimes == "")
                        {
                            GUIPropertyManager.SetProperty("#st_showtimes", string.Empty);
                        }
                        else
                        {
                            GUIPropertyManager.SetProperty("#st_showtimes", showTimes);
                        }

                        GUIControl.SetControlLabel(GetID, ShowTimesCtl.GetID, showTimes);
                        TheaterInfo.GetMoviesByTheater(selectedTheaterName, selectedMovieDate);

                        GUIPropertyManager.SetProperty("#st_theater", selectedTheaterName);
                        PublishArtwork(selectedMovieName);

                        // A detail reached through show times is a single result, so stepping and
                        // asking again are switched off.
                        if (getShowTimes == true)
                        {
                            GUIControl.HideControl(GetID, btnNextMovie.GetID);
                            GUIControl.HideControl(GetID, btnPreviousMovie.GetID);
                            GUIControl.DisableControl(GetID, btnShowTimes.GetID);
                        }
                    }
                    else
                    {
                        GUIPropertyManager.SetProperty("#selecteditem", selectedMovieName);
                        GUIPropertyManager.SetProperty("#st_title", selectedMovieName);
                        PublishArtwork(selectedMovieName);
                    }

                    // Outside a theater-filtered list movOrTheater drops back to false; with the
                    // other flags clear, OnPageLoad's final branch then reopens this detail.
                    if (showMoviesForTheater != true)
                    {
                        movOrTheater = false;
                    }
                }
                #endregion

                #region theater stuff
                else
                {
                    #region theater dates
                    if (theaterDatesShown == true)
                    {
                        // A date is read from the facade only when it has focus; otherwise the
                        // date already in selectedMovieDate is used, as when OnPageLoad replays
                        // this branch.
                        if (facadeView.Focus == true)
                        {
                            if (facadeView.ListLayout.SelectedListItem != null)
                            {
                                selectedMovieDate = facadeView.ListLayout.SelectedListItem.Label;
                            }
                            GUIPropertyManager.SetProperty("#st_moviedate", selectedMovieDate);
                        }

                        TheaterInfo.GetMoviesByTheater(selectedTheaterName, selectedMovieDate);
                        GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(417));
                        SetButtonOne();
                        GUIControl.EnableControl(GetID, buttonOne.GetID);
                        GUIControl.EnableControl(GetID, btnMovieTheaters.GetID);
                        theaterDatesShown = false;
                        showMoviesForTheater = true;
                        movOrTheater = true;
                        ShowTheaterMoviesView();
                        return;
                    }
                    #endregion

                    #region theaters
                    // ItemId -1 marks the extra entry that ShowTheatersView puts first when a
                    // movie is selected. Picking it shows every show time of that movie in a text
                    // dialog and then returns to its detail screen with theater and date cleared.
                    if (facadeView.ListLayout.SelectedListItem != null && facadeView.ListLayout.SelectedListItem.ItemId == -1)
                    {
                        // This popup is problematic, clear property to stop poster art from showing behind popup
                        PublishArtwork(string.Empty);

                        GUIDialogText showtimesmenu = (GUIDialogText)GUIWindowManager.GetWindow((int)Window.WINDOW_DIALOG_TEXT);
                        try
                        {
                            showtimesmenu.Reset();
                            showtimesmenu.SetHeading(selectedMovieName);
                            showtimesmenu.SetText(MovieInfo.GetShowTimes(selectedMovieName));
                            showtimesmenu.DoModal(GetID);
                        }
                        finally
                        {
                            if (showtimesmenu != null)
                            {
                                showtimesmenu.ClearAll();
                            }
                        }

                        // After the dialog the theater selection is dropped, and movOrTheater is
                        // set so the recursive OnClick takes the movie branch.
                        theaterDatesShown = false;
                        showTheater = false;

                        selectedTheaterName = "";
                        selectedMovieDate = "";

                        GUIPropertyManager.SetProperty("#st_theater", selectedTheaterName);
                        GUIPropertyManager.SetProperty("#st_moviedate", selectedMovieDate);

                        getShowTimes = false;
                        theaterDatesShown = false;
                        movOrTheater = true;
                        OnClick(selectedItem);
                        return;
                    }

                    // A theater is taken from the facade only when it has focus; otherwise the
                    // stored selectedTheaterName is reused.
                    if (facadeView.Focus == true)
                    {
                        if (facadeView.ListLayout.SelectedListItem != null)
                        {
                            selectedTheaterName = facadeView.ListLayout.SelectedListItem.Label;
                            GUIPropertyManager.SetProperty("#st_theater", selectedTheaterName);
                        }
                    }

                    // The date list is always a plain list, whatever layout the movie lists use.
                    facadeView.CurrentLayout = GUIFacadeControl.Layout.List;

                    // Without a movie, the dates are every date the theater has; with a movie,
                    // only the dates that movie plays there.
                    if (selectedMovieName == "")
                    {
                        ShowTheaterDatesView(TheaterInfo.GetUniqueShowDates(selectedTheaterName));
                    }
                    else
                    {
                        ShowTheaterDatesView(TheaterInfo.GetShowDates(selectedMovieName, selectedTheaterName));
                    }

                    GUIControl.SetControlLabel(GetID, btnMovieTheaters.GetID, GUILocalizeStrings.Get(1));

                    // Marks the date list as shown, so the next pick goes through the date branch
                    // above.
                    theaterDatesShown = true;
                    #endregion
                }
                #endregion
            }
        }

        /// <summary>
        /// Publishes every detail property for one movie from the MovieInfo lookups. The parameters
        /// hide the static fields of the same names, so callers can pass another movie, as the list
        /// handlers do with the highlighted item. Show times are looked up only when both theater
        /// and date are non-empty; otherwise the times property and label are cleared.
        /// </summary>
        private void GetMovieInfo(string selectedMovieName, string selectedTheaterName, string selectedMovieDate)
        {
            GUIPropertyManager.SetProperty("#st_starring", MovieInfo.GetActors(selectedMovieName));
            GUIPropertyManager.SetProperty("#st_userrating", MovieInfo.GetCriticsGrade(selectedMovieName));
            GUIPropertyManager.SetProperty("#st_director", MovieInfo.GetDirector(selectedMovieName));
            GUIPropertyManager.SetProperty("#st_genre", MovieInfo.GetGenre(selectedMovieName));
            GUIPropertyManager.SetProperty("#st_plot", MovieInfo.GetPlot(selectedMovieName));
            GUIPropertyManager.SetProperty("#st_rating", MovieInfo.GetRating(selectedMovieName));
            GUIPropertyManager.SetProperty("#st_releasedate", MovieInfo.GetReleaseDate(selectedMovieName));
            GUIPropertyManager.SetProperty("#st_runtime", MovieInfo.GetRunTime(selectedMovieName));

            if (selectedTheaterName != "" && selectedMovieDate != "")
            {
                string showTimes = TheaterInfo.GetShowTimes(selectedMovieName, selectedTheaterName, selectedMovieDate);
                if (showTimes == "")
                {
                    GUIPropertyManager.SetProperty("#st_showtimes", string.Empty);
                }
                else
                {
                    GUIPropertyManager.SetProperty("#st_showtimes", showTimes);
                }

                GUIControl.SetControlLabel(GetID, ShowTimesCtl.GetID, showTimes);
            }
            else
            {
                GUIPropertyManager.SetProperty("#st_showtimes", string.Empty);
                GUIControl.SetControlLabel(GetID, ShowTimesCtl.GetID, "");
            }
        }

        /// <summary>
        /// Empties the same properties GetMovieInfo sets, plus the times label.
        /// </summary>
        private void ClearMovieInfo()
        {
            GUIPropertyManager.SetProperty("#st_starring", string.Empty);
            GUIPropertyManager.SetProperty("#st_userrating", string.Empty);
            GUIPropertyManager.SetProperty("#st_director", string.Empty);
            GUIPropertyManager.SetProperty("#st_genre", string.Empty);
            GUIPropertyManager.SetProperty("#st_plot", string.Empty);
            GUIPropertyManager.SetProperty("#st_rating", string.Empty);
            GUIPropertyManager.SetProperty("#st_releasedate", string.Empty);
            GUIPropertyManager.SetProperty("#st_runtime", string.Empty);
            GUIPropertyManager.SetProperty("#st_showtimes", string.Empty);

            GUIControl.SetControlLabel(GetID, ShowTimesCtl.GetID, "");
        }

        /// <summary>
        /// With hideposter true, the poster and border are hidden and the list is shown and enabled
        /// in their place. The four detail buttons are hidden in either case.
        /// </summary>
        private void HideMovieControls(bool hideposter)
        {
            if (hideposter == true)
            {
                GUIControl.HideControl(GetID, poster.GetID);
                GUIControl.HideControl(GetID, posterBorder.GetID);

                // The list takes the poster's place again.
                GUIControl.ShowControl(GetID, facadeView.GetID);
                facadeView.Disabled = false;
                facadeView.Focusable = true;
            }
            GUIControl.HideControl(GetID, btnShowTimes.GetID);
            GUIControl.HideControl(GetID, btnPlayTrailer.GetID);
            GUIControl.HideControl(GetID, btnNextMovie.GetID);
            GUIControl.HideControl(GetID, btnPreviousMovie.GetID);
        }

        /// <summary>
        /// Shows the detail screen's poster and buttons. The show-times button is disabled for
        /// coming-soon movies, and focus goes to the button matching lastButtonPressed.
        /// </summary>
        private void ShowMovieControls()
        {
            GUIControl.ShowControl(GetID, poster.GetID);
            GUIControl.ShowControl(GetID, posterBorder.GetID);
            GUIControl.ShowControl(GetID, btnShowTimes.GetID);
            if (showComingSoon)
            {
                GUIControl.DisableControl(GetID, btnShowTimes.GetID);
            }
            else
            {
                GUIControl.EnableControl(GetID, btnShowTimes.GetID);
            }
            GUIControl.ShowControl(GetID, btnPlayTrailer.GetID);
            GUIControl.ShowControl(GetID, btnNextMovie.GetID);
            GUIControl.ShowControl(GetID, btnPreviousMovie.GetID);

            if (lastButtonPressed == "next")
            {
                GUIControl.FocusControl(GetID, btnNextMovie.GetID);
            }
            else
            {
                GUIControl.FocusControl(GetID, btnPreviousMovie.GetID);
            }
        }

        /// <summary>
        /// Cycles the layout Icons, BigIcons, Filmstrip, List and back to Icons, labeling the
        /// button with the string for the new layout. List and any unknown ViewAs value both go to
        /// Icons. mView is updated as well, so SetButtonOne and later visits restore the same
        /// layout, and the highlighted item's artwork is published again.
        /// </summary>
        private void OnButtonOne()
        {
            if (mapSettings.ViewAs == (int)View.Icons)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(417));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.LargeIcons;
                mapSettings.ViewAs = (int)View.BigIcons;
                mView = (int)View.BigIcons;
            }
            else if (mapSettings.ViewAs == (int)View.BigIcons)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(733));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.Filmstrip;
                mapSettings.ViewAs = (int)View.Filmstrip;
                mView = (int)View.Filmstrip;
            }
            else if (mapSettings.ViewAs == (int)View.Filmstrip)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(101));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.List;
                mapSettings.ViewAs = (int)View.List;
                mView = (int)View.List;
            }
            else
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(100));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.SmallIcons;
                mapSettings.ViewAs = (int)View.Icons;
                mView = (int)View.Icons;
            }

            if (facadeView.SelectedListItem != null)
            {
                GUIPropertyManager.SetProperty("#selecteditem", facadeView.SelectedListItem.Label);
                PublishArtwork(facadeView.SelectedListItem.Label);
            }
        }

        /// <summary>
        /// Applies the layout stored in mView to the facade, the button label and
        /// mapSettings.ViewAs without cycling. Any value other than 0, 1 or 3 gives large icons.
        /// </summary>
        private void SetButtonOne()
        {
            if (mView == (int)View.Icons)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(100));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.SmallIcons;
                mapSettings.ViewAs = (int)View.Icons;
            }
            else if (mView == (int)View.List)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(101));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.List;
                mapSettings.ViewAs = (int)View.List;
            }
            else if (mView == (int)View.Filmstrip)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(733));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.Filmstrip;
                mapSettings.ViewAs = (int)View.Filmstrip;
            }
            else
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(417));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.LargeIcons;
                mapSettings.ViewAs = (int)View.BigIcons;
            }

            if (facadeView.SelectedListItem != null)
            {
                GUIPropertyManager.SetProperty("#selecteditem", facadeView.SelectedListItem.Label);
                PublishArtwork(facadeView.SelectedListItem.Label);
            }
        }

        /// <summary>
        /// A click on the movies/theaters button always resets the selection.
        /// </summary>
        private void OnMovieTheaters()
        {
            OnMovieTheaters(true);
        }

        /// <summary>
        /// Switches between the full movie list and the theater list, based on movOrTheater after
        /// the adjustments below; coming from a theater-filtered, box-office or coming-soon list
        /// forces the movie-list side. resetstate clears the theater, date and movie. Without it, a
        /// chosen theater is kept and its movies for the chosen date are shown instead of all
        /// movies.
        /// </summary>
        private void OnMovieTheaters(bool resetstate)
        {
            showTheater = false;
            GUIPropertyManager.SetProperty("#st_extra", string.Empty);
            // Hide theater list

            try
            {
                GUIControl.HideControl(GetID, TheaterListCtl.GetID);
            }
            catch (Exception) { }

            HideMovieControls(true);

            // For example, pressing the button in the box-office list gives movOrTheater false
            // here, so the full movie list appears instead of theaters.
            if (showMoviesForTheater == true || showBoxOffice || showComingSoon)
            {
                movOrTheater = false;
            }

            showBoxOffice = false;
            showComingSoon = false;

            // Jump to theater dates from Top Level Btn
            if (movOrTheater == true)
            {
                // The theater list is always a plain list, and most buttons stay disabled until a
                // theater is picked.
                facadeView.CurrentLayout = GUIFacadeControl.Layout.List;

                GUIControl.SetControlLabel(GetID, btnMovieTheaters.GetID, GUILocalizeStrings.Get(1));
                GUIControl.DisableControl(GetID, btnMovieTheaters.GetID);
                GUIControl.DisableControl(GetID, buttonOne.GetID);
                GUIControl.DisableControl(GetID, btnShowTimes.GetID);
                GUIControl.FocusControl(GetID, facadeView.GetID);

                ShowTheatersView(TheaterInfo.Theaters);
                // Afterwards showMoviesForTheater is true and movOrTheater false, so OnClick
                // treats the next pick as a theater.
                getShowTimes = false;
                showMoviesForTheater = true;
                movOrTheater = false;
            }
            // Used for listing movies from Top Level Btn
            else
            {
                GUIControl.EnableControl(GetID, buttonOne.GetID);
                GUIControl.EnableControl(GetID, btnShowTimes.GetID);
                GUIControl.SetControlLabel(GetID, btnMovieTheaters.GetID, GUILocalizeStrings.Get(2));

                // Always switch back to the layout selected by user
                if (mapSettings.ViewAs == (int)View.List)
                {
                    GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(101));
                    facadeView.CurrentLayout = GUIFacadeControl.Layout.List;
                    mapSettings.ViewAs = (int)View.List;
                }
                else if (mapSettings.ViewAs == (int)View.Icons)
                {
                    GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(100));
                    facadeView.CurrentLayout = GUIFacadeControl.Layout.SmallIcons;
                    mapSettings.ViewAs = (int)View.Icons;
                }
                else if (mapSettings.ViewAs == (int)View.Filmstrip)
                {
                    GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(733));
                    facadeView.CurrentLayout = GUIFacadeControl.Layout.Filmstrip;
                    mapSettings.ViewAs = (int)View.Filmstrip;
                }
                else
                {
                    GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(417));
                    facadeView.CurrentLayout = GUIFacadeControl.Layout.LargeIcons;
                    mapSettings.ViewAs = (int)View.BigIcons;
                }

                theaterDatesShown = false;
                getShowTimes = false;

                if (resetstate)
                {
                    selectedMovieDate = string.Empty;
                    selectedMovieName = string.Empty;
                    selectedTheaterName = string.Empty;
                    showMoviesForTheater = false;

                    GUIPropertyManager.SetProperty("#st_theater", selectedTheaterName);
                    GUIPropertyManager.SetProperty("#st_moviedate", selectedMovieDate);
                    GUIPropertyManager.SetProperty("#st_title", selectedMovieName);
                    GUIPropertyManager.SetProperty("#st_showtimes", string.Empty);
                    GUIControl.SetControlLabel(GetID, ShowTimesCtl.GetID, string.Empty);

                    PublishArtwork(null);
                }

                // With resetstate true this always lists all movies, because showMoviesForTheater
                // was cleared above; a kept theater falls through to its own movie list.
                if (showMoviesForTheater == false || selectedTheaterName == "")
                {
                    MovieInfo.GetAllMovies();
                    movOrTheater = true;
                    ShowListView(MovieInfo.Movies);
                    return;
                }

                TheaterInfo.GetMoviesByTheater(selectedTheaterName, selectedMovieDate);
                GUIControl.SetControlLabel(GetID, btnMovieTheaters.GetID, GUILocalizeStrings.Get(1));
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(417));
                SetButtonOne();
                GUIControl.EnableControl(GetID, buttonOne.GetID);
                GUIControl.EnableControl(GetID, btnMovieTheaters.GetID);
                theaterDatesShown = false;
                showMoviesForTheater = true;
                movOrTheater = true;
                ShowTheaterMoviesView();
            }
        }

        /// <summary>
        /// Fills the facade with the box-office list in the user's layout. Each item's label is the
        /// BoxOffice.Values entry and its ItemId the position, which the highlight and cover
        /// handlers use to find the name in BoxOffice.Movies. The first movie's artwork and details
        /// are published straight away.
        /// </summary>
        private void OnBoxOffice()
        {
            showTheater = false;
            try
            {
                GUIControl.HideControl(GetID, TheaterListCtl.GetID);
            }
            catch (Exception) { }
            HideMovieControls(true);

            movOrTheater = true;
            GUIControl.EnableControl(GetID, buttonOne.GetID);
            GUIControl.EnableControl(GetID, btnShowTimes.GetID);
            GUIControl.SetControlLabel(GetID, btnMovieTheaters.GetID, GUILocalizeStrings.Get(1));
            GUIControl.ShowControl(GetID, btnMovieTheaters.GetID);

            // Always switch back to the layout selected by user
            if (mapSettings.ViewAs == (int)View.List)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(101));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.List;
                mapSettings.ViewAs = (int)View.List;
            }
            else if (mapSettings.ViewAs == (int)View.Icons)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(100));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.SmallIcons;
                mapSettings.ViewAs = (int)View.Icons;
            }
            else if (mapSettings.ViewAs == (int)View.Filmstrip)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(733));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.Filmstrip;
                mapSettings.ViewAs = (int)View.Filmstrip;
            }
            else
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(417));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.LargeIcons;
                mapSettings.ViewAs = (int)View.BigIcons;
            }

            theaterDatesShown = false;
            getShowTimes = false;
            showComingSoon = false;
            showBoxOffice = true;

            // Display current Box Office Listing
            GUIControl.ClearControl(GetID, facadeView.GetID);
            GUIPropertyManager.SetProperty("#st_title", string.Empty);

            // #st_extra carries the list heading followed by the BoxOffice.Date() text.
            GUIPropertyManager.SetProperty("#st_extra", GUILocalizeStrings.Get(10) + ": " + BoxOffice.Date());

            int i;
            // BoxOffice.Values must have at least as many entries as BoxOffice.Movies, since both
            // are indexed by i.
            for (i = 0; i < BoxOffice.Movies.Length; i++)
            {
                GUIListItem item = new GUIListItem();
                item.Label = BoxOffice.Values[i];
                item.ItemId = i;
                item.OnRetrieveArt += new GUIListItem.RetrieveCoverArtHandler(OnRetrieveCoverArt);
                item.OnItemSelected += new GUIListItem.ItemSelectedHandler(item_OnItemSelected);
                facadeView.Add(item);
            }

            GUIPropertyManager.SetProperty("#itemcount", BoxOffice.Movies.Length.ToString());
            GUIControl.SelectControl(GetID, facadeView.GetID);
            GUIControl.FocusControl(GetID, facadeView.GetID);
            if (facadeView.ListLayout.ListItems.Count > 0)
            {
                string temp_name = BoxOffice.Movies[0];

                GUIPropertyManager.SetProperty("#selecteditem", BoxOffice.Values[0]);
                PublishArtwork(temp_name);
                GetMovieInfo(temp_name, selectedTheaterName, selectedMovieDate);
            }

        }

        /// <summary>
        /// Same flow as OnBoxOffice for the coming-soon list, except that labels are the movie
        /// names themselves and #st_extra is replaced by the first movie's release date once the
        /// list is filled.
        /// </summary>
        private void OnComingSoon()
        {
            showTheater = false;
            try
            {
                GUIControl.HideControl(GetID, TheaterListCtl.GetID);
            }
            catch (Exception) { }
            HideMovieControls(true);

            movOrTheater = true;
            GUIControl.EnableControl(GetID, buttonOne.GetID);
            GUIControl.EnableControl(GetID, btnShowTimes.GetID);
            GUIControl.SetControlLabel(GetID, btnMovieTheaters.GetID, GUILocalizeStrings.Get(1));
            GUIControl.ShowControl(GetID, btnMovieTheaters.GetID);

            // Always switch back to the layout selected by user
            if (mapSettings.ViewAs == (int)View.List)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(101));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.List;
                mapSettings.ViewAs = (int)View.List;
            }
            else if (mapSettings.ViewAs == (int)View.Icons)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(100));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.SmallIcons;
                mapSettings.ViewAs = (int)View.Icons;
            }
            else if (mapSettings.ViewAs == (int)View.Filmstrip)
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(733));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.Filmstrip;
                mapSettings.ViewAs = (int)View.Filmstrip;
            }
            else
            {
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(417));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.LargeIcons;
                mapSettings.ViewAs = (int)View.BigIcons;
            }

            theaterDatesShown = false;
            getShowTimes = false;
            showBoxOffice = false;
            showComingSoon = true;

            // Display current Coming Soon Listing
            GUIControl.ClearControl(GetID, facadeView.GetID);
            GUIPropertyManager.SetProperty("#st_title", string.Empty);

            GUIPropertyManager.SetProperty("#st_extra", GUILocalizeStrings.Get(11));

            int i;
            for (i = 0; i < ComingSoon.Movies.Length; i++)
            {
                GUIListItem item = new GUIListItem();
                item.Label = ComingSoon.Movies[i];
                item.ItemId = i;
                item.OnRetrieveArt += new GUIListItem.RetrieveCoverArtHandler(OnRetrieveCoverArt);
                item.OnItemSelected += new GUIListItem.ItemSelectedHandler(item_OnItemSelected);
                facadeView.Add(item);
            }

            GUIPropertyManager.SetProperty("#itemcount", ComingSoon.Movies.Length.ToString());
            GUIControl.SelectControl(GetID, facadeView.GetID);
            GUIControl.FocusControl(GetID, facadeView.GetID);
            if (facadeView.ListLayout.ListItems.Count > 0)
            {
                string temp_name = ComingSoon.Movies[0];

                GUIPropertyManager.SetProperty("#selecteditem", ComingSoon.Movies[0]);
                // item_OnItemSelected rewrites this line with the release date of each movie
                // highlighted later.
                GUIPropertyManager.SetProperty("#st_extra", GUILocalizeStrings.Get(11) + ": " + ComingSoon.GetReleaseDate(temp_name));
                PublishArtwork(temp_name);
                GetMovieInfo(temp_name, selectedTheaterName, selectedMovieDate);
            }
        }

        private void OnPlayTrailer(string MovieName)
        {
            if (g_Player.Playing)
            {
                g_Player.Stop();
            }

            var provider = ShowTimesGUI.Provider.General;
            var success = false;

            var trailerLoc = MovieInfo.GetTrailerLoc(MovieName);
            if (trailerLoc.ToLower().StartsWith("http://"))
            {
                if (trailerLoc.ToLower().Contains("apple.com/"))
                {
                    provider = ShowTimesGUI.Provider.Apple;
                }

                // start proxy if not started yet
                if (_videoProxy == null)
                {
                    _videoProxy = new VideoProxy(provider);
                    _videoProxy.Start();
                }

                // proxy is ready, get the url
                if (_videoProxy.Started)
                {
                    trailerLoc = _videoProxy.GetProxyUrl(trailerLoc);
                }
            }

            // PlayVideoStream is tried first and Play with an unknown media type second. An
            // exception from either leaves success false and leads to the error notice.
            try
            {
                success = g_Player.PlayVideoStream(trailerLoc, MovieName);

                if (!success)
                {
                    success = g_Player.Play(trailerLoc, g_Player.MediaType.Unknown);
                }
            }
            catch
            {
            }

            // The sleeps block the calling thread: 50 ms here plus 2000 ms in UpdatePlaybackInfo
            // before the now-playing properties are set.
            if (success)
            {
                g_Player.ShowFullScreenWindow();
                g_Player.FullScreen = true;

                // delay to wait for player to start playing
                Thread.Sleep(50);
                UpdatePlaybackInfo(MovieName);
            }
            else
            {
                GUIDialogNotify dlg = (GUIDialogNotify)GUIWindowManager.GetWindow((int)Window.WINDOW_DIALOG_NOTIFY);
                dlg.SetHeading("ERROR");
                dlg.SetText("Unable to play the selected video trailer.");
                dlg.DoModal(GUIWindowManager.ActiveWindow);
            }
        }

        /// <summary>
        /// After a fixed wait, overwrites the now-playing properties with this movie's data, so the
        /// title reads the name plus " (Trailer)". An empty name leaves the properties as they
        /// were.
        /// </summary>
        private void UpdatePlaybackInfo(string MovieName)
        {
            // delay to wait for any playback info to be ready
            Thread.Sleep(2000);

            if (MovieName != "")
            {
                GUIPropertyManager.SetProperty("#Play.Current.Title", MovieName + " (Trailer)");
                GUIPropertyManager.SetProperty("#Play.Current.Plot", MovieInfo.GetPlot(MovieName));
                GUIPropertyManager.SetProperty("#Play.Current.Thumb", MovieInfo.GetPosterImage(MovieName));
                GUIPropertyManager.SetProperty("#Play.Current.Year", MovieInfo.GetReleaseDate(MovieName));
                GUIPropertyManager.SetProperty("#Play.Current.Genre", MovieInfo.GetGenre(MovieName));
            }
        }

        /// <summary>
        /// Replaces the facade content with plain movie names and wires each item to the cover and
        /// highlight handlers. #itemcount is the array length, so an empty array gives "0" and
        /// publishes no artwork. ItemId is not set here, so the box-office mapping in those
        /// handlers must not be active while this list is shown.
        /// </summary>
        public void ShowListView(string[] _List)
        {
            int i;
            GUIControl.ClearControl(GetID, facadeView.GetID);
            GUIPropertyManager.SetProperty("#st_title", string.Empty);

            for (i = 0; i < _List.Length; i++)
            {
                GUIListItem item = new GUIListItem();
                item.Label = _List[i];
                item.OnRetrieveArt += new GUIListItem.RetrieveCoverArtHandler(OnRetrieveCoverArt);
                item.OnItemSelected += new GUIListItem.ItemSelectedHandler(item_OnItemSelected);
                facadeView.Add(item);
            }

            GUIPropertyManager.SetProperty("#itemcount", _List.Length.ToString());
            GUIControl.SelectControl(GetID, facadeView.GetID);
            GUIControl.FocusControl(GetID, facadeView.GetID);
            if (_List.Length > 0)
            {
                GUIPropertyManager.SetProperty("#selecteditem", _List[0]);
                PublishArtwork(_List[0]);
                GetMovieInfo(_List[0], selectedTheaterName, selectedMovieDate);
            }
        }

        /// <summary>
        /// Lists theaters, keeping only those with at least one date: any date when no movie is
        /// chosen, or a date for that movie otherwise. For example, three theaters of which only
        /// one plays the chosen movie give two entries: the extra item and that theater. Artwork is
        /// cleared, and showTheater is set so that back leaves this list.
        /// </summary>
        public void ShowTheatersView(string[] _Theaters)
        {
            // Show theater list
            try
            {
                GUIControl.ShowControl(GetID, TheaterListCtl.GetID);
            }
            catch (Exception) { }
            showTheater = true;

            GUIControl.ClearControl(GetID, facadeView.GetID);
            GUIPropertyManager.SetProperty("#itemcount", string.Empty);
            PublishArtwork(null);

            // Only add this item when we have a selected movie
            // It doesn't make sense to offer it when just listing theaters
            if (selectedMovieName != "")
            {
                GUIListItem item = new GUIListItem();
                item.Label = GUILocalizeStrings.Get(12);
                item.ItemId = -1;
                facadeView.Add(item);
            }

            for (int i = 0; i < _Theaters.Length; i++)
            {
                bool hasShowDates = true;
                if (selectedMovieName == "")
                    hasShowDates = TheaterInfo.GetUniqueShowDates(_Theaters[i]).Length > 0;
                else
                    hasShowDates = TheaterInfo.GetShowDates(selectedMovieName, _Theaters[i]).Length > 0;

                if (hasShowDates)
                {
                    GUIListItem item = new GUIListItem();
                    item.Label = _Theaters[i];
                    facadeView.Add(item);
                }
            }

            GUIControl.SelectControl(GetID, facadeView.GetID);
            GUIControl.FocusControl(GetID, facadeView.GetID);
            if (facadeView.ListLayout.ListItems.Count > 0)
            {
                GUIPropertyManager.SetProperty("#selecteditem", facadeView.ListLayout.ListItems[0].Label);
            }
        }

        /// <summary>
        /// Lists the given dates as plain items with no handlers, so highlighting a date does not
        /// change the artwork; the first date is published as #selecteditem.
        /// </summary>
        public void ShowTheaterDatesView(string[] _Dates)
        {
            GUIControl.ClearControl(GetID, facadeView.GetID);
            PublishArtwork(null);
            GUIPropertyManager.SetProperty("#itemcount", string.Empty);

            for (int i = 0; i < _Dates.Length; i++)
            {
                GUIListItem item = new GUIListItem();
                item.Label = _Dates[i];
                facadeView.Add(item);
            }
            GUIControl.SelectControl(GetID, facadeView.GetID);
            GUIControl.FocusControl(GetID, facadeView.GetID);
            if (facadeView.ListLayout.ListItems.Count > 0)
            {
                GUIPropertyManager.SetProperty("#selecteditem", facadeView.ListLayout.ListItems[0].Label);
            }
        }

        /// <summary>
        /// Lists TheaterInfo.Movies, so GetMoviesByTheater must run first with the chosen theater
        /// and date; every caller in this class does that just before.
        /// </summary>
        public void ShowTheaterMoviesView()
        {
            // Hide theater list
            try
            {
                GUIControl.HideControl(GetID, TheaterListCtl.GetID);
            }
            catch (Exception) { }

            GUIControl.ClearControl(GetID, facadeView.GetID);

            GUIPropertyManager.SetProperty("#st_title", string.Empty);

            int i;
            for (i = 0; i < TheaterInfo.Movies.Length; i++)
            {
                GUIListItem item = new GUIListItem();
                item.Label = TheaterInfo.Movies[i];
                item.OnRetrieveArt += new GUIListItem.RetrieveCoverArtHandler(OnRetrieveCoverArt);
                item.OnItemSelected += new GUIListItem.ItemSelectedHandler(item_OnItemSelected);
                facadeView.Add(item);
            }

            GUIPropertyManager.SetProperty("#itemcount", TheaterInfo.Movies.Length.ToString());
            GUIControl.SelectControl(GetID, facadeView.GetID);
            GUIControl.FocusControl(GetID, facadeView.GetID);
            if (facadeView.ListLayout.ListItems.Count > 0)
            {
                string temp_name = facadeView.ListLayout.ListItems[0].Label;
                GUIPropertyManager.SetProperty("#selecteditem", temp_name);
                PublishArtwork(temp_name);
                GetMovieInfo(temp_name, selectedTheaterName, selectedMovieDate);
            }
        }

        /// <summary>
        /// Called for each item when its art is needed; forwards to SetCover.
        /// </summary>
        private void OnRetrieveCoverArt(GUIListItem item)
        {
            SetCover(item);
        }

        /// <summary>
        /// Sets an item's thumbnail to the movie poster, or to the skin's default image when the
        /// lookup gives N/A or empty. Remote items are left alone, and folders keep the icons
        /// SetDefaultIcons gives them. In the box-office list the name comes from ItemId, as in
        /// item_OnItemSelected.
        /// </summary>
        private void SetCover(GUIListItem item)
        {
            if (item.IsRemote) return;
            MediaPortal.Util.Utils.SetDefaultIcons(item);
            if (!item.IsFolder)
            {
                string temp_name = "";

                if (showBoxOffice)
                {
                    temp_name = BoxOffice.Movies[item.ItemId];
                }
                else
                {
                    temp_name = item.Label;
                }

                string temp_image = MovieInfo.GetPosterImage(temp_name);

                if (temp_image.Equals(NA) || temp_image.Equals(""))
                {
                    item.ThumbnailImage = GUIGraphicsContext.Skin + @"\media\defaultVideoBig.png";
                }
                else
                {
                    item.ThumbnailImage = temp_image;
                }
            }
        }      

        /// <summary>
        /// Trims each entry and keeps the first occurrence of each trimmed value, in input order
        /// unless sort is true. The comparison is exact and case-sensitive, so [" A", "B", "A ",
        /// "a"] gives ["A", "B", "a"]. ArrayList.Contains scans the result each time, so the work
        /// grows with the square of the input size.
        /// </summary>
        public static string[] RemoveDups(string[] items, bool sort)
        {
            ArrayList result = new ArrayList();
            for (int i = 0; i < items.Length; i++)
            {
                if (!result.Contains(items[i].Trim()))
                {
                    result.Add(items[i].Trim());
                }
            }

            if (sort == true)
            {
                result.Sort();
            }

            string[] uniqueItems = new String[result.Count];
            result.CopyTo(uniqueItems);
            return uniqueItems;
        }

        /// <summary>
        /// Quotes a value as an XPath string literal that keeps any quote in it: in double quotes,
        /// else in single quotes, else joined by concat(). For example, a"b gives 'a"b'.
        /// </summary>
        public static string XPathLiteral(string value)
        {
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            // For a"b'c this gives concat("a", '"', "b'c"): each double quote becomes its own
            // single-quoted piece between double-quoted parts.
            return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
        }

        /// <summary>
        /// Reloads the data when #showtimes_nextupdate changes and the grabber is idle, then
        /// refreshes the extras button. A change made by this class itself is recognized by
        /// mChangingNextUpdate, which is lowered here instead of reloading. While the grabber is
        /// still running, the change is ignored.
        /// </summary>
        private void OnPropertyChanged(string tag, string tagValue)
        {
            if (tag == "#showtimes_nextupdate")
            {
                if (mChangingNextUpdate == false)
                {
                    if (GUIPropertyManager.GetProperty("#showtimes_grabber_running") == "no" || PropertyIsNull("#showtimes_grabber_running"))
                    {
                        // Read updated XML
                        loadXML(false);

                        // Get theaters & movies available in XML                    
                        TheaterInfo.GetTheaters();
                        MovieInfo.GetAllMovies();

                        // If there are no current Box Office or Coming Soon movies don't let user select
                        try
                        {
                            if (!mBO && !mCS)
                            {
                                GUIControl.DisableControl(GetID, btnExtras.GetID);
                            }
                            else
                            {
                                GUIControl.EnableControl(GetID, btnExtras.GetID);
                            }
                        }
                        catch
                        {
                            // Can't use these controls from this thread - Ignore Exception
                        }
                    }
                }
                else
                {
                    mChangingNextUpdate = false;
                }
            }
        }
        #region Dialogs

        /// <summary>
        /// Unlike ShowCustomOK, it neither resets the dialog nor skips empty lines, so exactly
        /// three lines are set, empty strings included.
        /// </summary>
        private void okDialog(string header, string text2, string text3, string text4)
        {
            GUIDialogOK dlgOK = (GUIDialogOK)GUIWindowManager.GetWindow((int)Window.WINDOW_DIALOG_OK);
            dlgOK.SetHeading(header);
            dlgOK.SetLine(1, text2);
            dlgOK.SetLine(2, text3);
            dlgOK.SetLine(3, text4);
            dlgOK.DoModal(GetID);
        }

        /// <summary>
        /// notifyText is a composite format string, so braces in it are placeholders for args and
        /// must be doubled to appear literally; the text is formatted with the current culture.
        /// Nothing is shown if the window manager returns no notify dialog.
        /// </summary>
        protected static void NotifyPopUp(string header, string notifyText, params object[] args)
        {
            GUIDialogNotify dlgNotify = (GUIDialogNotify)GUIWindowManager.GetWindow((int)Window.WINDOW_DIALOG_NOTIFY);
            if (dlgNotify != null)
            {
                dlgNotify.SetHeading(header);
                dlgNotify.SetText(String.Format(CultureInfo.CurrentCulture, notifyText, args));
                dlgNotify.TimeOut = 20;
                dlgNotify.DoModal(GUIWindowManager.ActiveWindow);
            }
        }
        #endregion

        #region OnShowTimes
        /// <summary>
        /// From a theater-filtered detail screen it only refreshes the times for the chosen theater
        /// and date. Otherwise it leaves the detail screen for a list of theaters playing
        /// selectedMovieName. getShowTimes is set when neither the filter nor movOrTheater is on,
        /// which marks the flow that OnClick later turns into a detail screen with times.
        /// </summary>
        private void OnShowTimes()
        {
            if (showMoviesForTheater == false && movOrTheater == false)
            {
                getShowTimes = true;
            }

            if (showMoviesForTheater == true)
            {
                string showTimes = TheaterInfo.GetShowTimes(selectedMovieName, selectedTheaterName, selectedMovieDate);
                if (showTimes == "")
                {
                    GUIPropertyManager.SetProperty("#st_showtimes", string.Empty);
                }
                else
                {
                    GUIPropertyManager.SetProperty("#st_showtimes", showTimes);
                }

                GUIControl.SetControlLabel(GetID, ShowTimesCtl.GetID, showTimes);
            }
            else
            {
                HideMovieControls(true);
                GUIPropertyManager.SetProperty("#st_title", selectedMovieName);
                PublishArtwork(selectedMovieName);
                // The theater list is always a plain list, so the button is labeled for the list
                // layout whatever the saved layout is.
                GUIControl.SetControlLabel(GetID, buttonOne.GetID, GUILocalizeStrings.Get(101));
                facadeView.CurrentLayout = GUIFacadeControl.Layout.List;
                ShowTheatersView(TheaterInfo.GetTheatersByMovie(selectedMovieName));
                GUIControl.ShowControl(GetID, facadeView.GetID);
                facadeView.Disabled = false;
                facadeView.Focusable = true;
                GUIControl.FocusControl(GetID, facadeView.GetID);
                // Cleared so the next pick is handled by OnClick's theater branch and the later
                // date pick ends in the show-times detail.
                showMoviesForTheater = false;
            }
        }
        #endregion

        /// <summary>
        /// Reads the grabber configuration to find the location file, poster folder, trailer folder
        /// and movie data file, then loads the movie data and the box office and coming soon lists.
        /// xmlLoaded is set true as soon as the four paths are read, and each later failure sets it
        /// back to false. A configuration file that does not exist is reported the same way.
        /// </summary>
        private void loadXML(bool firstload)
        {
            XmlDocument xmldoc = new XmlDocument();
            movieXML = new XmlDocument();

            // The first load sets the start state (T,F,F,F) that OnPageLoad turns into the movie
            // list; reloads from OnPropertyChanged keep the current flags.
            if (firstload)
            {
                movOrTheater = true;
            }

            if (File.Exists(PluginSettings.grabberCfgXml))
            {
                try
                {
                    xmldoc.Load(PluginSettings.grabberCfgXml);
                    // The child:: axis form selects the same nodes as
                    // /ConfigurationSettings/LocationFile, and only the first match of each is
                    // used. A missing element makes [0] null, and the resulting exception is
                    // caught below and reported as an unreadable configuration.
                    XmlNodeList locfile = xmldoc.SelectNodes("/child::ConfigurationSettings/child::LocationFile");
                    XmlNodeList posterfolder = xmldoc.SelectNodes("/child::ConfigurationSettings/child::PosterFolder");
                    XmlNodeList trailerfolder = xmldoc.SelectNodes("/child::ConfigurationSettings/child::TrailerFolder");
                    XmlNodeList movieData = xmldoc.SelectNodes("/child::ConfigurationSettings/child::XmlDataFile");
                    LOCFILE = locfile[0].InnerText;
                    POSTER_LOC = posterfolder[0].InnerText;
                    TRAILER_LOC = trailerfolder[0].InnerText;
                    MOVIEDATA = movieData[0].InnerText;
                    xmlLoaded = true;
                    // The location file is only checked for existence here; this method does not
                    // read it.
                    if (!File.Exists(LOCFILE))
                    {
                        okDialog("Unable to load XML files", "Can't load " + LOCFILE, string.Empty, string.Empty);
                        xmlLoaded = false;
                    }
                    if (xmlLoaded == true)
                    {
                        if (File.Exists(MOVIEDATA))
                        {
                            try
                            {
                                movieXML.Load(MOVIEDATA);
                                BoxOffice.GetMovies();
                                // mBO and mCS change only after the data file parses; when loading
                                // fails they keep their previous values.
                                mBO = BoxOffice.Movies.Length > 0;
                                ComingSoon.GetMovies();
                                mCS = ComingSoon.Movies.Length > 0;
                            }
                            catch
                            {
                                okDialog("Unable to load XML files", "Can't load " + MOVIEDATA, string.Empty, string.Empty);
                                xmlLoaded = false;
                            }
                        }
                        else
                        {
                            okDialog("Unable to load XML files", "Can't load " + MOVIEDATA, string.Empty, string.Empty);
                            xmlLoaded = false;
                        }
                    }

                }
                catch
                {
                    okDialog("Unable to load XML files", "Can't load " + PluginSettings.grabberCfgXml, string.Empty, string.Empty);
                    xmlLoaded = false;
                }
            }
            else
            {
                okDialog("Unable to load XML files", "Can't load " + PluginSettings.grabberCfgXml, string.Empty, string.Empty);
                xmlLoaded = false;
            }
        }
    }
}
