/*
 * Drives a Measurement Computing digital I/O board (board 0) through MccDaq, with port A as the
 * lights output and port B as the trigger input. InitIO must run first: it creates the board
 * object and clears noHardware only when both ports configure. The three hardware methods return
 * early until then.
 */
using System.Windows.Forms;
using System.Threading;
using MccDaq;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
    internal class MccIO : UsbIO
    {
        private MccBoard usbIO;

        public MccIO()
            : base()
        {

        }
        public override bool InitIO()
        {
            bool retVal = true;
            ErrorInfo errInfo;

            usbIO = new MccDaq.MccBoard(0);
            errInfo=usbIO.DConfigPort(DigitalPortType.FirstPortA, DigitalPortDirection.DigitalOut);
            if (errInfo.Value != ErrorInfo.ErrorCode.NoErrors)
            {
                retVal = false;
            }
            errInfo = usbIO.DConfigPort(DigitalPortType.FirstPortB, DigitalPortDirection.DigitalIn);
            if (errInfo.Value != ErrorInfo.ErrorCode.NoErrors)
            {
                retVal = false;
            }
            else
            {
                // retVal still being true means port A also configured, so hardware is marked
                // present only when both calls succeed.
                if(retVal)noHardware = false;
            }
            // Only port B's result message is kept, and the trigger timer starts even when
            // configuration failed.
            errorString = errInfo.Message;
            StartTriggerTimer();
            return retVal;
        }
        public override void SetHWLogging(bool val)
        {

        }
        public override bool TriggerButtonState(short port)
        {
            if (noHardware) return false;
            ushort dataVal;
            usbIO.DIn(DigitalPortType.FirstPortB, out dataVal);
            // The button is active-low on bit 0. For dataVal 0xFE, ~dataVal & 1 is 1, so this
            // returns true (pressed); 0xFF returns false.
            return (byte)(~dataVal & 0x01) == 0x01;
        }

        public override void SetLaserState(bool onOrOff)
        {

        }
        protected override void CleanUp()
        {
            if (noHardware) return;
            usbIO.DBitOut(DigitalPortType.FirstPortA, 0x04, DigitalLogicState.Low);
            usbIO.DBitOut(DigitalPortType.FirstPortA, 0x06, DigitalLogicState.Low);
        }

        protected override void SetLights(short port, byte value)
        {
            if (noHardware) return;
            Monitor.Enter(usbIO);
            usbIO.DOut(DigitalPortType.FirstPortA, value);
            Monitor.Exit(usbIO);
         }
        private void fn()
        {

        }
        protected override void Dispose(bool a)
        {
            if (a)
            {

                try
                {
                }
                finally
                {

                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
