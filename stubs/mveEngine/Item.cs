// Replacement of the media engine (outside code that can't be had here): the engine's item, its images and kinds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace mveEngine
{
    public enum Entity
    {
        Movie,
        Serie,
        Season,
        Episode,
        Folder
    }

    [Serializable]
    public class ImageItem
    {
        public string Image { get; set; }
        public bool Checked { get; set; }
    }

    [Serializable]
    public class Item
    {
        public string Id { get; set; }
        public Entity Type { get; set; }
        public string Path { get; set; }
        public string MetadataLocation { get; set; }
        public bool HasChanged { get; set; }
        public string Title { get; set; }
        public string OriginalTitle { get; set; }
        public string SortTitle { get; set; }
        public string SeriesName { get; set; }
        public string SeasonNumber { get; set; }
        public string EpisodeNumber { get; set; }
        public string Overview { get; set; }
        public string AspectRatio { get; set; }
        public string MPAARating { get; set; }
        public string Mediatype { get; set; }
        public string Rating { get; set; }
        public string RunningTime { get; set; }
        public string Year { get; set; }
        public DateTime? DateAdded { get; set; }
        public bool? Watched { get; set; }
        public List<string> Actors { get; set; }
        public List<string> Crew { get; set; }
        public List<string> Countries { get; set; }
        public List<string> Genres { get; set; }
        public List<string> Studios { get; set; }
        public List<string> TagLines { get; set; }
        public List<string> ProvidersId { get; set; }
        public List<string> VideoFiles { get; set; }
        public ObservableCollection<string> TrailerFiles { get; set; } = new ObservableCollection<string>();
        public ImageItem PrimaryImage { get; set; }
        public ImageItem PrimaryBackdrop { get; set; }
        public ImageItem PrimaryBanner { get; set; }
        public List<ImageItem> ImagesPaths { get; set; }
        public List<ImageItem> BackdropImagePaths { get; set; }
        public List<ImageItem> BannersPaths { get; set; }
    }
}
