/*
 * Connects the editor to the mveEngine kernel singleton. It turns the kernel's TreeNode hierarchy
 * into MediaItem trees, validates changed items against backdrop and poster limits, and forwards
 * save, search, refresh and reload calls. Two kernels are used: mveEngine.Kernel.Instance and
 * KernelSessionManager.SessionInstance.RealKernel. Several methods look an item up by Id in the
 * session kernel's ItemsList and overwrite its fields through CopyDataFromCache, which is what
 * SyncItemToEngine does. Item cache files are named by item Id under AppCachePath;
 * ValidateModifiedItemCollection and LoadLocalDataAndSaveToCache write them, LoadItemFromCache
 * reads them and ClearCache deletes them. Trailer downloads go to the configured trailer folder,
 * can start VLC to transcode, and then replace the matching trailer path on the session kernel's
 * item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MetaVideoEditorEvolved.Entity;
using MetaVideoEditorEvolved.UI;
using MetaVideoEditorEvolved.UI.Entity;
using Serializer = mveEngine.Serializer;

namespace MetaVideoEditorEvolved.Helper
{
    /// <summary>
    /// Bridge between the editor and the media engine kernel
    /// </summary>
    public class KernelHelper : IKernelHelper
    {
        #region Members

        /// <summary>
        /// Gets the main nodes of the item collection as media items.
        /// </summary>
        /// <returns></returns>
        public List<MediaItem> RetrieveMainNodesAsMediaItems()
        {
			// The list holds one entry per main node only, because CreateItem recurses into each
			// node's children and hangs them under Childs.
			var mediaItems = new List<MediaItem>();
            
            foreach (var node in mveEngine.Kernel.Instance.ItemCollection.MainNodes)
			{
				mediaItems.Add(CreateItem(node));
			}

            return mediaItems;
        }

        /// <summary>
        /// Validates the modified item collection.
        /// </summary>
        /// <returns></returns>
        public string ValidateModifiedItemCollection()
        {
            StringBuilder errors = new StringBuilder();

            // Each root is expanded through its AsEnumerable sequence and then filtered. Folder
            // nodes without a tag have a null MveItem and are skipped, as are items whose
            // HasChanged is false.
            foreach (var mediaItem in RetrieveMainNodesAsMediaItems().SelectMany(media => media.AsEnumerable()).Where(media => media.MveItem != null && media.MveItem.HasChanged))
            {
                var itemErrors = ValidateItem(mediaItem);
                // Messages from all items are appended back to back with no separator, so an empty
                // result means every changed item passed.
                errors.Append(itemErrors);

                // A valid item is written to the disk cache, where LoadItemFromCache reads it, and
                // is no longer marked; an invalid one stays marked.
                if (itemErrors.Length == 0)
                {
                    Serializer.Serialization(Path.Combine(mveEngine.ApplicationPaths.AppCachePath, mediaItem.MveItem.Id), mediaItem.MveItem);
                    mediaItem.MveItem.HasChanged = false;
                }
            }

            return errors.ToString();
        }

        /// <summary>
        /// Validates the item.
        /// </summary>
        /// <param name="itemToValidate">The item to validate.</param>
        /// <returns></returns>
        public string ValidateItem(VideoMediaElement itemToValidate)
        {
            // Create a string builder for appending error messages
            StringBuilder errors = new StringBuilder();

            // Only checked backdrops count toward the limit. With MaxBdSaved at 3, three checked
            // backdrops pass and four add the message, which is the localized text followed
            // directly by the title.
            if (itemToValidate.Backdrops.Any())
            {
                var currentItemValidateBackdrops = itemToValidate.Backdrops.Where(backdrop => backdrop.Checked);
                if (currentItemValidateBackdrops.Count() > mveEngine.Config.Instance.MaxBdSaved)
                {
                    errors.Append(GetString("MaxBackdropsExceeded") + itemToValidate.Title);
                }
            }

            if (itemToValidate.Posters.Any())
            {
                var currentItemValidatePosters = itemToValidate.Posters.Where(images => images.Checked);
                // At most one checked poster is allowed; zero checked posters pass, and two or
                // more add the message.
                if (currentItemValidatePosters.Count() > 1)
                {
                    errors.Append(GetString("MaxPosterExceeded") + itemToValidate.Title);
                }
            }

            return errors.ToString();
        }

        /// <summary>
        /// Validates the item.
        /// </summary>
        /// <param name="itemToValidate">The item to validate.</param>
        /// <returns></returns>
        public string ValidateItem(MediaItem itemToValidate)
        {
            // Nodes with no engine item, such as untagged folders, have nothing to check and yield
            // no error. Null image lists are skipped below for the same reason.
            if (itemToValidate.MveItem == null)
            {
                return string.Empty;
            }

            // Create a string builder for appending error messages
            StringBuilder errors = new StringBuilder();

            if (itemToValidate.MveItem.BackdropImagePaths != null && itemToValidate.MveItem.BackdropImagePaths.Any())
            {
                var currentItemValidateBackdrops = itemToValidate.MveItem.BackdropImagePaths.Where(backdrop => backdrop.Checked);
                if (currentItemValidateBackdrops.Count() > mveEngine.Config.Instance.MaxBdSaved)
                {
                    errors.Append(GetString("MaxBackdropsExceeded") + itemToValidate.MveItem.Title);
                }
            }

            if (itemToValidate.MveItem.ImagesPaths != null && itemToValidate.MveItem.ImagesPaths.Any())
            {
                var currentItemValidatePosters = itemToValidate.MveItem.ImagesPaths.Where(images => images.Checked);
                if (currentItemValidatePosters.Count() > 1)
                {
                    errors.Append(GetString("MaxPosterExceeded") + itemToValidate.MveItem.Title);
                }
            }

            return errors.ToString();
        }

        /// <summary>
        /// Set as selected item the item passed
        /// </summary>
        /// <param name="selectedItem"></param>
        public void SetSelectedItem(MediaItem selectedItem)
        {
            // A null selection is ignored, leaving the previous selection in place. Otherwise both
            // the selected item and the selected node are replaced together.
            if (selectedItem != null)
            {
                mveEngine.Kernel.Instance.ItemCollection.SelectedItem = selectedItem.MveItem;
                mveEngine.Kernel.Instance.ItemCollection.SelectedNode = selectedItem.ToTreeNode();
            }
        }

        /// <summary>
        /// Clear the image cache in disk.
        /// </summary>
        public void ClearCache()
        {
            // Only files directly inside the cache folder are deleted; subfolders are not touched.
            // The item cache files named by Id live here too, so they are removed as well. If the
            // folder does not exist, GetFiles throws DirectoryNotFoundException.
            DirectoryInfo currentDir = new DirectoryInfo(mveEngine.ApplicationPaths.AppCachePath);
            foreach (FileInfo file in currentDir.GetFiles())
            {
                // A file that cannot be deleted, for example one in use, is skipped silently so
                // the rest are still removed.
                try
                {
                    File.Delete(file.FullName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Autosearches the media item.
        /// </summary>
        /// <param name="itemToSearch">The item to search.</param>
        /// <returns></returns>
        public mveEngine.Item AutoSearchMediaItem(MediaItem itemToSearch)
        {
            // The search result is discarded here. The item is looked up again by its MediaId, and
            // First throws InvalidOperationException if no item has that Id.
            mveEngine.Kernel.Instance.ItemCollection.AutoSearchItem(itemToSearch.MveItem);
            return mveEngine.Kernel.Instance.ItemCollection.ItemsList.Where(item => item.Id == itemToSearch.MediaId.ToString()).First();
        }

        public mveEngine.Item AutoSearchMediaItem(VideoMediaElement itemToSearch)
        {
            // The item to search comes from the session kernel, while the search and the lookup
            // after it run on Kernel.Instance. The boolean search result then becomes the
            // HasChanged flag of the returned item.
            var item = UI.KernelSessionManager.SessionInstance.RealKernel.ItemCollection.ItemsList.First(i => i.Id == itemToSearch.Id.ToString());
            var result = mveEngine.Kernel.Instance.ItemCollection.AutoSearchItem(item);

            var updateItem = mveEngine.Kernel.Instance.ItemCollection.ItemsList.Where(i => i.Id == itemToSearch.Id.ToString()).First();
            updateItem.HasChanged = result;
            return updateItem;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a media item from a tree node.
        /// </summary>
        /// <param name="element">The tree node.</param>
        /// <returns></returns>
        private MediaItem CreateItem(TreeNode element)
        {
            MediaItem mediaItem = null;
            // The node's Tag carries the engine item's Id as a string. A node without one becomes
            // a bare FolderMediaItem with no MediaId and no MveItem, which the validation and
            // media-type code then skip.
            var guidStr = element.Tag as string;
            if (!string.IsNullOrEmpty(guidStr))
            {                
                var mveItemFound = mveEngine.Kernel.Instance.ItemCollection.ItemsList.Where(mveItem => mveItem.Id == guidStr).FirstOrDefault();

                // tipo dependendo do mve item
                switch (mveItemFound.Type)
                {
                    case mveEngine.Entity.Movie:
                        mediaItem = new MovieMediaItem();
                        break;
                    case mveEngine.Entity.Serie:
                        mediaItem = new SerieMediaItem();
                        break;
                    case mveEngine.Entity.Season:
                        mediaItem = new SeasonMediaItem();
                        break;
                    case mveEngine.Entity.Episode:
                        mediaItem = new EpisodeMediaItem();
                        break;
                    case mveEngine.Entity.Folder:
                        mediaItem = new FolderMediaItem();
                        break;
                    default:
                        break;
                }
                // The tag text must be in a Guid format, otherwise the Guid constructor throws
                // FormatException.
                mediaItem.MediaId = new Guid(guidStr);
                mediaItem.MveItem = mveItemFound;
            }
            else
            {
                mediaItem = new FolderMediaItem();
            }

            mediaItem.Name = element.Name;
            // Recursion follows the tree's depth, so every descendant node gets its own MediaItem
            // in the same shape.
            foreach (TreeNode childItem in element.Nodes)
            {
                mediaItem.Childs.Add(CreateItem(childItem));
            }
            return mediaItem;
        }
        #endregion

        #region IKernelHelper Members


        /// <summary>
        /// Gets the string for desired key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public string GetString(string key)
        {
            // Localized text comes from the kernel; the validation messages are built from these
            // strings.
            return mveEngine.Kernel.Instance.GetString(key);
        }

        public void SaveItem(MediaItem item)
        {
            // Saves the engine item the MediaItem already holds, which is null for untagged folder
            // nodes.
            mveEngine.Kernel.Instance.ItemCollection.SaveItem(item.MveItem);
        }

        public void SaveItem(VideoMediaElement item)
        {
            // The item is resolved by Id in the session kernel and then handed to
            // Kernel.Instance's collection to save; First throws if the Id is absent.
            var cacheItem = UI.KernelSessionManager.SessionInstance.RealKernel.ItemCollection.ItemsList.First(i => i.Id == item.Id.ToString());
            mveEngine.Kernel.Instance.ItemCollection.SaveItem(cacheItem);
        }

        public void ClearCheckedItems()
        {
            mveEngine.Kernel.Instance.ItemCollection.CheckedItems.Clear();
        }

        public void ReloadItemCollection()
        {
            // The whole collection is rebuilt from the configured root folders. MediaItem trees
            // built earlier still point at Item objects of the replaced collection, so they must
            // be retrieved again.
            mveEngine.Kernel.Instance.ItemCollection = new mveEngine.ItemCollection(mveEngine.Config.Instance.RootFolders);
        }

        public void RefreshData()
        {
            mveEngine.Kernel.Instance.ItemCollection.RefreshData();
        }

        public mveEngine.Item LoadItemFromCache(string id)
        {
            // Reads the file written under the item's Id; the cast throws InvalidCastException if
            // the file holds another type.
            return (mveEngine.Item)Serializer.Deserialization(Path.Combine(mveEngine.ApplicationPaths.AppCachePath, id));
        }

        public void UpdateLocalItemWithOptionsFromPlugin(mveEngine.Item localItem, mveEngine.Item fetchedItem)
        {
            mveEngine.ProvidersUtil.UpdateItem(localItem, fetchedItem);
        }


        public void InitKernel()
        {
            mveEngine.Kernel.Init();
        }


        public int ItemCount()
        {
            // Counts every item in ItemsList, not only the main nodes.
            return mveEngine.Kernel.Instance.ItemCollection.ItemsList.Count;
        }


        public void LoadLocalDataAndSaveToCache(mveEngine.Item item)
        {
            // A null item is ignored. Otherwise local metadata is fetched first, the cached copies
            // of the primary poster and backdrop images are dropped, and only then is the item
            // serialized under its Id.
            if (item != null)
            {
                mveEngine.ProvidersUtil.LocalFetch(item);

                if (item.PrimaryImage != null && !String.IsNullOrEmpty(item.PrimaryImage.Image))
                {
                    mveEngine.ImageUtil.DeleteLocalCacheImage(item.PrimaryImage.Image);
                }

                if (item.PrimaryBackdrop != null && !String.IsNullOrEmpty(item.PrimaryBackdrop.Image))
                {
                    mveEngine.ImageUtil.DeleteLocalCacheImage(item.PrimaryBackdrop.Image);
                }
                
                var cacheFile = Path.Combine(mveEngine.ApplicationPaths.AppCachePath, item.Id);
                mveEngine.Serializer.Serialization(cacheFile, item);
            }
        }

        public void PlayTrailer(string trailer)
        {
            // Nothing happens if the configured VLC executable is missing. The trailer is quoted
            // so a path with spaces reaches VLC as one argument, and the process is started
            // without waiting for it.
            if (System.IO.File.Exists(mveEngine.Config.Instance.VlcPath))
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.FileName = mveEngine.Config.Instance.VlcPath;
                startInfo.Arguments = "\"" + trailer + "\"";
                System.Diagnostics.Process newProcess = new System.Diagnostics.Process();
                newProcess.StartInfo = startInfo;
                newProcess.Start();
            }
        }

        private string DownloadAndConvertTrailerFile(TrailerMediaItem trailerFile, VideoMediaElement item, bool convert, VideoType format)
        {
            // Downloads the trailer into TrailerPath, optionally starts VLC to transcode it, and
            // then swaps the trailer's remote path for the local one on the session kernel's item.
            // The new local path is returned.
            mveEngine.Logger.LoggerInstance.ReportVerbose("Start downloading trailer " + trailerFile.FilePath);
            try
            {                
                if (!System.IO.Directory.Exists(mveEngine.Config.Instance.TrailerPath))
                {
                    System.IO.Directory.CreateDirectory(mveEngine.Config.Instance.TrailerPath);
                }

                // The local name is the last segment of the source path, so two trailers with the
                // same file name land on the same file, and the second download replaces the
                // first.
                var fileName = System.IO.Path.GetFileName(trailerFile.FilePath);
                var fullFilePath = Path.Combine(mveEngine.Config.Instance.TrailerPath, fileName);

                using (var webClient = new System.Net.WebClient())
                {
                    webClient.DownloadFile(trailerFile.FilePath, fullFilePath);
                }

                mveEngine.Logger.LoggerInstance.ReportVerbose("Trailer " + trailerFile.FilePath + " downloaded successfully");

                if (convert)
                {
                    var convertedFilePath = string.Empty;                                        

                    var process = new System.Diagnostics.Process();
                    process.StartInfo.CreateNoWindow = false;
                    process.StartInfo.UseShellExecute = true;
                    // The working directory is the VLC path with its file name removed, e.g.
                    // C:\Tools\VLC\vlc.exe becomes C:\Tools\VLC\.
                    process.StartInfo.WorkingDirectory = mveEngine.Config.Instance.VlcPath.Replace(System.IO.Path.GetFileName(mveEngine.Config.Instance.VlcPath), string.Empty);
                    process.StartInfo.FileName = mveEngine.Config.Instance.VlcPath;

                    if (format == VideoType.Mpg)
                    {
                        // The extension text is replaced in the path, e.g. trailer.mov becomes
                        // trailer.mpg, and VLC writes an MPEG program stream there, then quits.
                        convertedFilePath = fullFilePath.Replace(System.IO.Path.GetExtension(fullFilePath), ".mpg");
                        process.StartInfo.Arguments = "\"" + fullFilePath + "\" --sout=#transcode{vcodec=mp2v,vb=4096,acodec=mp2a,ab=192,scale=1,channels=2,deinterlace,audio-sync}:standard{access=file,dst=\"" + convertedFilePath + "\",mux=ps} vlc://quit";                        
                    }

                    if (format == VideoType.Ts)
                    {
                        // The same scheme with an H.264/MP3 transport stream, e.g. trailer.mov
                        // becomes trailer.ts.
                        convertedFilePath = fullFilePath.Replace(System.IO.Path.GetExtension(fullFilePath), ".ts");
                        process.StartInfo.Arguments = "\"" + fullFilePath + "\" --sout=#transcode{vcodec=h264,acodec=mp3}:standard{access=file,dst=\"" + convertedFilePath + "\",mux=ts} vlc://quit";                        
                    }

                    // VLC runs without being awaited, so the converted path that is returned and
                    // stored may point to a file that is still being written.
                    process.Start();
                    fullFilePath = convertedFilePath;                                        
                }

                // sync the changes
                var newItem = UI.KernelSessionManager.SessionInstance.RealKernel.ItemCollection.ItemsList.First(i => i.Id == item.Id.ToString());

                // update just the trailer                
                for (int i = 0; i < newItem.TrailerFiles.Count; i++)
                {
                    // Only the first entry equal to the source path is replaced. If none matches,
                    // the list is unchanged but the item is still synced below.
                    if (newItem.TrailerFiles[i] == trailerFile.FilePath)
                    {
                        newItem.TrailerFiles[i] = fullFilePath;
                        break;
                    }
                }

                // Copies the updated fields onto the session kernel's item with the same Id.
                SyncItemToEngine(newItem);
                return fullFilePath;
            }
            catch (Exception e)
            {
                mveEngine.Logger.LoggerInstance.ReportException("Error downloading " + trailerFile.FilePath, e);
                // The failure is logged and rethrown unchanged, so callers still receive the
                // original exception.
                throw;
            }
        }

        public void CopyDataFromCache(mveEngine.Item newItem, mveEngine.Item itemFromCache)
        {
            // Every listed field is copied, but Id is not, so the target keeps its identity.
            // Reference-typed fields such as TrailerFiles end up shared by both items rather than
            // duplicated.
            newItem.Actors = itemFromCache.Actors;
            newItem.AspectRatio = itemFromCache.AspectRatio;
            newItem.BackdropImagePaths = itemFromCache.BackdropImagePaths;
            newItem.BannersPaths = itemFromCache.BannersPaths;
            newItem.Countries = itemFromCache.Countries;
            newItem.Crew = itemFromCache.Crew;
            newItem.DateAdded = itemFromCache.DateAdded;
            newItem.EpisodeNumber = itemFromCache.EpisodeNumber;
            newItem.Genres = itemFromCache.Genres;
            newItem.HasChanged = itemFromCache.HasChanged;
            newItem.ImagesPaths = itemFromCache.ImagesPaths;
            newItem.Mediatype = itemFromCache.Mediatype;
            newItem.MetadataLocation = itemFromCache.MetadataLocation;
            newItem.MPAARating = itemFromCache.MPAARating;
            newItem.OriginalTitle = itemFromCache.OriginalTitle;
            newItem.Overview = itemFromCache.Overview;
            newItem.Path = itemFromCache.Path;
            newItem.PrimaryBackdrop = itemFromCache.PrimaryBackdrop;
            newItem.PrimaryBanner = itemFromCache.PrimaryBanner;
            newItem.PrimaryImage = itemFromCache.PrimaryImage;
            newItem.ProvidersId = itemFromCache.ProvidersId;
            newItem.Rating = itemFromCache.Rating;
            newItem.RunningTime = itemFromCache.RunningTime;
            newItem.SeasonNumber = itemFromCache.SeasonNumber;
            newItem.SeriesName = itemFromCache.SeriesName;
            newItem.SortTitle = itemFromCache.SortTitle;
            newItem.Studios = itemFromCache.Studios;
            newItem.Title = itemFromCache.Title;
            newItem.TagLines = itemFromCache.TagLines;
            newItem.TrailerFiles = itemFromCache.TrailerFiles;
            newItem.Type = itemFromCache.Type;
            newItem.VideoFiles = itemFromCache.VideoFiles;
            newItem.Watched = itemFromCache.Watched;
            newItem.Year = itemFromCache.Year;
        }


        public Collection<string> ExtractAvailableMediaTypes()
        {
            // Gathers the Mediatype of every node that has an engine item, across all main-node
            // trees.
            var availableMediatypes = from media in RetrieveMainNodesAsMediaItems()
                                      from mediaItem in media.AsEnumerable()
                                      where mediaItem.MveItem != null
                                      select mediaItem.MveItem.Mediatype;

            // Distinct removes repeats in first-seen order; a null Mediatype, if present, appears
            // once.
            return new Collection<string>(availableMediatypes.Distinct().ToList());
        }


        public mveEngine.Item ClearMetadata(mveEngine.Item mediaItem)
        {
            return new mveEngine.Item 
            { 
                Title = mediaItem.Title, 
                OriginalTitle = mediaItem.Title, 
                Path = mediaItem.Path, 
                MetadataLocation = mediaItem.MetadataLocation,                 
                Id = mediaItem.Id, 
                EpisodeNumber = mediaItem.EpisodeNumber,
                SeasonNumber = mediaItem.SeasonNumber,
                PrimaryImage = mediaItem.PrimaryImage,
                ImagesPaths = mediaItem.ImagesPaths,
                PrimaryBackdrop = mediaItem.PrimaryBackdrop,
                PrimaryBanner = mediaItem.PrimaryBanner,
                BackdropImagePaths = mediaItem.BackdropImagePaths,
                BannersPaths = mediaItem.BannersPaths,
                TrailerFiles = new ObservableCollection<string>(mediaItem.TrailerFiles.Where(trailer => trailer.IndexOf("http://") == -1).ToList()),
                HasChanged = true
            };
        }

        public void SyncItemToEngine(mveEngine.Item newItem)
        {
            // First throws InvalidOperationException if the session kernel has no item with this
            // Id. The match's fields are then overwritten with newItem's values.
            var engineItem = UI.KernelSessionManager.SessionInstance.RealKernel.ItemCollection.ItemsList.First(i => i.Id == newItem.Id.ToString());
            CopyDataFromCache(engineItem, newItem);
        }

        public string DownloadTrailer(TrailerMediaItem trailerFile, VideoMediaElement item)
        {
            // Download only: with convert false the format argument is never read.
            return DownloadAndConvertTrailerFile(trailerFile, item, false, VideoType.None);            
        }

        public string DownloadAndConvertTrailer(TrailerMediaItem trailerFile, VideoMediaElement item, VideoType format)
        {
            // Download followed by a VLC transcode to the requested format.
            return DownloadAndConvertTrailerFile(trailerFile, item, true, format);
        }
        #endregion
    }
}
