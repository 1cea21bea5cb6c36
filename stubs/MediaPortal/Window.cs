// Stand-in for the host's window API (MediaPortal.GUI.Library): the windows, their manager, messages
// and actions, with only the members that the plugin calls. Not the host's own code.
namespace MediaPortal.GUI.Library
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml;
    using MediaPortal.Dialogs;

    public class GUIWindow
    {
        public enum Window
        {
            WINDOW_HOME = 0,
            WINDOW_DIALOG_YES_NO = 100,
            WINDOW_DIALOG_OK = 2002,
            WINDOW_DIALOG_MENU = 2012,
            WINDOW_DIALOG_TEXT = 2014,
            WINDOW_DIALOG_NOTIFY = 2016
        }

        internal readonly List<GUIControl> Controls = new List<GUIControl>();

        public virtual int GetID { get; set; }

        public virtual string GetModuleName()
        {
            return String.Empty;
        }

        public virtual bool Init()
        {
            return true;
        }

        // Reads the skin file's controls and fills each [SkinControl(id)] field with the control of that id.
        public bool Load(string skinFile)
        {
            XmlDocument skin = new XmlDocument();
            try
            {
                skin.Load(skinFile.Replace('\\', '/'));
            }
            catch (Exception)
            {
                return false;
            }

            Controls.Clear();
            foreach (XmlNode node in skin.SelectNodes("//control"))
            {
                GUIControl control = GUIControl.Create(node.SelectSingleNode("type").InnerText);
                control.GetID = Int32.Parse(node.SelectSingleNode("id").InnerText);
                XmlNode label = node.SelectSingleNode("label");
                control.Label = label == null ? String.Empty : label.InnerText;
                Controls.Add(control);
            }

            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (SkinControlAttribute attribute in field.GetCustomAttributes(typeof(SkinControlAttribute), true))
                {
                    field.SetValue(this, GetControl(attribute.ID));
                }
            }
            return true;
        }

        public GUIControl GetControl(int id)
        {
            return Controls.Find(control => control.GetID == id);
        }

        internal void PageLoad()
        {
            Controls.ForEach(control => control.Focus = false);
            OnPageLoad();
        }

        protected virtual void OnPageLoad()
        {
        }

        public virtual void OnAction(Action action)
        {
            if (action.wID == Action.ActionType.ACTION_SELECT_ITEM)
            {
                GUIControl focused = Controls.Find(control => control.Focus);
                if (focused != null)
                {
                    OnClicked(focused.GetID, focused, action.wID);
                }
            }
        }

        protected virtual void OnClicked(int controlId, GUIControl control, Action.ActionType actionType)
        {
        }

        public virtual bool OnMessage(GUIMessage message)
        {
            if (message.Message == GUIMessage.MessageType.GUI_MSG_ITEM_SELECTED)
            {
                GUIFacadeControl facade = GetControl(message.TargetControlId) as GUIFacadeControl;
                if (facade != null)
                {
                    message.Param1 = facade.ListLayout.SelectedListItemIndex;
                }
            }
            return true;
        }
    }

    public static class GUIWindowManager
    {
        private static readonly Dictionary<int, GUIWindow> windows = new Dictionary<int, GUIWindow>();
        private static readonly Stack<int> history = new Stack<int>();

        static GUIWindowManager()
        {
            Add(new GUIDialogYesNo());
            Add(new GUIDialogOK());
            Add(new GUIDialogMenu());
            Add(new GUIDialogText());
            Add(new GUIDialogNotify());
        }

        public static int ActiveWindow { get; private set; }

        public static void Add(GUIWindow window)
        {
            windows[window.GetID] = window;
        }

        public static GUIWindow GetWindow(int windowId)
        {
            GUIWindow window;
            return windows.TryGetValue(windowId, out window) ? window : null;
        }

        public static void ActivateWindow(int windowId)
        {
            if (ActiveWindow != windowId)
            {
                history.Push(ActiveWindow);
                ActiveWindow = windowId;
            }
            windows[windowId].PageLoad();
        }

        public static void ShowPreviousWindow()
        {
            ActiveWindow = history.Count > 0 ? history.Pop() : (int)GUIWindow.Window.WINDOW_HOME;
        }
    }

    public class GUIMessage
    {
        public enum MessageType
        {
            GUI_MSG_ITEM_SELECTED
        }

        public GUIMessage(MessageType message, int senderWindowId, int senderControlId, int targetControlId, int param1, int param2, object data)
        {
            Message = message;
            TargetControlId = targetControlId;
            Param1 = param1;
        }

        public MessageType Message { get; private set; }
        public int TargetControlId { get; private set; }
        public int Param1 { get; set; }
    }

    public class Action
    {
        public enum ActionType
        {
            ACTION_SELECT_ITEM,
            ACTION_PREVIOUS_MENU,
            ACTION_RCLICK
        }

        public Action(ActionType type)
        {
            wID = type;
        }

        public ActionType wID { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SkinControlAttribute : Attribute
    {
        public SkinControlAttribute(int id)
        {
            ID = id;
        }

        public int ID { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginIconsAttribute : Attribute
    {
        public PluginIconsAttribute(string activeImageName, string deactiveImageName)
        {
        }
    }

    public interface ISetupForm
    {
        string PluginName();
        string Description();
        string Author();
        void ShowPlugin();
        bool CanEnable();
        int GetWindowId();
        bool DefaultEnabled();
        bool HasSetup();
        bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus, out string strPictureImage);
    }
}
