/*
 * Declares the write command kinds, the MODBUS function codes and two plain records: one for a
 * pending register write and one for a block of registers to read.
 */
using System;
using System.Web.Script.Serialization;

namespace WELDEREN
{
    public enum Commands
    {
        WRITEU16,
        WRITES16,
        WRITEU32,
        WRITE_SINGLE_COIL,
        WRITEIU32,
        WRITEMULTIPLEU16
    };

    internal enum MODBUS_Requests
    {
        /// <summary>
        /// 0xFF lies outside the standard MODBUS function code range, so NONE can never equal a
        /// real request code.
        /// </summary>
        NONE                        = 0xFF,
        READ_MULTIPLE_COILS         = 0x01,
        READ_HOLDING_REGISTER       = 0x03,
        FORCE_SINGLE_COIL           = 0x05,
        PRESET_SINGLE_REGISTER      = 0x06,
        WRITE_MULTIPLE_REGISTERS    = 0x10
    }

    struct WriteList
    {
        public Commands Cmd;
        public int CmdRegister;
        public int CmdValue;
        public string CmdText;
    }

    struct ReadList
    {
        public string Type;
        public int Unit;
        public int Register;
        public int Count;
    }

}
