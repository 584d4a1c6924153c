using System;
using System.Windows.Forms;

namespace SpaceTactics35
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Standard WinForms startup. The game window's message loop runs until that window
            // closes.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new St35Window());
        }
    }
}
