/*
 * Polls one terminal and expects a face template copied only where none is stored: new user 1 and
 * the NULL row of user 3 are filled, OLD4 stays, and user 2 has none.
 */
using Xunit;

namespace ZktecoAttendenceService
{
    public class FaceTemplateTests : PollingTest
    {
        [Fact]
        public void TemplatesAreCopiedOnlyForUsersWithoutOne()
        {
            AddMachine(1, 4371);
            WriteTerminal(4371, "user,1,Asha,FACE1", "user,2,Ravi,", "user,3,Ira,FACE3", "user,4,Dev,FACE4");
            Execute("INSERT INTO attendance_machine_face_templates (serial_no, template_zkteco) VALUES (@p0, NULL), (@p1, @p2)", "3", "4", "OLD4");

            Poll();

            // Only user 1's row is new, so it alone gets a created_date.
            Assert.Equal("1 FACE1 1,3 FACE3 0,4 OLD4 0", Scalar("SELECT GROUP_CONCAT(serial_no, ' ', template_zkteco, ' ', created_date IS NOT NULL ORDER BY serial_no) FROM attendance_machine_face_templates"));
        }
    }
}
