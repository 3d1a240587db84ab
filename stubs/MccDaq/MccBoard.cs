// Stand-in for the IO board's library (MccDaq; device not present here).
using System;
using System.IO;

namespace MccDaq
{
    public enum DigitalPortType { FirstPortA = 10, FirstPortB = 11 }

    public enum DigitalPortDirection { DigitalOut = 1, DigitalIn = 2 }

    public enum DigitalLogicState { Low = 0, High = 1 }

    public class ErrorInfo
    {
        public enum ErrorCode { NoErrors = 0, BadBoard = 1, BadPortNum = 2, NotDigitalConf = 3 }

        public ErrorInfo(ErrorCode value, string message)
        {
            Value = value;
            Message = message;
        }

        public ErrorCode Value { get; private set; }
        public string Message { get; private set; }
    }

    /// <summary>
    /// A digital IO board with ports A and B. The boards are those that the environment setting
    /// MCCDAQ_BOARDS lists, none when it is unset: entries "board number[,input file]" separated by
    /// ';'. A port set to input reads its lines from the first byte of the input file (bit 0 of
    /// port B is the trigger button, low when pressed); with no file its lines read high.
    /// </summary>
    public class MccBoard
    {
        private readonly bool present;
        private readonly string inputFile;
        private readonly DigitalPortDirection[] direction = new DigitalPortDirection[2];
        private readonly byte[] latch = new byte[2];

        public MccBoard(int boardNum)
        {
            foreach (string entry in (Environment.GetEnvironmentVariable("MCCDAQ_BOARDS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Split(',');
                if (int.Parse(f[0]) == boardNum)
                {
                    present = true;
                    inputFile = f.Length > 1 ? f[1].Trim() : null;
                }
            }
        }

        private ErrorInfo Check(DigitalPortType port, DigitalPortDirection needed, out int index)
        {
            index = port - DigitalPortType.FirstPortA;
            if (!present) return new ErrorInfo(ErrorInfo.ErrorCode.BadBoard, "Invalid board number.");
            if (index < 0 || index > 1) return new ErrorInfo(ErrorInfo.ErrorCode.BadPortNum, "Invalid digital port.");
            if (direction[index] != needed) return new ErrorInfo(ErrorInfo.ErrorCode.NotDigitalConf, "Digital port is not configured for this direction.");
            return new ErrorInfo(ErrorInfo.ErrorCode.NoErrors, "No error has occurred.");
        }

        public ErrorInfo DConfigPort(DigitalPortType port, DigitalPortDirection dir)
        {
            int index = port - DigitalPortType.FirstPortA;
            if (present && index >= 0 && index <= 1) direction[index] = dir;
            return Check(port, dir, out index);
        }

        public ErrorInfo DOut(DigitalPortType port, byte value)
        {
            int index;
            ErrorInfo err = Check(port, DigitalPortDirection.DigitalOut, out index);
            if (err.Value == ErrorInfo.ErrorCode.NoErrors) latch[index] = value;
            return err;
        }

        public ErrorInfo DBitOut(DigitalPortType port, int bitNum, DigitalLogicState state)
        {
            int index;
            ErrorInfo err = Check(port, DigitalPortDirection.DigitalOut, out index);
            if (err.Value == ErrorInfo.ErrorCode.NoErrors && bitNum >= 0 && bitNum < 8)
            {
                latch[index] = state == DigitalLogicState.High ? (byte)(latch[index] | (1 << bitNum)) : (byte)(latch[index] & ~(1 << bitNum));
            }
            return err;
        }

        public ErrorInfo DIn(DigitalPortType port, out ushort dataValue)
        {
            int index;
            ErrorInfo err = Check(port, DigitalPortDirection.DigitalIn, out index);
            dataValue = 0;
            if (err.Value == ErrorInfo.ErrorCode.NoErrors)
            {
                byte[] lines = inputFile != null && File.Exists(inputFile) ? File.ReadAllBytes(inputFile) : new byte[0];
                dataValue = lines.Length > 0 ? lines[0] : (ushort)0xFF;
            }
            return err;
        }
    }
}
