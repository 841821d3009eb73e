using System;
using System.Runtime.InteropServices;
using System.Text;

// Native types of the 32-bit process. Pointers inside them are kept in 32-bit ints, so every one
// of them is allocated with Module.@new.

/// <summary>
/// One request to a unit: unit code at 0, command at 4, data length at 8, data from 12.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct _tCOM_REQUEST_PARAM
{
	public int unit;
	public int command;
	public int length;
	public fixed byte data[224];
}

/// <summary>
/// One frame of a unit's answer: unit code at 0, command at 4, status at 8 (0 final, 1 more
/// frames follow, 0x80 and up an error or no answer), data length at 12, data from 16.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct _tCOM_RESPONSE_PARAM
{
	public int unit;
	public int command;
	public int status;
	public int length;
	public fixed byte data[224];
}

/// <summary>
/// The application object: +64 and +68 are the CStrings with the paths of the two work files.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 72)]
public struct CPTEApp { }

public struct HWND__ { }
public struct HMENU__ { }
public struct HINSTANCE__ { }
public struct HWKBENTRY__ { }
public struct HWKBSYSTEM__ { }
public struct _SECURITY_ATTRIBUTES { }
public struct _OSVERSIONINFOA { }
public struct _SYSTEMTIME { }
public struct CFileStatus { }
public struct _s__ThrowInfo { }
public struct _ITEMIDLIST { }
public struct _browseinfoA { }
public struct IMalloc { }
public struct tagMSG { }
public struct CException { }
public struct CStdioFile { }
public struct __POSITION { }
public struct CFileException { }
public struct AFX_EXCEPTION_LINK { }
public struct CStringList { }
public struct CObject { }
public struct CArchive { }

namespace ATL
{
	/// <summary>
	/// CString: 4 bytes pointing at the character data, 16 bytes after its CStringData header.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	public struct CSimpleStringT { }

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	public struct CStringT { }

	/// <summary>
	/// Header of a CString buffer: manager at 0, length at 4, allocated length at 8, references
	/// at 12.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct CStringData { }

	public struct IAtlStringMgr { }
}

namespace SYSAZA_Structures
{
	/// <summary>
	/// Version record of a unit's software or data, as the units send it and as each image in the
	/// software store begins: ASCII, space padded.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public unsafe struct VersionRecord
	{
		public const int Size = 36;
		public fixed byte PartNo[10];
		public fixed byte Version[6];
		public fixed byte Notes[20];

		public override string ToString()
		{
			fixed (byte* p = PartNo)
			{
				return string.Format("{0}   {1}   {2}", Encoding.ASCII.GetString(p, 10),
					Encoding.ASCII.GetString(p + 10, 6), Encoding.ASCII.GetString(p + 16, 20).TrimEnd());
			}
		}

		/// <summary>
		/// One line for each whole record in the data.
		/// </summary>
		public static string[] Lines(byte* data, int length)
		{
			string[] lines = new string[length / Size];
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i] = ((VersionRecord*)(data + i * Size))->ToString();
			}
			return lines;
		}
	}
}

namespace VALTAVO
{
	/// <summary>
	/// The child screens, in the order of VALTAVOMain.mChildren.
	/// </summary>
	public enum Child
	{
		MainMenu, Monitoring, OtherMainte, SoftVer, OtherAdmin, Hist, ViewFile, LogSelect,
		STestSelect, STestDL, SoftDLfromVALTAVO, AddToSW, VisualTest, PatternTest, SoftDown, CRC
	}

	public enum LogType { HistoricalData, SelfTestDownload, ViewData }

	public enum AnimationPattern { Download }

	public delegate void CommonDelegate();
}
