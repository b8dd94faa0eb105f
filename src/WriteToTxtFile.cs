/*
 * Appends a message line to a per-day text log under a Logs folder beside the application,
 * creating the folder and the file when they are missing.
 */
using System;
using System.IO;

namespace ZktecoAttendenceService
{
    internal class WriteToTxtFile
    {
        public void WriteToFile(String Message, String FileName)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "\\" + "Logs";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Only slashes in the current culture's short date are replaced, so any other
            // separators stay in the file name.
            string filepath = AppDomain.CurrentDomain.BaseDirectory + "\\Logs\\" + FileName + "ServiceLog_" + DateTime.Now.Date.ToShortDateString().Replace('/', '_') + ".txt";
            if (!File.Exists(filepath))
            {
                // Create a file to write to.   
                using (StreamWriter sw = File.CreateText(filepath))
                {
                    sw.WriteLine(Message);
                }
            }
            else
            {
                using (StreamWriter sw = File.AppendText(filepath))
                {
                    sw.WriteLine(Message);
                }
            }
        }
    }
}
