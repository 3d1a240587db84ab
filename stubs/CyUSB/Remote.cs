// Stand-in for the laser remote behind the USB library (device not present here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace CyUSB
{
    /// <summary>
    /// The remote's firmware, as far as the program drives it. A control block is a 28-byte header
    /// (Int16 opcode, double date, Int32 flags, Int32 loop count, Int32 loop delay, Int16 version,
    /// Int32 payload length) and payload items (a type byte, a UInt16 length, the bytes). Each block
    /// is answered 5 ms later (the remote's turnaround) by a block of the same opcode, with flag 0x2
    /// when it was carried out and the data asked for. The remote keeps its carriage position on its
    /// 2.1 in of travel, the scan begin and end, and its memory in its file: an 8-byte ID, its ID chip
    /// (EEPROM 0, 128 bytes, holding the assembly record) and four 32 KB flash EEPROMs (1 to 4),
    /// erased when the file is new. A scan moves the carriage to the scan end and reports the scan
    /// completed (opcode 16002) with no samples, as nothing is under its laser.
    /// </summary>
    internal class Remote
    {
        private const int Header = 28, IdChip = 128, Chip = 32768;
        private const double Travel = 2.1;

        private readonly string path;
        private readonly byte[] image;
        private readonly Queue<KeyValuePair<DateTime, byte[]>> answers = new Queue<KeyValuePair<DateTime, byte[]>>();
        private double pos, scanBeg, scanEnd = Travel;

        internal Remote(string path)
        {
            this.path = path;
            image = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            if (image.Length != 8 + IdChip + 4 * Chip)
            {
                image = new byte[8 + IdChip + 4 * Chip];
                for (int i = 0; i < image.Length; i++) image[i] = 0xFF;
                Array.Copy(Guid.NewGuid().ToByteArray(), image, 8);
                image[8] = 0;
                File.WriteAllBytes(path, image);
            }
        }

        internal bool Command(byte[] cdb, int len)
        {
            if (len < Header) return false;
            short op = BitConverter.ToInt16(cdb, 0);
            byte[] payload = Sub(cdb, Header, Math.Min(len - Header, BitConverter.ToInt32(cdb, 24)));
            List<byte[]> items = new List<byte[]>();
            for (int at = 0; at + 3 <= payload.Length; at += 3 + items[items.Count - 1].Length)
            {
                items.Add(Sub(payload, at + 3, BitConverter.ToUInt16(payload, at + 1)));
            }
            byte[] reply = new byte[0];
            bool done = true;
            lock (image)
            {
                switch (op)
                {
                    case 1001: // motion metrics
                        foreach (double d in new[] { pos, 0.0, Travel, scanBeg, scanEnd }) reply = Join(reply, Item(0, BitConverter.GetBytes(d)));
                        break;
                    case 1002: // ID, then the assembly record as it was set
                        reply = Join(Item(5, Sub(image, 0, 8)), Sub(image, 9, image[8]));
                        break;
                    case 8: // assembly record
                        done = payload.Length < IdChip;
                        if (done)
                        {
                            image[8] = (byte)payload.Length;
                            payload.CopyTo(image, 9);
                            File.WriteAllBytes(path, image);
                        }
                        break;
                    case 4002: // EEPROM read: chip, address, count
                    case 4003: // EEPROM write: chip, address, bytes
                        int count = op == 4002 ? BitConverter.ToInt32(items[2], 0) : items[2].Length;
                        int at = Offset(BitConverter.ToInt32(items[0], 0), BitConverter.ToInt32(items[1], 0), count);
                        done = at >= 0;
                        if (done && op == 4002)
                        {
                            reply = Join(Join(Item(3, items[0]), Item(3, items[1])), Item(5, Sub(image, at, count)));
                        }
                        else if (done)
                        {
                            items[2].CopyTo(image, at);
                            File.WriteAllBytes(path, image);
                        }
                        break;
                    case 2005: scanBeg = pos; break;
                    case 2006: scanEnd = pos; break;
                    case 2007: scanBeg = BitConverter.ToDouble(items[0], 0); break;
                    case 2008: scanEnd = BitConverter.ToDouble(items[0], 0); break;
                    case 2015: pos = BitConverter.ToDouble(items[0], 0); break;
                    case 2017: case 2018: case 2022: pos = 0.0; break;
                    case 2019: case 2023: pos = Travel; break;
                    case 2020: pos = scanBeg; break;
                    case 2021: case 6: pos = scanEnd; break;
                }
                pos = Math.Max(0.0, Math.Min(Travel, pos));
                Answer(cdb, op, done, reply);
                if (op == 6 || (op == 7 && BitConverter.ToInt16(items[0], 0) == 0))
                {
                    Answer(cdb, 16002, true, new byte[0]);
                }
            }
            return true;
        }

        /// <summary>The next block for the host, null when none comes within timeOut ms.</summary>
        internal byte[] NextAnswer(int timeOut)
        {
            KeyValuePair<DateTime, byte[]> next;
            lock (answers)
            {
                if (answers.Count == 0 && !Monitor.Wait(answers, timeOut)) return null;
                next = answers.Dequeue();
            }
            TimeSpan wait = next.Key - DateTime.UtcNow;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
            return next.Value;
        }

        private void Answer(byte[] cdb, short op, bool done, byte[] payload)
        {
            byte[] block = new byte[Header + payload.Length];
            BitConverter.GetBytes(op).CopyTo(block, 0);
            Array.Copy(cdb, 2, block, 2, 8);
            BitConverter.GetBytes(done ? 2 : 0).CopyTo(block, 10);
            BitConverter.GetBytes(payload.Length).CopyTo(block, 24);
            payload.CopyTo(block, Header);
            lock (answers)
            {
                answers.Enqueue(new KeyValuePair<DateTime, byte[]>(DateTime.UtcNow.AddMilliseconds(5), block));
                Monitor.PulseAll(answers);
            }
        }

        /// <summary>Where chip id's bytes addr to addr + count lie in the image; -1 outside the chip.</summary>
        private static int Offset(int id, int addr, int count)
        {
            int size = id == 0 ? IdChip : Chip;
            if (id < 0 || id > 4 || addr < 0 || count < 0 || addr + count > size) return -1;
            return id == 0 ? 8 + addr : 8 + IdChip + (id - 1) * Chip + addr;
        }

        private static byte[] Item(byte type, byte[] data)
        {
            byte[] item = new byte[3 + data.Length];
            item[0] = type;
            BitConverter.GetBytes((ushort)data.Length).CopyTo(item, 1);
            data.CopyTo(item, 3);
            return item;
        }

        private static byte[] Join(byte[] a, byte[] b)
        {
            byte[] ab = new byte[a.Length + b.Length];
            a.CopyTo(ab, 0);
            b.CopyTo(ab, a.Length);
            return ab;
        }

        private static byte[] Sub(byte[] a, int from, int count)
        {
            byte[] part = new byte[Math.Max(0, count)];
            Array.Copy(a, from, part, 0, part.Length);
            return part;
        }
    }
}
