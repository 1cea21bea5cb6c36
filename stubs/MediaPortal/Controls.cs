// Stand-in for the host's controls and list items (MediaPortal.GUI.Library), with only the members
// that the plugin calls. Not the host's own code.
namespace MediaPortal.GUI.Library
{
    using System;
    using System.Collections.Generic;

    public class GUIControl
    {
        public virtual int GetID { get; set; }
        public string Label { get; set; }
        public bool Visible { get; set; } = true;
        public bool Disabled { get; set; }
        public bool Focusable { get; set; } = true;
        public bool Focus { get; set; }
        public bool Selected { get; set; }

        internal static GUIControl Create(string type)
        {
            switch (type)
            {
                case "button": return new GUIButtonControl();
                case "image": return new GUIImage();
                case "fadelabel": return new GUIFadeLabel();
                case "facadeview": return new GUIFacadeControl();
                default: throw new ArgumentException("unknown control type " + type);
            }
        }

        private static GUIControl Find(int windowId, int controlId)
        {
            return GUIWindowManager.GetWindow(windowId).GetControl(controlId);
        }

        public static void SetControlLabel(int windowId, int controlId, string label)
        {
            Find(windowId, controlId).Label = label;
        }

        public static void EnableControl(int windowId, int controlId)
        {
            Find(windowId, controlId).Disabled = false;
        }

        public static void DisableControl(int windowId, int controlId)
        {
            Find(windowId, controlId).Disabled = true;
        }

        public static void ShowControl(int windowId, int controlId)
        {
            Find(windowId, controlId).Visible = true;
        }

        public static void HideControl(int windowId, int controlId)
        {
            Find(windowId, controlId).Visible = false;
        }

        public static void FocusControl(int windowId, int controlId)
        {
            foreach (GUIControl control in GUIWindowManager.GetWindow(windowId).Controls)
            {
                control.Focus = control.GetID == controlId;
            }
        }

        public static void ClearControl(int windowId, int controlId)
        {
            ((GUIFacadeControl)Find(windowId, controlId)).Clear();
        }

        public static void SelectControl(int windowId, int controlId)
        {
            Find(windowId, controlId).Selected = true;
        }

        public static GUIListItem GetSelectedListItem(int windowId, int controlId)
        {
            return ((GUIFacadeControl)Find(windowId, controlId)).SelectedListItem;
        }
    }

    public class GUIButtonControl : GUIControl
    {
    }

    public class GUIFadeLabel : GUIControl
    {
    }

    public class GUIImage : GUIControl
    {
        public string FileName { get; private set; }

        public void SetFileName(string fileName)
        {
            FileName = fileName;
        }
    }

    public class GUIListControl : GUIControl
    {
        public List<GUIListItem> ListItems { get; } = new List<GUIListItem>();
        public int SelectedListItemIndex { get; set; }

        public GUIListItem SelectedListItem
        {
            get { return SelectedListItemIndex >= 0 && SelectedListItemIndex < ListItems.Count ? ListItems[SelectedListItemIndex] : null; }
        }
    }

    public class GUIFacadeControl : GUIControl
    {
        public enum Layout
        {
            List,
            SmallIcons,
            LargeIcons,
            Filmstrip
        }

        public Layout CurrentLayout { get; set; }
        public GUIListControl ListLayout { get; } = new GUIListControl();

        public GUIListItem SelectedListItem
        {
            get { return ListLayout.SelectedListItem; }
        }

        public void Add(GUIListItem item)
        {
            ListLayout.ListItems.Add(item);
            item.RetrieveArt();
        }

        public void Clear()
        {
            ListLayout.ListItems.Clear();
            ListLayout.SelectedListItemIndex = 0;
        }

        // Moves the selection as the user's cursor does, which raises the item's selection event.
        public void Select(int index)
        {
            ListLayout.SelectedListItemIndex = index;
            SelectedListItem.ItemSelected(this);
        }
    }

    public class GUIListItem
    {
        public delegate void RetrieveCoverArtHandler(GUIListItem item);
        public delegate void ItemSelectedHandler(GUIListItem item, GUIControl parent);

        public event RetrieveCoverArtHandler OnRetrieveArt;
        public event ItemSelectedHandler OnItemSelected;

        public GUIListItem()
        {
        }

        public GUIListItem(string label)
        {
            Label = label;
        }

        public string Label { get; set; }
        public int ItemId { get; set; }
        public string ThumbnailImage { get; set; } = String.Empty;
        public bool IsRemote { get; set; }
        public bool IsFolder { get; set; }

        internal void RetrieveArt()
        {
            if (OnRetrieveArt != null)
            {
                OnRetrieveArt(this);
            }
        }

        internal void ItemSelected(GUIControl parent)
        {
            if (OnItemSelected != null)
            {
                OnItemSelected(this, parent);
            }
        }
    }
}
