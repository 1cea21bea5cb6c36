/*
 * Checks the lookups and helpers that the window's jobs rely on, by calling them directly. Some
 * checks use the sample data, and others use a copy changed through UseData and loaded by
 * Announce. A missing movie, theater or date gives "N/A" or an empty array.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static MediaPortal.GUI.ShowTimesGUI.Tests.Host;

namespace MediaPortal.GUI.ShowTimesGUI.Tests
{
    // The rules that the jobs rest on, on the sample data or a copy of it with a change.
    public class RuleTests
    {
        public RuleTests()
        {
            Reset();
        }

        [Fact]
        public void MovieInfo_GivesNAForWhatTheDataLacks()
        {
            // A movie that is present but has an empty entry gives "", not "N/A".
            Assert.Equal("97 min", MovieInfo.GetRunTime("Midnight Orchard"));
            Assert.Equal("N/A", MovieInfo.GetRunTime("No Such Movie"));
            Assert.Equal("", MovieInfo.GetPosterImage("Midnight Orchard"));
            Assert.Equal("N/A", MovieInfo.GetBackdropImage("No Such Movie"));
            // A local trailer name is joined to the trailers folder, while an http address is
            // returned as it is.
            Assert.Equal(Path.Combine("stubs/grabber/trailers", "harbor_lights.mp4"), MovieInfo.GetTrailerLoc("Harbor Lights"));
            Assert.Equal("http://trailers.apple.com/movies/copper_sky/copper_sky-tlr1_480p.mov", MovieInfo.GetTrailerLoc("Copper Sky"));
            Assert.Equal("N/A", MovieInfo.GetTrailerLoc("No Such Movie"));
            Assert.Equal("N/A", MovieInfo.GetShowTimes("Paper Comets"));
        }

        [Fact]
        public void TheaterInfo_FiltersDatesAndShowTimes()
        {
            // Without a theater, the dates cover every theater showing the movie; naming a theater
            // narrows them.
            Assert.Equal(new[] { "2026-12-14", "2026-12-15" }, TheaterInfo.GetShowDates("Copper Sky"));
            Assert.Equal(new[] { "2026-12-14" }, TheaterInfo.GetShowDates("Copper Sky", "Grand Cinema"));
            Assert.Equal(new[] { "2026-12-14", "2026-12-15" }, TheaterInfo.GetUniqueShowDates("Grand Cinema"));
            Assert.Empty(TheaterInfo.GetUniqueShowDates("Old Mill Theater"));
            Assert.Equal("9:00pm", TheaterInfo.GetShowTimes("Harbor Lights", "Starlight Drive-In", "2026-12-16"));
            // A theater with no show of that movie on that date gives "N/A".
            Assert.Equal("N/A", TheaterInfo.GetShowTimes("Harbor Lights", "Riverside 8", "2026-12-14"));
            Assert.Equal(new[] { "Grand Cinema", "Riverside 8", "Starlight Drive-In" }, TheaterInfo.GetTheatersByMovie("Copper Sky"));

            // A show with empty times no longer counts as a date.
            UseData("<Times>9:00pm</Times>", "<Times></Times>");
            Announce();
            Assert.Empty(TheaterInfo.GetShowDates("Harbor Lights", "Starlight Drive-In"));

            // Adds 200 consecutive days of a single show at one theater.
            UseData("<MediaLibrary>", "<MediaLibrary>" + String.Concat(Enumerable.Range(0, 200).Select(day => "<Locations><Name>Grand Cinema</Name><MediaName>Copper Sky</MediaName><Date>" + new DateTime(2027, 1, 1).AddDays(day).ToString("yyyy-MM-dd") + "</Date><Times>1:00pm</Times></Locations>")));
            Announce();
            // 200 new dates plus the movie's 2 existing dates make 202, so no added date is
            // dropped. For that theater alone it is 200 plus 1, which makes 201.
            Assert.Equal(202, TheaterInfo.GetShowDates("Copper Sky").Length);
            Assert.Equal(202, TheaterInfo.GetUniqueShowDates("Grand Cinema").Length);
            Assert.Equal(201, TheaterInfo.GetShowDates("Copper Sky", "Grand Cinema").Length);
            // The theater list stays the same, because every added row uses a theater that was
            // already listed.
            Assert.Equal(new[] { "Grand Cinema", "Riverside 8", "Starlight Drive-In" }, TheaterInfo.GetTheatersByMovie("Copper Sky"));
        }

        [Fact]
        public void BoxOfficeAndComingSoon_FollowTheData()
        {
            // Renaming the tags of the last box office entry removes it. The remaining values keep
            // their ranks.
            UseData("<BoxOffice><MediaName>The Long Meadow</MediaName>", "<Gone><MediaName>The Long Meadow</MediaName>", "Date></BoxOffice>\n  <ComingSoon>", "Date></Gone>\n  <ComingSoon>");
            Announce();
            Assert.Equal(new[] { "Copper Sky", "Harbor Lights" }, BoxOffice.Movies);
            Assert.Equal(new[] { "1: Copper Sky - $41.2M", "2: Harbor Lights - $18.9M" }, BoxOffice.Values);
            Assert.Equal("2027-02-05", ComingSoon.GetReleaseDate("Winter Crossing"));
            Assert.Equal("N/A", ComingSoon.GetReleaseDate("Copper Sky"));

            // With no box office entries, the date gives a single space. Extras stay enabled
            // because coming soon entries remain.
            UseData("BoxOffice>", "Gone>");
            Announce();
            Assert.Empty(BoxOffice.Movies);
            Assert.Equal(" ", BoxOffice.Date());
            Assert.False(Control(4).Disabled);
        }

        [Fact]
        public void RemoveDups_TrimsAndDropsRepeats()
        {
            // Entries are trimmed before the repeat check. With false, they keep the order in
            // which each was first seen; with true, they come back sorted.
            Assert.Equal(new[] { "b", "a" }, ShowTimesGUI.RemoveDups(new[] { "b ", " a", "b" }, false));
            Assert.Equal(new[] { "a", "b" }, ShowTimesGUI.RemoveDups(new[] { "b ", " a", "b" }, true));
        }

        [Fact]
        public void NextAndPrevious_WrapInATheatersMovieList()
        {
            // Goes into the first theater, then its first date, then its first movie, which has
            // two movies to step through.
            Click(3);
            Click(50);
            Click(50);
            Click(50);
            Assert.Equal("Harbor Lights", Property("#st_title"));
            // In a two-movie list, each step in either direction wraps to the other movie, and its
            // showtimes follow.
            Click(42);
            Assert.Equal("Copper Sky", Property("#st_title"));
            Assert.Equal("2:30pm 8:00pm", Property("#st_showtimes"));
            Click(42);
            Assert.Equal("Harbor Lights", Property("#st_title"));
            Click(43);
            Assert.Equal("Copper Sky", Property("#st_title"));
        }
    }
}
