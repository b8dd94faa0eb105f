/*
 * Runs the form's whole start-up through Application.Run and reads that day's log file: a start
 * line, lines for each terminal, the colony terminal included, and a stop line. The second test
 * expects OpenConnection to report false when the server rejects the login.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Xunit;

namespace ZktecoAttendenceService
{
    public class StartTests : PollingTest
    {
        [Fact]
        public void LoadLogsTheDaysPollOfEveryTerminalAndGoesOnAfterOneFails()
        {
            // The name uses today's short date with slashes turned into underscores; deleting it
            // first keeps earlier runs from adding lines.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "ZKTECOAttendanceServiceLog_" + DateTime.Now.Date.ToShortDateString().Replace('/', '_') + ".txt");
            if (File.Exists(log))
            {
                File.Delete(log);
            }
            // No file exists for this address, so its connect fails and its row should become NOT
            // CONNECTED.
            AddMachine(2, 4372, "192.168.50.9");
            // An id beyond 16 bits fails the poll after the terminal is disabled.
            AddMachine(40000, 4373);
            WriteTerminal(4373, "user,6,Lata,");

            Application.Run(new DevicePolling());

            string[] lines = File.ReadAllLines(log);
            // One start line, three terminal lines and one stop line make five.
            Assert.Equal(5, lines.Length);
            Assert.StartsWith("--Service is started at ", lines[0]);
            // The registered terminals, then the colony terminal that the code appends.
            Assert.Equal("MACHINE : 192.168.50.9 : NOT CONNECTED", lines[1]);
            Assert.StartsWith("MACHINE : 192.168.50.8 : ERROR : ", lines[2]);
            // No file is written for port 4370 in this test, so the colony terminal cannot
            // connect.
            Assert.Equal("MACHINE : 192.168.50.8 : NOT CONNECTED", lines[3]);
            Assert.StartsWith("--Service is stopped at ", lines[4]);
            Assert.Equal("NOT CONNECTED", Scalar("SELECT status FROM attendance_machine WHERE machine_id = 2"));
        }

        [Fact]
        public void ARefusedDatabaseConnectionIsNotOpened()
        {
            // Needs a reachable MySQL server with the hrms database that rejects this password.
            using (MySqlConnection connection = new MySqlConnection("SERVER=localhost;DATABASE=hrms;UID=hrms;PASSWORD=wrong;"))
            {
                Assert.False(new ConnectionClass().OpenConnection(connection));
            }
        }
    }
}
