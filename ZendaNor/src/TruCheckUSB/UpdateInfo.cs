/*
 * Fetches an XML description of the latest release from a fixed web address and turns it into an
 * update state and a status message for the user. The constructor makes sure an Updates folder
 * exists under the given data path. CheckForUpdate downloads and deserializes the description into
 * vinfo, builds a dotted version string and the local file path a download would use, and picks
 * between no update, available and already downloaded. The read-only properties expose fields of
 * the last deserialized description, and StringResources, if set, supplies localized message text.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Xml.Serialization;

namespace TruCheckUSB
{
    public class UpdateInfo
    {

        // private vars for object
        public ResourceDictionary StringResources { get; set; }

        // set private as we don't want default ctor to build updatepath nor vinfo
        private UpdateInfo() {}
        private string updatePath;
        private VInfoXml vinfo;
        private WebRequest webReq;
        private WebResponse webResp;

        public bool installUpdate;
        public short whenToCheck;
        public string uvString;
        public string fileName;
        public string statusMessage;
        /// <summary>
        /// Result of the last CheckForUpdate; each check resets it to NoNewUpdate at the start and
        /// sets it back on failure.
        /// </summary>
        public UpdateState state;

        public UpdateInfo(string dataPath)
        {
            state = UpdateState.NoNewUpdate;
            whenToCheck = 0;
            installUpdate = false;
            uvString = "";
            fileName = "";
            // Downloads are kept in this subfolder, which is created here if it does not exist.
            updatePath = dataPath + @"\Updates";
            vinfo = new VInfoXml();

            if (!Directory.Exists(updatePath))
            {
                Directory.CreateDirectory(updatePath);
            }
        }

        public bool CheckForUpdate()
        {
            FileInfo fi = null;
            StreamReader sr = null;
            bool success = true;

            // Reset before the request, so a failed check never leaves the result of an earlier
            // one.
            state = UpdateState.NoNewUpdate;
            installUpdate = false;
            vinfo = new VInfoXml();

            try
            {
                // Default ctor for object will have vinfo set
                XmlSerializer xs = new XmlSerializer(typeof(VInfoXml));
                webReq = WebRequest.Create("http://updates.example/trucheckupdates/TruCheckUSB/Update/vinfo.xml");
                // A 2.5 second limit; a timeout arrives as a WebException and is handled below.
                webReq.Timeout = 2500; // timeout in milliseconds
                webResp = webReq.GetResponse();
                sr = new StreamReader(webResp.GetResponseStream());
                // XmlSerializer reports malformed XML as an InvalidOperationException, which the
                // second catch handles.
                vinfo = xs.Deserialize(sr) as VInfoXml;
                uvString = this.updateVersion.ToString();
                // Dots go after the first and fourth characters, then the build is appended. For
                // example, version 30374 with build 4600 gives 3.03.74.4600.
                uvString = uvString.Insert(1, ".");
                uvString = uvString.Insert(4, ".");
                uvString = uvString + "." + this.updateBuild;

                // The local file name is the last path segment of the update link, placed in the
                // Updates folder.
                fileName = updatePath + @"\" + this.updateLink.Substring(this.updateLink.LastIndexOf("/") + 1);

                // everything here must be changed with each new release
                if (this.updateBuild > 4578)
                {
                    fi = new FileInfo(fileName);
                    // A missing file, or one shorter than 13,000,000 bytes, counts as not yet
                    // downloaded; a file at least that long counts as downloaded.
                    if (!fi.Exists || (fi.Exists && fi.Length < 13000000))
                    {
                        state = UpdateState.NewUpdateAvailable;
                        if (StringResources == null)
                        {
                            statusMessage = "A new version of software is available for download.\n\nVersion Installed: 3.03.74.4578\nVersion Available: " + uvString + "\n\nClick 'Download' to download and update software";
                        }
                        else
                        {
                            // Localized texts are joined with the version numbers, while the
                            // closing button hint stays in English.
                            statusMessage = (string)StringResources["newUpdateAvailable"] + "\n\n" + (string)StringResources["versionInstalled"] + "3.03.74.4578\n" + (string)StringResources["versionAvailable"] + uvString + "\n\nClick 'Download' to download and update software";
                        }
                    }
                    else
                    {
                        state = UpdateState.NewUpdateDownloaded;
                        if (StringResources == null)
                        {
                            statusMessage = "A new version of software has already been downloaded.\n\nVersion Installed: 3.03.74.4578\nVersion Available: " + uvString + "\n\nClick 'Install' to install the update";
                        }
                        else
                        {
                            statusMessage = (string)StringResources["newUpdateDownloaded"] + "\n\n" + (string)StringResources["versionInstalled"] + "3.03.74.4578\n" + (string)StringResources["versionAvailable"] + uvString + "\n\nClick 'Install' to install the update";
                        }
                    }
                }
                else
                {
                    state = UpdateState.NoNewUpdate;
                    statusMessage = (StringResources == null) ? "No new software is available for download at this time" : StringResources["noUpdate"] as string;
                }
                // The reader and response are closed only on the success path, and webReq is
                // cleared so each check creates a new request.
                sr.Close();
                webResp.Close();
                webReq = null;
            }
            // timed out
            catch (WebException e)
            {
                // Network failures, timeouts included, return false with the exception message
                // added to the status text.
                state = UpdateState.NoNewUpdate;
                success = false;
                statusMessage = ((StringResources == null) ? "Unable to check for updates at this time." : StringResources["downloadCancelled"] as string) + " (Error: " + e.Message + ")";
            }
            catch (InvalidOperationException e)
            {
                // Malformed or unexpected XML ends the same way as a network failure; exceptions
                // of any other type pass to the caller.
                state = UpdateState.NoNewUpdate;
                success = false;
                statusMessage = ((StringResources == null) ? "Unable to check for updates at this time." : StringResources["downloadCancelled"] as string) + " (Error: " + e.Message + ")";
            }

            return success;
        }

        /////////////
        /// Properties
        /////////////////////////////////////////////////////////////
        public ulong criticalBuild
        {
            // These read the last deserialized description. After a failed check they read the
            // empty VInfoXml created at the start of that check.
            get { return vinfo.criticalBuild; }
        }
        public ulong criticalVersion
        {
            get { return vinfo.criticalVersion; }
        }
        public ulong updateBuild
        {
            get { return vinfo.updateBuild; }
        }
        public string updateLink
        {
            get { return vinfo.updateLink; }
        }
        public ulong updateVersion
        {
            get { return vinfo.updateVersion; }
        }




    }

}
