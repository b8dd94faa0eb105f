/*
 * Reads the list of terminals to poll and writes back their state. getAttendanceMachines runs a
 * query on the open connection, maps each row through getAttendanceMachineList and
 * toAttendanceMachine, then adds one fixed entry. update and updateColony save a machine to the
 * main or the colony machine table. The polling form calls them before and after each sync, so the
 * status column goes to SYNCING and then to IDLE or NOT CONNECTED.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZktecoAttendenceService
{
    class AttendanceMachineDAO
    {
        /// <summary>
        /// Overwrites every stored column of the row whose machine_id matches, not only the ones
        /// the caller changed, so the object must carry the row's current values. An id with no
        /// matching row updates nothing and raises no error.
        /// </summary>
        public void update(AttendanceMachine attendanceMachine, MySqlConnection connection)
        {
            string query = "UPDATE `hrms`.`attendance_machine` SET `machine_ip` = @machine_ip, `port_number` = @port_number, `machine_name` = @machine_name, `site_id` = @site_id, `status` = @status, `last_sync_date` = @last_sync_date  WHERE `machine_id` = @machine_id";
            MySqlCommand command = new MySqlCommand(query, connection);
            command.Parameters.AddWithValue("@machine_ip", attendanceMachine.MachineIp);
            command.Parameters.AddWithValue("@port_number", attendanceMachine.PortNumber);
            command.Parameters.AddWithValue("@machine_name", attendanceMachine.MachineName);
            command.Parameters.AddWithValue("@site_id", attendanceMachine.SiteId);
            command.Parameters.AddWithValue("@status", attendanceMachine.Status);
            command.Parameters.AddWithValue("@last_sync_date", attendanceMachine.LastSyncDate);
            command.Parameters.AddWithValue("@machine_id", attendanceMachine.MachineId);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Same statement and parameters as update, aimed at colony_attendance_machine. The polling
        /// form uses it only for the terminal with id "100".
        /// </summary>
        public void updateColony(AttendanceMachine attendanceMachine, MySqlConnection connection)
        {
            string query = "UPDATE `hrms`.`colony_attendance_machine` SET `machine_ip` = @machine_ip, `port_number` = @port_number, `machine_name` = @machine_name, `site_id` = @site_id, `status` = @status, `last_sync_date` = @last_sync_date WHERE `machine_id` = @machine_id";
            MySqlCommand command = new MySqlCommand(query, connection);
            command.Parameters.AddWithValue("@machine_ip", attendanceMachine.MachineIp);
            command.Parameters.AddWithValue("@port_number", attendanceMachine.PortNumber);
            command.Parameters.AddWithValue("@machine_name", attendanceMachine.MachineName);
            command.Parameters.AddWithValue("@site_id", attendanceMachine.SiteId);
            command.Parameters.AddWithValue("@status", attendanceMachine.Status);
            command.Parameters.AddWithValue("@last_sync_date", attendanceMachine.LastSyncDate);
            command.Parameters.AddWithValue("@machine_id", attendanceMachine.MachineId);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Only rows with machine_status 1 and machine_type 'ZKTECO' are read. After them, one
        /// entry with id "100" and a fixed address and port is always appended, so the list is
        /// never empty and that terminal is polled on every run. Its name, site, status and sync
        /// time keep their default values.
        /// </summary>
        public List<AttendanceMachine> getAttendanceMachines(MySqlConnection connection, string siteId)
        {
            List<AttendanceMachine> attendanceMachines = null;

            string query = "select * from hrms.attendance_machine where machine_status = 1 and machine_type = 'ZKTECO'";
            MySqlCommand command = new MySqlCommand(query, connection);
            command.Parameters.AddWithValue("@siteId", siteId);
            MySqlDataReader reader = command.ExecuteReader();
            if (reader != null)
            {
                attendanceMachines = getAttendanceMachineList(reader);
                reader.Close();
            }
            if (attendanceMachines == null)
            {
                attendanceMachines = new List<AttendanceMachine>();
            }
            attendanceMachines.Add(new AttendanceMachine
            {
                MachineId = "100",
                MachineIp = "192.168.50.8",
                PortNumber = 4370
            });
            return attendanceMachines;
        }

        private List<AttendanceMachine> getAttendanceMachineList(MySqlDataReader reader)
        {
            List<AttendanceMachine> attendanceMachines = new List<AttendanceMachine>();

            while (reader.Read())
            {
                attendanceMachines.Add(toAttendanceMachine(reader));
            }
            return attendanceMachines;
        }

        /// <summary>
        /// The null checks go by position 0 to 6, while the reads go by column name. So the table's
        /// first seven columns must be these, in this order. A NULL becomes an empty string, 0 or
        /// default(DateTime), and port and site are read as 16-bit integers.
        /// </summary>
        private AttendanceMachine toAttendanceMachine(MySqlDataReader reader)
        {

            string machineId = reader.IsDBNull(0) ? "" : reader.GetString("machine_id");
            string machineIp = reader.IsDBNull(1) ? "" : reader.GetString("machine_ip");
            int portNumber = reader.IsDBNull(2) ? 0 : reader.GetInt16("port_number");
            string machineName = reader.IsDBNull(3) ? "" : reader.GetString("machine_name");
            int siteId = reader.IsDBNull(4) ? 0 : reader.GetInt16("site_id");
            string status = reader.IsDBNull(5) ? "" : reader.GetString("status");
            DateTime lastSyncDate = reader.IsDBNull(6) ? default(DateTime) : reader.GetDateTime("last_sync_date");

            return new AttendanceMachine(machineId, machineIp, portNumber, machineName, siteId, status, lastSyncDate);
        }
    }
}
