/*
 * Describes one attendance terminal as stored in the machine tables: its id, network address and
 * port, name, site, status text and last sync time. The DAO builds it from a row and writes it
 * back whole. The polling form changes only Status and LastSyncDate between those writes.
 */
using System;

namespace ZktecoAttendenceService
{
    public class AttendanceMachine
    {
        private string machineId;
        private string machineIp;
        private int portNumber;
        private string machineName;
        private int siteId;
        private string status;
        private DateTime lastSyncDate;

        public AttendanceMachine() { }

        public AttendanceMachine(string machineId, string machineIp, int portNumber, string machineName, int siteId, string status, DateTime lastSyncDate)
        {
            this.MachineId = machineId;
            this.MachineIp = machineIp;
            this.PortNumber = portNumber;
            this.MachineName = machineName;
            this.SiteId = siteId;
            this.Status = status;
            this.LastSyncDate = lastSyncDate;
        }

        public string MachineId { get => machineId; set => machineId = value; }
        public string MachineIp { get => machineIp; set => machineIp = value; }
        public int PortNumber { get => portNumber; set => portNumber = value; }
        public string MachineName { get => machineName; set => machineName = value; }
        public int SiteId { get => siteId; set => siteId = value; }
        public string Status { get => status; set => status = value; }
        public DateTime LastSyncDate { get => lastSyncDate; set => lastSyncDate = value; }

        /// <summary>
        /// Returns a descriptor line with this terminal's IP and port inserted, as they are, into
        /// quoted fields. All other fields are fixed text.
        /// </summary>
        public string GetDeviceInfo()
        {
            return "DeviceInfo( dev_id = \"1\" dev_type = \"HW_HDCP\" comm_type = \"ip\" ip_address = \"" + this.machineIp + "\", password = \"\", port_number = \"" + portNumber.ToString() + "\")";
        }
    }
}
