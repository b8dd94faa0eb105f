using System;
using System.Windows.Forms;

namespace UtilityForFingerIdentity
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The form's Load handler runs the whole sync once and then exits the application.
            Application.Run(new ZktecoAttendenceService.DevicePolling());
        }
    }
}
