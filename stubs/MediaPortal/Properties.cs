// Stand-in for the host's skin properties, graphics context, strings and image loader
// (MediaPortal.GUI.Library), with only the members that the plugin calls. Not the host's own code.
namespace MediaPortal.GUI.Library
{
    using System;
    using System.Collections.Generic;

    public static class GUIPropertyManager
    {
        public delegate void OnPropertyChangedHandler(string tag, string tagValue);

        public static event OnPropertyChangedHandler OnPropertyChanged;

        internal static readonly SortedDictionary<string, string> Properties = new SortedDictionary<string, string>();

        public static string GetProperty(string tag)
        {
            string value;
            return Properties.TryGetValue(tag, out value) ? value : String.Empty;
        }

        public static void SetProperty(string tag, string tagValue)
        {
            Properties[tag] = tagValue;
            if (OnPropertyChanged != null)
            {
                OnPropertyChanged(tag, tagValue);
            }
        }
    }

    public static class GUIGraphicsContext
    {
        public static string Skin { get; set; }
    }

    public static class GUILocalizeStrings
    {
        public static string CurrentLanguage()
        {
            return "English";
        }
    }

    // Loads nothing in the background: while active, a new file name is set at once on its property.
    public class AsyncImageResource
    {
        private string filename = String.Empty;

        public string Property { get; set; }
        public bool Active { get; set; }

        public string Filename
        {
            get { return filename; }
            set
            {
                filename = value;
                if (Active)
                {
                    GUIPropertyManager.SetProperty(Property, value);
                }
            }
        }
    }
}
