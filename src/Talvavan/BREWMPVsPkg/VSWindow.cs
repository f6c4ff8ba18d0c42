using System;
using System.Windows.Forms;
using EnvDTE;

namespace Talvavan.BREWMPVsPkg
{
    /// <summary>
    /// The IDE's main window, as an owner for Windows Forms dialogs
    /// </summary>
    internal class VSWindow : IWin32Window
    {
        /// <summary>
        /// The IDE whose main window this is
        /// </summary>
        private DTE _dte;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dte"></param>
        public VSWindow(DTE dte)
        {
            _dte = dte;
        }

        /// <summary>
        /// The main window's handle
        /// </summary>
        public IntPtr Handle
        {
            get { return new IntPtr(_dte.MainWindow.HWnd); }
        }
    }
}
