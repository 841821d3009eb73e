using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using ATL;
using VALTAVO.Communication;

namespace VALTAVO.Communication
{
	/// <summary>
	/// Unit codes of the sign system's network.
	/// </summary>
	public class CConstCommPID
	{
		public const int DIR_ABORT = 0;
		public const int DIR_IIS1 = 1;
		public const int DIR_IIS2 = 2;
		public const int DIR_SDS1 = 3;
		public const int DIR_SDS2 = 4;
		public const int DIR_EDS = 7;

		public static string UnitName(int ptn)
		{
			switch (ptn)
			{
				case DIR_IIS1: return "IIS1";
				case DIR_IIS2: return "IIS2";
				case DIR_SDS1: return "SDS1";
				case DIR_SDS2: return "SDS2";
				case DIR_EDS: return "EDS";
			}
			return "";
		}
	}

	public unsafe delegate void ResponseDelegate(_tCOM_RESPONSE_PARAM* rsp);

	/// <summary>
	/// +0 CZComMain, +4 CZProtocol.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct CZComManage { }

	/// <summary>
	/// +0 event, +4 receive thread (GCHandle), +8 open flag, +9 LDV handle, +12 stop flag.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct CZComMain { }

	/// <summary>
	/// +0 CZComMain, +4 unit, +8 command and +12 deadline of the request outstanding (command 0:
	/// none), +16 response handler (gcroot), +20 current entry, +24 one entry of 8 bytes for each
	/// command 0 to 18 (owner, timeout in 100 ms; 0 for an unknown command), +176 download
	/// sequence.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 180)]
	public struct CZProtocol { }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct ComSequence { }

	/// <summary>
	/// +8 unit, +12 type, +16 image size, +20 bytes sent, +24 image, +40 timeout in 100 ms, +662
	/// state (0 idle, 1 start, 2 data, 5 end).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 668)]
	public struct SeqSoftDownValtavo { }

	/// <summary>
	/// A GCHandle kept in 4 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	public struct gcroot { }

	/// <summary>
	/// Temporary buffer: pointer at 0, 128 bytes of inline storage from 4.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 132)]
	public struct CTempBuffer { }
}

internal partial class Module
{
	public const int FrameSize = 228;
	public const int DataChunk = 200;
	static readonly object commLock = new object();

	public static int SoftVerUnit;
	public static int SoftDLUnit;
	public static int bFstSTSflg;

	/// <summary>
	/// Builds the communication objects, opens the LonWorks interface and starts the receive
	/// thread that hands every answer to handler.
	/// </summary>
	public static unsafe CZComManage* ConstructComManage(ResponseDelegate handler)
	{
		CZComManage* c = (CZComManage*)@new(8);
		CZComMain* main = (CZComMain*)@new(16);
		CZProtocol* p = (CZProtocol*)@new(180);
		gcroot* h = (gcroot*)@new(4);
		short handle;
		int[] timeouts = { 0, 10, 10, 10, 10, 10, 10, 10, 10, 0, 0, 0, 0, 0, 5, 5, 50, 0, 0 };

		*(int*)c = (int)main;
		*(int*)((nint)c + 4) = (int)p;
		*(int*)p = (int)main;
		*(int*)h = (int)GCHandle.ToIntPtr(GCHandle.Alloc(handler));
		*(int*)((nint)p + 16) = (int)h;
		for (int i = 0; i < timeouts.Length; i++)
		{
			*(int*)((nint)p + 24 + 8 * i) = (int)p;
			*(int*)((nint)p + 28 + 8 * i) = timeouts[i];
		}
		*(int*)((nint)p + 176) = (int)@new(668);

		*(short*)((nint)main + 9) = -1;
		*(int*)main = (int)CreateEventA(null, 0, 0, null);
		IntPtr name = Marshal.StringToHGlobalAnsi("LON1");
		if (ldv_open((sbyte*)name, &handle) == 0)
		{
			*(short*)((nint)main + 9) = handle;
			*(sbyte*)((nint)main + 8) = 1;
			ldv_register_event(handle, (void*)(nint)(*(int*)main));
		}
		Marshal.FreeHGlobal(name);

		Thread thread = new Thread(ReceiveThread);
		thread.IsBackground = true;
		*(int*)((nint)main + 4) = (int)GCHandle.ToIntPtr(GCHandle.Alloc(thread));
		thread.Start((IntPtr)c);
		return c;
	}

	/// <summary>
	/// Passes the request on; false when the port is not open or the command is unknown.
	/// </summary>
	public static unsafe bool SendRequest(CZComManage* c, _tCOM_REQUEST_PARAM* request)
	{
		CZProtocol* p = (CZProtocol*)(nint)(*(int*)((nint)c + 4));
		if (*(sbyte*)((nint)(*(int*)c) + 8) == 0)
		{
			return false;
		}
		lock (commLock)
		{
			OnRequest(p, request);
		}
		return *(int*)((nint)p + 20) != 0;
	}

	/// <summary>
	/// The entry of a command, or 0 when the protocol does not know it.
	/// </summary>
	public static unsafe int FindEntry(CZProtocol* c, int command)
	{
		if (command < 0 || command > 18 || *(int*)((nint)c + 28 + 8 * command) == 0)
		{
			return 0;
		}
		return (int)((nint)c + 24 + 8 * command);
	}

	/// <summary>
	/// Sends the request as one frame. Command 14 starts the download sequence, 15 sends its first
	/// data frame from the work file, 16 ends it.
	/// </summary>
	public static unsafe void StartRequest(int entry, _tCOM_REQUEST_PARAM* request)
	{
		CZProtocol* p = (CZProtocol*)(nint)(*(int*)entry);
		SeqSoftDownValtavo* seq = (SeqSoftDownValtavo*)(nint)(*(int*)((nint)p + 176));
		int timeout = *(int*)(entry + 4);

		switch (request->command)
		{
			case 14:
				SetState(seq, 1);
				break;
			case 15:
				StartSequence(seq, request->unit);
				SendNextData(p, seq);
				return;
			case 16:
				SetState(seq, 5);
				break;
		}
		if (request->command >= 14)
		{
			timeout = *(int*)((nint)seq + 40);
		}
		SendFrame(p, request->unit, request->command, request->data, request->length, timeout);
	}

	/// <summary>
	/// Hands the response to the delegate held in the gcroot at handler.
	/// </summary>
	public static unsafe void CallHandler(int handler, _tCOM_RESPONSE_PARAM* rsp)
	{
		GetDelegate((gcroot*)(nint)handler)(rsp);
	}

	/// <summary>
	/// Writes one frame (unit, command, status 0, length, data, XOR of all before) and makes it
	/// the request outstanding.
	/// </summary>
	public static unsafe void SendFrame(CZProtocol* p, int unit, int command, byte* data, int length, int timeout)
	{
		byte* frame = stackalloc byte[FrameSize];
		frame[0] = (byte)unit;
		frame[1] = (byte)command;
		frame[2] = 0;
		frame[3] = (byte)length;
		Buffer.MemoryCopy(data, frame + 4, length, length);
		frame[4 + length] = ComputeXorChecksum(frame, 4 + length);
		*(int*)((nint)p + 4) = unit;
		*(int*)((nint)p + 8) = command;
		*(int*)((nint)p + 12) = Environment.TickCount + timeout * 100;
		ldv_write(*(short*)((nint)(*(int*)p) + 9), frame, (short)(5 + length));
	}

	/// <summary>
	/// Loads the work file at CPTEApp +64 into the sequence and sets it to the data state.
	/// </summary>
	public static unsafe void StartSequence(SeqSoftDownValtavo* c, int unit)
	{
		byte[] image = File.ReadAllBytes(new string(GetString((CSimpleStringT*)((byte*)VALTAVO.VALTAVOMain.pApp + 64))));
		if (*(int*)((nint)c + 24) != 0)
		{
			free((void*)(nint)(*(int*)((nint)c + 24)));
		}
		byte* buffer = (byte*)malloc((uint)image.Length + 1);
		Marshal.Copy(image, 0, (IntPtr)buffer, image.Length);
		*(int*)((nint)c + 8) = unit;
		*(int*)((nint)c + 16) = image.Length;
		*(int*)((nint)c + 20) = 0;
		*(int*)((nint)c + 24) = (int)buffer;
		SetState(c, 2);
	}

	/// <summary>
	/// Sends the next frame of at most 200 bytes of the image: its offset (4 bytes, high first),
	/// then the bytes.
	/// </summary>
	public static unsafe void SendNextData(CZProtocol* p, SeqSoftDownValtavo* c)
	{
		byte* data = stackalloc byte[4 + DataChunk];
		int offset = *(int*)((nint)c + 20);
		int length = Math.Min(DataChunk, *(int*)((nint)c + 16) - offset);
		PutInt32(data, offset);
		Buffer.MemoryCopy((byte*)(nint)(*(int*)((nint)c + 24)) + offset, data + 4, length, length);
		*(int*)((nint)c + 20) = offset + length;
		SendFrame(p, *(int*)((nint)c + 8), 15, data, 4 + length, *(int*)((nint)c + 40));
	}

	public static unsafe void PutInt32(byte* data, int value)
	{
		data[0] = (byte)(value >> 24);
		data[1] = (byte)(value >> 16);
		data[2] = (byte)(value >> 8);
		data[3] = (byte)value;
	}

	public static unsafe int GetInt32(byte* data)
	{
		return data[0] << 24 | data[1] << 16 | data[2] << 8 | data[3];
	}

	/// <summary>
	/// Reads the next frame whose checksum is good into rsp. A final frame (status other than 1)
	/// of the unit that was asked ends the request outstanding; a frame with status 1 renews its
	/// deadline. The answer to a data frame of the download sends the next one while bytes remain.
	/// </summary>
	public static unsafe bool ReceiveFrame(CZProtocol* p, _tCOM_RESPONSE_PARAM* rsp)
	{
		byte* frame = stackalloc byte[FrameSize];
		short handle = *(short*)((nint)(*(int*)p) + 9);
		SeqSoftDownValtavo* seq = (SeqSoftDownValtavo*)(nint)(*(int*)((nint)p + 176));

		lock (commLock)
		{
			while (ldv_read(handle, frame, FrameSize) == 0)
			{
				int length = frame[3];
				if (length > FrameSize - 5 || ComputeXorChecksum(frame, 4 + length) != frame[4 + length])
				{
					continue;
				}
				rsp->unit = frame[0];
				rsp->command = frame[1];
				rsp->status = frame[2];
				rsp->length = length;
				Buffer.MemoryCopy(frame + 4, rsp->data, 224, length);
				if (rsp->unit == *(int*)((nint)p + 4) && *(int*)((nint)p + 8) != 0)
				{
					if (rsp->status == 1)
					{
						*(int*)((nint)p + 12) = Environment.TickCount + *(int*)(FindEntry(p, *(int*)((nint)p + 8)) + 4) * 100;
					}
					else if (rsp->command == 15 && rsp->status == 0 && GetState(seq) == 2
						&& *(int*)((nint)seq + 20) < *(int*)((nint)seq + 16))
					{
						SendNextData(p, seq);
					}
					else
					{
						*(int*)((nint)p + 8) = 0;
					}
				}
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Past the deadline of the request outstanding, ends it and fills rsp with a timeout answer
	/// (status 0x80) for its unit and command.
	/// </summary>
	public static unsafe bool CheckTimeout(CZProtocol* p, _tCOM_RESPONSE_PARAM* rsp)
	{
		lock (commLock)
		{
			if (*(int*)((nint)p + 8) == 0 || Environment.TickCount - *(int*)((nint)p + 12) < 0)
			{
				return false;
			}
			rsp->unit = *(int*)((nint)p + 4);
			rsp->command = *(int*)((nint)p + 8);
			rsp->status = 0x80;
			rsp->length = 0;
			*(int*)((nint)p + 8) = 0;
			return true;
		}
	}

	/// <summary>
	/// Waits for the event that the interface signals when a frame waits, and passes each
	/// frame, or the timeout of the request outstanding, to OnResponse until the stop flag is set.
	/// </summary>
	public static unsafe void ReceiveThread(object arg)
	{
		CZComManage* c = (CZComManage*)(IntPtr)arg;
		CZComMain* main = (CZComMain*)(nint)(*(int*)c);
		CZProtocol* p = (CZProtocol*)(nint)(*(int*)((nint)c + 4));
		_tCOM_RESPONSE_PARAM rsp;

		while (*(int*)((nint)main + 12) == 0)
		{
			WaitForSingleObject((void*)(nint)(*(int*)main), 100);
			while (*(int*)((nint)main + 12) == 0 && (ReceiveFrame(p, &rsp) || CheckTimeout(p, &rsp)))
			{
				OnResponse(p, &rsp);
			}
		}
	}

	/// <summary>
	/// Sends the abort (command 8) to the unit of the last request and stops the download
	/// sequence.
	/// </summary>
	public static unsafe void SendAbort(CZComManage* c)
	{
		CZProtocol* p = (CZProtocol*)(nint)(*(int*)((nint)c + 4));
		lock (commLock)
		{
			SetState((SeqSoftDownValtavo*)(nint)(*(int*)((nint)p + 176)), 0);
			SendFrame(p, *(int*)((nint)p + 4), 8, null, 0, *(int*)((nint)p + 24 + 8 * 8 + 4));
		}
	}

	/// <summary>
	/// Stops the receive thread, closes the port and frees all but c itself.
	/// </summary>
	public static unsafe void DestroyComManage(CZComManage* c)
	{
		CZComMain* main = (CZComMain*)(nint)(*(int*)c);
		CZProtocol* p = (CZProtocol*)(nint)(*(int*)((nint)c + 4));
		SeqSoftDownValtavo* seq = (SeqSoftDownValtavo*)(nint)(*(int*)((nint)p + 176));
		GCHandle thread = GCHandle.FromIntPtr((IntPtr)(*(int*)((nint)main + 4)));

		*(int*)((nint)main + 12) = 1;
		SetEvent((void*)(nint)(*(int*)main));
		((Thread)thread.Target).Join();
		thread.Free();
		ClosePort(main);
		CloseHandle((void*)(nint)(*(int*)main));
		FreeHandle((gcroot*)(nint)(*(int*)((nint)p + 16)));
		delete((void*)(nint)(*(int*)((nint)p + 16)));
		if (*(int*)((nint)seq + 24) != 0)
		{
			free((void*)(nint)(*(int*)((nint)seq + 24)));
		}
		delete(seq);
		delete(p);
		delete(main);
	}
}
