// Stand-in for the host's utilities, settings file and folders (MediaPortal.Util, MediaPortal.Profile,
// MediaPortal.Configuration), with only the members that the plugin calls. Not the host's own code.
namespace MediaPortal.Util
{
    using MediaPortal.GUI.Library;

    public static class Utils
    {
        public static void SetDefaultIcons(GUIListItem item)
        {
            item.ThumbnailImage = item.IsFolder ? "defaultFolder.png" : "defaultVideo.png";
        }
    }
}

namespace MediaPortal.Configuration
{
    using System.Collections.Generic;

    public static class Config
    {
        public enum Dir
        {
            Config,
            Language
        }

        private static readonly Dictionary<Dir, string> folders = new Dictionary<Dir, string> { { Dir.Config, "." }, { Dir.Language, "language" } };

        public static string GetFolder(Dir dir)
        {
            return folders[dir];
        }

        public static void SetFolder(Dir dir, string path)
        {
            folders[dir] = path;
        }
    }
}

namespace MediaPortal.Profile
{
    using System;
    using System.IO;
    using System.Xml;
    using MediaPortal.Configuration;

    // The host's settings file: <profile><section name=".."><entry name="..">value</entry></section></profile>.
    public class Settings : IDisposable
    {
        private readonly XmlDocument document = new XmlDocument();

        public Settings(string fileName)
        {
            string path = Path.Combine(Config.GetFolder(Config.Dir.Config), fileName);
            if (File.Exists(path))
            {
                document.Load(path);
            }
        }

        public string GetValueAsString(string section, string entry, string defaultValue)
        {
            XmlNode node = document.SelectSingleNode(String.Format("/profile/section[@name=\"{0}\"]/entry[@name=\"{1}\"]", section, entry));
            return node == null ? defaultValue : node.InnerText;
        }

        public int GetValueAsInt(string section, string entry, int defaultValue)
        {
            int value;
            return Int32.TryParse(GetValueAsString(section, entry, null), out value) ? value : defaultValue;
        }

        public void Dispose()
        {
        }
    }
}
