using System;
using System.Collections.Generic;

namespace MetaVideoEditorEvolved.UI.Entity
{
    /// <summary>
    /// The editor's element for one video; Id is the engine item's id.
    /// </summary>
    public class VideoMediaElement
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public List<mveEngine.ImageItem> Posters { get; set; } = new List<mveEngine.ImageItem>();

        public List<mveEngine.ImageItem> Backdrops { get; set; } = new List<mveEngine.ImageItem>();
    }
}
