// Replacement of the media engine (outside code that can't be had here): the library scanned from the root folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace mveEngine
{
    public class ItemCollection
    {
        private static readonly string[] VideoExtensions = { ".avi", ".mkv", ".mp4", ".m4v", ".mov", ".mpg", ".mpeg", ".ts", ".wmv", ".divx" };

        private readonly List<string> rootFolders;

        public ItemCollection(List<string> rootFolders)
        {
            this.rootFolders = rootFolders;
            RefreshData();
        }

        public List<TreeNode> MainNodes { get; private set; }
        public List<Item> ItemsList { get; private set; }
        public Item SelectedItem { get; set; }
        public TreeNode SelectedNode { get; set; }
        public List<Item> CheckedItems { get; } = new List<Item>();

        public void RefreshData()
        {
            MainNodes = new List<TreeNode>();
            ItemsList = new List<Item>();
            foreach (var root in rootFolders)
            {
                var name = Path.GetFileName(root.TrimEnd(Path.DirectorySeparatorChar));
                var node = new TreeNode(name) { Name = name };
                ScanFolder(root, node);
                MainNodes.Add(node);
            }
        }

        public void SaveItem(Item item)
        {
            item.HasChanged = false;
            Serializer.Serialization(item.MetadataLocation, item);
        }

        /// <summary>
        /// Stands in for the online metadata providers: the provider record named by the item's title, where there is one, is merged in.
        /// </summary>
        public bool AutoSearchItem(Item item)
        {
            var record = Path.Combine(ApplicationPaths.AppProvidersPath, item.Title);
            if (!File.Exists(record))
            {
                return false;
            }
            ProvidersUtil.UpdateItem(item, (Item)Serializer.Deserialization(record));
            return true;
        }

        private void ScanFolder(string folder, TreeNode parent)
        {
            foreach (var dir in Directory.GetDirectories(folder).OrderBy(d => d))
            {
                var seasons = Directory.GetDirectories(dir).Where(d => Regex.IsMatch(Path.GetFileName(d), @"^Season \d+$")).OrderBy(d => d).ToList();
                var videos = Videos(dir);
                if (seasons.Any())
                {
                    var serie = Add(new Item { Path = dir, Type = Entity.Serie }, parent);
                    foreach (var season in seasons)
                    {
                        var seasonNumber = Path.GetFileName(season).Substring("Season ".Length);
                        var seasonNode = Add(new Item { Path = season, Type = Entity.Season, SeasonNumber = seasonNumber }, serie);
                        foreach (var episode in Videos(season))
                        {
                            var number = Regex.Match(Path.GetFileName(episode), @"E(\d+)");
                            Add(new Item { Path = episode, Type = Entity.Episode, SeasonNumber = seasonNumber, EpisodeNumber = number.Success ? number.Groups[1].Value : null, Mediatype = MediaType(episode), VideoFiles = new List<string> { episode } }, seasonNode);
                        }
                    }
                }
                else if (videos.Any())
                {
                    Add(new Item { Path = dir, Type = Entity.Movie, VideoFiles = videos, Mediatype = MediaType(videos[0]) }, parent);
                }
                else
                {
                    ScanFolder(dir, Add(new Item { Path = dir, Type = Entity.Folder }, parent));
                }
            }
        }

        private TreeNode Add(Item item, TreeNode parent)
        {
            var isFile = File.Exists(item.Path);
            using (var md5 = MD5.Create())
            {
                item.Id = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(item.Path))).ToString();
            }
            item.Title = isFile ? Path.GetFileNameWithoutExtension(item.Path) : Path.GetFileName(item.Path);
            item.MetadataLocation = isFile ? item.Path + ".mve" : Path.Combine(item.Path, "metadata.mve");
            ProvidersUtil.LocalFetch(item);
            ItemsList.Add(item);
            var node = new TreeNode(item.Title) { Name = item.Title, Tag = item.Id };
            parent.Nodes.Add(node);
            return node;
        }

        private static List<string> Videos(string folder)
        {
            return Directory.GetFiles(folder).Where(f => VideoExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f).ToList();
        }

        private static string MediaType(string file)
        {
            return Path.GetExtension(file).TrimStart('.').ToLowerInvariant();
        }
    }
}
