/*
 * Drives a camera-based code verifier from a WPF user control. It calibrates the camera under each
 * lighting option, switches which remote panel is active and pushes that panel's settings into the
 * native layer held in tcObj, runs a timer-driven live mode, loads a bundled demo image, stores
 * user info on disk, and prints a report. The calibration and print methods hold the
 * threadSyncVariable monitor and switch to workingDir while they work, restoring it afterwards.
 * systemSettings is shared by all these methods and LoadConfig replaces it wholesale, so
 * SetActiveRemotePanel saves the outgoing panel's context before it loads the new one. Live mode
 * is a timer: LiveMode starts and stops liveModeTimer, and each tick re-applies lighting, adjusts
 * contrast or starts a scan, and sets the overlay cross color.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;
using System.Xml.Serialization;
using TruCheckCoreManaged;
using PdfSharp.Pdf;
using System.Xml.Schema;
using Color = System.Drawing.Color;
using Brushes = System.Drawing.Brushes;
using Pen = System.Drawing.Pen;
using SolidBrush = System.Drawing.SolidBrush;
using Size = System.Drawing.Size;
using Bitmap = System.Drawing.Bitmap;
using DialogResult = System.Windows.Forms.DialogResult;
using Point = System.Windows.Point;
using Image = System.Windows.Controls.Image;
using StreamReader = System.IO.StreamReader;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Threading;
using Microsoft.Win32;

using TruCheckCopyForPrint = System.Collections.Generic.Dictionary<int, string>;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for ZendaNor.xaml
    /// </summary>
    public partial class ZendaNor : UserControl
    {
        /* Methods */

        //--------------------------------------------------
        // Thread Camera Calibrate
        //--------------------------------------------------
        private void ThreadCameraCalibrate()
        {
            // Calibrates once for each entry in a fixed list of lighting options and collects one
            // CalibrationSettings per option. If no calibration target was detected, it asks the
            // user whether to keep the result. If the user accepts, or a target was found, it
            // stores, logs and saves the set to the active remote panel. Each coordinate starts at
            // -1 and is passed to the native calibration as -1 when no usable area is known.
            var curTop = -1;                       // current Y1 coordinate
            var curLeft = -1;                      // current X1 coordinate
            var curRight = -1;                     // current X2 coordinate
            var curBottom = -1;                    // current Y2 coordinate

            // Taking this lock keeps calibration from overlapping ThreadPrintReport, which waits
            // on the same object.
            Monitor.Enter(threadSyncVariable);

            /* Variables */
            sbyte isDPMOptions = 0;
            // These three values are written back after the loop, because the loop overwrites
            // enableDpmGrade for each option and SetLighting changes the current lighting.
            bool savedDotPeen = this.systemSettings.enableDotPeen;
            bool savedDPMOptions = this.systemSettings.enableDpmGrade;
            SelectedLighting savedLighting = this.systemSettings.lastSelectedLights;

            //
            // We need to move to the correct directory here because even though we want the native layer
            // to ignore the settings and go with what we're declaring here, we're still going to kick off
            // the iterator thread in the native layer as soon as you go LiveMode, which would fail if
            // the native layer components aren't available
            //
            this.ChangeWorkingDirectory(this.workingDir);

            //
            // Get into live mode first so that we can make sure the native layer is configured
            //
            this.activeRemotePanel.LiveMode = true;

            // Reset the decode settings to avoid a validation error
            if (this.systemSettings.activeContext == SystemSettings.ContextType.Context1D)
            {
                // The second argument is 1 in the 1-D context and 2 otherwise, the same pairing
                // used when the values are restored after the loop.
                tcObj.SetSettingDotPeen((sbyte)CheckFlags.Off, 1);
                tcObj.SetSettingNewGrade((sbyte)CheckFlags.Off, 1);
            }
            else
            {
                tcObj.SetSettingDotPeen((sbyte)CheckFlags.Off, 2);
                tcObj.SetSettingNewGrade((sbyte)CheckFlags.Off, 2);
            }



            //
            // Reset the full detection flag to avoid an error during validation (if no target is found with the old settings)
            //
            tcObj.SetSystemPixDimmed((sbyte)CheckFlags.Off);

            //
            // Set the analysis coordinates here to match the 1-D versions.
            //
            if (this.InMultiMode)
            {
                // Multi mode takes the area from the first entry of SelectedAreas and converts
                // position plus size to edges. For example, Left 100, Width 50, Top 20 and Height
                // 30 give left 100, right 150, top 20 and bottom 50. A null or empty array leaves
                // all edges at -1. A negative Left leaves left and right at -1, and a negative Top
                // leaves top and bottom at -1.
                this.tcObj.SetIsMultiMode(1);
                currentSymbolIndex = 0;
                curTop = SelectedAreas == null || SelectedAreas.Length < 1 || SelectedAreas[0].Top < 0 ? -1 : SelectedAreas[0].Top;
                curLeft = SelectedAreas == null || SelectedAreas.Length < 1 || SelectedAreas[0].Left < 0 ? -1 : SelectedAreas[0].Left;
                curRight = SelectedAreas == null || SelectedAreas.Length < 1 || SelectedAreas[0].Left < 0 ? -1 : (SelectedAreas[0].Left + SelectedAreas[0].Width);
                curBottom = SelectedAreas == null || SelectedAreas.Length < 1 || SelectedAreas[0].Top < 0 ? -1 : (SelectedAreas[0].Top + SelectedAreas[0].Height);
            }
            else
            {
                // Outside multi mode the code rectangle tracked by the camera panel is used as is,
                // without the range clamping that liveModeTimer_Tick applies.
                curTop = truCheckCamera.CodeTop;
                curLeft = truCheckCamera.CodeLeft;
                curRight = truCheckCamera.CodeRight;
                curBottom = truCheckCamera.CodeBottom;
            }

            //
            // Figure out which lighting options we'll be capturing
            //
            SelectedCalibration[] calibrationIndexSelections = { 
                                                       SelectedCalibration.DPM_ULTRAVIOLET_ON_OFF,
                                                       SelectedCalibration.WET_ULTRAVIOLET_ON_OFF,
                                                       SelectedCalibration.DPM_BLUE_ON_OFF, 
                                                       SelectedCalibration.DPM_ORANGE_ON_OFF,
                                                       SelectedCalibration.DPM_RED_ON_OFF, 
                                                       SelectedCalibration.DPM_RED_TO_WHITE_ON_OFF,
                                                       SelectedCalibration.DPM_RED_TO_BLUE_ON_OFF,
                                                       SelectedCalibration.DPM_WHITE_TO_RED_ON_OFF,
                                                       SelectedCalibration.DPM_WHITE_ON_OFF,
                                                       SelectedCalibration.WET_BLUE_ON_OFF, 
                                                       SelectedCalibration.WET_ORANGE_ON_OFF,
                                                       SelectedCalibration.WET_RED_ON_OFF, 
                                                       SelectedCalibration.WET_RED_TO_WHITE_ON_OFF,
                                                       SelectedCalibration.WET_RED_TO_BLUE_ON_OFF,
                                                       SelectedCalibration.WET_WHITE_TO_RED_ON_OFF,
                                                       SelectedCalibration.WET_WHITE_ON_OFF,
                                                       SelectedCalibration.COAXIAL_ON_OFF,
                                                       SelectedCalibration.DPM_AMBIENT_ON_OFF,
                                                       SelectedCalibration.WET_AMBIENT_ON_OFF
                                                    };
            // There is one slot per option. Slots are addressed by the numeric value of each
            // SelectedCalibration entry rather than by the loop index n, so the order of the list
            // above does not decide where a result lands.
            CalibrationSettings[] localDpmCalSettings = new CalibrationSettings[calibrationIndexSelections.Length];

            // Every pass sets the DPM flag, enters calibrate mode, switches lighting and then
            // writes one CalibrationSettings entry, whether or not the panel has that light.
            for (int n = 0; n < calibrationIndexSelections.Length; n++)
            {
                //
                // Reset the option not being computed
                //
                switch (calibrationIndexSelections[n])
                {
                    // WET options turn DPM grading on and pass On to the native calibration, and
                    // DPM options turn it off and pass Off. COAXIAL_ON_OFF matches neither group,
                    // so it runs with whatever the previous entry left. With the list order above,
                    // that entry is WET_WHITE_ON_OFF, so the flag is On.
                    case SelectedCalibration.WET_ULTRAVIOLET_ON_OFF:
                    case SelectedCalibration.WET_BLUE_ON_OFF:
                    case SelectedCalibration.WET_ORANGE_ON_OFF:
                    case SelectedCalibration.WET_RED_ON_OFF:
                    case SelectedCalibration.WET_RED_TO_WHITE_ON_OFF:
                    case SelectedCalibration.WET_RED_TO_BLUE_ON_OFF:
                    case SelectedCalibration.WET_WHITE_TO_RED_ON_OFF:
                    case SelectedCalibration.WET_WHITE_ON_OFF:
                    case SelectedCalibration.WET_AMBIENT_ON_OFF:
                        this.systemSettings.enableDpmGrade = true;
                        isDPMOptions = (sbyte)CheckFlags.On;
                        break;

                    case SelectedCalibration.DPM_ULTRAVIOLET_ON_OFF:
                    case SelectedCalibration.DPM_BLUE_ON_OFF:
                    case SelectedCalibration.DPM_ORANGE_ON_OFF:
                    case SelectedCalibration.DPM_RED_ON_OFF:
                    case SelectedCalibration.DPM_RED_TO_WHITE_ON_OFF:
                    case SelectedCalibration.DPM_RED_TO_BLUE_ON_OFF:
                    case SelectedCalibration.DPM_WHITE_TO_RED_ON_OFF:
                    case SelectedCalibration.DPM_WHITE_ON_OFF:
                    case SelectedCalibration.DPM_AMBIENT_ON_OFF:
                        this.systemSettings.enableDpmGrade = false;
                        isDPMOptions = (sbyte)CheckFlags.Off;
                        break;
                }

                // Calibrate mode is entered again on every iteration and cleared once after the
                // loop.
                tcObj.SetInCalibrateMode(1);

                // This stays false for any option the switch below does not cover, which sends
                // that option down the branch that skips calibration.
                bool hasLighting = false;

                //
                // Set the lighting to the option being computed
                //
                switch (calibrationIndexSelections[n])
                {
                    // SetLighting is applied even when the panel lacks that light. hasLighting
                    // then decides whether calibration actually runs.
                    case SelectedCalibration.DPM_ULTRAVIOLET_ON_OFF:
                    case SelectedCalibration.WET_ULTRAVIOLET_ON_OFF:
                        this.SetLighting(SelectedLighting.ULTRAVIOLET);
                        hasLighting = ((CameraPanel)this.activeRemotePanel).HasPanel(SelectedLighting.ULTRAVIOLET);
                        break;

                    case SelectedCalibration.DPM_BLUE_ON_OFF:
                    case SelectedCalibration.WET_BLUE_ON_OFF:
                        this.SetLighting(SelectedLighting.BLUE);
                        hasLighting = ((CameraPanel)this.activeRemotePanel).HasPanel(SelectedLighting.BLUE);
                        break;

                    case SelectedCalibration.DPM_ORANGE_ON_OFF:
                    case SelectedCalibration.WET_ORANGE_ON_OFF:
                        this.SetLighting(SelectedLighting.ORANGE);
                        hasLighting = ((CameraPanel)this.activeRemotePanel).HasPanel(SelectedLighting.ORANGE);
                        break;

                    case SelectedCalibration.DPM_RED_ON_OFF:
                    case SelectedCalibration.WET_RED_ON_OFF:
                        this.SetLighting(SelectedLighting.RED);
                        hasLighting = ((CameraPanel)this.activeRemotePanel).HasPanel(SelectedLighting.RED);
                        break;

                    case SelectedCalibration.DPM_RED_TO_WHITE_ON_OFF:
                    case SelectedCalibration.WET_RED_TO_WHITE_ON_OFF:
                        this.SetLighting(SelectedLighting.RED_TO_WHITE);
                        hasLighting = ((CameraPanel)this.activeRemotePanel).HasPanel(SelectedLighting.RED_TO_WHITE);
                        break;

                    case SelectedCalibration.DPM_RED_TO_BLUE_ON_OFF:
                    case SelectedCalibration.WET_RED_TO_BLUE_ON_OFF:
                        this.SetLighting(SelectedLighting.RED_TO_BLUE);
                        hasLighting = ((CameraPanel)this.activeRemotePanel).HasPanel(SelectedLighting.RED_TO_BLUE);
                        break;

                    case SelectedCalibration.DPM_WHITE_TO_RED_ON_OFF:
                    case SelectedCalibration.WET_WHITE_TO_RED_ON_OFF:
                        this.SetLighting(SelectedLighting.WHITE_TO_RED);
                        hasLighting = ((CameraPanel)this.activeRemotePanel).HasPanel(SelectedLighting.WHITE_TO_RED);
                        break;

                    case SelectedCalibration.DPM_WHITE_ON_OFF:
                    case SelectedCalibration.WET_WHITE_ON_OFF:
                        this.SetLighting(SelectedLighting.WHITE);
                        hasLighting = ((CameraPanel)this.activeRemotePanel).HasPanel(SelectedLighting.WHITE);
                        break;

                    case SelectedCalibration.COAXIAL_ON_OFF:
                        this.SetLighting(SelectedLighting.COAXIAL);
                        hasLighting = ((CameraPanel)this.activeRemotePanel).HasPanel(SelectedLighting.COAXIAL);
                        break;

                    case SelectedCalibration.DPM_AMBIENT_ON_OFF:
                    case SelectedCalibration.WET_AMBIENT_ON_OFF:
                        this.SetLighting(SelectedLighting.AMBIENT);
                        hasLighting = ((CameraPanel)this.activeRemotePanel).HasPanel(SelectedLighting.AMBIENT);
                        break;
                }

                //
                // If the option exists, calibrate, then grab the returned settings
                //
                if (hasLighting)
                {
                    // The coordinates go in top, bottom, left, right order, which differs from the
                    // order of the local declarations. The getters below then read back what the
                    // native layer computed for this light.
                    this.tcObj.CalibrateRemoteWrap(this.useDmxCalCard, isDPMOptions, curTop, curBottom, curLeft, curRight);
                    localDpmCalSettings[(short)calibrationIndexSelections[n]] = new CalibrationSettings();
                    localDpmCalSettings[(short)calibrationIndexSelections[n]].v0 = tcObj.GetSettingV0();
                    localDpmCalSettings[(short)calibrationIndexSelections[n]].v1 = tcObj.GetSettingV1();
                    // shutter is filled from GetLuminationGain, and brightness and white_mean come
                    // from the first and third pot settings, so the field names do not match the
                    // getter names one to one.
                    localDpmCalSettings[(short)calibrationIndexSelections[n]].shutter = tcObj.GetLuminationGain();
                    localDpmCalSettings[(short)calibrationIndexSelections[n]].brightness = tcObj.GetSettingPotSettings1();
                    localDpmCalSettings[(short)calibrationIndexSelections[n]].white_mean = tcObj.GetSettingPotSettings3();
                // Well, we don't know anything about anything, so let's just use the default settings.
                }
                else
                {
                    // Without that light nothing is calibrated, so this entry records whatever
                    // values the native layer currently holds, such as those left by an earlier
                    // iteration.
                    localDpmCalSettings[(short)calibrationIndexSelections[n]] = new CalibrationSettings();
                    localDpmCalSettings[(short)calibrationIndexSelections[n]].v0 = tcObj.GetSettingV0();
                    localDpmCalSettings[(short)calibrationIndexSelections[n]].v1 = tcObj.GetSettingV1();
                    localDpmCalSettings[(short)calibrationIndexSelections[n]].shutter = tcObj.GetLuminationGain();
                    localDpmCalSettings[(short)calibrationIndexSelections[n]].brightness = tcObj.GetSettingPotSettings1();
                    localDpmCalSettings[(short)calibrationIndexSelections[n]].white_mean = tcObj.GetSettingPotSettings3();
                }
            }
            // This is cleared before the prompts below, so the native layer is out of calibrate
            // mode while the user answers.
            tcObj.SetInCalibrateMode(0);

            //
            // Reset the new settings and globals object
            //
            this.systemSettings.enableDotPeen = savedDotPeen;
            // Both the managed settings and the native flags are restored, using the same context
            // number chosen at the top, so later scans grade as they did before calibration.
            this.systemSettings.enableDpmGrade = savedDPMOptions;

            if (this.systemSettings.activeContext == SystemSettings.ContextType.Context1D)
            {
                tcObj.SetSettingDotPeen(savedDotPeen ? (sbyte)CheckFlags.On : (sbyte)CheckFlags.Off, 1);
                tcObj.SetSettingNewGrade(savedDPMOptions ? (sbyte)CheckFlags.On : (sbyte)CheckFlags.Off, 1);
            }
            else
            {
                tcObj.SetSettingDotPeen(savedDotPeen ? (sbyte)CheckFlags.On : (sbyte)CheckFlags.Off, 2);
                tcObj.SetSettingNewGrade(savedDPMOptions ? (sbyte)CheckFlags.On : (sbyte)CheckFlags.Off, 2);
            }

            this.inCalibrateMode = false;     // exiting calibration

            //
            // Calibration worked, so we need to give it a prompt
            //
            string title = this.StringResources == null ? "Calibration Complete" : (string)this.StringResources["successfullyCalibratedTitle"];
            // cancel becomes true only when no target was detected and the user declines to save.
            // pixDimmed records whether pixel-per-mil values were updated and selects the success
            // text.
            bool cancel = false;
            bool pixDimmed = false;

            //
            // Check to see if we got updated pixels and got a pixMil from this calibration
            //
            if (tcObj.GetSystemPixDimmed() != 0)
            {
                // A nonzero pix-dimmed flag marks a detected target, so the measured pixel-per-mil
                // and mil factor are copied into systemSettings. The flag is then cleared so the
                // next calibration starts from Off.
                systemSettings.pixelMil = tcObj.GetSettingPixelMil();
                systemSettings.milFactor = (int)tcObj.GetSettingMilFactor();
                pixDimmed = true;

                tcObj.SetSystemPixDimmed((sbyte)CheckFlags.Off);
            }
            else
            {
                // We didn't find a PixMil, so give the user the option to either save here or cancel out
                string detectionMessage = this.StringResources == null ? "Warning: No Recognized Calibration Target was Detected. Save Calibration Anyway?" : (string)this.StringResources["successButNoPixMil"];

                // ShowMessageBox records the chosen button in MessageBoxResult, which is read
                // right after. Any answer other than Yes cancels saving.
                this.ShowMessageBox(detectionMessage, title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (this.MessageBoxResult != MessageBoxResult.Yes)
                {
                    cancel = true;
                }
            } // end if

            //
            // Reset the lighting back to what was selected before calibrating.
            //
            this.SetLighting(savedLighting);

            //
            // If we (still) have no errors, reset calibration settings and return
            // a successful message. Otherwise, cancel out.
            //
            if (cancel)
            {
                //
                // Operation has been canceled, we didn't get a PixMil reading and user wants to stop
                //
            }
            else // no error
            {
                //
                // Retain Rmin and Rmax values as global data.
                //
                this.dpmCalSettings = localDpmCalSettings;
                // The collected set replaces dpmCalSettings and the panel's RemoteCalibration only
                // when not canceled. On cancel the previous calibration stays in force, while
                // lighting, live mode and the working directory are still restored.
                this.activeRemotePanel.RemoteCalibration = dpmCalSettings;

                //
                // Update the UI with the new calibration information and save it to disk.
                //
                this.UpdateCalibrationLog();
                // Saving persists the active panel's configuration, which now carries the new
                // RemoteCalibration.
                this.activeRemotePanel.SaveRemoteConfig();

                //
                // Give the user a success message
                //
                String success;
                // pixDimmed is true only when the native layer reported a target, so only then
                // does the message mention pixels per mil.
                if (pixDimmed)
                {
                    success = this.StringResources == null ? "Successfully set RMax and RMin & Pixels/Mil" : (string)this.StringResources["successfullySetRmaxRminAndPixPerMil"];
                }
                else
                {
                    success = this.StringResources == null ? "Successfully set Rmax and Rmin" : (string)this.StringResources["successfullySetRmaxRmin"];
                }

                // This is shown only on the non-canceled path. A cancel shows nothing further.
                this.ShowMessageBox(success, title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            // Exit live mode
            this.activeRemotePanel.LiveMode = false;


            // The directory is restored after live mode is left, and the lock is released last, so
            // a thread waiting on threadSyncVariable finds the original working directory.
            RestoreWorkingDirectory();
            Monitor.Exit(threadSyncVariable);
        }

        //--------------------------------------------------
        // Live Mode
        //--------------------------------------------------
        private void LiveMode(bool val)
        {
            // scanData follows liveMode. The panel is updated only when one is set, so
            // LiveMode(false) can run before any panel exists. liveCount is reset only on stop,
            // which restarts the 240-tick limit in liveModeTimer_Tick for the next session.
            this.liveMode = val;
            this.scanData = val;
            if (this.activeRemotePanel != null)
            {
                this.activeRemotePanel.LiveMode = val;
            }

            if (val) 
            {
                this.liveModeTimer.Start();
            }
            else 
            {
                this.liveModeTimer.Stop();
                this.liveCount = 0;
            }
        }

        //--------------------------------------------------
        // Set Active Remote Panel
        //--------------------------------------------------
        private void SetActiveRemotePanel(RemotePanel remotePanel)
        {

            // Selecting the panel that is already active returns at once, so nothing is saved or
            // reloaded. The new panel is used below without a null check.
            RemotePanel previouslyActiveRemotePanel = activeRemotePanel;
            if (remotePanel == previouslyActiveRemotePanel)
            {
                return;
            }
            if (previouslyActiveRemotePanel != null)
            {
                // Live mode is stopped through LiveMode so the timer stops and liveCount resets
                // before the outgoing panel goes to standby and is hidden.
                LiveMode(false);            //Reset the LiveMode here in case we got changed during LiveMode
                previouslyActiveRemotePanel.StandBy = true;
                previouslyActiveRemotePanel.IsEnabled = false;
                previouslyActiveRemotePanel.Visibility = Visibility.Hidden;
            }

            this.activeRemotePanel = remotePanel;

            this.activeRemotePanel.StandBy = false;
            this.activeRemotePanel.IsEnabled = true;
            this.activeRemotePanel.Visibility = Visibility.Visible;

            // Laser remotes start with the verify caption and all others with the go-live caption.
            // initialButtonText is kept because liveModeTimer_Tick restores it when live mode
            // times out.
            if (activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.Laser)
            {
                isLaserActive = true;

                initialButtonText = StringResources == null ? "Verify Code" : (string)StringResources["startBtnState1Text"];
                ChangeScanMode(initialButtonText);
            }
            else
            {
                isLaserActive = false;

                initialButtonText = StringResources == null ? "Go Live" : (string)StringResources["startBtnState0Text"];
                ChangeScanMode(initialButtonText);
            }

            // At this point systemSettings still belongs to the outgoing panel, because LoadConfig
            // below replaces it. That is why its context is stored and its config saved first:
            // moving these steps after LoadConfig would make them work on the new panel's
            // settings.
            if(previouslyActiveRemotePanel != null)
            {
                //
                // Store the context of the last Remote we had.
                //
                UpdateActiveContextFromCSS(systemSettings);
                previouslyActiveRemotePanel.SaveRemoteConfig();
            }

            this.LoadConfig();

            //
            // Set the camera type to the correct option
            //
            switch (this.activeRemotePanel.TypeOfRemote)
            {
                // The camera type code passed to the native layer is 1 for DPMRemote, 3 for the
                // listed USB types, and 0 for every other type, including Laser.
                case TruCheckRemote.RemoteType.DPMRemote:
                    isDPMCamera = 1;
                    break;
                case TruCheckRemote.RemoteType.UBBuDashUsb:
                case TruCheckRemote.RemoteType.USB2BuDashUtility:
                case TruCheckRemote.RemoteType.USBLocationHeader:
                case TruCheckRemote.RemoteType.USBLocationHeader0001:
                case TruCheckRemote.RemoteType.USB3BuDashUtility:
                case TruCheckRemote.RemoteType.USBCoaxialAlignment:
                case TruCheckRemote.RemoteType.USB3CoaxialAlignment:
                    isDPMCamera = 3;
                    break;
                default:
                    isDPMCamera = 0;
                    break;
            }

            this.tcObj.SetRemoteInfo(isDPMCamera, (int)this.activeRemotePanel.TypeOfRemote);

            // This is read after LoadConfig so the rotation comes from the newly active panel's
            // settings.
            this.ImageRotation = this.systemSettings.ImageRotation;
            
        }

        //--------------------------------------------------
        // Loads config locally and in the system settings if necessary.
        //--------------------------------------------------
        private unsafe void LoadConfig()
        {
            // Loads the active panel's remote config and makes its RemoteSettings the current
            // systemSettings. It then hands the native layer a settings file name built from the
            // laser device serial and raises OnActiveRemoteChanged. A failed load is reported, and
            // the method continues with whatever RemoteSettings the panel then holds.
            string filenameParam = null;

            //
            // If this control's being supported by an emulator and we can't load the remote, the controller
            // will pop-up an error that the control doesn't work without a remote... which is known.  So
            // just kill that here.
            //
            if (InEmulatorMode)
            {
                // The suppress flag is set only in emulator mode and is cleared right after the
                // load in every case, so it affects only this one LoadRemoteConfig call.
                truCheckCamera.supressWidRelatedMessageBoxErrorMessages = true;
            }
            
            if (false == activeRemotePanel.LoadRemoteConfig())
            {
                ShowMessageBox("Unable to load the settings file for the active remote.\nThe application will start with default values.", "Unable to load system settings", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            truCheckCamera.supressWidRelatedMessageBoxErrorMessages = false;

            systemSettings = activeRemotePanel.RemoteSettings;
            // This pairs with UpdateActiveContextFromCSS, which SetActiveRemotePanel calls on the
            // outgoing settings before switching.
            UpdateCSSFromActiveContext(systemSettings);

            //
            // Build the file name to set.
            //
            filenameParam = truCheckLaser.CreateFileNameFromSerial(truCheckLaser.DeviceSerial);
            // A null name becomes an empty string, so an allocated ANSI buffer is still passed to
            // the native layer.
            if (filenameParam == null)
            {
                //
                // Technically a default that will virtually never trigger.
                //
                filenameParam = "";
            }


            // The string is copied to unmanaged ANSI memory and freed as soon as
            // SetNativeParamsWrap returns, so the native side can use the pointer only during that
            // call.
            sbyte* settingsFilename = (sbyte*)Marshal.StringToHGlobalAnsi(filenameParam).ToInt32();
            tcObj.SetNativeParamsWrap(settingsFilename, null);
            Marshal.FreeHGlobal((IntPtr)settingsFilename);

            // The event is raised last, after the native layer has the new file name, so handlers
            // see the fully loaded panel.
            if (OnActiveRemoteChanged != null) 
            {
                OnActiveRemoteChanged();
            }
        }

        //--------------------------------------------------
        // Load Demo Image
        //--------------------------------------------------
        private void LoadDemoImage()
        {
            // Runs only when isAuthentic is false and the control is not emulating; otherwise the
            // current image is left alone. The first matching condition picks the file. A mode
            // other than 1 or 2, or no matching flag, keeps demoCalImage.bmp. For example, mode 2
            // with verifyDmx set, uccMode 0 and enableMil130FormatCheck set selects
            // demoUIDDMXImage.bmp.
            if (!this.isAuthentic && !InEmulatorMode)
            {
                string imageFile = "/ZendaNor;component/Resources/demoCalImage.bmp";
                if (this.systemSettings.currentMode == 2)
                {
                    //DMX
                    if (this.systemSettings.verifyDmx && systemSettings.uccMode != 0)
                    {
                        // In mode 2 the verifyDmx checks come first, so verifyDmx hides the QR,
                        // Aztec and Maxicode choices. A nonzero uccMode wins over the format check
                        // when both are set.
                        imageFile = "/ZendaNor;component/Resources/demoGS1DMXImage.bmp";
                    }
                    else if (this.systemSettings.verifyDmx && systemSettings.enableMil130FormatCheck)
                    {
                        imageFile = "/ZendaNor;component/Resources/demoUIDDMXImage.bmp";
                    }
                    else if (this.systemSettings.verifyDmx)
                    {
                        imageFile = "/ZendaNor;component/Resources/demoCalImage.bmp";
                    }
                    else if (this.systemSettings.verifyQr)
                    {
                        imageFile = "/ZendaNor;component/Resources/demoQRImage.bmp";
                    }
                    else if (this.systemSettings.verifyAztec)
                    {
                        imageFile = "/ZendaNor;component/Resources/demoAztecImage.bmp";
                    }
                    else if (this.systemSettings.verifyMaxi)
                    {
                        imageFile = "/ZendaNor;component/Resources/demoMaxicodeImage.bmp";
                    }
                }
                else if (this.systemSettings.currentMode == 1)
                {
                    //1-D
                    if (this.systemSettings.verifyRss)
                    {
                        // In mode 1 order also decides: verifyRss beats verifyPdf, and the ITF14
                        // image needs both a nonzero uccMode and selectI25ITF14 set to On.
                        imageFile = "/ZendaNor;component/Resources/demoRSSImage.bmp";
                    }
                    else if (this.systemSettings.verifyPdf)
                    {
                        imageFile = "/ZendaNor;component/Resources/demoPDF417Image.bmp";
                    }
                    else if (this.systemSettings.verifyUpdf)
                    {
                        imageFile = "/ZendaNor;component/Resources/demouPDFImage.bmp";
                    }
                    else if (this.systemSettings.verifyPharma)
                    {
                        imageFile = "/ZendaNor;component/Resources/demoPHARMAImage.bmp";
                    }
                    else if (this.systemSettings.uccMode != 0 && systemSettings.selectI25ITF14 == (byte)CheckFlags.On)
                    {
                        imageFile = "/ZendaNor;component/Resources/demoGS1ITF14Image.bmp";
                    }
                }

                //
                // Update the camera panel with our image, wipe out any user-loaded image.
                //
                this.truCheckCamera.ImageUri = imageFile;

                // The pack URI is built from the same relative path as ImageUri, so the displayed
                // source and the bitmap below refer to one resource.
                StreamResourceInfo resourceInfo = Application.GetResourceStream(new Uri("pack://application:,,," + imageFile));

                if (this.activeRemotePanel != null)
                {
                    // The old bitmap is disposed before being replaced, and only when a panel is
                    // active. Without a panel the resource stream is opened, but no bitmap or
                    // image size is updated.
                    if (scanImage != null)
                    {
                        scanImage.Dispose();
                    }
                    this.scanImage = new Bitmap(resourceInfo.Stream);
                    this.activeRemotePanel.ScanImage = this.scanImage;

                    //
                    // Update the native layer on the current changes to the image size
                    //
                    this.imageWidth = (uint)this.scanImage.Width;
                    this.imageHeight = (uint)this.scanImage.Height;
                    // imageWidth and imageHeight also bound the code-area checks in
                    // liveModeTimer_Tick, so they and the native image size are kept in step here.
                    this.tcObj.ChangeImageSize(this.imageWidth, this.imageHeight);
                }
            }
        } // end LoadDemoImage() method

        //--------------------------------------------------
        // Select Printer
        //  Provides a window to select available printers
        //--------------------------------------------------
        private void SelectPrinter(bool setStripPrinterName) 
        {
            // The dialog runs on the control's UI thread. From any other thread the method calls
            // itself there through Dispatcher.Invoke, which blocks until the dialog closes, so
            // callers can read dlgResult as soon as this returns.
            if (this.Dispatcher.CheckAccess())
            {
                dlgResult = selectPrinterDialog.ShowDialog();
                // stripPrinterName changes only when requested and the user confirmed with OK. A
                // cancel leaves the previous name.
                if (setStripPrinterName && dlgResult == DialogResult.OK) 
                {
                    stripPrinterName = selectPrinterDialog.PrinterSettings.PrinterName;
                } // end if

            }
            else
            {
                this.Dispatcher.Invoke(new SelectPrinterDelegate(this.SelectPrinter), new object[] {setStripPrinterName});
            }
        }  //end SelectPrinter() method

        //--------------------------------------------------
        // Serialize User Info
        //--------------------------------------------------
        private bool SerializeUserInfo() 
        {
            // Writes userInfo to userinfo.dat in workingDir, replacing any existing file. It
            // returns false if any step throws, including the serialization itself.
            bool retval = true;

            string pathToSave = String.Format("{0}{1}userinfo.dat", this.workingDir, Path.DirectorySeparatorChar);

            try
            {
                // A null current user name keeps whatever name userInfo already holds.
                if (systemSettings.currUserName != null)
                {
                    this.userInfo.UserName = systemSettings.currUserName;
                }

                using (FileStream userInfoFileStream = new FileStream(pathToSave, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(userInfoFileStream, userInfo);
                    userInfoFileStream.Close();
                }
            }
            catch
            {
                retval = false;
            }

            return retval;
        } // end SerializeUserInfo() method

        //--------------------------------------------------
        // Deserialize User Info
        //--------------------------------------------------
        private bool DeserializeUserInfo()
        {
            // Returns false when the file is missing or when reading, binding, copying or
            // validation throws, and true otherwise. Opening the file happens outside the try, so
            // an error there reaches the caller.
            bool success = false;
            string pathToSave = String.Format("{0}{1}userinfo.dat", this.workingDir, Path.DirectorySeparatorChar);
            object userInfoObject = null;
            BinaryFormatter userInfoFormatter = new BinaryFormatter();
            // The binder is attached before any read, so UserInfoBinder.BindToType checks every
            // type named in the file while deserializing.
            userInfoFormatter.Binder = new UserInfoBinder();

            //
            // We'll only try to load the settings from disk if there's an indication that the file exists
            //
            if (File.Exists(pathToSave))
            {
                using (FileStream userInfoFileStream = new FileStream(pathToSave, FileMode.Open))
                {
                    if (null != userInfoFileStream)
                    {
                        try
                        {
                            // success is set before the read and turned back to false in the
                            // catch, so an exception from Deserialize, the copy constructor,
                            // Validate or the name assignment yields false.
                            success = true;
                            userInfoObject = userInfoFormatter.Deserialize(userInfoFileStream);
                            userInfoFileStream.Close();

                            // The result goes through the UserInfo copy constructor, so userInfo
                            // becomes a new instance. An object of another type arrives at the
                            // constructor as null through the as cast.
                            userInfo = new UserInfo(userInfoObject as UserInfo);
                            if (null != userInfo)
                            {
                                userInfo.Validate();
                            }

                            // The current user name from systemSettings overrides the stored one,
                            // as it also does when saving.
                            if (systemSettings.currUserName != null)
                            {
                                userInfo.UserName = systemSettings.currUserName;
                            }
                        }
                        catch
                        {
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }
            }

            return success;
        } // end DeserializeUserInfo() method

        //--------------------------------------------------
        // Restricts the types that may be read back from the user info file.
        //--------------------------------------------------
        private sealed class UserInfoBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the type by name and assembly without throwing. It then accepts the type
            /// only if it resolved, is neither a delegate nor the delegate serialization holder,
            /// and comes from UserInfo's own assembly or from the core library's System,
            /// System.Collections or System.Collections.Generic namespaces. For example,
            /// System.Int32 passes, while a core-library type in System.IO is rejected. A rejection
            /// throws SerializationException, which DeserializeUserInfo turns into false.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName), false);

                bool allowed = type != null
                    && !typeof(Delegate).IsAssignableFrom(type)
                    && type.FullName != "System.DelegateSerializationHolder"
                    && (type.Assembly == typeof(UserInfo).Assembly
                        || (type.Assembly == typeof(object).Assembly
                            && (type.Namespace == "System" || type.Namespace == "System.Collections" || type.Namespace == "System.Collections.Generic")));

                if (!allowed)
                {
                    throw new SerializationException("Unexpected type in user info file: " + typeName);
                }

                return type;
            }
        } // end UserInfoBinder class

        //--------------------------------------------------
        // Calibration Reminder Timer
        //--------------------------------------------------
        private void calRemindTimer_Tick(object sender, EventArgs e) 
        {
            // Each reminder tick delegates to CheckForCalReminder; the handler keeps no state of
            // its own.
            CheckForCalReminder();
        } // end calRemindTimer_Tick 

        //--------------------------------------------------
        // Live Mode Timer
        //--------------------------------------------------
        private void liveModeTimer_Tick(object sender, EventArgs e)
        {
            // Runs once per liveModeTimer interval while live mode is on. crossValue ends as 0 or
            // 1 from the contrast adjustment, 2 or 3 from the focus check when focus mode is on,
            // or stays 0 when a scan is started instead. The final value is sent to the camera as
            // the overlay cross color.
            int crossValue = 0;
            this.truCheckCamera.ResetZoom();

            // Live mode turns itself off on the 241st tick since it was last stopped, and the rest
            // of this tick still runs afterwards.
            this.liveCount++;
            if (this.liveCount > 240)
            {
                this.LiveMode(false);
                ChangeScanMode(initialButtonText);
            }

            // The laser is switched off and the saved lighting re-applied on every tick.
            this.truCheckCamera.SetLaserState(false);
            ((RemotePanel)this.truCheckCamera).SetLighting(this.systemSettings.lastSelectedLights);

            // A nonzero specular mode from the native layer, or DPM grading, routes the tick to
            // the contrast and brightness adjustment. Otherwise the panel starts an ordinary scan.
            if (this.tcObj.GetSettingSpecularMode() != 0 || this.systemSettings.enableDpmGrade)
            {
                int curTop, curRight, curBottom, curLeft;

                if (this.InMultiMode)
                {
                    // Multi mode sends -1 for every edge.
                    curTop = curLeft = curRight = curBottom = -1;
                }
                else
                {
                    curTop = truCheckCamera.CodeTop;
                    curLeft = truCheckCamera.CodeLeft;
                    curRight = truCheckCamera.CodeRight;
                    curBottom = truCheckCamera.CodeBottom;
                    // Each edge outside the open range from zero to the image size becomes -1. For
                    // an image 640 wide and 480 high, a top of 0 or 480 becomes -1, while a top of
                    // 10 and a right of 639 are kept. The uint casts apply only after the <= 0
                    // test has already caught negatives.
                    if (curTop <= 0 || (uint)curTop >= this.imageHeight)
                    {
                        curTop = -1;
                    }
                    if (curLeft <= 0 || (uint)curLeft >= this.imageWidth)
                    {
                        curLeft = -1;
                    }
                    if (curBottom <= 0 || (uint)curBottom >= this.imageHeight)
                    {
                        curBottom = -1;
                    }
                    if (curRight <= 0 || (uint)curRight >= this.imageWidth)
                    {
                        curRight = -1;
                    }
                }
                //Specular Mode
                crossValue =  this.tcObj.AdjustContrastBrightness(0, 0, curTop, curBottom, curLeft, curRight, 1) == 0 ? 0 : 1;
            }
            else
            {
                this.activeRemotePanel.BeginScan();
            }
            if (this.inFocusMode)
            {
                // The focus result is stored in isCameraFocused and overrides any value set above:
                // 3 when focused, 2 when not.
                isCameraFocused = CheckFocusOnVerify();
                crossValue = isCameraFocused ? 3 : 2;
            }

            if (this.systemSettings.enableAvgAngles && this.systemSettings.verifyDmx)
            {
                // Averaging applies only when both enableAvgAngles and verifyDmx are set. The
                // native start angle is shifted down by one for the camera, with 0 kept as 0; for
                // example, 3 becomes 2 and 1 becomes 0.
                scanAngleNumber = this.tcObj.GetStartDecodeAngle();
                this.truCheckCamera.SetAverageAngles(true);
                this.truCheckCamera.SetScanAngle(scanAngleNumber == 0 ? 0 : (scanAngleNumber - 1));
            }
            else
            {
                this.truCheckCamera.SetAverageAngles(false);
            }

            this.truCheckCamera.SetCrossColor(crossValue);
        } // end liveModeTimer_Tick

        //--------------------------------------------------
        // Thread Print Report
        //--------------------------------------------------
        private void ThreadPrintReport()
        {
            // Prints the report file named by fname through resultPrinter while holding
            // threadSyncVariable and working from workingDir. Only InvalidPrinterException is
            // handled here, by showing a message. The finally block restores the directory and
            // releases the lock on every path out of the try.
            try
            {
                Monitor.Enter(threadSyncVariable);
                ChangeWorkingDirectory(this.workingDir);

            streamToPrint = new StreamReader(fname, Encoding.Default);
            // Full reports open with five header lines. The first, second and fifth are skipped,
            // the third is kept as verificationDateTime and the fourth as truCheckVersion. Strip
            // reports skip none, so verificationDateTime keeps its earlier value.
            if (!isStripReport)
            {
                streamToPrint.ReadLine();      // 'TruCheck DMX Report'
                streamToPrint.ReadLine();      // return value 
                verificationDateTime = streamToPrint.ReadLine();
                truCheckVersion = streamToPrint.ReadLine();      // Version number
                streamToPrint.ReadLine();      // information about logged in user
            }
            // The document name carries the date read above, or for strip reports the date left
            // from an earlier run.
            resultPrinter.DocumentName = "Ralmevio Report " + verificationDateTime;
            // Print runs before the reader is closed, so streamToPrint stays open, positioned
            // after any header lines, for the whole print job.
            resultPrinter.Print();
            streamToPrint.Close();
            streamToPrint.Dispose();
            }
            catch (System.Drawing.Printing.InvalidPrinterException)
            {
                this.ShowMessageBox("The selected printer is invalid or not responsive.  Please check connections and try again",
                    "Invalid Printer",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
            finally
            {
                // This runs after success, after the printer error and after any other exception
                // thrown inside the try.
                RestoreWorkingDirectory();
                Monitor.Exit(threadSyncVariable);
            }
        } // end ThreadPrintReport method

    }// end of class

} // end TruCheckUSB Namespace
