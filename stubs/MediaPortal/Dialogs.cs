// Stand-in for the host's dialogs (MediaPortal.Dialogs): each prints itself on standard output and
// reads its answer, if it takes one, from standard input. Not the host's own code.
namespace MediaPortal.Dialogs
{
    using System;
    using System.Collections.Generic;
    using MediaPortal.GUI.Library;

    public class GUIDialogWindow : GUIWindow
    {
        private string heading = String.Empty;
        private readonly SortedDictionary<int, string> lines = new SortedDictionary<int, string>();

        protected GUIDialogWindow(Window id)
        {
            GetID = (int)id;
        }

        public virtual void Reset()
        {
            heading = String.Empty;
            lines.Clear();
        }

        public void ClearAll()
        {
            Reset();
        }

        public void SetHeading(string text)
        {
            heading = text;
        }

        public void SetLine(int lineNumber, string text)
        {
            lines[lineNumber] = text;
        }

        public virtual void DoModal(int parentId)
        {
            Console.WriteLine("[{0}] {1}", GetType().Name, heading);
            foreach (string line in lines.Values)
            {
                Console.WriteLine("  " + line);
            }
        }

        // The answer typed on standard input; blank at the end of input.
        protected static string ReadAnswer()
        {
            string answer = Console.In.ReadLine();
            return answer == null ? String.Empty : answer.Trim();
        }
    }

    public class GUIDialogOK : GUIDialogWindow
    {
        public GUIDialogOK() : base(Window.WINDOW_DIALOG_OK)
        {
        }
    }

    public class GUIDialogYesNo : GUIDialogWindow
    {
        private bool defaultYes;

        public GUIDialogYesNo() : base(Window.WINDOW_DIALOG_YES_NO)
        {
        }

        public bool IsConfirmed { get; private set; }

        public void SetDefaultToYes(bool value)
        {
            defaultYes = value;
        }

        public override void DoModal(int parentId)
        {
            base.DoModal(parentId);
            Console.WriteLine("  y/n? ({0})", defaultYes ? "y" : "n");
            string answer = ReadAnswer().ToLowerInvariant();
            IsConfirmed = answer == String.Empty ? defaultYes : answer == "y";
        }
    }

    public class GUIDialogMenu : GUIDialogWindow
    {
        private readonly List<GUIListItem> items = new List<GUIListItem>();

        public GUIDialogMenu() : base(Window.WINDOW_DIALOG_MENU)
        {
        }

        public string SelectedLabelText { get; private set; } = String.Empty;

        public override void Reset()
        {
            base.Reset();
            items.Clear();
            SelectedLabelText = String.Empty;
        }

        public void Add(GUIListItem item)
        {
            items.Add(item);
        }

        public override void DoModal(int parentId)
        {
            base.DoModal(parentId);
            for (int i = 0; i < items.Count; i++)
            {
                Console.WriteLine("  {0}. {1}", i + 1, items[i].Label);
            }
            int number;
            if (Int32.TryParse(ReadAnswer(), out number) && number >= 1 && number <= items.Count)
            {
                SelectedLabelText = items[number - 1].Label;
            }
        }
    }

    public class GUIDialogText : GUIDialogWindow
    {
        private string text = String.Empty;

        public GUIDialogText() : base(Window.WINDOW_DIALOG_TEXT)
        {
        }

        public void SetText(string value)
        {
            text = value;
        }

        public override void DoModal(int parentId)
        {
            base.DoModal(parentId);
            Console.WriteLine(text);
        }
    }

    public class GUIDialogNotify : GUIDialogWindow
    {
        private string text = String.Empty;

        public GUIDialogNotify() : base(Window.WINDOW_DIALOG_NOTIFY)
        {
        }

        public int TimeOut { get; set; }

        public void SetText(string value)
        {
            text = value;
        }

        public override void DoModal(int parentId)
        {
            base.DoModal(parentId);
            Console.WriteLine("  " + text);
        }
    }
}
