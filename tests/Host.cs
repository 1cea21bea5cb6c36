using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MediaPortal.Configuration;
using MediaPortal.GUI.Library;
using Xunit;
using Action = MediaPortal.GUI.Library.Action;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaPortal.GUI.ShowTimesGUI.Tests
{
    // The plugin's window as the host joins it: made, Init()ed, registered and activated, once for
    // all tests, on the sample data in stubs/, from the project's root.
    static class Host
    {
        public static readonly ShowTimesGUI Window = Start();

        private static ShowTimesGUI Start()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs/MediaPortal.xml")))
            {
                root = Path.GetDirectoryName(root);
            }
            Environment.CurrentDirectory = root;
            Config.SetFolder(Config.Dir.Config, "stubs");
            Config.SetFolder(Config.Dir.Language, "src/language");
            GUIGraphicsContext.Skin = "src/skin";

            ShowTimesGUI window = new ShowTimesGUI();
            Run("", () => Assert.True(window.Init()));
            GUIWindowManager.Add(window);
            return window;
        }

        // Back to the top movie list on the sample data, through the plugin's own paths.
        public static void Reset()
        {
            Run("", () =>
            {
                Config.SetFolder(Config.Dir.Config, "stubs");
                GUIPropertyManager.SetProperty("#showtimes_grabber_running", "");
                GUIPropertyManager.SetProperty("#showtimes_nextupdate", "");
                for (int i = 0; i < 10 && GUIWindowManager.ActiveWindow == Window.GetID; i++)
                {
                    Window.OnAction(new Action(Action.ActionType.ACTION_PREVIOUS_MENU));
                }
                GUIWindowManager.ActivateWindow(Window.GetID);
            });
        }

        // Runs the step with the dialogs' answers on standard input; returns what was printed.
        public static string Run(string input, System.Action step)
        {
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            step();
            return output.ToString();
        }

        public static string Click(int controlId, string input = "")
        {
            return Run(input, () =>
            {
                GUIControl.FocusControl(Window.GetID, controlId);
                Window.OnAction(new Action(Action.ActionType.ACTION_SELECT_ITEM));
            });
        }

        public static string Act(Action.ActionType action, string input = "")
        {
            return Run(input, () => Window.OnAction(new Action(action)));
        }

        public static void Select(int index)
        {
            Run("", () => Facade.Select(index));
        }

        public static string Open()
        {
            return Run("", () => GUIWindowManager.ActivateWindow(Window.GetID));
        }

        // Another writer announces new data, as the grabber does.
        public static string Announce()
        {
            return Run("", () => GUIPropertyManager.SetProperty("#showtimes_nextupdate", "new data " + DateTime.Now.Ticks));
        }

        // Points the host's settings at a copy of the sample data with the edits given (old, new, ...);
        // returns the folder of the copy's settings.
        public static string UseData(params string[] edits)
        {
            string folder = Path.Combine(Path.GetTempPath(), "showtimes-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            foreach (string file in new[] { "stubs/MediaPortal.xml", "stubs/grabber/ShowTimesConfig.xml", "stubs/grabber/ShowTimes.xml" })
            {
                string text = File.ReadAllText(file).Replace("stubs/grabber/ShowTimes", folder + "/ShowTimes");
                for (int i = 0; i < edits.Length; i += 2)
                {
                    text = text.Replace(edits[i], edits[i + 1]);
                }
                File.WriteAllText(Path.Combine(folder, Path.GetFileName(file)), text);
            }
            Config.SetFolder(Config.Dir.Config, folder);
            return folder;
        }

        // The host's start as a user runs it, with no command typed; returns what it printed.
        public static string Start(string configFolder)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string arguments = String.Format("\"{0}\" \"{1}\" \"{2}\"", Path.Combine(bin, "MediaPortal.exe"), Path.Combine(bin, "ShowTimesGUI.dll"), configFolder);
            using (Process host = Process.Start(new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true }))
            {
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return output;
            }
        }

        public static GUIFacadeControl Facade
        {
            get { return (GUIFacadeControl)Window.GetControl(50); }
        }

        public static string[] Items
        {
            get { return Facade.ListLayout.ListItems.Select(item => item.Label).ToArray(); }
        }

        public static GUIControl Control(int id)
        {
            return Window.GetControl(id);
        }

        public static string Property(string tag)
        {
            return GUIPropertyManager.GetProperty(tag);
        }
    }
}
