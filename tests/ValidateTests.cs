/*
 * Checks the helper's image-count validation on both a MediaItem and a VideoMediaElement, as well
 * as the engine string lookup and the batch validation of changed items. Each message is the
 * engine text for its key followed by the item title. When both messages occur they are
 * concatenated, with the backdrop message first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MetaVideoEditorEvolved.UI.Entity;
using Xunit;

namespace MetaVideoEditorEvolved.Tests
{
    public class ValidateTests
    {
        private static List<mveEngine.ImageItem> Images(int checkedCount)
        {
            // Builds one more image than checkedCount and checks only the first checkedCount, so
            // an unchecked image is always present and must not count. For example, Images(2)
            // gives 0.jpg and 1.jpg checked and 2.jpg unchecked.
            return Enumerable.Range(0, checkedCount + 1).Select(i => new mveEngine.ImageItem { Image = i + ".jpg", Checked = i < checkedCount }).ToList();
        }

        [Theory]
        [InlineData(3, 1, true, false)]
        [InlineData(2, 2, false, true)]
        [InlineData(3, 2, true, true)]
        [InlineData(2, 1, false, false)]
        public void ValidateItemReportsTooManyCheckedBackdropsAndPosters(int backdrops, int posters, bool backdropError, bool posterError)
        {
            using (var library = new Library())
            {
                // With a limit of two backdrops, three checked exceed it. Posters allow one
                // checked, so two exceed that limit. The four rows cover backdrop only, poster
                // only, both and neither.
                mveEngine.Config.Instance.MaxBdSaved = 2;
                var alien = library.Find("Alien");
                alien.MveItem.BackdropImagePaths = Images(backdrops);
                alien.MveItem.ImagesPaths = Images(posters);
                var element = new VideoMediaElement { Id = alien.MediaId, Title = "Alien", Backdrops = Images(backdrops), Posters = Images(posters) };
                var expected = (backdropError ? library.Helper.GetString("MaxBackdropsExceeded") + "Alien" : "") + (posterError ? library.Helper.GetString("MaxPosterExceeded") + "Alien" : "");

                Assert.Equal(expected, library.Helper.ValidateItem(alien));
                Assert.Equal(expected, library.Helper.ValidateItem(element));
            }
        }

        [Fact]
        public void ValidateItemFindsNothingWithoutImagesOrEngineItem()
        {
            using (var library = new Library())
            {
                // The root has no engine item, and Alien's image lists are still unset after the
                // scan, so neither reports anything.
                Assert.Equal("", library.Helper.ValidateItem(library.Helper.RetrieveMainNodesAsMediaItems()[0]));
                Assert.Equal("", library.Helper.ValidateItem(library.Find("Alien")));
            }
        }

        [Fact]
        public void GetStringGivesTheEngineTextOrTheKey()
        {
            using (var library = new Library())
            {
                Assert.StartsWith("More than one poster", library.Helper.GetString("MaxPosterExceeded"));
                Assert.Equal("NoSuchKey", library.Helper.GetString("NoSuchKey"));
            }
        }

        [Fact]
        public void ValidateModifiedItemCollectionCachesValidItemsAndReportsTheOthers()
        {
            using (var library = new Library())
            {
                var valid = library.Find("Alien").MveItem;
                var invalid = library.Find("Metropolis").MveItem;
                valid.HasChanged = invalid.HasChanged = true;
                valid.Overview = "In space";
                invalid.ImagesPaths = new List<mveEngine.ImageItem> { new mveEngine.ImageItem { Checked = true }, new mveEngine.ImageItem { Checked = true } };

                // Only Metropolis, with two checked posters, is reported. The valid changed item
                // is cached and its flag cleared, while the invalid one stays marked as changed.
                Assert.Equal(library.Helper.GetString("MaxPosterExceeded") + "Metropolis", library.Helper.ValidateModifiedItemCollection());
                Assert.Equal("In space", library.Helper.LoadItemFromCache(valid.Id).Overview);
                Assert.False(valid.HasChanged);
                Assert.True(invalid.HasChanged);
            }
        }
    }
}
