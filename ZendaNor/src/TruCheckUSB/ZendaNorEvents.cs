using System;

namespace TruCheckUSB
{
    // The events ZendaNor raises (ZendaNor.xaml.cs), in the forms its hosts subscribe with.
    public delegate void ResultsEventHandler(object sender, DecodeResults results, short mode, short decodedMode);
    public delegate void TriggerEventHandler(object sender, EventArgs e);
    public delegate void PdfRenderedEventHandler();
    public delegate void RemoteChangedEventHandler();
    public delegate void ScanModeChangeEventHandler(object sender, string scanMode);
    public delegate void VerificationCompletedHandler();
    public delegate void MultiDecodeProcessEventHandler(int currentArea, int numAreas);
    public delegate void SwitchToSRPTabHandler();
    public delegate void SwitchToAdvTabHandler();
    public delegate void SwitchToMainTabHandler();

    /// <summary>The off/on values the engine's flag settings take.</summary>
    public enum CheckFlags { Off, On }

    /// <summary>mPrintJobStatus counts the images printed on a report page (BC_IMG_PRINTED, SRP_IMG_PRINTED) from JobReady.</summary>
    internal static class PrintJobStatus
    {
        public const int JobReady = 0;
    }
}
