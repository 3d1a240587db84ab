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
    /// erased when the file is new. Its scanner sweeps 50 times a second, forth and back; a scan
    /// (opcode 6) moves the carriage from the scan begin to the scan end, 0.01 in a sweep, and a
    /// stationary scan (opcode 7 with 1) sweeps where the carriage stands until opcode 7 with 0
    /// stops it; both are reported completed (opcode 16002), an abort (opcode 0) stops them
    /// unreported. Each sweep goes out on the isochronous stream as the samples under the laser,
    /// a 16-bit word each: 0x3000 set, 0x8000 on the sweeps back, the level in the low 12 bits, and
    /// ends when the next sweep's first sample comes. The level is the scene's grey value, 0 (dark)
    /// with no scene. The scene, read at each scan's start, is 8-bit grey values row after row,
    /// each row (width values, the whole file when no width is given) one sweep's samples, the
    /// rows laid evenly along the travel; with no scene a sweep is 8000 dark samples.
    /// </summary>
    internal class Remote
    {
        private const int Header = 28, IdChip = 128, Chip = 32768;
        private const double Travel = 2.1;
        private const int SweepMs = 20, SweepsPerInch = 100, DarkSweep = 8000, MaxSweep = 11000;

        private readonly string path, scene;
        private readonly int width;
        private readonly byte[] image;
        private readonly Queue<KeyValuePair<DateTime, byte[]>> answers = new Queue<KeyValuePair<DateTime, byte[]>>();
        private double pos, scanBeg, scanEnd = Travel;
        private Thread scanner;
        private volatile bool stopScan;

        /// <summary>The sample stream (isochronous IN).</summary>
        internal readonly CyIsocEndPoint Stream = new CyIsocEndPoint();

        internal Remote(string path, string scene, int width)
        {
            this.path = path;
            this.scene = scene;
            this.width = width;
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
            if (op == 0 || op == 6 || op == 7)
            {
                StopScan();
            }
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
                    case 2021: pos = scanEnd; break;
                    case 6: StartScan(cdb, scanBeg, scanEnd, Math.Max(1, (int)Math.Round(Math.Abs(scanEnd - scanBeg) * SweepsPerInch))); break;
                    case 7: if (BitConverter.ToInt16(items[0], 0) != 0) StartScan(cdb, pos, pos, -1); break;
                }
                pos = Math.Max(0.0, Math.Min(Travel, pos));
                Answer(cdb, op, done, reply);
                if (op == 7 && BitConverter.ToInt16(items[0], 0) == 0)
                {
                    Answer(cdb, 16002, true, new byte[0]);
                }
            }
            return true;
        }

        /// <summary>Sweeps from the carriage at from to to, count sweeps (until stopped when count is -1).</summary>
        private void StartScan(byte[] cdb, double from, double to, int count)
        {
            byte[] rows = scene != null && File.Exists(scene) ? File.ReadAllBytes(scene) : new byte[0];
            int w = Math.Min(width > 0 ? width : rows.Length, MaxSweep);
            stopScan = false;
            scanner = new Thread(() =>
            {
                int k = 0;
                for (; count < 0 ? !stopScan : (k < count && !stopScan); k++)
                {
                    Thread.Sleep(SweepMs);
                    double at;
                    lock (image)
                    {
                        at = pos = count < 0 ? pos : from + (to - from) * k / count;
                    }
                    int row = w == 0 || rows.Length < w ? -1 : (int)Math.Round(at / Travel * (rows.Length / w - 1));
                    byte[] sweep = new byte[2 * (row < 0 ? DarkSweep : w)];
                    for (int i = 0; i < sweep.Length / 2; i++)
                    {
                        // Back sweeps see the row from its end.
                        int level = row < 0 ? 0 : rows[row * w + ((k & 1) == 0 ? i : w - 1 - i)];
                        BitConverter.GetBytes((ushort)(0x3000 | ((k & 1) << 15) | level)).CopyTo(sweep, 2 * i);
                    }
                    Stream.Deliver(sweep);
                }
                Stream.Deliver(BitConverter.GetBytes((ushort)(0x3000 | ((k & 1) << 15))));
                if (count >= 0 && !stopScan)
                {
                    lock (image)
                    {
                        pos = to;
                        Answer(cdb, 16002, true, new byte[0]);
                    }
                }
            });
            scanner.IsBackground = true;
            scanner.Start();
        }

        private void StopScan()
        {
            stopScan = true;
            if (scanner != null)
            {
                scanner.Join();
            }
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
