/*
 * Each test gets a GUID-named temporary folder for terminal files and empty tables at both ends.
 * Helpers register a machine row, write or read the terminal file for a port, run one full
 * DevicePolling poll, and send parameterised SQL through ConnectionClass. A test arranges rows and
 * files, calls Poll, then checks the returned messages, the files and the tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MySql.Data.MySqlClient;
using Xunit;

// The tests share one database and the stand-in's folder setting: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZktecoAttendenceService
{
    /// <summary>
    /// Empties the hrms tables before and after each test, and points the terminal stand-in at a
    /// fresh folder.
    /// </summary>
    public abstract class PollingTest : IDisposable
    {
        protected const string Ip = "192.168.50.8";
        protected const int Colony = 4370;
        /// <summary>
        /// A new folder per test instance, so files from one test never reach the next.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "terminals-" + Guid.NewGuid());

        protected PollingTest()
        {
            Directory.CreateDirectory(folder);
            // Each Connect_Net reads this variable, so it has to be set before Poll.
            Environment.SetEnvironmentVariable("ZKEM_TERMINALS", folder);
            EmptyTables();
        }

        public void Dispose()
        {
            EmptyTables();
        }

        private void EmptyTables()
        {
            foreach (string table in new[] { "attendance_machine", "colony_attendance_machine", "attendance_log", "colony_attendance_log", "attendance_machine_user", "attendance_machine_face_templates" })
            {
                Execute("DELETE FROM " + table);
            }
        }

        protected void AddMachine(int machineId, int port, string ip = Ip)
        {
            // New rows start IDLE on site 1 and are named "Gate " plus the id, for example Gate 1.
            Execute("INSERT INTO attendance_machine (machine_id, machine_ip, port_number, machine_name, site_id, status) VALUES (@p0, @p1, @p2, @p3, 1, @p4)", machineId, ip, port, "Gate " + machineId, "IDLE");
        }

        protected void WriteTerminal(int port, params string[] records)
        {
            // Overwrites any earlier file for that port; each argument becomes one user or punch
            // line.
            File.WriteAllLines(TerminalFile(port), records);
        }

        protected string[] ReadTerminal(int port)
        {
            return File.ReadAllLines(TerminalFile(port));
        }

        protected List<string> Poll()
        {
            // The form is disposed after one StartPooling call; its returned lines are the log
            // messages the tests check.
            using (DevicePolling form = new DevicePolling())
            {
                return form.StartPooling();
            }
        }

        protected void Execute(string sql, params object[] values)
        {
            // The scalar result is dropped; inserts and deletes still run.
            Scalar(sql, values);
        }

        protected object Scalar(string sql, params object[] values)
        {
            using (MySqlConnection connection = new ConnectionClass().Connection())
            {
                connection.Open();
                MySqlCommand command = new MySqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                {
                    // The first value binds @p0, the second @p1, and so on, matching the
                    // placeholders the tests write.
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                // Gives the first column of the first row, or null when the statement returns no
                // rows.
                return command.ExecuteScalar();
            }
        }

        private string TerminalFile(int port)
        {
            // Always built from Ip, so a machine added with another address never has a file here.
            return Path.Combine(folder, Ip + "_" + port + ".txt");
        }
    }
}
