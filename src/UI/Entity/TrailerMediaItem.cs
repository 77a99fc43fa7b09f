namespace MetaVideoEditorEvolved.UI.Entity
{
    /// <summary>
    /// A trailer of a video; FilePath is its address.
    /// </summary>
    public class TrailerMediaItem
    {
        public string FilePath { get; set; }
    }
}
