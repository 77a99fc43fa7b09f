using System.Collections.Generic;
using Xunit;

namespace MetaVideoEditorEvolved.Tests
{
    public class ValidateTests
    {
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

                Assert.Equal(library.Helper.GetString("MaxPosterExceeded") + "Metropolis", library.Helper.ValidateModifiedItemCollection());
                Assert.Equal("In space", library.Helper.LoadItemFromCache(valid.Id).Overview);
                Assert.False(valid.HasChanged);
                Assert.True(invalid.HasChanged);
            }
        }
    }
}
