/*
 * Entry point: turns on visual styles, then runs MainForm's message loop until the form closes.
 */
using System;
using System.Windows.Forms;

namespace ZenreLor.SpecChecker
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
