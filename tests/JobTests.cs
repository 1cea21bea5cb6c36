/*
 * Drives the shared plugin window through Host the way a user would, one test per job, and checks
 * the list items, the properties the window sets, control states and the printed dialog text. Each
 * test starts from Reset(), so it begins on the top movie list, but the facade's layout and any
 * data copy named by UseData carry over between tests. Tests that change data call UseData and
 * then Announce, because the window reads a new copy only when another writer announces it.
 * Trailer tests start a small local server with Serve and point the sample data's trailer address
 * at it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MediaPortal.GUI.Library;
using Xunit;
using static MediaPortal.GUI.ShowTimesGUI.Tests.Host;
using Action = MediaPortal.GUI.Library.Action;

namespace MediaPortal.GUI.ShowTimesGUI.Tests
{
    // One test a job of ../shared/JOBS.md, driven as a user drives the window.
    public class JobTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from the top movie list.
        /// </summary>
        public JobTests()
        {
            Reset();
        }

        [Fact]
        public void J1_PluginEntryInTheHost()
        {
            string text, image, imageFocus, picture;
            // GetHome hands back the home entry's text and images through out parameters; only the
            // text is checked.
            Assert.True(Window.GetHome(out text, out image, out imageFocus, out picture));
            Assert.Equal("Now Showing", text);
            Assert.Equal(new[] { "ShowTimes", "ShowTimes", "John Doe" }, new[] { Window.PluginName(), Window.Description(), Window.Author() });
            Assert.True(Window.HasSetup());
            Assert.Equal(7111992, Window.GetWindowId());
            Assert.Equal(Window.GetID, Window.GetWindowId());
            // Setup shows no dialog of its own; the message box appears only as a line in the
            // captured output.
            Assert.Contains("[MessageBox] Configuration done using the ShowTimes Grabber Plugin", Run("", () => Program.Setup(Window)));
        }

        [Fact]
        public void J2_OpenTheWindow()
        {
            // Clearing the property first makes the window write its own next-poll text when it
            // opens.
            Run("", () => GUIPropertyManager.SetProperty("#showtimes_nextupdate", ""));
            Open();
            Assert.Equal(new[] { "Copper Sky", "Harbor Lights", "Midnight Orchard", "The Long Meadow" }, Items);
            Assert.Equal(GUIFacadeControl.Layout.List, Facade.CurrentLayout);
            Assert.Equal("Ruth Alder", Property("#st_director"));
            Assert.Equal("Idris Vale, Mei Chen", Property("#st_starring"));
            Assert.Equal(Path.Combine("stubs/grabber/posters", "copper_sky.png"), Property("#st_poster"));
            Assert.Equal(Path.Combine("stubs/grabber/posters", "copper_sky_bg.png"), Property("#st_backdrop"));
            Assert.Equal("Now Showing", Property("#currentmodule"));
            DateTime nextPoll = new DateTime(2026, 12, 15, 6, 0, 0);
            // The text has three lines: a heading, the long date, and the short time after an at
            // sign.
            Assert.Equal("Next Update\n" + nextPoll.ToLongDateString() + "\n@" + nextPoll.ToShortTimeString(), Property("#showtimes_nextupdate"));
            // Control 4 opens the extras, and it stays enabled while the sample data has box
            // office or coming soon entries.
            Assert.False(Control(4).Disabled);
        }

        /// <summary>
        /// Each case breaks one file reference, or removes the closing tag of the data file, in a
        /// fresh copy. The host then runs as a separate process, so loading starts from scratch.
        /// </summary>
        [Theory]
        [InlineData("ShowTimesConfig.xml</entry>", "Missing.xml</entry>")]
        [InlineData("<LocationFile>stubs/grabber/Locations.xml</LocationFile>", "")]
        [InlineData("stubs/grabber/Locations.xml", "stubs/grabber/Missing.xml")]
        [InlineData("ShowTimes.xml</XmlDataFile>", "Missing.xml</XmlDataFile>")]
        [InlineData("</MediaLibrary>", "")]
        public void J2_MissingFilesAreReported(string from, string to)
        {
            // Both dialog lines must be printed for every broken file.
            string output = Start(UseData(from, to));
            Assert.Contains("[GUIDialogOK] Unable to load XML files", output);
            Assert.Contains("[GUIDialogOK] Unable to load some required XML files", output);
        }

        [Fact]
        public void J3_ChangeLayout()
        {
            // The layout is not restored by Reset, so an earlier test may have left it anywhere.
            // Click until it is back on List.
            while (Facade.CurrentLayout != GUIFacadeControl.Layout.List)
            {
                Click(2);
            }
            // Control 2 steps through four layouts and then wraps to List, changing its own label
            // at each step.
            foreach (var step in new[] { Tuple.Create(GUIFacadeControl.Layout.SmallIcons, "View: Icons"), Tuple.Create(GUIFacadeControl.Layout.LargeIcons, "View: Big Icons"), Tuple.Create(GUIFacadeControl.Layout.Filmstrip, "View: Filmstrip"), Tuple.Create(GUIFacadeControl.Layout.List, "View: List") })
            {
                Click(2);
                Assert.Equal(step.Item1, Facade.CurrentLayout);
                Assert.Equal(step.Item2, Control(2).Label);
            }
        }

        [Fact]
        public void J4_BrowseMovies()
        {
            // Index 3 is the fourth and last movie; selecting it updates the detail properties
            // without opening anything.
            Select(3);
            Assert.Equal("Paul Sato", Property("#st_director"));
            Assert.Equal(Path.Combine("stubs/grabber/posters", "long_meadow.png"), Property("#st_poster"));

            // Clicking the facade opens the detail view and hides the list.
            Click(50);
            Assert.False(Control(50).Visible);
            Assert.Equal("The Long Meadow", Property("#st_title"));
            Assert.Equal(Path.Combine("stubs/grabber/posters", "long_meadow.png"), ((GUIImage)Control(24)).FileName);
            // The trailer button is disabled for a movie that has no trailer in the data.
            Assert.True(Control(41).Disabled);
            Assert.True(Control(42).Visible && Control(43).Visible);

            // Control 42 moves forward and wraps: from index 3 it goes to index 0. Control 43 then
            // steps back twice, 0 to 3 to 2.
            Click(42);
            Assert.Equal("Copper Sky", Property("#st_title"));
            Assert.False(Control(41).Disabled);
            Click(43);
            Click(43);
            Assert.Equal("Midnight Orchard", Property("#st_title"));
            // A movie with an empty poster entry falls back to the skin's default video image,
            // joined with a backslash.
            Assert.Equal(GUIGraphicsContext.Skin + @"\media\defaultVideoBig.png", ((GUIImage)Control(24)).FileName);
        }

        [Fact]
        public void J5_Theaters()
        {
            // Control 3 switches to the theaters list. From there, each click on the facade goes
            // one level deeper: theater, then date, then movie.
            Click(3);
            Assert.Equal(new[] { "Grand Cinema", "Riverside 8", "Starlight Drive-In" }, Items);
            Select(1);
            Click(50);
            Assert.Equal(new[] { "2026-12-14", "2026-12-15" }, Items);
            Click(50);
            Assert.Equal(new[] { "The Long Meadow", "Midnight Orchard" }, Items);
            Select(1);
            Click(50);
            Assert.Equal("Midnight Orchard", Property("#st_title"));
            Assert.Equal("10:30pm", Property("#st_showtimes"));
            // Control 46 shows the same showtimes text as the property.
            Assert.Equal("10:30pm", Control(46).Label);

            Reset();
            string locations = Path.Combine(Path.GetTempPath(), "showtimes-" + Guid.NewGuid() + ".xml");
            // A copy of the locations file with quotes in one theater name. UseData points the
            // settings at this copy and gives the theater the same name in the data, so both files
            // still match.
            File.WriteAllText(locations, File.ReadAllText("stubs/grabber/Locations.xml").Replace("Riverside 8", "Riverside \"8\""));
            UseData("stubs/grabber/Locations.xml", locations, "Riverside 8", "Riverside \"8\"");
            // The new copy is read only after another writer announces it.
            Announce();
            Click(3);
            Select(1);
            Click(50);
            Click(50);
            Assert.Equal(new[] { "The Long Meadow", "Midnight Orchard" }, Items);
        }

        [Fact]
        public void J6_ShowTimesOfAMovie()
        {
            Select(1);
            Click(50);
            // Control 40 lists the theaters showing this movie, with an All Theaters entry first.
            Click(40);
            Assert.Equal(new[] { "All Theaters", "Grand Cinema", "Starlight Drive-In" }, Items);
            // Choosing All Theaters prints one line per theater and date with its times, and the
            // current movie stays the same.
            string all = Click(50);
            Assert.Contains("Grand Cinema, 2026-12-14: 1:00pm 4:00pm 7:15pm\nGrand Cinema, 2026-12-15: 12:30pm 6:45pm\nStarlight Drive-In, 2026-12-16: 9:00pm", all);
            Assert.Equal("Harbor Lights", Property("#st_title"));

            Click(40);
            Select(1);
            Click(50);
            Assert.Equal(new[] { "2026-12-14", "2026-12-15" }, Items);
            Select(1);
            Click(50);
            Assert.Equal("12:30pm 6:45pm", Property("#st_showtimes"));
            Assert.Equal("Grand Cinema", Property("#st_theater"));
            Assert.Equal("12:30pm 6:45pm", Control(46).Label);

            Reset();
            // Quotes in a movie title must not break the lookups for director, theaters or dates.
            UseData("Harbor Lights", "Harbor \"Lights\"");
            Announce();
            Click(3);
            // The first click on 3 opens the theaters list and the second goes back to movies, so
            // the facade ends up on the reloaded movie list.
            Click(3);
            Select(1);
            Click(50);
            Assert.Equal("Lena Marsh", Property("#st_director"));
            Click(40);
            Assert.Equal(new[] { "All Theaters", "Grand Cinema", "Starlight Drive-In" }, Items);
            Assert.Contains("Grand Cinema, 2026-12-14: 1:00pm 4:00pm 7:15pm", Click(50));
            Click(40);
            Select(1);
            Click(50);
            Assert.Equal(new[] { "2026-12-14", "2026-12-15" }, Items);
        }

        [Fact]
        public void J7_Extras()
        {
            // The extras dialog reads its choice from standard input, which Host.Run fills; "1"
            // picks the box office.
            Click(4, "1\n");
            Assert.Equal(new[] { "1: Copper Sky - $41.2M", "2: Harbor Lights - $18.9M", "3: The Long Meadow - $7.4M" }, Items);
            // The heading ends in a space.
            Assert.Equal("Box Office: Dec 11 - 13, 2026 ", Property("#st_extra"));
            Select(1);
            Assert.Equal("Lena Marsh", Property("#st_director"));
            Click(50);
            Assert.Equal("Harbor Lights", Property("#st_title"));
            // In the box office list, two forward steps from index 1 wrap through index 2 back to
            // index 0.
            Click(42);
            Click(42);
            Assert.Equal("Copper Sky", Property("#st_title"));

            // Two back actions leave the details view and then the box office list, so control 4
            // can be clicked again.
            Act(Action.ActionType.ACTION_PREVIOUS_MENU);
            Act(Action.ActionType.ACTION_PREVIOUS_MENU);
            // The dialog prints its menu as numbered options; carriage returns are removed so the
            // check holds on any line ending.
            Assert.Contains("1. Box Office\n  2. Coming Soon", Click(4, "2\n").Replace("\r", ""));
            Assert.Equal(new[] { "Paper Comets", "Winter Crossing" }, Items);
            Assert.Equal("Coming Soon: 2027-01-15", Property("#st_extra"));
            Select(1);
            // For coming soon items the extra heading follows the selected item's release date.
            Assert.Equal("Coming Soon: 2027-02-05", Property("#st_extra"));
            Assert.Equal(Path.Combine("stubs/grabber/posters", "winter_crossing.png"), Property("#st_poster"));
        }

        [Fact]
        public void J8_PlayALocalTrailer()
        {
            Select(1);
            Click(50);
            string output = Click(41);
            // A local trailer is given straight to the player, which prints its path and size.
            Assert.Contains("[g_Player] playing " + Path.Combine("stubs/grabber/trailers", "harbor_lights.mp4") + " (536 bytes)", output);
            Assert.Equal("Harbor Lights (Trailer)", Property("#Play.Current.Title"));
            Assert.Equal("Drama", Property("#Play.Current.Genre"));
        }

        [Fact]
        public void J8_PlayAnHttpTrailerThroughTheProxy()
        {
            string request = null;
            // The server records the request so the test can check the path and headers the proxy
            // sends upstream.
            int port = Serve(received =>
            {
                request = received;
                return "HTTP/1.1 200 OK\r\nContent-Type: video/quicktime\r\nContent-Length: 4096\r\nConnection: close\r\n\r\n" + new string('v', 4096);
            });
            UseData("http://trailers.apple.com/movies/copper_sky/", "http://localhost:" + port + "/apple.com/");
            Announce();
            Click(50);
            string output = Click(41);
            // The request must name only the path below the replaced base address.
            Assert.StartsWith("GET /apple.com/copper_sky-tlr1_480p.mov ", request);
            Assert.Contains("User-Agent: QuickTime/7.6.4", request);
            Assert.Contains("Copper Sky: got 4096 bytes of http://localhost:", output);
            Assert.Equal("Copper Sky (Trailer)", Property("#Play.Current.Title"));

            // A second server answers with a chunked body of one chunk; 1000 in hex is 4096 bytes,
            // the same total as the first answer.
            port = Serve(received => "HTTP/1.1 200 OK\r\nContent-Type: video/quicktime\r\nTransfer-Encoding: chunked\r\n\r\n1000\r\n" + new string('v', 4096) + "\r\n0\r\n\r\n");
            UseData("http://trailers.apple.com/movies/copper_sky/", "http://localhost:" + port + "/apple.com/");
            Announce();
            Click(50);
            output = Click(41);
            Assert.Contains("Copper Sky: got 4096 bytes of http://localhost:", output);

            // Splitting the printed address on slashes gives the scheme, an empty part, then host
            // and port at index 2. The test asks that address for its root, and it must answer
            // 400.
            string proxy = output.Substring(output.IndexOf("http://localhost:")).Split('/')[2];
            WebException refused = Assert.Throws<WebException>(() => WebRequest.Create("http://" + proxy + "/").GetResponse());
            Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)refused.Response).StatusCode);
        }

        [Fact]
        public void J8_ATrailerThatCannotBeHadGivesTheNotice()
        {
            // A 404 from upstream must end in the notice, not in playback.
            int port = Serve(received => "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            UseData("http://trailers.apple.com/movies/copper_sky/", "http://localhost:" + port + "/apple.com/");
            Announce();
            Click(50);
            Assert.Contains("Unable to play the selected video trailer.", Click(41));

            // ZZ is not a valid hex chunk size, so the stream breaks off after the first chunk.
            // The click must still return within ten seconds.
            port = Serve(received => "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n1000\r\n" + new string('v', 4096) + "\r\nZZ\r\n");
            UseData("http://trailers.apple.com/movies/copper_sky/", "http://localhost:" + port + "/apple.com/");
            Announce();
            Click(50);
            Assert.True(Task.Run(() => Click(41)).Wait(10000), "The player still waits on a stream that broke off.");

            // Back from the details; the movie at index 2 must also give the notice.
            Act(Action.ActionType.ACTION_PREVIOUS_MENU);
            Select(2);
            Click(50);
            Assert.Contains("Unable to play the selected video trailer.", Click(41));
        }

        // A one-request upstream server on localhost; returns its port.
        private static int Serve(Func<string, string> answer)
        {
            // Port 0 lets the system choose a free port, which is read back after Start.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                // Only one connection is accepted. After it is answered, the listener stops.
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    StringBuilder request = new StringBuilder();
                    // Reads byte by byte until the blank line that ends the request headers; any
                    // body is not read.
                    while (!request.ToString().EndsWith("\r\n\r\n"))
                    {
                        request.Append((char)stream.ReadByte());
                    }
                    // The answer is built from the request text and sent as ASCII.
                    byte[] response = Encoding.ASCII.GetBytes(answer(request.ToString()));
                    stream.Write(response, 0, response.Length);
                }
                listener.Stop();
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void J9_AskTheGrabberForAnUpdate()
        {
            Run("", () => GUIPropertyManager.SetProperty("#showtimes_update", ""));
            // Right click asks whether to fetch now; answering n leaves the request property
            // empty.
            Act(Action.ActionType.ACTION_RCLICK, "n\n");
            Assert.Equal("", Property("#showtimes_update"));
            Assert.Contains("Get new showtimes now?", Act(Action.ActionType.ACTION_RCLICK, "y\n"));
            // Answering y sets the property to "true", which asks the grabber for an update.
            Assert.Equal("true", Property("#showtimes_update"));

            Run("", () => GUIPropertyManager.SetProperty("#showtimes_grabber_running", "yes"));
            // While the grabber is marked running, the dialog is not shown; a notice is printed
            // instead.
            Assert.Contains("The grabber is already running.", Act(Action.ActionType.ACTION_RCLICK));
        }

        [Fact]
        public void J9_PageLoadAsksWhenTheDataIsStale()
        {
            // The last update is set to three days ago less one hour, which is not yet stale, so
            // opening asks nothing.
            UseData("2026-12-15 06:00", DateTime.Now.AddDays(-3).AddHours(1).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
            Run("", () => GUIPropertyManager.SetProperty("#showtimes_update", ""));
            Open();
            Assert.Equal("", Property("#showtimes_update"));

            // Three days and one minute ago counts as stale. Even so, nothing is asked while the
            // grabber runs, and the question comes once it is marked not running.
            UseData("2026-12-15 06:00", DateTime.Now.AddDays(-3).AddMinutes(-1).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
            Run("", () => GUIPropertyManager.SetProperty("#showtimes_grabber_running", "yes"));
            Open();
            Assert.Equal("", Property("#showtimes_update"));
            Run("", () => GUIPropertyManager.SetProperty("#showtimes_grabber_running", "no"));
            Open();
            Assert.Equal("true", Property("#showtimes_update"));
        }

        [Fact]
        public void J10_ReloadNewData()
        {
            // Renames one movie and both extras sections in the copy.
            UseData("Copper Sky", "Iron Sea", "BoxOffice>", "Gone>", "ComingSoon>", "Gone>");
            Run("", () => GUIPropertyManager.SetProperty("#showtimes_grabber_running", "yes"));
            Announce();
            // An announcement made while the grabber runs does not reload, so the first movie is
            // still the old one.
            Assert.Equal("Copper Sky", MovieInfo.Movies[0]);
            Assert.False(Control(4).Disabled);

            Run("", () => GUIPropertyManager.SetProperty("#showtimes_grabber_running", "no"));
            Announce();
            // After reloading, the renamed movie takes its sorted place, and control 4 is disabled
            // because no extras remain.
            Assert.Equal(new[] { "Harbor Lights", "Iron Sea", "Midnight Orchard", "The Long Meadow" }, MovieInfo.Movies);
            Assert.True(Control(4).Disabled);
        }

        [Fact]
        public void J10_ThePluginsOwnWriteDoesNotReload()
        {
            Run("", () => GUIPropertyManager.SetProperty("#showtimes_nextupdate", ""));
            // The copy lacks its closing tag, so any read of it fails.
            UseData("</MediaLibrary>", "");
            // Opening the window writes the property itself, and that write does not reload the
            // broken copy.
            Assert.DoesNotContain("Unable to load", Open());
            Assert.StartsWith("Next Update", Property("#showtimes_nextupdate"));
            // Only an announcement from another writer reloads the copy and reports the failure.
            Assert.Contains("Unable to load XML files", Announce());
        }

        [Fact]
        public void J11_BackAndReturn()
        {
            Select(2);
            Click(50);
            // Reopening the window returns to the details view it left.
            Open();
            Assert.Equal("Midnight Orchard", Property("#st_title"));
            Assert.True(Control(24).Visible);

            // Back from the details restores the enabled list of four movies and keeps the layout
            // label.
            Act(Action.ActionType.ACTION_PREVIOUS_MENU);
            Assert.True(Control(50).Visible && !Control(50).Disabled);
            Assert.Equal(4, Items.Length);
            Assert.Equal("View: List", Control(2).Label);

            Click(3);
            Click(50);
            string[] dates = Items;
            string theater = Property("#st_theater");
            // Reopening on a theater's dates restores both the list and the theater.
            Open();
            Assert.Equal(dates, Items);
            Assert.Equal(theater, Property("#st_theater"));
            Click(50);
            Assert.Equal(new[] { "Harbor Lights", "Copper Sky" }, Items);
            // One back action from a theater's dates returns to the movie list and resets control
            // 3's label.
            Act(Action.ActionType.ACTION_PREVIOUS_MENU);
            Assert.Equal(4, Items.Length);
            Assert.Equal("Theaters", Control(3).Label);

            // Back from the top list leaves the window and clears the title property; reopening
            // shows the movie list again.
            Act(Action.ActionType.ACTION_PREVIOUS_MENU);
            Assert.NotEqual(Window.GetID, GUIWindowManager.ActiveWindow);
            Assert.Equal("", Property("#st_title"));
            Open();
            Assert.Equal(4, Items.Length);
        }
    }
}
