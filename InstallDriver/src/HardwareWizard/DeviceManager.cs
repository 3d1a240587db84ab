/*
 * Holds a list of USB devices and passes device messages to subscribers through a multicast event.
 * GetUsbDeviceList refreshes the list with UpdateListOfUsbDevices and returns the stored list
 * itself, so every caller shares one instance. Dispose(true) runs cleanup and suppresses
 * finalization.
 */
namespace HardwareWizard {
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class DeviceManager : IDisposable {
        private ArrayList usbDeviceList;
        private unsafe void* hUsbDeviceNotify;
        private DeviceEventHandler deviceEventHandler;
        
        /// <summary>
        /// Add and remove are synchronized on this instance, so concurrent subscribers don't
        /// overwrite each other's recombined delegate.
        /// </summary>
        public event DeviceEventHandler DeviceEvent {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.deviceEventHandler = (DeviceEventHandler)Delegate.Combine(this.deviceEventHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                this.deviceEventHandler = (DeviceEventHandler)Delegate.Remove(this.deviceEventHandler, value);
            }
        }
        
        protected void raise_DeviceEvent(DeviceMessage value0)
        {
            DeviceEventHandler handler = null;
            // Reading the field once into a local keeps a concurrent unsubscribe from nulling the
            // delegate between the check and the call.
            handler = this.deviceEventHandler;
            if (handler != null) {
                handler(value0);
            }
        }

        public DeviceManager() {
            this.usbDeviceList = new ArrayList();
        }

        private void ReleaseResources() {
        }

        public void FindDevice(string vid, string pid) {
        }

        public ArrayList GetUsbDeviceList() {
            this.UpdateListOfUsbDevices();
            ArrayList list = this.usbDeviceList;
            return list;
        }

        /// <summary>
        /// ReleaseResources runs only when disposing is true.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.ReleaseResources();
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
