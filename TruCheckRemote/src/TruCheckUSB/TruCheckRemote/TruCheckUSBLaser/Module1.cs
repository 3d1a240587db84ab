using System.IO;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    /// <summary>
    /// The debug (WID) file functions. A WID file holds the version string (its Int32 length, then its
    /// characters), then one record per file added: the Int64 data length, the Int32 name length, the
    /// name, the data encoded byte by byte with decryptByte, and one separator byte. RemotePanel
    /// reads it back.
    /// </summary>
    internal static unsafe class Module1
    {
        private static string widFileVersion = "";

        /// <summary>The version string the next new WID file starts with.</summary>
        internal static void setWidFileVersion(sbyte* ver)
        {
            widFileVersion = new string(ver);
        }

        /// <summary>
        /// Appends the file fileSpec names to the WID file, which newFile starts afresh with the
        /// version. Returns 0, or -1 when fileSpec does not exist (nothing is added then).
        /// </summary>
        internal static int addFileToWid(bool newFile, sbyte* widFname, sbyte* fileSpec)
        {
            string fileName = new string(fileSpec);
            using (FileStream wid = new FileStream(new string(widFname), newFile ? FileMode.Create : FileMode.Append))
            {
                BinaryWriter widWriter = new BinaryWriter(wid);
                if (newFile)
                {
                    widWriter.Write(widFileVersion.Length);
                    widWriter.Write(widFileVersion.ToCharArray());
                }
                if (!File.Exists(fileName))
                {
                    return -1;
                }
                byte[] data = File.ReadAllBytes(fileName);
                widWriter.Write((long)data.Length);
                widWriter.Write(fileName.Length);
                widWriter.Write(fileName.ToCharArray());
                long pos = wid.Position;
                foreach (byte b in data)
                {
                    wid.WriteByte(decryptByte(b, pos++));
                }
                wid.WriteByte(0);
            }
            return 0;
        }

        /// <summary>
        /// The WID data encoding: a byte is xored with a key byte made from its position in the WID
        /// file, so the same call encodes a byte and decodes it.
        /// </summary>
        internal static byte decryptByte(byte byteToDecrypt, long pos)
        {
            return (byte)(byteToDecrypt ^ (byte)(pos * 0x9D + 0x5A));
        }
    }
}
