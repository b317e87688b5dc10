/*
 * Starts the application with visual styles enabled and runs mainForm as the main window until it
 * closes.
 */
using System;
using System.Windows.Forms;

namespace M3U8
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new mainForm());
        }
    }
}
