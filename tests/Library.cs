using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MetaVideoEditorEvolved.Entity;
using MetaVideoEditorEvolved.Helper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MetaVideoEditorEvolved.Tests
{
    /// <summary>
    /// A library folder made for one test (a movie, a folder holding a movie, a series with a season and an
    /// episode), loaded through KernelHelper as the editor loads it.
    /// </summary>
    public class Library : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "library-" + Guid.NewGuid().ToString("N"));
        public readonly IKernelHelper Helper = new KernelHelper();

        public Library()
        {
            AddVideo("Alien", "Alien.avi");
            AddVideo("Classics", "Metropolis", "Metropolis.mkv");
            AddVideo("Lost", "Season 1", "Lost S01E02.mp4");
            mveEngine.Config.Instance.RootFolders = new List<string> { Root };
            Helper.InitKernel();
        }

        public void AddVideo(params string[] path)
        {
            var file = Path.Combine(new[] { Root }.Concat(path).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "video");
        }

        public MediaItem Find(string name)
        {
            return Helper.RetrieveMainNodesAsMediaItems().SelectMany(media => media.AsEnumerable()).First(media => media.Name == name);
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
