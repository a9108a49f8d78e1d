/*
 * Date and time as eight unsigned 16-bit fields, kept in declaration order by sequential layout
 * for passing to native code.
 */
using System.Runtime.InteropServices;

namespace WELDEREN
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }
}
