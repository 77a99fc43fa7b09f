namespace MetaVideoEditorEvolved.Messages
{
    /// <summary>
    /// This is a way for the view models to
    /// communicate which window type to show.
    /// </summary>
    public enum WindowType
    {
        /// <summary>
        /// Messages carry one of these values so view models can ask for a window without referring
        /// to the view classes.
        /// </summary>
        ConfigWizard,
        SettingsWindow,
        SplashScreen,
        MainWindow,
        MultiAutoSearch,
        CreateMediaFolderWindow,
        Search
    }
}
