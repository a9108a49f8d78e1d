/*
 * Declares the public serial setting enums, the Win32 serial communication constants and the
 * OVERLAPPED layout used for interop. The interop codes and bit masks must keep the numeric values
 * the operating system uses, so none of them may be renumbered.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OpenNETCF.IO.Serial;

namespace OpenNETCF.IO.Serial
{
	#region Enumerations

	/// <summary>
	/// Parityenum
	/// </summary>
	public enum Parity
	{
		none		= 0,
		odd			= 1,
		even		= 2,
		mark		= 3,
		space		= 4
	};

	/// <summary>
	/// StopBits
	/// </summary>
	public enum StopBits
	{
		one,
		onePointFive,
		two
	}

	/// <summary>
	/// Handshake
	/// </summary>
	public enum Handshake
	{
		none,
		XonXoff,
		CtsRts,
		DsrDtr
	}

	/// <summary>
	/// RTSControlFlows
	/// </summary>
	public enum RTSControlFlows
	{
		disable,
		enable,
		handshake,
		toggle
	}

	/// <summary>
	/// DTRControlFlows
	/// </summary>
	public enum DTRControlFlows
	{
		disable,
		enable,
		handshake
	}

	/// <summary>
	/// CommErrorFlags
	/// </summary>
	[Serializable, Flags]
	public enum CommErrorFlags
	{
		/// <summary>
		/// Flags combine; for example, a parity error during a receive overrun reads as OVERRUN |
		/// RXPARITY = 0x0006.
		/// </summary>
		RXOVER = 0x0001,	// Receive Queue overflow
		OVERRUN = 0x0002,	// Receive Overrun Error
		RXPARITY = 0x0004,	// Receive Parity Error
		FRAME = 0x0008,	// Receive Framing error
		BREAK = 0x0010,	// Break Detected
		TXFULL = 0x0100, // TX Queue is full
		IOE = 0x0400,	// IO Device error
		MODE = 0x8000,	// Requested mode unsupported
	}

	/// <summary>
	/// <see cref="CommModemStatusFlags"/> This is a set of flags that can be read to get the status of your modem's control lines
	/// </summary>
	[Serializable, Flags]
	public enum CommModemStatusFlags
	{
		/// <summary>
		/// Each flag is one bit of the modem status word, so test it with a bitwise AND; for
		/// example, (status &amp; MS_CTS_ON) != 0 means CTS is on.
		/// </summary>
		MS_CTS_ON = 0X0010,
		MS_DSR_ON = 0X0020,
		MS_RING_ON = 0X0040,
		MS_RLSD_ON = 0X0080,

	}

	#endregion

	#region interop enums

	[Flags]
	internal enum CPS : uint
	{
		COMMPROP_INITIALIZED = (uint)0xE73CF52E
	}

	[Flags]
	public enum SEP : int
	{
		SEP_SERIALCOMM = 0x01
	}

	[Flags]
	public enum PST : int
	{
		PST_UNSPECIFIED = 0x00000000,
		PST_RS232 = 0x00000001,
		PST_PARALLELPORT = 0x00000002,
		PST_RS422 = 0x00000003,
		PST_RS423 = 0x00000004,
		PST_RS449 = 0x00000005,
		PST_MODEM = 0x00000006,
		PST_FAX = 0x00000021,
		PST_SCANNER = 0x00000022,
		PST_NETWORK_BRIDGE = 0x00000100,
		PST_LAT = 0x00000101,
		PST_TCPIP_TELNET = 0x00000102,
		PST_X25 = 0x00000103
	}

	[Flags]
	internal enum DB : int
	{
		DATABITS_5 = 0x01,
		DATABITS_6 = 0x02,
		DATABITS_7 = 0x04,
		DATABITS_8 = 0x08,
		DATABITS_16 = 0x10,
		DATABITS_16X = 0x20
	}

	[Flags]
	internal enum SB : int
	{
		/// <summary>
		/// Stop bit flags sit in bits 16 to 18 and parity flags in bits 24 to 28, so one value can
		/// hold both; for example, STOPBITS_10 | PARITY_EVEN = 0x04010000.
		/// </summary>
		STOPBITS_10 = 0x00010000,
		STOPBITS_15 = 0x00020000,
		STOPBITS_20 = 0x00040000,
		PARITY_NONE = 0x01000000,
		PARITY_ODD = 0x02000000,
		PARITY_EVEN = 0x04000000,
		PARITY_MARK = 0x08000000,
		PARITY_SPACE = 0x10000000
	}

	[Flags]
	internal enum SP : int
	{
		SP_PARITY = 0x0001,
		SP_BAUD = 0x0002,
		SP_DATABITS = 0x0004,
		SP_STOPBITS = 0x0008,
		SP_HANDSHAKING = 0x0010,
		SP_PARITY_CHECK = 0x0020,
		SP_RLSD = 0x0040
	}

	[Flags]
	internal enum PCF : int
	{
		PCF_DTRDSR = 0x0001,
		PCF_RTSCTS = 0x0002,
		PCF_RLSD = 0x0004,
		PCF_PARITY_CHECK = 0x0008,
		PCF_XONXOFF = 0x0010,
		PCF_SETXCHAR = 0x0020,
		PCF_TOTALTIMEOUTS = 0x0040,
		PCF_INTTIMEOUTS = 0x0080,
		PCF_SPECIALCHARS = 0x0100,
		PCF_16BITMODE = 0x0200
	}

	internal enum CommEscapes : uint
	{
		/// <summary>
		/// Codes are numbered explicitly because they go to the OS as raw numbers; 7 is not used.
		/// </summary>
		SETXOFF = 1,
		SETXON = 2,
		SETRTS = 3,
		CLRRTS = 4,
		SETDTR = 5,
		CLRDTR = 6,
		SETBREAK = 8,
		CLRBREAK = 9,
		SETIR = 10,
		CLRIR = 11
	}

	internal enum EventFlags : int
	{
		EVENT_PULSE = 1,
		EVENT_RESET = 2,
		EVENT_SET = 3
	};

	internal enum APIErrors : int
	{
		/// <summary>
		/// ERROR_IO_PENDING means an overlapped operation was started and has not finished yet, so
		/// it is not a failure.
		/// </summary>
		ERROR_FILE_NOT_FOUND = 2,
		ERROR_INVALID_NAME = 123,
		ERROR_ACCESS_DENIED = 5,
		ERROR_INVALID_HANDLE = 6,
		ERROR_IO_PENDING = 997
	}

	internal enum APIConstants : uint
	{
		/// <summary>
		/// WAIT_ABANDONED shares its value with WAIT_ABANDONED_0, and WAIT_FAILED shares its value
		/// with INFINITE; C# allows this, but converting such a value back to a name may give
		/// either member.
		/// </summary>
		WAIT_OBJECT_0 = 0,
		WAIT_ABANDONED = 0x00000080,
		WAIT_ABANDONED_0 = 0x00000080,
		WAIT_FAILED = 0xFFFFFFFF,
		INFINITE = 0xFFFFFFFF
	}

	#endregion

	#region interop structs

	// from overlapped.h
	[StructLayout(LayoutKind.Sequential)] internal struct OVERLAPPED
	{
		/// <summary>
		/// Sequential layout keeps the fields in native order, and UIntPtr makes the two internal
		/// fields pointer-sized, so the struct matches in both 32-bit and 64-bit processes.
		/// </summary>
		internal UIntPtr Internal;
		internal UIntPtr InternalHigh;
		internal uint Offset;
		internal uint OffsetHigh;
		internal IntPtr hEvent;
	}

	#endregion

}
