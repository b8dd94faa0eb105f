/*
 * Keeps the attendance_machine_user table in step with the user list read from one terminal.
 * DeleteFromDbAndMachine loads that terminal's active rows and compares each serial with the
 * serials on the device. It removes requested users from the device and flags them, flags rows
 * whose serial has left the device, then inserts device serials with no active row.
 * DeleteFaceTemplate reports success only through the MachineOutput field, so the caller reads it
 * straight after the call, and one instance should not sync two terminals at once.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using zkemkeeper;

namespace ZktecoAttendenceService
{
    internal class AttendanceMachineUserDAO
    {
        /// <summary>
        /// DeleteFaceTemplate and DeleteFromDbAndMachine receive the device object as a parameter,
        /// and in DeleteFaceTemplate that parameter hides this field.
        /// </summary>
        public CZKEMClass axCZKEM1 = new CZKEMClass();
        private bool MachineOutput = true;
        private List<string> responses;
        private AttendanceMachine machine = new AttendanceMachine();

        /// <summary>
        /// Stays false until DeleteFromDbAndMachine sets it; while false, DeleteFaceTemplate skips
        /// the device and leaves MachineOutput false.
        /// </summary>
        private bool Bconnect = false;
        private static bool result;
        private string DTvalue;

        public void Add(AttendanceMachineUser attendanceMachineUser, MySqlConnection connection)
        {
            // If the new row collides with an existing one on a unique key, MySQL deletes the old
            // row and inserts this one, so unlisted columns such as the two flags return to their
            // column defaults.
            var sqlAdd = $"REPLACE INTO `hrms`.`attendance_machine_user` (`machine_id`, `serial_number`, `employee_name`) VALUES (@MachineId, @SerialNumber, @EmployeeName)";

            MySqlCommand command = new MySqlCommand(sqlAdd, connection);
            command.Parameters.AddWithValue("@machineId", attendanceMachineUser.MachineId);
            command.Parameters.AddWithValue("@SerialNumber", attendanceMachineUser.SerialNumber);
            command.Parameters.AddWithValue("@EmployeeName", attendanceMachineUser.EmployeeName);
            command.ExecuteNonQuery();
        }

        public List<AttendanceMachineUser> getAllEmployees(MySqlConnection connection)
        {
            List<AttendanceMachineUser> dbUsers = null;
            var sql = $"select * from hrms.attendance_machine_user where is_deleted = 0";
            MySqlCommand command = new MySqlCommand(sql, connection);
            MySqlDataReader reader = command.ExecuteReader();
            if (reader != null)
            {
                dbUsers = getDBUsers(reader);
                // The reader is closed before returning because a MySQL connection allows only one
                // open reader, and later commands on the same connection would fail.
                reader.Close();
            }
            return dbUsers;
        }


        public DataTable getAllEmployees_MachineWise(MySqlConnection connection, string MachineID)
        {
            DataTable employees_machineWise = new DataTable();
            var sql = "select * from hrms.attendance_machine_user a where a.machine_id = @MachineId and a.is_deleted = 0 ";
            MySqlCommand command = new MySqlCommand(sql, connection);
            command.Parameters.AddWithValue("@MachineId", MachineID);
            MySqlDataAdapter adapter = new MySqlDataAdapter();
            adapter.SelectCommand = command;
            // Fill opens the connection itself when it is closed, and the table receives every
            // column, including serial_number, is_deletion_requested and is_deleted read by
            // DeleteFromDbAndMachine.
            adapter.Fill(employees_machineWise);
            return employees_machineWise;
        }

        private List<AttendanceMachineUser> getDBUsers(MySqlDataReader reader)
        {
            var dbenrolledUsers = new List<AttendanceMachineUser>() { };
            while (reader.Read())
            {
                dbenrolledUsers.Add(toAttendanceMachineUser(reader));
            }
            return dbenrolledUsers;
        }

        private AttendanceMachineUser toAttendanceMachineUser(MySqlDataReader reader)
        {
            // Nulls are tested by ordinal but values are read by name, so this relies on select *
            // returning these five columns first and in this order; null text becomes "" and null
            // flags become 0.
            var machine_id = reader.IsDBNull(0) ? "" : reader.GetString("machine_id");
            var serial_number = reader.IsDBNull(1) ? "" : reader.GetString("serial_number");
            var employee_name = reader.IsDBNull(2) ? "" : reader.GetString("employee_name");
            var is_deletion_requested = reader.IsDBNull(3) ? 0 : reader.GetInt16("is_deletion_requested");
            var is_deleted = reader.IsDBNull(4) ? 0 : reader.GetInt16("is_deleted");

            return new AttendanceMachineUser(machine_id, serial_number, employee_name, is_deletion_requested, is_deleted);
        }


        /// <summary>
        /// Serials from every table row go into a set, and each device serial missing from it is
        /// inserted with an empty name and both flags 0. Example: table serials 5 and 7 with device
        /// serials 5 and 9 write and log only 9. The set is not extended after an insert, so a
        /// serial listed twice on the device is written twice.
        /// </summary>
        public List<string> saveMachineUsers(DataTable DBusersMachineWise, List<string> machineSerials, MySqlConnection mySqlConnection, string machineID)
        {
            List<string> logs = new List<string>(); 
            HashSet<string> dbSerialNumbers = new HashSet<string>();
           
            foreach (DataRow row in DBusersMachineWise.Rows)
            {
                string serialNumber = row["serial_number"].ToString();
                dbSerialNumbers.Add(serialNumber);
            }

            foreach (var item in machineSerials)
            {
                if (!dbSerialNumbers.Contains(item))
                {
                    Console.WriteLine("Save in db" + item);
                    AttendanceMachineUser newUser = new AttendanceMachineUser(machineID, item, "", 0, 0);
                    Add(newUser, mySqlConnection);
                    logs.Add(item + "--> Save in db");

                }
            }

            return logs;
        }



        /// <summary>
        /// MachineId is converted to the device machine number, so it must hold an integer string.
        /// Otherwise the call throws and the catch below logs it. MachineOutput is true only when
        /// the terminal confirmed the removal.
        /// </summary>
        public void DeleteFaceTemplate(zkemkeeper.CZKEMClass axCZKEM1, AttendanceMachine machine, string Emp_ID, List<string> responses)
        {
            // Reset first so a skipped call, a refused delete or an exception all leave the caller
            // reading false.
            MachineOutput = false;
            try
            {
                if (Bconnect == true)
                {
                    // A false return from the device is not an error: nothing is logged and
                    // MachineOutput stays false.
                    if (axCZKEM1.SSR_DeleteEnrollData(Convert.ToInt32(machine.MachineId), Emp_ID, 12))
                    {
                        Console.WriteLine(Emp_ID + " removed from " + machine.MachineId);
                        responses.Add(Emp_ID + " removed from " + machine.MachineId);
                        MachineOutput = true;
                    }
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                responses.Add(Emp_ID + " not removed from " + machine.MachineId + ": " + ex.Message);
            }
        }

        /// <summary>
        /// machineSerials holds the serials currently on the terminal. A row present there with a
        /// deletion request is removed from the terminal and flagged deleted. A row absent from the
        /// terminal is flagged deleted. A terminal serial with no active row is inserted.
        /// </summary>
        public List<string> DeleteFromDbAndMachine(zkemkeeper.CZKEMClass cZKEM, List<string> machineSerials, AttendanceMachine machine, MySqlConnection connection)
        {
            // StartPooling calls this only for a terminal it has just connected.
            Bconnect = true;
            List<string> logs = new List<string>();
            DataTable DBusersMachineWise = getAllEmployees_MachineWise(connection, machine.MachineId);

            //adding the boolean column "IsProcessed in the datatable"
            DBusersMachineWise.Columns.Add("IsProcessed", typeof(bool));
            // IsProcessed starts false on every row and turns true only when both the device
            // removal and the flag update succeed.
            foreach (DataRow dr in DBusersMachineWise.Rows)
            {
                dr["IsProcessed"] = false;
            }


            // An empty table means this terminal has no active rows, which covers the first run
            // and also a terminal whose rows are all deleted; every device serial is then inserted
            // and the returned log stays empty.
            if (DBusersMachineWise.Rows.Count > 0)
            {
                foreach (DataRow dbRecord in DBusersMachineWise.Rows)
                {
                    string empIdInDB = dbRecord["serial_number"].ToString();

                    // Dbempid exist in the machine data
                    if (machineSerials.Contains(empIdInDB))
                    {
                        // Only the text 1 counts as a request; any other value leaves the user on
                        // the device.
                        if (dbRecord["is_deletion_requested"].ToString() == "1")
                        {
                            DeleteFaceTemplate(cZKEM, machine, empIdInDB, logs);
                            // If the removal fails, the row stays active with its request set, so
                            // the next run tries again.
                            if (MachineOutput == true)
                            {
                                UpdateFlag_InMachineUsers(machine.MachineId, empIdInDB, connection);
                                dbRecord["IsProcessed"] = true;
                            }

                        }
                    }
                    else // User no longer exists in the machine but is not yet marked deleted in the db
                    {
                        // The query loaded only rows with is_deleted = 0, so this holds for every
                        // row here, including rows with a pending deletion request.
                        if (dbRecord["is_deleted"].ToString() == "0")
                        {
                            UpdateFlag_InMachineUsers(machine.MachineId, empIdInDB, connection);
                            logs.Add(empIdInDB + " marked deleted in db" + " --> " + machine.MachineId);
                            Console.WriteLine(empIdInDB + " marked deleted in db" + " --> " + machine.MachineId);
                        }
                    }

                }

                // The table still holds the rows flagged above, so a serial just removed from the
                // device, though still in machineSerials, is not inserted again.
                logs.AddRange(saveMachineUsers(DBusersMachineWise, machineSerials, connection, machine.MachineId));

            }
            else // first executed time
            {
                for (int j = 0; j < machineSerials.Count; j++)
                {
                    string userSerialno = machineSerials[j];
                    AttendanceMachineUser newUser = new AttendanceMachineUser(machine.MachineId, userSerialno, "", 0, 0);
                    Add(newUser, connection);
                }
            }

            return logs;
        }



        // update total users in machines in db
        public void UpdateTotalEmpInMachines(string machine_id, int total_users, MySqlConnection connection)
        {
            // An unknown machine_id updates no row and raises no error.
            var sqlAdd = "UPDATE `hrms`.`attendance_machine` SET `total_users` = @TotalUsers  WHERE `machine_id` = @MachineId";
            MySqlCommand command = new MySqlCommand(sqlAdd, connection);
            command.Parameters.AddWithValue("@TotalUsers", total_users);
            command.Parameters.AddWithValue("@MachineId", machine_id);
            command.ExecuteNonQuery();
        }

        public void UpdateFlag_InMachineUsers(string machine_id, string serial_no, MySqlConnection connection)
        {
            // Flags every row with this terminal and serial pair; if none match, nothing changes
            // and no error is raised.
            var sqlAdd = "UPDATE `hrms`.`attendance_machine_user` SET `is_deleted` = 1  WHERE `machine_id` = @MachineId and serial_number = @SerialNumber";
            MySqlCommand command = new MySqlCommand(sqlAdd, connection);
            command.Parameters.AddWithValue("@MachineId", machine_id);
            command.Parameters.AddWithValue("@SerialNumber", serial_no);
            command.ExecuteNonQuery();
        }
    }
}
