/*
 * Copies face templates from a terminal into attendance_machine_face_templates. InsertFaceIntoDb
 * walks every user the device returns and asks CheckEmpInDb how many active rows and stored
 * templates exist for that serial. It reads the face string only when no template is counted, then
 * passes the queued entries to SaveInDb, which inserts a row for an unknown serial or fills the
 * template of a known one. The fields empID, template, empExist, templateExist and length are
 * overwritten on each iteration as out, ref and result targets, so one instance should run one
 * import at a time.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using zkemkeeper;

namespace ZktecoAttendenceService
{
    internal class SaveTemplateDb
    {
        private string empID;
        private string template;
        private long empExist;
        private long templateExist;
        int length = 0;


        /// <summary>
        /// Templates are only queued during the loop and written after it. An exception anywhere
        /// discards the whole batch and is passed to the caller; the templates stay on the terminal
        /// for the next run.
        /// </summary>
        public void InsertFaceIntoDb(AttendanceMachine attendanceMachine, MySqlConnection connection, CZKEMClass axCZKEM1)
        {
            try
            {
                // MachineId must be an integer string; otherwise Convert throws before the device
                // is read and the catch rethrows it.
                int machine_number = Convert.ToInt32(attendanceMachine.MachineId);
                int iPrivilege = 0;
                bool bEnabled = false;

                List<(string empID, string template, long empExist, long templateExist)> empTemplateList = new List<(string, string, long, long)>();

                while (axCZKEM1.SSR_GetAllUserInfo(machine_number, out empID, out string sName, out string sPassword, out iPrivilege, out bEnabled))
                {
                    // CHeck the emp in db
                    (empExist, templateExist) = CheckEmpInDb(empID, connection);

                    //   If (emp not exist) Or (emp exist But template not exist) Then
                    if (templateExist == 0)
                    {

                        // A false return skips the user without logging; template and length keep
                        // what the last successful read left in them.
                        if (axCZKEM1.GetUserFaceStr(machine_number, empID, 50, ref template, ref length))
                        {
                            Console.WriteLine("User ID: " + empID + " Name: " + sName + " Template: " + template + " Length: " + length);

                            empTemplateList.Add((empID, template, empExist, templateExist));
                        }
                    }
                }
                // Save the data into db
                SaveInDb(empTemplateList, connection);
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new Exception("Face templates not saved: " + ex.Message, ex);
            }
        }




        public void SaveInDb(List<(string empId, string template, long EmpExist, long TemplateExist)> empTemplateList, MySqlConnection connection)
        {
            // Only entries with EmpExist 0 or 1 are written; a serial with two or more active rows
            // and no template matches neither branch and is skipped.
            foreach (var empTemplate in empTemplateList)
            {
                long EmpExist = empTemplate.EmpExist;
                long TemplateExist = empTemplate.TemplateExist;

                // empid not in db insert
                if (EmpExist == 0 && TemplateExist == 0)
                {
                    var sqlInsert = "INSERT INTO attendance_machine_face_templates (serial_no, template_zkteco, created_date) " +
                                    "VALUES (@emp_id, @template, @created_date)";

                    MySqlCommand command = new MySqlCommand(sqlInsert, connection);
                    command.Parameters.AddWithValue("@emp_id", empTemplate.empId);
                    command.Parameters.AddWithValue("@template", empTemplate.template);
                    command.Parameters.AddWithValue("@created_date", DateTime.Now);

                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                    Console.WriteLine("Emp id " + empTemplate.empId + " Inserted");
                }

                // empid in db Template not : update
                if (EmpExist == 1 && TemplateExist == 0)
                {
                    // Only the active row is changed; inactive rows for the same serial keep their
                    // values.
                    var sqlUpdate = "UPDATE attendance_machine_face_templates set template_zkteco = @template where serial_no = @emp_id and is_active = 1";


                    MySqlCommand command = new MySqlCommand(sqlUpdate, connection);
                    command.Parameters.AddWithValue("@emp_id", empTemplate.empId);
                    command.Parameters.AddWithValue("@template", empTemplate.template);
                    command.Parameters.AddWithValue("@created_date", DateTime.Now);

                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                    Console.WriteLine("Employee already exist");
                }
            }
        }




        public (long EmpExist, long TemplateExist) CheckEmpInDb(string empId, MySqlConnection connection)
        {
            // TemplateExist counts active rows whose template is not null, so two active rows with
            // one null template give (2, 1). The CASE yields 0 for no rows because SUM over
            // nothing is NULL.
            var sqlCheck = @"
        SELECT 
            COUNT(*) AS EmpExist,
            CASE 
                WHEN COUNT(*) = 0 THEN 0  -- If no employee exists, set TemplateExist to 0
                ELSE SUM(CASE WHEN template_zkteco IS NULL THEN 0 ELSE 1 END) 
            END AS TemplateExist
        FROM attendance_machine_face_templates
        WHERE is_active = 1 AND serial_no = @emp_id";

            using (var command = new MySqlCommand(sqlCheck, connection))
            {
                command.Parameters.AddWithValue("@emp_id", empId);

                // The connection is opened here if it is closed, and when a row is read it is left
                // open for the caller.
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    connection.Open();
                }

                using (var reader = command.ExecuteReader())
                {
                    // An aggregate without GROUP BY returns one row even when nothing matches, so
                    // an unknown serial returns (0, 0) from here.
                    if (reader.Read())
                    {
                        long empExist = reader.GetInt64(0);   // Emp count
                        long templateExist = reader.GetInt64(1); // Template existence
                        return (empExist, templateExist);
                    }
                }
            }
            connection.Close();
            // If no rows are found, return default values (0 for both empExist and templateExist)
            return (0, 0);
        }
    }
}
