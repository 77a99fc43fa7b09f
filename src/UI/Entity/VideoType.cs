namespace MetaVideoEditorEvolved.UI.Entity
{
    /// <summary>
    /// The formats a downloaded trailer can be converted to.
    /// </summary>
    public enum VideoType
    {
        None,
        Mpg,
        Ts
    }
}
