using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;

namespace TruCheckUSB
{
	internal abstract class RemotePanel : Control
	{
		#region public variables
		public bool supressWidRelatedMessageBoxErrorMessages;
		public bool bShowProgress;
		#endregion

		#region private/protected variables
		protected static readonly DependencyProperty ParentWindowProperty;
		protected static readonly DependencyProperty CanvasControlProperty;
		private string serialFilename;
		private List<AddOnFeatures> enabledFeatures;

		// settings
		protected bool standby;
		protected bool filesUpdated;
		protected bool memoryPresent;
		protected bool formatFileSystem;
		protected bool useDetailedLogging;
		protected string workingDir;
		protected string secondaryDeviceSerial;
		protected TruCheckRemote.RemoteType typeOfRemote;
		protected StatusWindow frmStatus;
		protected SystemSettings remoteSettings;
		protected RemoteConfiguration remoteConfig;
		#endregion

		#region public abstract methods
		public abstract void Abort();
        public abstract void BeginScan();
        
        /// <summary>
        /// UnInitDevice is called before destruction
		/// clean up and unintialize the device.
		/// </summary>
		public abstract void UnInitDevice();

		/// <summary>
		/// refresh the settings displayed to the GUI
		/// </summary>
		public abstract void RefreshContent();

		// other xml configuration options
		/// <summary>
		/// the width of the captured image
		/// </summary>
		public abstract uint ImageWidth { get; }

		/// <summary>
		/// the height of the captured image
		/// </summary>
		public abstract uint ImageHeight { get; }

		/// <summary>
		/// Serial Number of the attached TruCheck device
		/// </summary>
		public abstract string DeviceSerial { get; }

		/// <summary>
		/// Serial Number of the attached TruCheck device
		/// </summary>
		public abstract string SecondaryDeviceSerial { get; }


		/// <summary>
		/// drops the TC device into stand by mode. lower power, but no interupt capable.
		/// this property will force the device to wait for a request before sending
		/// stand by messages
		/// </summary>
		public abstract bool StandBy { set; }

		/// <summary>
		/// Enables the filter to remove streaks and lines from Camera Based Devices
		/// </summary>
		public abstract bool ImageCorrection { get; set; }

		/// <summary>
		/// Enables Mirror mode for Camera Based Devices
		/// </summary>
		public abstract bool MirrorMode { set; }

		/// <summary>
		/// Black Level value used by the histogram
		/// </summary>
		public abstract ushort BlackLevel { set; }

		public abstract void SaveAdvancedCal();

		public abstract void SaveRemoteConfig();

		public abstract void SetConfigOverrideFlag();

		public abstract bool GetConfigOverrideFlag();

		public abstract void ClearConfigOverrdeFlag();

		public abstract void SaveDefaultConfig();

		public abstract bool LoadAdvancedCal();

		public abstract bool LoadRemoteConfig();

		public abstract bool LoadDefaultConfig();

		/// <summary>
		/// passes in directory that stores all the required files to connect and communicate with
		/// tc hardware. This is also inheritied by cycle
		/// throws a PreInitDeviceErrorException if the device is in an unusable state
		/// </summary>
		public abstract bool InitDevice(bool coreValid, bool formatFS, bool detailedLogging);

		/// <summary>
		/// Loads the Debug information
		/// </summary>
		protected abstract void LoadInfoFromDebugStream(System.IO.Stream debugStream);

		/// <summary>
		/// save the debug file
		/// </summary>
		protected abstract void SaveDebugDataThreadStart(object parameters);

		#region Working with remote memory
		protected abstract void SaveFileToRemoteMemory(string path, string fileName);

		protected abstract bool LoadFileFromRemoteMemory(string path, string fileName, int approxSize);
		#endregion

		internal abstract void DrawElement(System.Windows.UIElement elementToDraw);

		#endregion

		#region public variables

		/// <summary>
		/// variable that keeps a record of the working directory
		/// and forces a trailing "\"
		/// </summary>
		public string WorkingDirectory
		{
			get
			{
				return workingDir;
			}
			set
			{
				workingDir = value;
				if (!workingDir.EndsWith("\\"))
				{
					workingDir += "\\";
				}
			}
		}

		/// <summary>
		/// Gets the Remote Type of the object
		/// </summary>
		public TruCheckRemote.RemoteType TypeOfRemote
		{
			get
			{
				return typeOfRemote;
			}
		}

		/// <summary>
		/// Settings for the device. Non-persistant
		/// </summary>
		public SystemSettings RemoteSettings
		{
			get
			{
				return remoteSettings;
			}
		}

		/// <summary>
		/// Configuration for the device. This is based on the Settings for the device. Persisitant
		/// </summary>
		public RemoteConfiguration RemoteConfig
		{
			get
			{
				return remoteConfig;
			}
			set
			{
				remoteConfig = value;
			}
		}

		/// <summary>
		/// Calibration Information for the device. Persisitant
		/// </summary>
		internal CalibrationSettings[] RemoteCalibration { get; set; }


		/// <summary>
		/// the codes height. set this to -1 for automatic
		/// </summary>
		public virtual int CodeTop { get; set; }

		/// <summary>
		/// Left edge defines vertical scan line boundary
		/// </summary>
		public virtual int CodeLeft { get; set; }

		/// <summary>
		/// Right edge defines vertical scan line boundary
		/// </summary>
		public virtual int CodeRight { get; set; }

		/// <summary>
		/// the codes vertical position. set this to -1 for automatic
		/// </summary>
		public virtual int CodeBottom { get; set; }

		/// <summary>
		/// Determines wether or not the device is running in live mode
		/// </summary>
		public virtual bool LiveMode { get; set; }

		/// <summary>
		/// Determines wether or not the device is running in multi mode
		/// </summary>
		public virtual bool InMultiMode { get; set; }

		/// <summary>
		/// Determines wether or not the device has updated files
		/// </summary>
		public virtual bool FilesUpdated { get; set; }

		/// <summary>
		/// an image of 6 bits per pixel intensity values
		/// </summary>
		public virtual System.Drawing.Bitmap ScanImage { get; set; }

		/// <summary>
		/// List of Add-on features available
		/// </summary>
		public List<AddOnFeatures> EnabledFeatures
		{
			get { return new List<AddOnFeatures>(enabledFeatures); }
		}

		public System.Windows.Window ParentWindow
		{
			get { return (Window)GetValue(ParentWindowProperty); }
			set { SetValue(ParentWindowProperty, value); }
		}

		public System.Windows.Controls.Canvas CanvasControl
		{
			get { return (Canvas)GetValue(CanvasControlProperty); }
		}
		#endregion

		#region constructors (incl static)
		/// <summary>
		/// variable to make sure all is wired up ok
		/// </summary>
		static RemotePanel()
		{
			ParentWindowProperty = DependencyProperty.Register("ParentWindow",
				typeof(System.Windows.Window), typeof(RemotePanel),
				new FrameworkPropertyMetadata(null));

			CanvasControlProperty = DependencyProperty.Register("CanvasControl",
				typeof(System.Windows.Controls.Canvas), typeof(RemotePanel),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(RemotePanel),
				new FrameworkPropertyMetadata(typeof(RemotePanel)));
		}

		/// <summary>
		/// constructor for the remote_panel. Sets all the flags to defaults
		/// </summary>
		public RemotePanel() {
		
			filesUpdated = false;
			bShowProgress = false;

			formatFileSystem = false;
			useDetailedLogging = false;

			supressWidRelatedMessageBoxErrorMessages = false;
			CodeTop = -1;
			CodeLeft = -1;
			CodeRight = -1;
			CodeBottom = -1;
			// init ui stuff to null
			frmStatus = null;

			// settings objects
			remoteConfig = new RemoteConfiguration();
			remoteSettings = new SystemSettings();

			enabledFeatures = new List<AddOnFeatures>();

			// cal settings objects
			RemoteCalibration = new CalibrationSettings[19];
			for (int i = 0; i < RemoteCalibration.Length; i++) {
				RemoteCalibration[i] = new CalibrationSettings();
			}
		}
		#endregion

		protected void CreateAndShowStatusWindow(string message, int stepSize, int maximum) {
			Dispatcher.Invoke(new Action(
				() =>
				{
					frmStatus = new StatusWindow(message, 0) {
						Owner = ParentWindow,
						StepSize = stepSize,
						ProgressMaximum = maximum,
					};
					frmStatus.ShowAsDialog();
				}));
		}

		public bool LoadDebugFile(string fileName, out string wdfVersionInfo) {
			bool result = false;

			long startingFilePosition = 0;
			Int64 dataLength = 0;
			Int32 iLength;
			Int32 i, nameLength;
			byte[] TempFileData;
			byte[] FileData;
			string sFileName;
			string sTempFileName;

			System.IO.BinaryReader wdfFileReader = null;
			System.IO.MemoryStream debugStream = null;

			wdfVersionInfo = null;

			System.IO.FileStream wdfFileStm = null;
			System.Windows.Resources.StreamResourceInfo debugFile = null;
			bool usePackagedFile = false;

			try {
				wdfFileStm = System.IO.File.OpenRead(fileName);
			}
			catch (Exception) {
				usePackagedFile = true;
				debugFile = System.Windows.Application.GetResourceStream(new Uri(fileName));
			}

			using (wdfFileStm) {
				try {
					wdfFileReader = new System.IO.BinaryReader(usePackagedFile ? debugFile.Stream : wdfFileStm);
					if (fileName.ToLower().Contains(".tcd")) {
						if (typeOfRemote == TruCheckRemote.RemoteType.Laser) {
							result = true;
							debugStream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(fileName));
						}
					}
					else {
						//get the version info
						iLength = wdfFileReader.ReadInt32();
						if (iLength <= 20) {
							char[] c = wdfFileReader.ReadChars(iLength);
							wdfVersionInfo = new string(c);
						}
						else {
							//just a file badly generated, reset position
							wdfFileReader.BaseStream.Seek(0,System.IO.SeekOrigin.Begin);
						}

						while (true) {
							dataLength = wdfFileReader.ReadInt64();
							nameLength = wdfFileReader.ReadInt32();
							sFileName = new string(wdfFileReader.ReadChars(nameLength));
							//cut off the file path if it exists
							iLength = sFileName.LastIndexOf("\\");
							if (iLength != -1) {
								sFileName = sFileName.Substring(iLength + 1, sFileName.Length - iLength - 1);
							}
							sTempFileName = sFileName.ToLower();

							startingFilePosition = wdfFileReader.BaseStream.Position;
							i = 0;
							// read in the data
							TempFileData = wdfFileReader.ReadBytes((int)dataLength);
							FileData = new byte[dataLength];
							//decrypt the file info
							foreach (byte b in TempFileData) {
								FileData[i++] = TruCheckRemote.WidFileInterop.DecryptByte(b, startingFilePosition++);
							}
							// for now, just load in the image
							if (sTempFileName.Contains(".bmp")) {
								if (typeOfRemote == TruCheckRemote.RemoteType.Laser) {
									break;
								}
								result = true;
								debugStream = new System.IO.MemoryStream(FileData);
							}
							else if (sTempFileName.Contains(".wid")) {
								if (typeOfRemote != TruCheckRemote.RemoteType.Laser) {
									break;
								}
								result = true;
								debugStream = new System.IO.MemoryStream(FileData);
							}		
							else if (sTempFileName.Equals("tcset.txt") || sTempFileName.Equals("tccal.txt")
									|| sTempFileName.Equals("usbset.dat") || sTempFileName.Equals("usbsetv2.dat")
									|| sTempFileName.Equals("usbcal.dat") || sTempFileName.Equals("usbdpmcal.txt")) {
                                System.IO.File.WriteAllBytes((workingDir + sFileName), FileData);
							}
							else if (sTempFileName.Contains(".dat")) {						
								//save off the file
                                System.IO.File.WriteAllBytes(workingDir + sFileName.Substring(sTempFileName.IndexOf(".dat") - 2,6), FileData);
							}
							else if (sTempFileName.Contains(".tos")) {
                                System.IO.File.WriteAllBytes(workingDir.Replace("Settings\\","") + System.IO.Path.GetFileName(sFileName), FileData);
							}

							// go to the next record
							wdfFileReader.BaseStream.Seek(1, System.IO.SeekOrigin.Current);
						}
					}
				}
				catch (System.IO.EndOfStreamException) {
					// noop, it's the end of the file
				}
				catch (Exception ex) {
					// something went wrong. Oh well, it's just a debug file
					System.Windows.MessageBox.Show(string.Format("{0}\n{1}", ex.Message, ex.StackTrace), 
						"Error reading debug file", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				finally {
					// close the file and return whether the code was valid or not
					if (wdfFileReader != null) {
						wdfFileReader.Close();
					}

					if (result) {
						LoadInfoFromDebugStream(debugStream);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Loades a debug file and extracts the image portion
		/// </summary>
		public bool LoadDebugFileImage(string fileName, ref System.Drawing.Bitmap wdfBitmapImage)
		{
			bool result = false;

			long startingFilePosition = 0;
			Int64 dataLength = 0;
			Int32 iLength;
			Int32 i, nameLength;
			byte[] TempFileData;
			byte[] FileData;
			string sFileName;
			string sTempFileName;

			wdfBitmapImage = null;

			System.IO.BinaryReader wdfFileReader = null;
			System.IO.MemoryStream debugStream = null;

			System.IO.FileStream wdfFileStm = null;
			System.Windows.Resources.StreamResourceInfo debugFile = null;
			bool usePackagedFile = false;

			try {
				wdfFileStm = System.IO.File.OpenRead(fileName);
			}
			catch (Exception) {
				usePackagedFile = true;
				debugFile = System.Windows.Application.GetResourceStream(new Uri(fileName));
			}

			using (wdfFileStm) {
				try {
					wdfFileReader = new System.IO.BinaryReader(usePackagedFile ? debugFile.Stream : wdfFileStm);
					if (fileName.ToLower().Contains(".tcd")) {
						if (typeOfRemote == TruCheckRemote.RemoteType.Laser) {
							result = true;
							debugStream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(fileName));
						}
					}
					else {
						//get the version info
						iLength = wdfFileReader.ReadInt32();
						if (iLength <= 20) {
							wdfFileReader.ReadChars(iLength);
						}
						else {
							wdfFileReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
						}

						while (true) {
							dataLength = wdfFileReader.ReadInt64();
							nameLength = wdfFileReader.ReadInt32();
							sFileName = new string(wdfFileReader.ReadChars(nameLength));
							//cut off the file path if it exists
							iLength = sFileName.LastIndexOf("\\");
							if (iLength != -1) {
								sFileName = sFileName.Substring(iLength + 1, sFileName.Length - iLength - 1);
							}
							sTempFileName = sFileName.ToLower();

							startingFilePosition = wdfFileReader.BaseStream.Position;
							i = 0;
							// read in the data
							TempFileData = wdfFileReader.ReadBytes((int)dataLength);
							FileData = new byte[dataLength];
							//decrypt the file info
							foreach (byte b in TempFileData) {
								FileData[i++] = TruCheckRemote.WidFileInterop.DecryptByte(b, startingFilePosition++);
							}
							// for now, just load in the image
							if (sTempFileName.Contains(".bmp")) {
								if (typeOfRemote == TruCheckRemote.RemoteType.Laser) {
									break;
								}
								result = true;
								debugStream = new System.IO.MemoryStream(FileData);
							}
							else if (sTempFileName.Contains(".wid")) {
								if (typeOfRemote != TruCheckRemote.RemoteType.Laser) {
									break;
								}
								result = false;
							}

							// go to the next record
							wdfFileReader.BaseStream.Seek(1, System.IO.SeekOrigin.Current);
						}
					}
				}
				catch (System.IO.EndOfStreamException) {
					// noop, it's the end of the file
				}
				catch (Exception ex) {
					// something went wrong. Oh well, it's just a debug file
					System.Windows.MessageBox.Show(string.Format("{0}\n{1}", ex.Message, ex.StackTrace),
						"Error reading debug file", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				finally {
					// close the file and return whether the code was valid or not
					if (wdfFileReader != null) {
						wdfFileReader.Close();
					}

					if (result) {
						wdfBitmapImage = new System.Drawing.Bitmap(debugStream);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// save the debugged data to a file
		/// </summary>
		public void SaveDebugData(string softwareVer, string debugFileName) {
			System.Threading.Thread saveThread = new System.Threading.Thread(
					new System.Threading.ParameterizedThreadStart(SaveDebugDataThreadStart));

			saveThread.Start(new string[] { softwareVer, debugFileName });

			CreateAndShowStatusWindow("Creating debug file", 15, 135);
		}

		public string CreateLegacyFileNameFromSerial(string serial) {
			if (serial.Length != 16) {
				return null;
			}

			serialFilename = "";
			int firstDigit, secondDigit;
			for (int i = 0; i < serial.Length / 2; i++) {
				firstDigit = serial[i * 2] - '0';
				secondDigit = serial[i * 2 + 1] - '0';
				serialFilename += ((firstDigit + secondDigit) % 10).ToString();
			}
			return serialFilename.Substring(2, 6);
		}

		public string CreateFileNameFromSerial(string serial) {
			if (serial.Length != 16) {
				return null;
			}

			uint hashCode = (uint)SerialHash(serial);
			serialFilename = "";
			uint divisor = 1;
			for (int i = 0; i < 6; i++) {
				serialFilename += ConvertBase36ToAlphaNumeric((hashCode / divisor) % 36);
				divisor = divisor * 36;
			}

			return serialFilename;
		}

		/// <summary>
		/// The string hash of a 32-bit .NET Framework process, written out so that a serial gives
		/// the same file names in every process, whatever its bitness or runtime
		/// </summary>
		private static int SerialHash(string serial) {
			unchecked {
				int hash1 = (5381 << 16) + 5381;
				int hash2 = hash1;
				// the characters are taken in pairs, the first in the low half of each word
				for (int i = 0; i < serial.Length; i += 4) {
					hash1 = ((hash1 << 5) + hash1 + (hash1 >> 27)) ^ (serial[i] | (i + 1 < serial.Length ? serial[i + 1] << 16 : 0));
					if (i + 2 < serial.Length) {
						hash2 = ((hash2 << 5) + hash2 + (hash2 >> 27)) ^ (serial[i + 2] | (i + 3 < serial.Length ? serial[i + 3] << 16 : 0));
					}
				}
				return hash1 + (hash2 * 1566083941);
			}
		}

		private char ConvertBase36ToAlphaNumeric(uint x) {
			//convert the binary to base 36, with letters first and then numbers for
			//the base 36
			x %= 36;
			if (x < 26) {
				return (char)(x + 'A');
			}
			return (char)(x - 26 + '0');
		}

		/// <summary>
		/// Decrypts a feature key and checks validity
		/// </summary>
		/// <param name="licFile">The license file</param>
		/// <param name="validityInDays">string containing day validity as a positive number, -1 for infinite, and "N/A" for invalid keys</param>
		public bool ActivateFeature(string licFile, out string validityInDays, bool saveToRemote) {
			int validityRemainingInHours = 0;
			bool result = false;
			if (System.IO.File.Exists(licFile)) {
				//variables
				byte[] license = null;
				string dateActivated = "";
				string dateExpired = "";
				string serialNumber = DeviceSerial;
				string licKeyType = licFile.Substring(licFile.LastIndexOf(".") - 2, 2);
				byte licKeyTypeByte = System.Convert.ToByte(licKeyType, 16);
				using (var SHA1 = new System.Security.Cryptography.SHA1Managed()) {
					var Unicode = new System.Text.UnicodeEncoding();
					var rsaDeformatter = new System.Security.Cryptography.RSAPKCS1SignatureDeformatter();
					var r = new System.IO.StreamReader(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/ZendaNor;component/Resources/publickey.xml")).Stream);
					using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider(2048)) {
						rsa.FromXmlString(r.ReadToEnd());
						r.Close();
						r.Dispose();
						//step 1, read in the license file
						using (System.IO.FileStream fs = new System.IO.FileStream(licFile, System.IO.FileMode.Open)) {
							try {
								System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
								license = br.ReadBytes(128);
								dateActivated = Unicode.GetString(System.Convert.FromBase64String(br.ReadString()));
								dateExpired = Unicode.GetString(System.Convert.FromBase64String(br.ReadString()));
								br.Close();
								fs.Close();
							}
							catch {
							}
						}

						//step 2, copy, concat and hash 'em all!
						byte[] licenseData = Unicode.GetBytes(serialNumber + licKeyType + dateActivated + dateExpired);
						byte[] licenseHash = SHA1.ComputeHash(licenseData);

						//set up to verify the signature
						rsaDeformatter.SetHashAlgorithm("SHA1");
						rsaDeformatter.SetKey(rsa);

						//see if the key is valid
						try {
							validityInDays = (DateTime.ParseExact(dateExpired, "MM-dd-yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture) -
								DateTime.ParseExact(dateActivated, "MM-dd-yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture)).Days.ToString();
							validityRemainingInHours = (int)(DateTime.ParseExact(dateExpired, "MM-dd-yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture) - DateTime.Now).TotalHours;
						}
						catch {
							validityInDays = "N/A";
						}
						if (license != null && rsaDeformatter.VerifySignature(licenseHash, license)) {
							if ((validityInDays.Equals("-1")) || (validityRemainingInHours > 0)) {
								//if its valid and has time remaining
								result = true;
								enabledFeatures.Add((AddOnFeatures)(int)licKeyTypeByte);
								if (saveToRemote) {
									// copy the validated license back to the device
									System.IO.File.Copy(licFile, string.Format("{0}lic{1}.wlc", this.workingDir, licKeyType), true);
									SaveFileToRemoteMemory(this.workingDir, string.Format("lic{0}.wlc", licKeyType));
									System.IO.File.Delete(string.Format("{0}lic{1}.wlc", this.workingDir, licKeyType));
								}
							}
						}
					}
				}
			}
			else {
				validityInDays = "N/A";
			}

			// return the result
			return result;
		}

		#region stream file commands
		/// <summary>
		/// Writes the current setting files to the local machine
		/// </summary>
		/// <returns>bool if the write was a success</returns>
		protected bool WriteRemoteConfigToLocalFile() {
			bool result = true;
			string filename = string.Format("{0}{1}_s.dat",
				this.workingDir, this.CreateFileNameFromSerial(this.DeviceSerial));
			try {
				// save off the settings as a file
				remoteSettings.use_mod_centers = false;
				using (System.IO.FileStream settingsStream = new System.IO.FileStream(filename, 
								System.IO.FileMode.Create)) {
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = 
										new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					formatter.Serialize(settingsStream, remoteSettings);
					settingsStream.Close();
				}

				// sometimes we dont set this
				if (remoteConfig != null) {
					filename = string.Format("{0}{1}_z.dat",
						this.workingDir, this.CreateFileNameFromSerial(this.DeviceSerial));

					// save off the configuration as a file
					using (System.IO.FileStream settingsStream = new System.IO.FileStream(filename,
									System.IO.FileMode.Create)) {
						System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
											new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
						formatter.Serialize(settingsStream, remoteConfig);
						settingsStream.Close();
					}
				}
			}
			catch (Exception e) {
				using (System.IO.StreamWriter writer = System.IO.File.AppendText("hwstatus.txt")) {
					writer.WriteLine("----------");
					writer.WriteLine("exception was thrown writing config to local files");
					writer.WriteLine("{0} was caught", e);
					writer.WriteLine("----------");
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Read's the remote settings from either a local file or the remote machine
		/// </summary>
		/// <returns>Bool if the reading of the file was successful</returns>
		protected bool ReadRemoteSettingsFromLocalFile() {
			bool result = false;
			string filename = string.Format("{0}{1}_s.dat",
				this.workingDir, this.CreateFileNameFromSerial(DeviceSerial));
			result = this.ReadRemoteSettingsFromLocalFile(filename);
			return result;
		}

		/// <summary>
		/// Read's the remote settings from either a local file or the remote machine
		/// </summary>
		/// <param name="filename">Name of the file to load</param>
		/// <returns>Bool if the reading of the file was successful</returns>
		protected bool ReadRemoteSettingsFromLocalFile(string filename) {
			bool result = false;
			object savedObj = null;
			System.IO.FileStream inStm = null;
			CrossVersionDeserializationBinder versionBinder;

			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = 
						new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

			// use the custome binder
			formatter.Binder = new CrossVersionDeserializationBinder();

			if (typeOfRemote != TruCheckRemote.RemoteType.Laser) {

				if (System.IO.File.Exists(workingDir + "usbset.dat"))
				{
					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog("Reading from usbset.dat");

					inStm = new System.IO.FileStream(workingDir + "usbset.dat", System.IO.FileMode.Open);
				}
				else if (System.IO.File.Exists(workingDir + "usbsetv2.dat"))
				{
					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog("Reading from usbsetv2.dat");

					inStm = new System.IO.FileStream(workingDir + "usbsetv2.dat", System.IO.FileMode.Open);
				}
				else if (System.IO.File.Exists(filename))
				{
					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog(string.Format("Reading from {0}", filename));

					inStm = new System.IO.FileStream(filename, System.IO.FileMode.Open);
				}

			}
			else {
				if (System.IO.File.Exists(filename)) {
					inStm = new System.IO.FileStream(filename, System.IO.FileMode.Open);
				}
			}
			if (inStm != null) {
				if (this is TruCheckUSB.CameraPanel)
					((CameraPanel)this).AddToHwLog("Valid stream.");
				
				try {
					#region saving settings
					versionBinder = (formatter.Binder as CrossVersionDeserializationBinder);
					result = true;

					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog("Attempting to deserialize the stream.");

					savedObj = formatter.Deserialize(inStm);
					inStm.Close();

					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog("Success.");

					// due to string field that cant be null, we have to deal with serialization issues
					if (versionBinder.MajorRev < 2 || (versionBinder.MajorRev == 2 && (versionBinder.MinorRev < 2 || (versionBinder.MinorRev == 2 && versionBinder.Build <= 3)))) {
						if (this is TruCheckUSB.CameraPanel)
							((CameraPanel)this).AddToHwLog("Old settigns file detected. Converting.");

						remoteSettings.CopyFrom(savedObj as OldSystemSettings);
					}
					else {
						if (this is TruCheckUSB.CameraPanel)
							((CameraPanel)this).AddToHwLog("Attempting to convert deserialized data to settings.");


						// try to load the settings
						SystemSettings settings = savedObj as SystemSettings;

						if (settings != null) {
							if (this is TruCheckUSB.CameraPanel)
								((CameraPanel)this).AddToHwLog("Success. Validating.");

							settings.Validate();
						}
						else {
							if (this is TruCheckUSB.CameraPanel)
								((CameraPanel)this).AddToHwLog("Failed.");
						}

						remoteSettings.CopyFrom(settings);

						// try to make sense of version-to-version incompatibility
						// settings up to 2.3.5 kept the laser offset in cutoutOffset
						if (versionBinder.MajorRev < 2 || (versionBinder.MajorRev == 2 && (versionBinder.MinorRev < 3 || (versionBinder.MinorRev == 3 && versionBinder.Build <= 5)))) {
							remoteSettings.laserOffset = remoteSettings.cutoutOffset;
							remoteSettings.cutoutWidth = -1;
							remoteSettings.cutoutHeight = -1;
							remoteSettings.cutoutOffset = -1;
						}
						// add wavelength on duo/tct
						else if (versionBinder.MajorRev < 2 || (versionBinder.MajorRev == 2 && (versionBinder.MinorRev < 3 || (versionBinder.MinorRev == 3 && versionBinder.Build <= 16)))) {
							remoteSettings.wavelength = -1;
						}
					}
					#endregion
				}
				catch (Exception e) {
					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog(string.Format("Exception was thrown. Exception said: {0}", e.Message));
					
					result = false;
				}
				finally {
					if (System.IO.File.Exists(workingDir + "usbset.dat")) {
						System.IO.File.Delete(workingDir + "usbset.dat");
					}

					if (System.IO.File.Exists(workingDir + "usbsetv2.dat"))
					{
						System.IO.File.Delete(workingDir + "usbsetv2.dat");
					}

					// clean up the tco file
					inStm.Dispose();
				}
			}
			else {
				if (this is TruCheckUSB.CameraPanel)
					((CameraPanel)this).AddToHwLog("Could not get a valid file stream.");

				result = false;
			}

			if (this is TruCheckUSB.CameraPanel)
				((CameraPanel)this).AddToHwLog(string.Format("Complete. returning {0}", result));
			return result;
		}

		/// <summary>
		/// Read's the remote config from either a local file or the remote machine
		/// </summary>
		/// <returns>Bool if the reading of the file was successful</returns>
		protected bool ReadRemoteConfigFromLocalFile() {
			bool result = false;
			string filename = string.Format("{0}{1}_z.dat",
				this.workingDir, this.CreateFileNameFromSerial(this.DeviceSerial));
			result = this.ReadRemoteConfigFromLocalFile(filename);
			return result;
		}

		/// <summary>
		/// Read's the remote config from either a local file or the remote machine
		/// </summary>
		/// <param name="filename">Name of the file to load</param>
		/// <returns>Bool if the reading of the file was successful</returns>
		protected bool ReadRemoteConfigFromLocalFile(string filename) {
			bool result = false;
			System.IO.FileStream inStm = null;

			if (this is TruCheckUSB.CameraPanel)
				((CameraPanel)this).AddToHwLog(string.Format("Looking for {0}", filename));

			if (System.IO.File.Exists(filename)) {
				inStm = null;
				try {
					result = true;
					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog("Found.");

					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
						new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					formatter.Binder = new CrossVersionDeserializationBinder();


					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog("Creating stream.");
					
					inStm = new System.IO.FileStream(filename, System.IO.FileMode.Open);

					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog("Stream valid, attempting to deserialize");

					this.remoteConfig = formatter.Deserialize(inStm) as RemoteConfiguration;

					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog("done.");
				}
				catch (Exception e) {
					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog(string.Format("Exception was thrown. Exception said: {0}", e.Message));
					
					result = false;

					if (this is TruCheckUSB.CameraPanel)
						((CameraPanel)this).AddToHwLog("Setting defaults.");
					
					//set some defaults users wont hate us for
					this.remoteConfig = new RemoteConfiguration();
				}
				finally {
					if (inStm != null) {
						inStm.Dispose();
					}
				}
			}
			this.ImageCorrection = this.remoteSettings.useAdvancedCorrection;

			remoteSettings.use_mod_centers = false;

			if (this is TruCheckUSB.CameraPanel)
				((CameraPanel)this).AddToHwLog(string.Format("Complete. returning {0}", result));
			return result;
		}
		#endregion

		#region Override flag commands
		/// <summary>
		/// Sets the override flag. This will allow newly loaded files to be saved over existing local versions
		/// </summary>
		public void SetLocalOverrideFlag()
		{
			string filename = "localoverride.dat";
			using (System.IO.FileStream overrideFlag = System.IO.File.Create(this.workingDir + filename))
			{
				byte[] info = new byte[] { 0x01 };
				overrideFlag.Write(info, 0, info.Length);
			}

		}

		/// <summary>
		/// Clears the override flag.
		/// </summary>
		public void ClearLocalOverrdeFlag()
		{
			string filename = "localoverride.dat";
			using (System.IO.FileStream overrideFlag = System.IO.File.Create(this.workingDir + filename))
			{
				byte[] info = new byte[] { 0x00 };
				overrideFlag.Write(info, 0, info.Length);
			}
		}

		/// <summary>
		/// Gets the current value of the override flag.
		/// </summary>
		/// <returns>Bool - indicating if the override flag is set</returns>
		public bool GetLocalOverrideFlag()
		{
			string filename = "localoverride.dat";
			if (System.IO.File.Exists(this.workingDir + filename))
			{
				using (System.IO.FileStream overrideFlag = System.IO.File.OpenRead(this.workingDir + filename))
				{
					byte[] info = new byte[] { 0x00 };
					overrideFlag.Read(info, 0, info.Length);
					if (info[0] > 0x00)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			else
			{
				return false;
			}

		}
		#endregion
		
		#region event handling
		protected void OnStartButton(object sender, TruCheckRemote.StartButtonEvent sEvent) {
			if (StartButton != null) {
				StartButton(sender, sEvent);
			}
		}

		protected void OnDeviceChanged(TruCheckRemote.DeviceMessage m) {
			if (DeviceChanged != null) {
				DeviceChanged(m);
			}
		}

		protected void OnScanCompleted(object source) {
			if (ScanCompleted != null) {
				ScanCompleted(source);
			}
		}

		protected void OnDoubleClick(int y) {
			if (DoubleClicked != null) {
				DoubleClicked(y);
			}
		}

		protected void OnStandbyStateChanged(bool inStandbyMode) {
			if (StandbyStateChanged != null) {
				StandbyStateChanged(inStandbyMode);
			}
		}

		protected void OnInternalDeviceAction(TruCheckRemote.ActionType type) {
			if (InternalDeviceAction != null) {
				InternalDeviceAction(type);
			}
		}

		protected void OnImageReceived(IntPtr imagePtr) {
			if (ImageReceived != null) {
				ImageReceived(imagePtr);
			}
		}
		/// <summary>
		/// triggered when the system receives scan data
		/// scans can happen back to back, so we need to let the gui know
		/// as soon as the scan is received
		/// </summary>
		protected void OnScanReceived(ushort[] hByte, int scanBytesAvail, byte scanDir) {
			if (ScanReceived != null) {
				ScanReceived(hByte, scanBytesAvail, scanDir);
			}
		}

		#region events
		/// <summary>
		/// event for whent the start button is pressed on the wand (normal mode)
		/// </summary>
		public event TruCheckRemote.StartButtonHandler StartButton;

		/// <summary>
		/// event for when double clicked (live mode)
		/// </summary>
		public event TruCheckRemote.DoubleClickHandler DoubleClicked;

		/// <summary>
		/// event for when the device changes
		/// </summary>
		public event TruCheckRemote.DeviceEventHandler DeviceChanged;

		/// <summary>
		/// called when we receive a scan
		/// </summary>
		public event TruCheckRemote.ScanReceivedHandler ScanReceived;
		/// <summary>
		/// called when a full two scans are recieved (all the files needed)
		/// </summary>
		public event TruCheckRemote.ScanCompletedHandler ScanCompleted;

		/// <summary>
		/// called when an image arraives
		/// </summary>
		public event TruCheckRemote.ImageReceivedHandler ImageReceived;

		/// <summary>
		/// called when the device state changes (stand by)
		/// </summary>
		public event TruCheckRemote.StandbyStateHandler StandbyStateChanged;

		/// <summary>
		/// called when the device detects a placement action
		/// </summary>
		public event TruCheckRemote.InternalDeviceActionHandler InternalDeviceAction;
		#endregion
		#endregion

		#region rarely used methods
		public virtual void SetLighting(SelectedLighting light) {
			// - noop
		}

		public virtual void SetEEPROMData(object data, bool advWrite) {
			// - noop
		}

		public virtual double SetExposureTime(double time) {
			return 0;
		}

		public virtual double GetScanPositionInMils(int reqScanIndx) {
			return double.MaxValue;
		}

		public virtual object GetEEPROMData() {
			return null;
		}

		public virtual IntPtr GetImageMem() {
			return IntPtr.Zero;
		}
		#endregion
	}
}
