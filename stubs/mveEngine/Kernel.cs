// Replacement of the media engine (outside code that can't be had here): the kernel and its settings.
using System.Collections.Generic;
using System.IO;

namespace mveEngine
{
    public class Kernel
    {
        private static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
        {
            { "MaxBackdropsExceeded", "Too many backdrops are checked for " },
            { "MaxPosterExceeded", "More than one poster is checked for " }
        };

        public static Kernel Instance { get; private set; }

        public ItemCollection ItemCollection { get; set; }

        public static void Init()
        {
            Instance = new Kernel { ItemCollection = new ItemCollection(Config.Instance.RootFolders) };
        }

        public string GetString(string key)
        {
            string text;
            return Strings.TryGetValue(key, out text) ? text : key;
        }
    }

    public class Config
    {
        public static Config Instance { get; } = new Config();

        public int MaxBdSaved { get; set; } = 3;
        public List<string> RootFolders { get; set; } = new List<string>();
        public string VlcPath { get; set; } = "/usr/bin/vlc";
        public string TrailerPath { get; set; } = Path.Combine(ApplicationPaths.AppDataPath, "Trailers");
    }
}
