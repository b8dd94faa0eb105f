// Stand-in for the attendance terminal SDK (a device vendor's COM library, zkemkeeper.CZKEMClass)
// and for the terminal behind it, which cannot be had here. It holds only the members the program
// calls and opens no socket: a terminal is a text file named <address>_<port>.txt (for example
// 192.168.50.8_4370.txt) in the folder named by the environment variable ZKEM_TERMINALS, one
// record a line:
//   user,<number>,<name>,<face template, may be empty>
//   punch,<user number>,<year>,<month>,<day>,<hour>,<minute>,<second>
// ClearGLog and SSR_DeleteEnrollData write the change back to the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace zkemkeeper
{
    public class CZKEMClass
    {
        /// <summary>
        /// Left for GetLastError when the terminal file is missing or nothing is connected.
        /// </summary>
        private const int NotConnected = -1;

        private string file;
        private List<string[]> users = new List<string[]>();
        private List<string[]> punches = new List<string[]>();
        private int nextUser;
        private int nextPunch;
        private int lastError;

        public bool Connect_Net(string IPAdd, int Port)
        {
            string path = Path.Combine(Environment.GetEnvironmentVariable("ZKEM_TERMINALS") ?? "", IPAdd + "_" + Port + ".txt");
            file = null;
            users.Clear();
            punches.Clear();
            if (!File.Exists(path))
            {
                lastError = NotConnected;
                return false;
            }
            file = path;
            foreach (string line in File.ReadAllLines(path).Where(l => l.Trim() != ""))
            {
                string[] record = line.Split(',');
                (record[0] == "user" ? users : punches).Add(record);
            }
            // Nothing is walked until a ReadAll... call.
            nextUser = users.Count;
            nextPunch = punches.Count;
            return true;
        }

        public void Disconnect()
        {
            file = null;
        }

        public bool EnableDevice(int dwMachineNumber, bool bFlag)
        {
            return Connected();
        }

        public void GetLastError(ref int dwErrorCode)
        {
            dwErrorCode = lastError;
        }

        public bool ReadAllGLogData(int dwMachineNumber)
        {
            nextPunch = 0;
            return Connected();
        }

        public bool SSR_GetGeneralLogData(int dwMachineNumber, out string dwEnrollNumber, out int dwVerifyMode, out int dwInOutMode,
            out int dwYear, out int dwMonth, out int dwDay, out int dwHour, out int dwMinute, out int dwSecond, ref int dwWorkCode)
        {
            string[] punch = Connected() && nextPunch < punches.Count ? punches[nextPunch++] : null;
            int[] time = punch == null ? new int[6] : punch.Skip(2).Select(int.Parse).ToArray();
            dwEnrollNumber = punch?[1];
            dwVerifyMode = 0;
            dwInOutMode = 0;
            dwYear = time[0];
            dwMonth = time[1];
            dwDay = time[2];
            dwHour = time[3];
            dwMinute = time[4];
            dwSecond = time[5];
            return punch != null;
        }

        public bool ClearGLog(int dwMachineNumber)
        {
            if (!Connected())
            {
                return false;
            }
            punches.Clear();
            Save();
            return true;
        }

        public bool ReadAllUserID(int dwMachineNumber)
        {
            nextUser = 0;
            return Connected();
        }

        public bool ReadAllTemplate(int dwMachineNumber)
        {
            return ReadAllUserID(dwMachineNumber);
        }

        public bool SSR_GetAllUserInfo(int dwMachineNumber, out string dwEnrollNumber, out string Name, out string Password, out int Privilege, out bool Enabled)
        {
            string[] user = Connected() && nextUser < users.Count ? users[nextUser++] : null;
            dwEnrollNumber = user?[1];
            Name = user?[2];
            Password = "";
            Privilege = 0;
            Enabled = user != null;
            return user != null;
        }

        public bool SSR_DeleteEnrollData(int dwMachineNumber, string dwEnrollNumber, int dwBackupNumber)
        {
            if (!Connected() || users.RemoveAll(u => u[1] == dwEnrollNumber) == 0)
            {
                return false;
            }
            Save();
            return true;
        }

        public bool GetUserFaceStr(int dwMachineNumber, string dwEnrollNumber, int dwFaceIndex, ref string TmpData, ref int TmpLength)
        {
            string[] user = Connected() ? users.FirstOrDefault(u => u[1] == dwEnrollNumber && u.Length > 3 && u[3] != "") : null;
            if (user == null)
            {
                return false;
            }
            TmpData = user[3];
            TmpLength = TmpData.Length;
            return true;
        }

        private bool Connected()
        {
            if (file == null)
            {
                lastError = NotConnected;
            }
            return file != null;
        }

        private void Save()
        {
            File.WriteAllLines(file, users.Concat(punches).Select(r => string.Join(",", r)));
        }
    }
}
