/*
 * Reconciles terminal users with attendance_machine_user rows, matching enroll numbers as text, so
 * 2 and 02 count as different users.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ZktecoAttendenceService
{
    public class UserTests : PollingTest
    {
        [Fact]
        public void UsersAreReconciledAndARequestedDeletionLeavesTheTerminal()
        {
            AddMachine(1, 4371);
            WriteTerminal(4371, "user,2,Asha,", "user,02,Ravi,");
            // 02 is flagged for deletion and should leave the terminal, 3 exists only in the
            // database and should be marked deleted, and 2 is new and should be saved.
            Execute("INSERT INTO attendance_machine_user (machine_id, serial_number, employee_name, is_deletion_requested) VALUES (1, @p0, '', 1), (1, @p1, '', 0)", "02", "3");

            List<string> logs = Poll();

            Assert.Equal(new[] { "user,2,Asha," }, ReadTerminal(4371));
            Assert.Equal("02 1,2 0,3 1", Scalar("SELECT GROUP_CONCAT(serial_number, ' ', is_deleted ORDER BY serial_number) FROM attendance_machine_user WHERE machine_id = 1"));
            // MACHINE status lines are left out so only the reconciliation messages are compared,
            // in this order.
            Assert.Equal(new[] { "02 removed from 1", "3 marked deleted in db --> 1", "2--> Save in db" }, logs.Where(l => !l.StartsWith("MACHINE")));
        }
    }
}
