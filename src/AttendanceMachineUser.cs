/*
 * Carries one row of the attendance_machine_user table between the database and the terminal sync:
 * terminal id, the user's serial on that terminal, a name, and two integer flags for a requested
 * and a completed deletion.
 */
namespace ZktecoAttendenceService
{
    internal class AttendanceMachineUser
    {
        private string machineId;
        private string serialNumber;
        private string employeeName;

        private int Is_deletion_requested;
        private int Is_deleted;
        private int Is_primary;
        /// <summary>
        /// Both flags arrive as 0 when their column is null, and the DAO creates new users with 0
        /// for each.
        /// </summary>
        public AttendanceMachineUser(string machineId, string serialNumber, string employeeName, int is_deletion_requested, int is_deleted)
        {
            MachineId = machineId;
            SerialNumber = serialNumber;
            EmployeeName = employeeName;

            this.Is_deletion_requested = is_deletion_requested;
            this.Is_deleted = is_deleted;
        }

        public string MachineId { get => machineId; set => machineId = value; }
        public string SerialNumber { get => serialNumber; set => serialNumber = value; }
        public string EmployeeName { get => employeeName; set => employeeName = value; }
        public int is_deletion_requested{ get => Is_deletion_requested; set => Is_deletion_requested = value; }
        public int is_deleted { get => Is_deleted; set => Is_deleted = value; }
    }
}
