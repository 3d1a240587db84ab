using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Process entry point that runs the hardware selection form on an STA thread and returns zero
/// after it closes.
/// </summary>
internal class Module1
{
    [DllImport("kernel32.dll", EntryPoint = "IsWow64Process", SetLastError = true)]
    public extern static bool IsWow64Process(IntPtr hProcess, ref bool lpSystemInfo);

    internal static unsafe Int32 WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, Int32 nCmdShow)
    {
        // Windows Forms needs a single-threaded apartment, so this is set before any form is
        // created.
        System.Threading.Thread.CurrentThread.ApartmentState = ApartmentState.STA;
        Application.Run(new HardwareWizard.FrmSelect());
        Int32 value = 0;
        return value;
    }
}
