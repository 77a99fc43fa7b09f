using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MetaVideoEditorEvolved.Entity
{
    /// <summary>
    /// A node of the library tree as the editor shows it, over the engine's item where it has one.
    /// </summary>
    public abstract class MediaItem
    {
        public Guid MediaId { get; set; }

        public mveEngine.Item MveItem { get; set; }

        public string Name { get; set; }

        public List<MediaItem> Childs { get; } = new List<MediaItem>();

        /// <summary>
        /// Builds the engine's tree node for this item and its children; grouping folders carry no tag.
        /// </summary>
        public TreeNode ToTreeNode()
        {
            var node = new TreeNode(Name) { Name = Name, Tag = MveItem == null ? null : MediaId.ToString() };
            node.Nodes.AddRange(Childs.Select(child => child.ToTreeNode()).ToArray());
            return node;
        }

        /// <summary>
        /// The item followed by all its descendants.
        /// </summary>
        public IEnumerable<MediaItem> AsEnumerable()
        {
            return new[] { this }.Concat(Childs.SelectMany(child => child.AsEnumerable()));
        }
    }

    public class MovieMediaItem : MediaItem
    {
    }

    public class SerieMediaItem : MediaItem
    {
    }

    public class SeasonMediaItem : MediaItem
    {
    }

    public class EpisodeMediaItem : MediaItem
    {
    }

    public class FolderMediaItem : MediaItem
    {
    }
}
