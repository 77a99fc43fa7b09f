using System.Linq;
using MetaVideoEditorEvolved.Entity;
using Xunit;

namespace MetaVideoEditorEvolved.Tests
{
    public class LoadTests
    {
        [Fact]
        public void InitKernelLoadsTheLibraryAsMediaItems()
        {
            using (var library = new Library())
            {
                var root = Assert.IsType<FolderMediaItem>(Assert.Single(library.Helper.RetrieveMainNodesAsMediaItems()));
                Assert.Null(root.MveItem);
                Assert.Equal(new[] { "Alien", "Classics", "Lost" }, root.Childs.Select(child => child.Name));
                Assert.IsType<MovieMediaItem>(root.Childs[0]);
                var folder = Assert.IsType<FolderMediaItem>(root.Childs[1]);
                Assert.IsType<MovieMediaItem>(Assert.Single(folder.Childs));
                var season = Assert.IsType<SeasonMediaItem>(Assert.Single(Assert.IsType<SerieMediaItem>(root.Childs[2]).Childs));
                var episode = Assert.IsType<EpisodeMediaItem>(Assert.Single(season.Childs));
                Assert.Equal("Lost S01E02", episode.Name);
                Assert.Equal("02", episode.MveItem.EpisodeNumber);
                Assert.Equal(episode.MediaId.ToString(), episode.MveItem.Id);
                Assert.Equal(6, library.Helper.ItemCount());
            }
        }
    }
}
