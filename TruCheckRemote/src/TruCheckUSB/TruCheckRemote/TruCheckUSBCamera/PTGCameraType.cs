/*
 * Enumerates camera connection kinds, with None as zero and the default value.
 */
namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
    internal enum PTGCameraType
    {
        None = 0,
        USB = 1,
        Firewire = 2
    }
}
