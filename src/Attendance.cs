/*
 * Holds one attendance punch read from a terminal, as get/set properties over private fields. The
 * polling form builds one for each log record it reads, and the DAO copies each property into the
 * SQL parameter for the matching column.
 */
using System;

namespace ZktecoAttendenceService
{
    class Attendance
    {
        private string acNo;
        private DateTime checkTime;
        private Boolean isProcessed;
        private string machineId;
        private string inOutTypeId;
        private string machineIp;
        private DateTime date;


        public Attendance() { }
        /// <summary>
        /// Every argument is stored as given, with no checks. The polling code passes false for the
        /// processed flag, "1" for the in/out type and the time of reading for Date.
        /// </summary>
        public Attendance(string acNo, DateTime checkTime, Boolean isProcessed, string machineId, string inOutTypeId, string machineIp, DateTime date)
        {
            this.AcNo = acNo;
            this.CheckTime = checkTime;
            this.IsProcessed = isProcessed;
            this.MachineId = machineId;
            this.InOutTypeId = inOutTypeId;
            this.MachineIp = machineIp;
            this.Date = date;
        }

        public string AcNo { get => acNo; set => acNo = value; }
        public DateTime CheckTime { get => checkTime; set => checkTime = value; }
        public bool IsProcessed { get => isProcessed; set => isProcessed = value; }
        public string MachineId { get => machineId; set => machineId = value; }
        public string InOutTypeId { get => inOutTypeId; set => inOutTypeId = value; }
        public string MachineIp { get => machineIp; set => machineIp = value; }
        public DateTime Date { get => date; set => date = value; }
    }
}
