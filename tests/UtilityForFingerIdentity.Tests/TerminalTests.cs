/*
 * Covers one poll of a registered terminal and of the colony terminal on port Colony, which needs
 * no attendance_machine row. Punches should land in attendance_log or colony_attendance_log and
 * leave the terminal only when every record saved; one impossible date keeps them all. Reading the
 * same colony punch twice must still leave one row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ZktecoAttendenceService
{
    public class TerminalTests : PollingTest
    {
        [Fact]
        public void MainTerminalPunchesAreCopiedAndClearedAndItsRowIsStoredIdle()
        {
            AddMachine(1, 4371);
            // Punch fields after the user number are year, month, day, hour, minute, second, so
            // 8,5,9 reads back as 08:05:09.
            WriteTerminal(4371, "user,1,Asha,", "user,2,Ravi,", "punch,1,2026,12,13,8,5,9", "punch,2,2026,12,13,8,7,41");
            DateTime before = DateTime.Now;

            List<string> logs = Poll();

            Assert.Contains("Successfully inserted 2 records for MACHINE: 192.168.50.8", logs);
            Assert.Equal("1 2026-12-13 08:05:09,2 2026-12-13 08:07:41", Scalar("SELECT GROUP_CONCAT(ac_no, ' ', checktime ORDER BY checktime) FROM attendance_log WHERE machine_id = 1"));
            Assert.Equal(new[] { "user,1,Asha,", "user,2,Ravi," }, ReadTerminal(4371));
            Assert.Equal("IDLE", Scalar("SELECT status FROM attendance_machine WHERE machine_id = 1"));
            // last_sync_date is expected five minutes before the poll, with one second of slack at
            // each end.
            Assert.InRange((DateTime)Scalar("SELECT last_sync_date FROM attendance_machine WHERE machine_id = 1"), before.AddMinutes(-5).AddSeconds(-1), DateTime.Now.AddMinutes(-5).AddSeconds(1));
            Assert.Equal(2, Scalar("SELECT total_users FROM attendance_machine WHERE machine_id = 1"));
        }

        [Fact]
        public void MainTerminalPunchWithAnImpossibleDateInsertsAndClearsNothing()
        {
            AddMachine(1, 4371);
            // Month 13, day 40 cannot form a date; the valid first punch must not be saved either.
            WriteTerminal(4371, "user,1,Asha,", "punch,1,2026,12,13,8,5,9", "punch,1,2026,13,40,8,5,9");

            List<string> logs = Poll();

            Assert.Contains(logs, l => l.StartsWith("Error: "));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM attendance_log"));
            // Both punch lines stay because the clear is skipped.
            Assert.Equal(2, ReadTerminal(4371).Count(r => r.StartsWith("punch")));
        }

        [Fact]
        public void ColonyPunchesLandInTheColonyLogOnceEvenWhenReadAgain()
        {
            // The colony terminal uses the default port, so no AddMachine call is needed.
            WriteTerminal(Colony, "user,7,Meena,", "punch,7,2026,12,13,6,58,2");
            Poll();
            Assert.Equal(new[] { "user,7,Meena," }, ReadTerminal(Colony));

            WriteTerminal(Colony, "user,7,Meena,", "punch,7,2026,12,13,6,58,2");
            Poll();

            // Colony rows carry machine_id 100; one row proves the second read added no duplicate.
            Assert.Equal("7 2026-12-13 06:58:02", Scalar("SELECT GROUP_CONCAT(ac_no, ' ', checktime) FROM colony_attendance_log WHERE machine_id = 100"));
        }

        [Fact]
        public void ColonyPunchWithAnImpossibleDateKeepsTheTerminalsPunches()
        {
            // February 30 fails as a date even though each field is in range alone.
            WriteTerminal(Colony, "punch,7,2026,12,13,6,58,2", "punch,7,2026,2,30,7,0,0");

            List<string> logs = Poll();

            Assert.Contains("MACHINE: 192.168.50.8 - LOGS NOT CLEARED: Some records failed to save.", logs);
            Assert.Equal(2, ReadTerminal(Colony).Length);
        }
    }
}
