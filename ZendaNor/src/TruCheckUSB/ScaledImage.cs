namespace TruCheckUSB
{
    /// <summary>
    /// The bits of the grid mask handed to ShowDiagnosticImage, one per grid menu item: the module
    /// grid (or region outlines), module circles, circle outlines only, the edge grid and the
    /// bad-module markers.
    /// </summary>
    public static class ScaledImage
    {
        public const byte ShowLW0Grid = 0x01;
        public const byte ShowLW1Grid = 0x02;
        public const byte ShowLW2Grid = 0x04;
        public const byte ShowErrorGridFull = 0x08;
        public const byte ShowErrorGridAssisted = 0x10;
    }
}
