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

    // The program's start: WinMain reads none of its arguments. Mono refuses to change the apartment
    // of a running thread, so the start asks for STA.
    [STAThread]
    static unsafe int Main() => WinMain(null, null, null, 0);

    internal static unsafe Int32 WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, Int32 nCmdShow)
    {
        // Windows Forms needs a single-threaded apartment, so this is set before any form is
        // created.
        if (System.Threading.Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            System.Threading.Thread.CurrentThread.ApartmentState = ApartmentState.STA;
        Application.Run(new HardwareWizard.FrmSelect());
        Int32 value = 0;
        return value;
    }
}

// The native instance handle type (windows.h) that WinMain's signature names.
internal struct HINSTANCE__ { }
