// Stand-in for the host program: a console host that loads a window plugin, shows its window as text
// and drives it by typed commands. It draws nothing and is not the host's own code.
namespace MediaPortal
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using MediaPortal.Configuration;
    using MediaPortal.GUI.Library;
    using Action = MediaPortal.GUI.Library.Action;

    public static class Program
    {
        private const string Usage = "usage: MediaPortal.exe PLUGIN.dll [CONFIG FOLDER]\n"
            + "commands: click ID, select N, back, rclick, set TAG VALUE, open, setup";

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            string pluginFolder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            Config.SetFolder(Config.Dir.Config, args.Length > 1 ? args[1] : ".");
            Config.SetFolder(Config.Dir.Language, Path.Combine(pluginFolder, "language"));
            GUIGraphicsContext.Skin = Path.Combine(pluginFolder, "skin");

            GUIWindow window = null;
            foreach (Type type in Assembly.LoadFrom(args[0]).GetTypes().Where(type => type.IsSubclassOf(typeof(GUIWindow))))
            {
                window = (GUIWindow)Activator.CreateInstance(type);
                Console.WriteLine("Init: " + window.Init());
                PrintSetup(window as ISetupForm);
                GUIWindowManager.Add(window);
            }
            if (window == null)
            {
                Console.Error.WriteLine("no window in " + args[0]);
                return 1;
            }

            GUIWindowManager.ActivateWindow(window.GetID);
            PrintScreen(window);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (Run(window, line.Trim().Split(new[] { ' ' }, 3)))
                {
                    PrintScreen(window);
                }
            }
            return 0;
        }

        private static bool Run(GUIWindow window, string[] command)
        {
            int number = 0;
            bool numbered = command.Length > 1 && Int32.TryParse(command[1], out number);
            if (GUIWindowManager.ActiveWindow != window.GetID && "click select back rclick".Split(' ').Contains(command[0]))
            {
                Console.WriteLine("the plugin's window is not active: type open");
                return false;
            }
            switch (command[0])
            {
                case "click":
                    GUIControl control = numbered ? window.GetControl(number) : null;
                    if (control == null || !control.Visible || control.Disabled)
                    {
                        Console.WriteLine("no control to click");
                        return false;
                    }
                    GUIControl.FocusControl(window.GetID, number);
                    window.OnAction(new Action(Action.ActionType.ACTION_SELECT_ITEM));
                    return true;
                case "select":
                    GUIFacadeControl facade = window.Controls.OfType<GUIFacadeControl>().FirstOrDefault();
                    if (facade == null || !numbered || number < 0 || number >= facade.ListLayout.ListItems.Count)
                    {
                        Console.WriteLine("no such item");
                        return false;
                    }
                    facade.Select(number);
                    return true;
                case "back":
                    window.OnAction(new Action(Action.ActionType.ACTION_PREVIOUS_MENU));
                    return true;
                case "rclick":
                    window.OnAction(new Action(Action.ActionType.ACTION_RCLICK));
                    return true;
                case "set":
                    GUIPropertyManager.SetProperty(command[1], command.Length > 2 ? command[2].Replace("\\n", "\n") : String.Empty);
                    return true;
                case "open":
                    GUIWindowManager.ActivateWindow(window.GetID);
                    return true;
                case "setup":
                    Setup((ISetupForm)window);
                    return false;
                default:
                    Console.WriteLine(Usage);
                    return false;
            }
        }

        private static void PrintSetup(ISetupForm setup)
        {
            if (setup == null)
            {
                return;
            }
            string text, image, imageFocus, picture;
            setup.GetHome(out text, out image, out imageFocus, out picture);
            Console.WriteLine("Plugin: {0}, {1}, by {2}; window {3}; has setup: {4}; enabled: {5}", setup.PluginName(), setup.Description(), setup.Author(), setup.GetWindowId(), setup.HasSetup(), setup.DefaultEnabled() && setup.CanEnable());
            Console.WriteLine("Home button: " + text);
        }

        // Shows the plugin's setup; the message box it opens is printed and closed, as no one can click it here.
        public static void Setup(ISetupForm setup)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Mono's message box keeps its text in this field.
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    Console.WriteLine("[MessageBox] " + (text == null ? form.Text : text.GetValue(form)));
                    form.Close();
                }
            };
            timer.Start();
            setup.ShowPlugin();
            timer.Dispose();
        }

        private static void PrintScreen(GUIWindow window)
        {
            Console.WriteLine("== window {0} ==", GUIWindowManager.ActiveWindow);
            if (GUIWindowManager.ActiveWindow != window.GetID)
            {
                return;
            }
            foreach (GUIControl control in window.Controls.Where(control => control.Visible))
            {
                GUIImage image = control as GUIImage;
                Console.WriteLine("[{0}] {1} \"{2}\"{3}{4}", control.GetID, control.GetType().Name, Escape(image == null ? control.Label : image.FileName), control.Disabled ? " disabled" : "", control.Focus ? " focus" : "");
                GUIFacadeControl facade = control as GUIFacadeControl;
                if (facade != null)
                {
                    Console.WriteLine("  layout " + facade.CurrentLayout);
                    for (int i = 0; i < facade.ListLayout.ListItems.Count; i++)
                    {
                        Console.WriteLine("  {0} {1}. {2}", i == facade.ListLayout.SelectedListItemIndex ? ">" : " ", i, facade.ListLayout.ListItems[i].Label);
                    }
                }
            }
            foreach (var property in GUIPropertyManager.Properties.Where(property => !String.IsNullOrEmpty(property.Value)))
            {
                Console.WriteLine("{0} = {1}", property.Key, Escape(property.Value));
            }
        }

        private static string Escape(string text)
        {
            return (text ?? String.Empty).Replace("\n", "\\n");
        }
    }
}
