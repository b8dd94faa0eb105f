/*
 * Runs one polling pass over the attendance terminals when the form loads, logs it to a text file
 * and exits. StartPooling reads the terminal list and talks to each terminal through the shared
 * SDK object axCZKEM1. It hands a terminal to poolMachineData, which bulk-inserts its punches, or,
 * for id "100", to poolMachineDataColony, which inserts them one by one. One MySQL connection
 * stays open for the pass and is passed to every DAO call. The empList field carries the user ids
 * read by GetAllFaceInfo into the user calls, so it is emptied before the next terminal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;

using System.Resources;
using zkemkeeper;

namespace ZktecoAttendenceService
{
    public partial class DevicePolling : Form
    {
        /// <summary>
        /// StartPooling uses its own local connection, not this field. GetTotalFromMachine is the
        /// only code here that reads it.
        /// </summary>
        static MySqlConnection connection;
        static ConnectionClass ObjConnectionClass = new ConnectionClass();
        AttendanceDAO attendanceDAO = new AttendanceDAO();
        AttendanceMachineUserDAO attendanceMachineUserDAO= new AttendanceMachineUserDAO();
        WriteToTxtFile WriteFile_obj = new WriteToTxtFile();
        /// <summary>
        /// A single SDK instance is shared by all the methods here. StartPooling's loop uses it for
        /// one terminal at a time.
        /// </summary>
        public zkemkeeper.CZKEMClass axCZKEM1 = new zkemkeeper.CZKEMClass();
        private bool bIsConnected = false;

        private int iMachineNumber = 0;
        DataTable dtMachines = new DataTable();
        DataTable dtPAth = new DataTable();
        /// <summary>
        /// Holds the enrollment numbers of the terminal being synced. GetAllFaceInfo appends to it
        /// without clearing it, so StartPooling replaces it with a new list after each terminal, on
        /// success or failure.
        /// </summary>
        List<string> empList = new List<string>();
        /// <summary>
        /// Receives SDK error codes in poolMachineData. poolMachineDataColony uses its own local
        /// variable of the same name.
        /// </summary>
        int errorCode = 0;

        public DevicePolling()
        {
            InitializeComponent();
        }

        private void DevicePolling_Load(object sender, EventArgs e)
        {
            WriteFile_obj.WriteToFile("--Service is started at " + DateTime.Now, "ZKTECOAttendance");
            List<string> outs = StartPooling();
            // StartPooling records a failure among its lines, so they are written in any case.
            if (outs != null)
            {
                foreach (string output in outs)
                {
                    WriteFile_obj.WriteToFile(output, "ZKTECOAttendance");
                }
            }
            WriteFile_obj.WriteToFile("--Service is stopped at " + DateTime.Now, "ZKTECOAttendance");
           
            // Exiting right after the pass ends the application, so each launch performs one pass,
            // started from Load.
            Application.Exit();
        }

        /// <summary>
        /// For each active terminal: mark it SYNCING, copy its punches, mark it IDLE with a sync
        /// time, then count and reconcile enrolled users. A terminal that fails is logged, and the
        /// remaining terminals are still processed. A failure outside a terminal ends the run with
        /// the lines collected so far and the error.
        /// </summary>
        public List<string> StartPooling()
        {
            List<string> logs = new List<string>();
            try
            {
                AttendanceMachineDAO attendanceMachineDAO = new AttendanceMachineDAO();
                AttendanceMachineUserDAO attendanceMachineUserDAO = new AttendanceMachineUserDAO();

                // The connection is disposed when this block ends, after the last terminal. If it
                // fails to open, no terminal is read and the method returns an empty list.
                using (MySqlConnection connection = ObjConnectionClass.Connection())
                {
                    if (ObjConnectionClass.OpenConnection(connection) == true)
                    {
                        List<AttendanceMachine> attendanceMachines = attendanceMachineDAO.getAttendanceMachines(connection, "0");
                        foreach (AttendanceMachine attendanceMachine in attendanceMachines)
                        {
                            try
                            {
                                bool bIsConnected = axCZKEM1.Connect_Net(attendanceMachine.MachineIp, Convert.ToInt32(attendanceMachine.PortNumber));
                                if (bIsConnected == true)
                                {
                                    // The terminal is disabled while its data is read. Every path
                                    // below, including the catch, enables it again.
                                    axCZKEM1.EnableDevice(Convert.ToInt32(attendanceMachine.MachineId), false);
                                    // Id "100" is the fixed entry appended by
                                    // getAttendanceMachines. It goes to the colony tables and
                                    // skips the user and template steps.
                                    if (attendanceMachine.MachineId != "100")
                                    {
                                        attendanceMachine.Status = "SYNCING";
                                        attendanceMachineDAO.update(attendanceMachine, connection);

                                        logs.AddRange(poolMachineData(attendanceMachine.MachineIp, attendanceMachine.PortNumber, Convert.ToInt16(attendanceMachine.MachineId), connection));
                                        attendanceMachine.Status = "IDLE";
                                        // The stored sync time is five minutes before now; for
                                        // example, a pass finishing at 10:30 records 10:25.
                                        attendanceMachine.LastSyncDate = DateTime.Now.AddMinutes(-5);
                                        Console.WriteLine(attendanceMachine.MachineId + " => " + attendanceMachine.LastSyncDate.ToString());
                                        attendanceMachineDAO.update(attendanceMachine, connection);

                                        GetAllFaceInfo(axCZKEM1, attendanceMachine);
                                        // The count written is the number of ids GetAllFaceInfo
                                        // has just read from this terminal.
                                        attendanceMachineUserDAO.UpdateTotalEmpInMachines(attendanceMachine.MachineId, empList.Count, connection);
                                        List<string> userLogs = attendanceMachineUserDAO.DeleteFromDbAndMachine(axCZKEM1, empList, attendanceMachine, connection);
                                        if (userLogs.Count != 0)
                                        {
                                            logs.AddRange(userLogs);

                                        }
                                        // GetAllFaceInfo has walked the users to the end, so a new walk
                                        // is begun for the template copy.
                                        axCZKEM1.ReadAllUserID(Convert.ToInt32(attendanceMachine.MachineId));
                                        new SaveTemplateDb().InsertFaceIntoDb(attendanceMachine, connection, axCZKEM1);
                                        empList = new List<string>();

                                        axCZKEM1.EnableDevice(Convert.ToInt32(attendanceMachine.MachineId), true);
                                        Cursor = Cursors.Default;
                                        axCZKEM1.Disconnect();
                                    }
                                    else
                                    {
                                        attendanceMachine.Status = "SYNCING";
                                        // The colony path writes its status to
                                        // colony_attendance_machine. The NOT CONNECTED branch
                                        // below writes to the main machine table for every
                                        // terminal, this one included.
                                        attendanceMachineDAO.updateColony(attendanceMachine, connection);

                                        // poolMachineDataColony connects, disables, re-enables and
                                        // disconnects the terminal by itself.
                                        logs.AddRange(poolMachineDataColony(attendanceMachine.MachineIp, attendanceMachine.PortNumber, Convert.ToInt16(attendanceMachine.MachineId), connection));
                                        attendanceMachine.Status = "IDLE";
                                        attendanceMachine.LastSyncDate = DateTime.Now.AddMinutes(-5);
                                        Console.WriteLine(attendanceMachine.MachineId + " => " + attendanceMachine.LastSyncDate.ToString());
                                        attendanceMachineDAO.updateColony(attendanceMachine, connection);

                                        axCZKEM1.EnableDevice(Convert.ToInt32(attendanceMachine.MachineId), true);
                                        Cursor = Cursors.Default;
                                        axCZKEM1.Disconnect();
                                    }

                                }
                                else
                                {
                                    // Nothing was disabled here, so the terminal is only logged
                                    // and marked. LastSyncDate keeps the value read from the
                                    // table.
                                    logs.Add("MACHINE : " + attendanceMachine.MachineIp + " : NOT CONNECTED");
                                    attendanceMachine.Status = "NOT CONNECTED";
                                    attendanceMachineDAO.update(attendanceMachine, connection);
                                }
                            }
                            catch (Exception ex)
                            {
                                // The terminal is enabled again and released, and the next
                                // terminal starts with an empty user list.
                                logs.Add("MACHINE : " + attendanceMachine.MachineIp + " : ERROR : " + ex.Message);
                                empList = new List<string>();
                                axCZKEM1.EnableDevice(Convert.ToInt32(attendanceMachine.MachineId), true);
                                axCZKEM1.Disconnect();
                            }
                        }
                    }
                }
                return logs;
            }
            catch (Exception exx)
            {
                // This runs when building the connection or reading the terminal list throws, or
                // when the per-terminal catch itself throws. Terminals after that point are not
                // processed.
                logs.Add("Error: " + exx.Message);
                return logs;
            }
        }

        /// <summary>
        /// Copies every punch from one terminal into colony_attendance_log, one REPLACE per punch,
        /// and clears the terminal's log only if every insert succeeded. Example: of three punches,
        /// if the second fails, the other two are stored and the log is kept, so all three are read
        /// again on the next pass.
        /// </summary>
        public List<string> poolMachineDataColony(string ip, int port, int machineId, MySqlConnection connection)
        {
            List<string> logs = new List<string>();

            int errorCode = 0;
            int clearedCount = 0;
            bool recordsSavedSuccessfully = true; // Flag to check if all inserts were successful

            // A null SDK object returns a single error line without touching the terminal.
            if (axCZKEM1 == null)
            {
                logs.Add("MACHINE: " + ip + " - ERROR: SDK Not Initialized");
                return logs;
            }

            try
            {
                // Establish connection first
                bool isConnected = axCZKEM1.Connect_Net(ip, port);
                if (!isConnected)
                {
                    // GetLastError fills errorCode with the SDK's code for the failed call; the
                    // code is only logged.
                    axCZKEM1.GetLastError(ref errorCode);
                    logs.Add($"MACHINE: {ip} - ERROR: Unable to connect (Code {errorCode})");
                    return logs;
                }

                // Only disable if already connected
                axCZKEM1.EnableDevice(machineId, false);

                string sdwUserID;
                int iVerifyMode, iInOutMode;
                int year, month, day, hour, minute, second;
                int iWorkCode = 0;

                if (axCZKEM1.ReadAllGLogData(machineId))
                {
                    while (axCZKEM1.SSR_GetGeneralLogData(machineId, out sdwUserID, out iVerifyMode, out iInOutMode,
                        out year, out month, out day, out hour, out minute, out second, ref iWorkCode))
                    {
                        try
                        {
                            DateTime checkTime = new DateTime(year, month, day, hour, minute, second);
                            Attendance attendance = new Attendance(sdwUserID, checkTime, false, machineId.ToString(), "1", ip, DateTime.Now);

                            // Insert into DB
                            attendanceDAO.AddColony(attendance, connection);
                            clearedCount++;

                            logs.Add($"MACHINE: {ip} - EMP NO: {sdwUserID} - TIME: {checkTime}");
                        }
                        catch (Exception insertEx)
                        {
                            logs.Add($"MACHINE: {ip} - ERROR: {insertEx.Message}");
                            // A failed row does not stop the loop, so later punches are still
                            // inserted.
                            recordsSavedSuccessfully = false; // Mark as failed for DB inserts
                        }
                    }

                    // Clear logs from device only if all records were saved successfully
                    if (recordsSavedSuccessfully)
                    {
                        // When no punches were read the flag stays true, so ClearGLog is still
                        // called on the empty log.
                        if (axCZKEM1.ClearGLog(machineId))
                        {
                            logs.Add($"MACHINE: {ip} - ATTENDANCE LOGS CLEARED SUCCESSFULLY");
                        }
                        else
                        {
                            axCZKEM1.GetLastError(ref errorCode);
                            logs.Add($"MACHINE: {ip} - ERROR: Failed to clear logs (Code {errorCode})");
                        }
                    }
                    else
                    {
                        logs.Add($"MACHINE: {ip} - LOGS NOT CLEARED: Some records failed to save.");
                    }
                }
                else
                {
                    axCZKEM1.GetLastError(ref errorCode);
                    logs.Add($"MACHINE: {ip} - NO DATA (Error Code {errorCode})");
                }
            }
            catch (Exception ex)
            {
                logs.Add($"MACHINE: {ip} - ERROR: {ex.Message}");
            }
            finally
            {
                // Always re-enable the device and disconnect
                axCZKEM1.EnableDevice(machineId, true);
                // This also runs after the early return for a failed connect. It does not run
                // after the null-SDK return, which comes before the try.
                axCZKEM1.Disconnect();
            }

            return logs;
        }

        /// <summary>
        /// Reads every punch from a terminal the caller has already connected and disabled, then
        /// stores them all with one BulkInsert. The terminal's log is cleared only after that
        /// insert returns. If the insert throws, the clear is skipped and the punches stay on the
        /// terminal. With no punches, nothing is inserted or cleared.
        /// </summary>
        public List<string> poolMachineData(string ip, int port, int machineId, MySqlConnection connection)
        {
            List<string> logs = new List<string>(); // Logging
            List<Attendance> attendanceLogs = new List<Attendance>();

            string dwEnrollNumber = "";
            int dwVerifyMode = 0, dwInOutMode = 0, dwYear = 0, dwMonth = 0, dwDay = 0, dwHour = 0, dwMinute = 0, dwSecond = 0;

            int dwWorkcode = 0;

            try
            {
                // Get today's date
                DateTime today = DateTime.Today;

                // Define work start and end times
                DateTime workStart = new DateTime(today.Year, today.Month, today.Day, 4, 0, 0); // Work starts at 04:00 AM
                DateTime workEnd = new DateTime(today.Year, today.Month, today.Day, 16, 0, 0); // Work ends at 04:00 PM

                // Convert them into your required format
                string formattedWorkStart = workStart.ToString("yyyy-MM-dd HH:mm:ss");
                string formattedWorkEnd = workEnd.ToString("yyyy-MM-dd HH:mm:ss");

                if (axCZKEM1.ReadAllGLogData(machineId))
                {
                    while (axCZKEM1.SSR_GetGeneralLogData(machineId, out dwEnrollNumber, out dwVerifyMode, out dwInOutMode, out dwYear, out dwMonth,
                        out dwDay, out dwHour, out dwMinute, out dwSecond, ref dwWorkcode))
                    {
                        // A record with an impossible date makes this constructor throw. The outer
                        // catch then ends the method before anything is inserted or cleared.
                        DateTime time = new DateTime(dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond);
                        Attendance attendance = new Attendance(dwEnrollNumber, time, false, machineId.ToString(), "1", ip, DateTime.Now);

                        attendanceLogs.Add(attendance);
                        logs.Add($"MACHINE: {ip}, EMP NO: {dwEnrollNumber}, TIME: {time}");
                    }

                    try
                    {
                        if (attendanceLogs.Count > 0)
                        {
                            // Perform Bulk Insert
                            attendanceDAO.BulkInsert(attendanceLogs, connection);
                            logs.Add($"Successfully inserted {attendanceLogs.Count} records for MACHINE: {ip}");
                            
                            // Clear attendance logs from device
                            if (!axCZKEM1.ClearGLog(machineId))
                            {
                                axCZKEM1.GetLastError(ref errorCode);
                                logs.Add($"MACHINE: {ip} - ERROR: Failed to clear logs (Code {errorCode})");
                            }
                        }
                        else
                        {
                            logs.Add($"MACHINE: {ip} - No attendance logs found.");
                        }
                    }
                    catch (Exception insertEx)
                    {
                        logs.Add("Error during bulk insert: " + insertEx.Message);
                    }
                }
                else
                {
                    axCZKEM1.GetLastError(ref errorCode);
                    logs.Add($"MACHINE: {ip} - No data available.");
                }

                return logs;
            }
            catch (Exception ex)
            {
                logs.Add("Error: " + ex.Message);
                return logs;
            }
        }

        /// <summary>
        /// Calls ReadAllTemplate, then walks the terminal's users with SSR_GetAllUserInfo until it
        /// returns false. Each enrollment number is appended to the empList field, and that same
        /// list is returned. The list is not cleared first, so the caller must clear it. The
        /// machine id goes through Convert.ToInt16, so a non-numeric id throws.
        /// </summary>
        public List<string> GetAllFaceInfo(zkemkeeper.CZKEMClass axCZKEM1, AttendanceMachine machine)
        {
            string sdwEnrollNumber = string.Empty;
            string sName = string.Empty;
            string sPassword = string.Empty;
            int iPrivilege = 0;
            bool bEnabled = false;
            axCZKEM1.ReadAllTemplate(Convert.ToInt16(machine.MachineId));
            while (axCZKEM1.SSR_GetAllUserInfo(Convert.ToInt16(machine.MachineId), out sdwEnrollNumber, out sName, out sPassword, out iPrivilege, out bEnabled))
            {
                empList.Add(sdwEnrollNumber);
            }

        
            return empList;

        }

        /// <summary>
        /// Counts the terminal's users in one ReadAllUserID walk and writes the count through
        /// UpdateTotalEmpInMachines on the static connection field. It returns a summary line; for
        /// example, terminal 5 with 120 users gives "MACHINE : 5, TOTAL EMP : 120".
        /// </summary>
        public string GetTotalFromMachine(int MachineID)
        {
            string sdwEnrollNumber = string.Empty;
            string sName = string.Empty;
            string sPassword = string.Empty;
            int iPrivilege = 0;
            bool bEnabled = false;
            axCZKEM1.ReadAllUserID(MachineID);
            int counter = 0;
            while (axCZKEM1.SSR_GetAllUserInfo(MachineID, out sdwEnrollNumber, out sName, out sPassword, out iPrivilege, out bEnabled))
            {
                counter++;

            }

            attendanceMachineUserDAO.UpdateTotalEmpInMachines(MachineID.ToString(), counter, connection);
            return "MACHINE : " + MachineID.ToString() + ", TOTAL EMP : " + counter;
        }
        /// <summary>
        /// Returns the full month name by calling the two-argument overload with abbreviate set to
        /// false.
        /// </summary>
        private static string GetMonthName(int monthNum)
        {
            return GetMonthName(monthNum, false);
        }

        /// <summary>
        /// Months outside 1 to 12 throw before any date is built. The name comes from a date in
        /// year 1 formatted under the current culture; for example, 3 gives "March", or "Mar" when
        /// abbreviated.
        /// </summary>
        private static string GetMonthName(int monthNum, bool abbreviate)
        {
            if (monthNum < 1 || monthNum > 12) throw new ArgumentOutOfRangeException("monthNum");

            var date = new DateTime(1, monthNum, 1);

            if (abbreviate)
                return date.ToString("MMM");
            else
                return date.ToString("MMMM");
        }

        /// <summary>
        /// Each tick runs a full pass, but the returned log lines are discarded rather than written
        /// to the file as in the Load handler.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            StartPooling();
        }
    }
}
