// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel; Excel is not present
// here). Starting Excel fails as it does on a computer without Excel: the COM class is not
// registered. The program shows that error ("Excel Error") and keeps "No Job is open", so no
// workbook is ever opened and no workbook macro (GetOperatorRoll, SetOperatorRoll, SetLogoPath,
// GetUSBData) runs. The other types hold only the members the program calls on an open Excel.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class ApplicationClass
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public ApplicationClass()
        {
            throw NotPresent();
        }

        public Workbooks Workbooks { get { throw NotPresent(); } }

        public bool Visible
        {
            get { throw NotPresent(); }
            set { throw NotPresent(); }
        }

        public void Quit()
        {
            throw NotPresent();
        }

        // Application.Run: runs the workbook macro named by Macro with the arguments.
        public object Run(object Macro, params object[] args)
        {
            throw NotPresent();
        }

        private static COMException NotPresent()
        {
            return new COMException("Microsoft Excel is not installed: its COM class is not registered (Exception from HRESULT: 0x80040154 (REGDB_E_CLASSNOTREG)).", REGDB_E_CLASSNOTREG);
        }
    }

    public interface Workbooks
    {
        _Workbook Open(string Filename, params object[] options);
    }

    public interface _Workbook
    {
        string Name { get; }
        Sheets Worksheets { get; }
        void Save();
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public interface Sheets
    {
        object this[object Index] { get; }
    }

    public interface _Worksheet
    {
        Range get_Range(object Cell1, object Cell2);
    }

    public interface Range
    {
        object Value2 { get; }
    }
}
