/*
 * Writes attendance punches to MySQL over a connection the caller has already opened. Add and
 * AddColony each send one parameterised row: Add uses a plain INSERT into attendance_log and
 * AddColony uses REPLACE INTO colony_attendance_log. BulkInsert sends a whole list as one
 * multi-row INSERT. None of the methods opens, closes or disposes the connection.
 */
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZktecoAttendenceService
{
    class AttendanceDAO
    {
        public AttendanceDAO() { }

        public void Add(Attendance attendance, MySqlConnection connection)
        {
            string query = "INSERT INTO `hrms`.`attendance_log` " +
                "(`ac_no`, `checktime`, `processed`, `machine_id`, `in_out_type_id`, `machine_ip`, `date`) " +
                "VALUES (@AcNo, @CHECKTIME, @isProcessed, @MachineId, @InOutTypeId, @MachineIP, @Getdate)";

            MySqlCommand command = new MySqlCommand(query, connection);
            command.Parameters.AddWithValue("@AcNo", attendance.AcNo);
            command.Parameters.AddWithValue("@CHECKTIME", attendance.CheckTime);
            command.Parameters.AddWithValue("@isProcessed", attendance.IsProcessed);
            command.Parameters.AddWithValue("@machineId", attendance.MachineId);
            command.Parameters.AddWithValue("@InOutTypeId", attendance.InOutTypeId);
            command.Parameters.AddWithValue("@MachineIP", attendance.MachineIp);
            command.Parameters.AddWithValue("@Getdate", attendance.Date);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// REPLACE INTO deletes any existing row that shares a primary or unique key value with the
        /// new one, then inserts the new row. A plain INSERT would raise a duplicate-key error
        /// instead.
        /// </summary>
        public void AddColony(Attendance attendance, MySqlConnection connection)
        {
            // using REPLACE INTO

            string query = "REPLACE INTO `hrms`.`colony_attendance_log` " +
                        "(`ac_no`, `checktime`, `processed`, `machine_id`, `in_out_type_id`, `machine_ip`, `date`) " +
                        "VALUES (@AcNo, @CheckTime, @IsProcessed, @MachineId, @InOutTypeId, @MachineIp, @GetDate)";

            MySqlCommand command = new MySqlCommand(query, connection);
            command.Parameters.AddWithValue("@AcNo", attendance.AcNo);
            command.Parameters.AddWithValue("@CheckTime", attendance.CheckTime);
            command.Parameters.AddWithValue("@IsProcessed", attendance.IsProcessed);
            command.Parameters.AddWithValue("@MachineId", attendance.MachineId);
            command.Parameters.AddWithValue("@InOutTypeId", attendance.InOutTypeId);
            command.Parameters.AddWithValue("@MachineIp", attendance.MachineIp);
            command.Parameters.AddWithValue("@GetDate", attendance.Date);

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds one INSERT with a numbered group of placeholders per record, so the whole list
        /// goes to the server in a single statement. A null or empty list returns at once without
        /// touching the connection.
        /// </summary>
        public void BulkInsert(List<Attendance> attendanceLogs, MySqlConnection connection)
        {
            if (attendanceLogs == null || attendanceLogs.Count == 0) return;

            StringBuilder query = new StringBuilder(@"INSERT INTO attendance_log (ac_no, checktime, processed, machine_id, in_out_type_id, machine_ip, date) VALUES ");

            List<string> values = new List<string>();

            int index = 0;
            foreach (var attendance in attendanceLogs)
            {
                // Example: two records give "(@AcNo0, …, @Date0), (@AcNo1, …, @Date1)". These
                // names must match the ones bound in the second loop, which is why index is reset
                // to 0 before that loop.
                values.Add($"(@AcNo{index}, @CheckTime{index}, @IsProcessed{index}, @MachineId{index}, @InOutTypeId{index}, @MachineIp{index}, @Date{index})");
                index++;
            }

            query.Append(string.Join(", ", values));

            using (MySqlCommand cmd = new MySqlCommand(query.ToString(), connection))
            {
                index = 0;
                foreach (var attendance in attendanceLogs)
                {
                    cmd.Parameters.AddWithValue($"@AcNo{index}", attendance.AcNo);
                    // Unlike Add, the two time columns are sent as text in 24-hour "yyyy-MM-dd
                    // HH:mm:ss" form, which drops any fraction of a second.
                    cmd.Parameters.AddWithValue($"@CheckTime{index}", attendance.CheckTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue($"@IsProcessed{index}", attendance.IsProcessed);
                    cmd.Parameters.AddWithValue($"@MachineId{index}", attendance.MachineId);
                    cmd.Parameters.AddWithValue($"@InOutTypeId{index}", attendance.InOutTypeId);
                    cmd.Parameters.AddWithValue($"@MachineIp{index}", attendance.MachineIp);
                    cmd.Parameters.AddWithValue($"@Date{index}", attendance.Date.ToString("yyyy-MM-dd HH:mm:ss"));
                    index++;
                }
                // A failed statement throws out of this method uncaught. In poolMachineData that
                // skips the ClearGLog call, so the punches stay on the terminal.
                cmd.ExecuteNonQuery();
            }
        }

    }
}
