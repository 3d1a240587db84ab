namespace TruCheckUSB
{
    /// <summary>
    /// Where the update check stands (UpdateInfo.state). The update window and the main windows
    /// name the same states differently, so those names share the values.
    /// </summary>
    public enum UpdateState
    {
        NoNewUpdate = 0,
        NewUpdateAvailable = 1,
        NewUpdateDownloaded = 2,
        Error = 3,

        InitialStage = NoNewUpdate,
        DownloadAvailable = NewUpdateAvailable,
        UpdateAvailable = NewUpdateDownloaded,
        NoToolOrNoNetwork = Error
    }
}
