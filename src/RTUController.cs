/*
 * Declares DBX unit kinds, RTU write command kinds, MODBUS function codes, and records for one
 * register read block and one addressed register write.
 */
using System;

namespace WELDEREN
{
    public enum DBXUnits
    {
        DBX_NONE,
        DBX_ZONEPRO_641,
        DBX_ZONEPRO_1261
    }

    public enum RTUCommands
    {
        WRITEU16,
        WRITES16,
        WRITEU32,
        WRITE_SINGLE_COIL,
        WRITEIU32,
        WRITES32,
        /// <summary>
        /// NONE is fixed at 99, away from the command values 0 to 5, so it keeps its value when
        /// commands are inserted before it.
        /// </summary>
        NONE = 99
    };

    internal enum RTUMODBUS_Requests
    {
        NONE                        = 0xFF,
        READ_MULTIPLE_COILS         = 0x01,
        READ_HOLDING_REGISTER       = 0x03,
        FORCE_SINGLE_COIL           = 0x05,
        PRESET_SINGLE_REGISTER      = 0x06,
        WRITE_MULTIPLE_REGISTER     = 0x10
    }

    struct RTUReadList
    {
        public string Type;
        public int BusAdr;
        public int Register;
        public int Count;
    }

    struct RTUWriteList
    {
        public RTUCommands Cmd;
        public int CmdBusAdr;
        public int CmdRegister;
        public int CmdValue;
    }

}
