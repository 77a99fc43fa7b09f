/*
 * Checks the helper's metadata operations against the engine items of a fresh Library: provider
 * auto-search, saving with a rescan, the disk cache, merging fetched data, copying and syncing,
 * and clearing metadata. xUnit makes a new instance for each test, so each test gets its own
 * library folder, which Dispose removes. Several operations are called both with a MediaItem and
 * with a VideoMediaElement, and the test expects the same engine item to be affected either way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using MetaVideoEditorEvolved.UI.Entity;
using Xunit;

namespace MetaVideoEditorEvolved.Tests
{
    public class MetadataTests : IDisposable
    {
        private readonly Library library = new Library();

        private mveEngine.Item Engine(string name)
        {
            return library.Find(name).MveItem;
        }

        private VideoMediaElement Element(string name)
        {
            // Only the id and the title are set, so the engine item can be reached through the id
            // alone.
            return new VideoMediaElement { Id = library.Find(name).MediaId, Title = name };
        }

        [Fact]
        public void AutoSearchMergesTheProviderRecordForTheTitle()
        {
            // Provider records live under the per-user application data folder, not under the
            // library folder. The finally block deletes them so that no other test finds a record.
            var records = new[] { "Alien", "Metropolis" }.Select(title => Path.Combine(mveEngine.ApplicationPaths.AppProvidersPath, title)).ToList();
            // The merge must not take over the record's Id "other". The record's null fields and
            // its empty TrailerFiles collection are skipped as well.
            records.ForEach(record => mveEngine.Serializer.Serialization(record, new mveEngine.Item { Id = "other", Overview = "Found", Genres = new List<string> { "Sci-Fi" } }));
            try
            {
                var alien = library.Helper.AutoSearchMediaItem(library.Find("Alien"));
                var metropolis = library.Helper.AutoSearchMediaItem(Element("Metropolis"));

                foreach (var item in new[] { alien, metropolis })
                {
                    Assert.Equal("Found", item.Overview);
                    Assert.Equal(new[] { "Sci-Fi" }, item.Genres);
                    Assert.True(item.HasChanged);
                }
                Assert.Same(Engine("Alien"), alien);
                // The id stays the item's own rather than the record's "other".
                Assert.Equal(library.Find("Metropolis").MediaId.ToString(), metropolis.Id);
            }
            finally
            {
                records.ForEach(File.Delete);
            }
        }

        [Fact]
        public void AutoSearchWithoutARecordLeavesTheItem()
        {
            Engine("Metropolis").HasChanged = true;

            Assert.Null(library.Helper.AutoSearchMediaItem(library.Find("Alien")).Overview);
            var metropolis = library.Helper.AutoSearchMediaItem(Element("Metropolis"));
            Assert.Null(metropolis.Overview);
            // HasChanged was set to true above, yet it is expected to be false after a search that
            // finds no record.
            Assert.False(metropolis.HasChanged);
        }

        [Fact]
        public void SavedItemsAreThereAgainAfterARescan()
        {
            var ids = new[] { Engine("Alien").Id, Engine("Metropolis").Id };
            Engine("Alien").Title = "Alien (1979)";
            Engine("Metropolis").Title = "Metropolis (1927)";
            library.Helper.SaveItem(library.Find("Alien"));
            library.Helper.SaveItem(Element("Metropolis"));
            library.Helper.ReloadItemCollection();

            // Ids are an MD5 hash of the path, so they match across the rescan. The scan reads
            // each saved metadata file back and clears HasChanged, which gives the saved titles
            // followed by False.
            var titles = ids.Select(id => mveEngine.Kernel.Instance.ItemCollection.ItemsList.Single(item => item.Id == id)).Select(item => item.Title + item.HasChanged);
            Assert.Equal(new[] { "Alien (1979)False", "Metropolis (1927)False" }, titles);
        }

        [Fact]
        public void TheDiskCacheGivesTheItemBackAndIsCleared()
        {
            var cachedPoster = Path.Combine(mveEngine.ApplicationPaths.AppCachePath, "alien-poster.jpg");
            File.WriteAllText(cachedPoster, "image");
            var alien = Engine("Alien");
            alien.Overview = "In space";
            // Only the image's file name counts, so the cached copy named alien-poster.jpg is
            // expected to be deleted when the item is cached.
            alien.PrimaryImage = new mveEngine.ImageItem { Image = "/images/alien-poster.jpg" };

            library.Helper.LoadLocalDataAndSaveToCache(alien);
            Assert.False(File.Exists(cachedPoster));
            var cached = library.Helper.LoadItemFromCache(alien.Id);
            Assert.Equal(new[] { alien.Title, "In space" }, new[] { cached.Title, cached.Overview });

            library.Helper.ClearCache();
            Assert.Empty(Directory.GetFiles(mveEngine.ApplicationPaths.AppCachePath));
        }

        [Fact]
        public void MergeCopyAndSyncFillTheRightItem()
        {
            var alien = Engine("Alien");
            var alienPath = alien.Path;
            library.Helper.UpdateLocalItemWithOptionsFromPlugin(alien, new mveEngine.Item { Id = "fetched", Path = "/elsewhere", Overview = "Fetched", Year = "1979" });
            // Id and Path stay the local ones even though the fetched item sets them. Overview and
            // Year are taken, and Title stays Alien because the fetched Title is null.
            Assert.Equal(new[] { library.Find("Alien").MediaId.ToString(), alienPath, "Fetched", "1979", "Alien" }, new[] { alien.Id, alien.Path, alien.Overview, alien.Year, alien.Title });
            Assert.True(alien.HasChanged);

            var copy = new mveEngine.Item { Id = alien.Id };
            library.Helper.CopyDataFromCache(copy, alien);
            // Unlike the merge, the copy takes Path along with the other fields.
            Assert.Equal(new[] { alienPath, "Fetched", "Alien" }, new[] { copy.Path, copy.Overview, copy.Title });

            copy.Overview = "Edited";
            // The copy is a separate object with the same id; Engine looks the item up again
            // through the library to see the change.
            library.Helper.SyncItemToEngine(copy);
            Assert.Equal("Edited", Engine("Alien").Overview);
        }

        [Fact]
        public void ClearMetadataKeepsIdentityImagesAndLocalTrailersOnly()
        {
            var episode = Engine("Lost S01E02");
            episode.Overview = "Pilot";
            episode.Genres = new List<string> { "Drama" };
            episode.PrimaryImage = new mveEngine.ImageItem { Image = "poster.jpg" };
            episode.TrailerFiles = new ObservableCollection<string> { "http://example.org/lost.mov", "/trailers/lost.mov" };

            var cleared = library.Helper.ClearMetadata(episode);

            // Identity and numbering survive. OriginalTitle, which the scan leaves unset, is
            // expected to be filled with the title.
            Assert.Equal(new[] { episode.Id, episode.Path, episode.MetadataLocation, "1", "02", "Lost S01E02", "Lost S01E02" }, new[] { cleared.Id, cleared.Path, cleared.MetadataLocation, cleared.SeasonNumber, cleared.EpisodeNumber, cleared.Title, cleared.OriginalTitle });
            Assert.Same(episode.PrimaryImage, cleared.PrimaryImage);
            // Of the two trailers only the local path is kept, and the web address is dropped.
            Assert.Equal(new[] { "/trailers/lost.mov" }, cleared.TrailerFiles);
            Assert.Null(cleared.Overview);
            Assert.Null(cleared.Genres);
            Assert.True(cleared.HasChanged);
        }

        public void Dispose()
        {
            library.Dispose();
        }
    }
}
