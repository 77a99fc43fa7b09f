using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using MetaVideoEditorEvolved.Entity;
using mveEngine;
using MetaVideoEditorEvolved.UI.Entity;

namespace MetaVideoEditorEvolved.Helper
{
    /// <summary>
    /// Contract between the view models and the engine kernel for loading, caching, validating,
    /// saving and resetting movie metadata, and for fetching and playing trailers.
    /// </summary>
    public interface IKernelHelper
    {
        /// <summary>
        /// Refreshes the entire Data 
        /// </summary>
        void RefreshData();
        
        /// <summary>
        /// 
        /// Attempts data retrieval from Engine and populates
        /// those values into a MediaItem
        /// </summary>

        List<MediaItem> RetrieveMainNodesAsMediaItems();


        /// <summary>
        /// Clears the list of items marked as modified.
        /// After they are validated and assuming they are valid, they will
        /// be saved to the disk cache.
        /// </summary>
        string ValidateModifiedItemCollection();


        /// <summary>
        /// Used to save one item to the disk cache based on
        /// the contents of this new item
        /// </summary>
        string ValidateItem(MediaItem itemToValidate);


        /// <summary>
        /// Used to save one item to the disk cache based on
        /// the contents of this new item
        /// </summary>
        string ValidateItem(VideoMediaElement itemToValidate);

        /// <summary>
        /// Updates the static Current_Item property with the
        /// passed in merged MediaItem.  This should take user 
        /// selected options and merge them with the original item.
        /// </summary>
        void SetSelectedItem(MediaItem selectedItem);        
        
        /// <summary>
        /// Clears the local cache of any items previously fetched.
        /// (Usually called before a new refresh occurs)
        /// </summary>
        void ClearCache();

        /// <summary>
        /// Returns an item from the plugin refreshed
        /// with New Data
        /// </summary>
        Item AutoSearchMediaItem(MediaItem itemToSearch);


        /// <summary>
        /// Same as the MediaItem overload, but for the editor's video element; both return the
        /// engine's Item type rather than the editor type.
        /// </summary>
        Item AutoSearchMediaItem(VideoMediaElement itemToSearch);

        /// <summary>
        /// Returns a string from the kernel based on the
        /// passed key
        /// </summary>
        string GetString(string key);

        /// <summary>
        /// Each save overload has a matching ValidateItem overload, so the same two item types can
        /// be both saved and validated.
        /// </summary>
        void SaveItem(MediaItem item);
        void SaveItem(VideoMediaElement item);

        void ClearCheckedItems();

        void ReloadItemCollection();

        /// <summary>
        /// Loads an item stored in local cache into the
        /// selectedVideo property.  Assumes that the cache has 
        /// already been cleared and that the kernel has applied
        /// data from the meta plugin.
        /// </summary>
        /// <param name="id">The id of the item to load from cache.</param>
        Item LoadItemFromCache(String id);

        /// <summary>
        /// Takes the local item first and the fetched plugin item second; swapping the arguments
        /// reverses which item gets updated.
        /// </summary>
        void UpdateLocalItemWithOptionsFromPlugin(Item localItem, Item fetchedItem);


        /// <summary>
        /// Argument order is the item being filled first and the cached source second.
        /// </summary>
        void CopyDataFromCache(Item newItem, Item itemFromCache);


        /// <summary>
        /// Loads kernel information from the source database.
        /// Calling this only refreshes kernel data and doesn't attempt to
        /// retrieve or merge in metadata information from the cache.
        /// </summary>
        void InitKernel();

        /// <summary>
        /// Number of items currently known to the kernel.
        /// </summary>
        int ItemCount();
        void LoadLocalDataAndSaveToCache(Item item);

        /// <summary>
        /// Returns a string for the downloaded trailer, which can be passed to PlayTrailer.
        /// </summary>
        string DownloadTrailer(TrailerMediaItem trailerFile, VideoMediaElement item);
        void PlayTrailer(string trailer);
        /// <summary>
        /// Like DownloadTrailer, but the result is also converted to the requested VideoType.
        /// </summary>
        string DownloadAndConvertTrailer(TrailerMediaItem trailerFile, VideoMediaElement item, VideoType format);
        System.Collections.ObjectModel.Collection<string> ExtractAvailableMediaTypes();
        /// <summary>
        /// Returns an Item, so callers should use the returned value after clearing.
        /// </summary>
        Item ClearMetadata(Item mediaItem);
        void SyncItemToEngine(Item newItem);
    }
}
