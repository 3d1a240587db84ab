// ApplicationVersionInfo.cs

public static class VersionInfo
{


    public const ulong _TRUCHECKUSB_UPDATE_BUILD = 4578;
    public const ulong _TRUCHECKUSB_UPDATE_VERSION = 30374;
    public const string _TRUCHECKUSB_VERSION = "3.03.74";
    /// <summary>
    /// Joined from two consts, it reads "3.03.74.3753"; a const may refer to one declared later in
    /// the class, as with _TRUCHECKUSB_REV.
    /// </summary>
    public const string _TRUCHECKUSB_FILE_VERSION = _TRUCHECKUSB_VERSION + "." + _TRUCHECKUSB_REV;

    public const string _TRUCHECKUSB_DATE_OF_RELEASE = "03/05/2026";
    public const string _TRUCHECKUSB_REV = "3753";

}
