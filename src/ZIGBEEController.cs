/*
 * Declares a ZigBee command record with destination, source, command, data, UID and timestamp, and
 * a per-light record of identity, groups, position, electrical readings, LS values, per-channel
 * modes and outputs, alarms, version and an error count.
 */
using System;
using System.Net.Mail;

namespace WELDEREN
{
    public struct ZIGBEE_Commands
    {
        public string Destination;
        public string Source;
        public string Command;
        public string Data;
        public string UID;
        public DateTime TimeStamp;
    }

    public struct ZIGBEE_Lights
    {
        public string SN;
        public string Name;
        public string Group1;
        public string Group2;
        public string Group3;
        public string GPSPosition;
        public string GPSUTC;
        public string LocalTime;
        public double PowerV;
        public double PowerA1;
        public double PowerW1;
        public double PowerF;
        public double PowerA2;
        public double PowerW2;
        /// <summary>
        /// Because these are structs, TimeStamp is DateTime.MinValue when it is never set.
        /// </summary>
        public DateTime TimeStamp;
        public double LSActual;
        public double LSMin;
        public double LSMax;
        public double LSMinOut;
        public double LSMaxOut;
        public double ModeCH1;
        public double ModeCH2;
        public double ManualOutCH1;
        public double OutCH1;
        public double OutCH2;
        public string Alarms;
        public string Version;
        public int Errors;

    }

}
