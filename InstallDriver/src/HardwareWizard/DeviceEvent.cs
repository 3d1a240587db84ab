/*
 * Declares three device message codes and a delegate that receives one of them.
 */
using System.Management;


namespace HardwareWizard
{
    public enum DeviceMessage
    {
        Attached = 0,
        Removed = 1,
        ConfigChanged = 2
    };


    public delegate void DeviceEventHandler(DeviceMessage m);
}
