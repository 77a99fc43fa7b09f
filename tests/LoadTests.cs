/*
 * Checks that the helper turns the scanned library folder into the MediaItem tree and keeps that
 * tree in step with the engine. The tests cover the tree's shape and kinds, rescans after files
 * appear on disk, selection, the media type list and clearing the checked items. Each test builds
 * its own Library, which sets the shared engine config and kernel, and disposing it deletes the
 * folder.
 */
using System.IO;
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
                // The root folder has a tree node but no engine item, so it comes back as a
                // FolderMediaItem with a null MveItem.
                var root = Assert.IsType<FolderMediaItem>(Assert.Single(library.Helper.RetrieveMainNodesAsMediaItems()));
                Assert.Null(root.MveItem);
                Assert.Equal(new[] { "Alien", "Classics", "Lost" }, root.Childs.Select(child => child.Name));
                Assert.IsType<MovieMediaItem>(root.Childs[0]);
                var folder = Assert.IsType<FolderMediaItem>(root.Childs[1]);
                Assert.IsType<MovieMediaItem>(Assert.Single(folder.Childs));
                var season = Assert.IsType<SeasonMediaItem>(Assert.Single(Assert.IsType<SerieMediaItem>(root.Childs[2]).Childs));
                var episode = Assert.IsType<EpisodeMediaItem>(Assert.Single(season.Childs));
                Assert.Equal("Lost S01E02", episode.Name);
                // The numbers come from the names: "Season 1" gives "1", and the E(\d+) match in
                // "Lost S01E02" gives "02", with its leading zero kept.
                Assert.Equal("02", episode.MveItem.EpisodeNumber);
                Assert.Equal(episode.MediaId.ToString(), episode.MveItem.Id);
                // The scan makes six engine items: Alien, Classics, Metropolis, Lost, Season 1 and
                // the episode. The root is not counted.
                Assert.Equal(6, library.Helper.ItemCount());
            }
        }

        [Fact]
        public void RefreshDataAndReloadItemCollectionSeeAFolderAddedOnDisk()
        {
            using (var library = new Library())
            {
                library.AddVideo("Brazil", "Brazil.avi");
                library.Helper.RefreshData();
                Assert.IsType<MovieMediaItem>(library.Find("Brazil"));

                library.AddVideo("Casablanca", "Casablanca.avi");
                library.Helper.ReloadItemCollection();
                Assert.IsType<MovieMediaItem>(library.Find("Casablanca"));
                // Two folders added on disk make eight items, one seen through each reload path.
                Assert.Equal(8, library.Helper.ItemCount());
            }
        }

        [Fact]
        public void SetSelectedItemSelectsTheEngineItemAndNodeAndNullChangesNothing()
        {
            using (var library = new Library())
            {
                var serie = library.Find("Lost");
                library.Helper.SetSelectedItem(serie);
                // A null selection is expected to leave the previous one, the series, in place.
                library.Helper.SetSelectedItem(null);

                var collection = mveEngine.Kernel.Instance.ItemCollection;
                Assert.Same(serie.MveItem, collection.SelectedItem);
                Assert.Equal(serie.MveItem.Id, collection.SelectedNode.Tag);
                Assert.Equal("Lost", collection.SelectedNode.Name);
                Assert.Equal("Season 1", collection.SelectedNode.Nodes[0].Name);
            }
        }

        [Fact]
        public void ExtractAvailableMediaTypesGivesEachTypeOnce()
        {
            using (var library = new Library())
            {
                library.AddVideo("Brazil", "Brazil.avi");
                library.Helper.RefreshData();

                // The types come in order of first appearance in the scan. Alien and Brazil give
                // avi only once, Classics has no media type and gives null, then come Metropolis's
                // mkv and the episode's mp4.
                Assert.Equal(new[] { "avi", null, "mkv", "mp4" }, library.Helper.ExtractAvailableMediaTypes());
            }
        }

        [Fact]
        public void ClearCheckedItemsEmptiesTheCheckedItems()
        {
            using (var library = new Library())
            {
                mveEngine.Kernel.Instance.ItemCollection.CheckedItems.Add(library.Find("Alien").MveItem);
                library.Helper.ClearCheckedItems();

                Assert.Empty(mveEngine.Kernel.Instance.ItemCollection.CheckedItems);
            }
        }
    }
}
