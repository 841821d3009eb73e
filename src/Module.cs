/*
 * Declares the native functions the program calls and implements helpers that work on native
 * objects through raw byte offsets. A reference-counted string scheme puts a 16-byte header in
 * front of the characters a CString points to: length at +4, capacity at +8 and reference count at
 * +12. Allocate builds the header, CloneData and Release count holders, and GetBuffer,
 * PrepareWrite, Fork and Reallocate give a writer a private, large-enough buffer before SetString
 * and SetLength fill and terminate it. Other helpers handle inline-or-heap temporary buffers,
 * GCHandle slots carrying ResponseDelegate objects, closing a port, two checksums, and the
 * application's work files under the temp directory.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using ATL;
using VALTAVO.Communication;

internal partial class Module
{
    /// <summary>
    /// Every declaration below is marked PreserveSig, so the native return value reaches the caller
    /// exactly as written and is not turned into an exception.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ResetEvent(void* eventHandle);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("kernel32.dll")]
    public static extern unsafe int SetEvent(void* eventHandle);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("kernel32.dll")]
    public static extern void Sleep(uint milliseconds);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("msvcr80.dll")]
    public static extern unsafe void delete(void* pointer);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DeleteArray(void* pointer);

    /// <summary>
    /// The @ escapes the C# keyword so the native function keeps the name new.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("msvcr80.dll")]
    public static extern unsafe void* @new(uint size);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InterlockedExchange(int* target, int value);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern uint GetACP();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int GetLocaleInfoA(uint locale, uint localeType, sbyte* data, int dataLength);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetThreadLocale();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetVersionExA(_OSVERSIONINFOA* versionInfo);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetLocalTime(_SYSTEMTIME* systemTime);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern void AfxThrowOleException(int hr);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern void AfxThrowMemoryException();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InterlockedIncrement(int* addend);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InterlockedDecrement(int* addend);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("msvcrt")]
    public static extern unsafe uint strlen(sbyte* text);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe IAtlStringMgr* AfxGetStringManager();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WideCharToMultiByte(uint codePage, uint flags, ushort* wideText, int wideLength, sbyte* multiByteText, int multiByteLength, sbyte* defaultChar, int* usedDefaultChar);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* memmove(void* destination, void* source, uint count);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CopyFileA(sbyte* existingFileName, sbyte* newFileName, int failIfExists);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DeleteFileA(sbyte* fileName);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void SetFileStatus(sbyte* fileName, CFileStatus* status);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetFileStatus(sbyte* fileName, CFileStatus* status);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int CreateDirectoryA(sbyte* pathName, _SECURITY_ATTRIBUTES* securityAttributes);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int SendMessageA(HWND__* hwnd, uint msg, uint wParam, int lParam);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int MoveWindow(HWND__* hwnd, int x, int y, int width, int height, int repaint);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int GetWindowLongA(HWND__* hwnd, int index);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HWND__* CreateWindowExA(uint exStyle, sbyte* className, sbyte* windowName, uint style, int x, int y, int width, int height, HWND__* parent, HMENU__* menu, HINSTANCE__* instance, void* param);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* NewArray(uint size);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern void ThrowNotSupported();

    /// <summary>
    /// _mbsinc and _ismbcspace are the multibyte helpers TrimRight uses to walk a string.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe byte* _mbsinc(byte* current);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern int _ismbcspace(uint character);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _vscprintf(sbyte* format, sbyte* argList);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int vsprintf(sbyte* buffer, sbyte* format, sbyte* argList);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("WkWin32.dll")]
    public static extern unsafe int WkbClose2(HWKBENTRY__* entry);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("WkWin32.dll")]
    public static extern unsafe HWKBENTRY__* WkbOpen2(HWKBSYSTEM__* system, uint flags, sbyte* name, int mode, int options, void* context);

    /// <summary>
    /// Allocate and AllocateTempBufferOnHeap get memory from this malloc, which maps to the
    /// low_malloc export. Release and FreeTempBuffer return it through free, which maps to
    /// low_free, so a block from one must go back through the other.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("msvcr80.dll", EntryPoint = "low_malloc")]
    public static extern unsafe void* malloc(uint size);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("msvcr80.dll", EntryPoint = "low_free")]
    public static extern unsafe void free(void* memory);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern int _resetstkoflw();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern uint GetLastError();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("kernel32.dll")]
    public static extern unsafe void* CreateEventA(_SECURITY_ATTRIBUTES* eventAttributes, int manualReset, int initialState, sbyte* name);

    /// <summary>
    /// The ldv_ functions take the short port handle that ClosePort keeps at +9. ClosePort treats a
    /// return of 0 from ldv_close as success.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("ldv32.dll")]
    public static extern short ldv_close(short handle);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("ldv32.dll")]
    public static extern unsafe short ldv_register_event(short handle, void* eventHandle);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("ldv32.dll")]
    public static extern unsafe short ldv_write(short handle, void* buffer, short length);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("ldv32.dll")]
    public static extern unsafe short ldv_read(short handle, void* buffer, short length);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("kernel32.dll")]
    public static extern unsafe uint WaitForSingleObject(void* handle, uint milliseconds);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("kernel32.dll")]
    public static extern unsafe int CloseHandle(void* handle);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("ldv32.dll")]
    public static extern unsafe short ldv_open(sbyte* deviceName, short* handle);

    [SpecialName]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe CStringList* ConstructStringList(CStringList* list, int blockSize);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetWindowPos(HWND__* hwnd, HWND__* insertAfter, int x, int y, int width, int height, uint flags);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int _mbscmp(byte* first, byte* second);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern void AfxTryCleanup();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern void AfxThrowInvalidArgException();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SHGetPathFromIDListA(_ITEMIDLIST* idList, sbyte* path);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe _ITEMIDLIST* SHBrowseForFolderA(_browseinfoA* browseInfo);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SHGetMalloc(IMalloc** allocator);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int MessageBoxA(HWND__* hwnd, sbyte* text, sbyte* caption, uint type);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetFileAttributesA(sbyte* fileName);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DispatchMessageA(tagMSG* msg);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int TranslateMessage(tagMSG* msg);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int PeekMessageA(tagMSG* msg, HWND__* hwnd, uint filterMin, uint filterMax, uint removeMessage);

    [SpecialName]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CException* ConstructException(CException* exception);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* storage, int rethrow);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyStdioFile(CStdioFile* file);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe __POSITION* AddTailToStringList(CStringList* list, CStringT* text);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ReadStdioFileLine(CStdioFile* file, CStringT* line);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SpecialName]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe AFX_EXCEPTION_LINK* ConstructExceptionLink(AFX_EXCEPTION_LINK* link);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void CloseStdioFile(CStdioFile* file);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int OpenStdioFile(CStdioFile* file, sbyte* fileName, uint openFlags, CFileException* error);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SpecialName]
    public static extern unsafe CStdioFile* ConstructStdioFile(CStdioFile* file);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern int __CxxQueryExceptionSize();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int __CxxDetectRethrow(void* exceptionPointers);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int __CxxExceptionFilter(void* exceptionPointers, void* type, int adjectives, void* handler);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void RemoveAllFromStringList(CStringList* list);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern void ThrowNativeError();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _makepath(sbyte* path, sbyte* drive, sbyte* directory, sbyte* fileName, sbyte* extension);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void _splitpath(sbyte* path, sbyte* drive, sbyte* directory, sbyte* fileName, sbyte* extension);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyStringList(CStringList* list);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int atoi(sbyte* text);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe __POSITION* AddTailToStringList(CStringList* list, sbyte* text);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetPrivateProfileStringA(sbyte* appName, sbyte* keyName, sbyte* defaultValue, sbyte* returnedString, uint size, sbyte* fileName);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetModuleFileNameA(HINSTANCE__* module, sbyte* fileName, uint size);

    /// <summary>
    /// ParseLong calls strtol with a null end pointer, so it never learns how much of the text was
    /// parsed.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int strtol(sbyte* text, sbyte** end, int radix);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe uint FormatMessageA(uint flags, void* source, uint messageId, uint languageId, sbyte* buffer, uint size, sbyte** arguments);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int PurgeComm(void* file, uint flags);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int CancelIo(void* file);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint WaitForMultipleObjects(uint count, void** handles, int waitAll, uint milliseconds);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern uint GetTickCount();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetCommMask(void* file, uint eventMask);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint _WinMainCRTStartup();

    /// <summary>
    /// Both sequence hooks have empty bodies, so calling them changes nothing.
    /// </summary>
    public static unsafe void OnSequenceStart(ComSequence* c)
    {
    }

    public static unsafe void OnSequenceStop(ComSequence* c)
    {
    }

    /// <summary>
    /// Stores the state at +662, then sets the ints at +40, +48 and +56 from it. States 1 to 3 put
    /// 5 at +40, state 5 puts 50 there, and any other value, including 0, 4 and negatives, puts 30
    /// there. +48 and +56 always get 20 and 2, so SetState(c, 2) leaves 2, 5, 20 and 2 in those
    /// four slots.
    /// </summary>
    public static unsafe void SetState(SeqSoftDownValtavo* c, int state)
    {
        *(int*)((nint)c + 662) = state;
        if (state > 0 && state <= 3)
        {
            *(int*)((nint)c + 40) = 5;
            *(int*)((nint)c + 48) = 20;
            *(int*)((nint)c + 56) = 2;
        }
        else if (state == 5)
        {
            *(int*)((nint)c + 40) = 50;
            *(int*)((nint)c + 48) = 20;
            *(int*)((nint)c + 56) = 2;
        }
        else
        {
            *(int*)((nint)c + 40) = 30;
            *(int*)((nint)c + 48) = 20;
            *(int*)((nint)c + 56) = 2;
        }
    }

    /// <summary>
    /// Reads back whatever SetState last stored; nothing checks its range.
    /// </summary>
    public static unsafe int GetState(SeqSoftDownValtavo* c)
    {
        return *(int*)((nint)c + 662);
    }

    /// <summary>
    /// Always returns 3, whatever the system or thread locale is.
    /// </summary>
    public static uint GetConversionCodePage()
    {
        return 3u;
    }

    /// <summary>
    /// The code that ThrowOutOfMemory and AllocateTempBufferOnHeap pass becomes an MFC memory
    /// exception, and every other code becomes an OLE exception carrying hr. Because
    /// AfxThrowMemoryException throws, the last call is reached only for the other codes.
    /// </summary>
    public static void ThrowHResult(int hr)
    {
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    /// <summary>
    /// Returns a writable pointer to the characters. Writes through it must stay within nLength
    /// characters plus a terminator, and the caller then fixes the length, as SetString does with
    /// SetLength.
    /// </summary>
    public static unsafe sbyte* GetBuffer(CSimpleStringT* c, int nLength)
    {
        CStringData* stringData = (CStringData*)((nint)(*(int*)c) - 16);
        // When the reference count exceeds 1 or the buffer is smaller than nLength, the buffer has
        // to be made private and large enough before the caller may write into it.
        if (*(int*)((nint)stringData + 12) > 1 || *(int*)((nint)stringData + 8) < nLength)
        {
            PrepareWrite(c, nLength);
        }
        // The pointer is read again here because PrepareWrite may have moved c to a different
        // buffer.
        return (sbyte*)(*(int*)c);
    }

    public static unsafe void PrepareWrite(CSimpleStringT* c, int nLength)
    {
        int newLength;
        CStringData* stringData = (CStringData*)((nint)(*(int*)c) - 16);
        int currentLength = *(int*)((nint)stringData + 4);

        // Raising nLength to the current length lets Fork and Reallocate carry the whole string
        // over instead of cutting it.
        if (currentLength > nLength)
        {
            nLength = currentLength;
        }
        // A shared buffer is handed to Fork instead of being grown in place, so other holders keep
        // their data.
        if (*(int*)((nint)stringData + 12) > 1)
        {
            // A fork gets exactly nLength characters, without the growth step used for an unshared
            // buffer.
            Fork(c, nLength);
        }
        else
        {
            // An unshared buffer that is already large enough is left alone. Otherwise a capacity
            // above 1024 grows by 1024 and a smaller one doubles, then the result is raised to
            // nLength if it is still short. So capacity 100 needing 150 becomes 200, capacity 2000
            // needing 2500 becomes 3024, and capacity 10 needing 50 doubles to 20 and is then
            // raised to 50.
            newLength = *(int*)((nint)stringData + 8);
            if (newLength < nLength)
            {
                if (newLength > 1024)
                {
                    newLength += 1024;
                }
                else
                {
                    newLength <<= 1;
                }
                if (newLength < nLength)
                {
                    newLength = nLength;
                }
                Reallocate(c, newLength);
            }
        }
    }

    /// <summary>
    /// Passes the out-of-memory HRESULT to ThrowHResult, which throws it as an MFC memory
    /// exception.
    /// </summary>
    public static void ThrowOutOfMemory()
    {
        ThrowHResult(-2147024882);
    }

    /// <summary>
    /// Points c at the character data 16 bytes past the header that CloneData returns for the
    /// source string.
    /// </summary>
    [SpecialName]
    public static unsafe CSimpleStringT* CopyConstruct(CSimpleStringT* c, CSimpleStringT* strSrc)
    {
        *(int*)c = (int)((nint)CloneData((CStringData*)((nint)(*(int*)strSrc) - 16)) + 16);
        // The source and c now share one buffer with its count raised. The first write through
        // GetBuffer on either of them forks it, because the count is above 1.
        return c;
    }

    /// <summary>
    /// Returns the character pointer itself, not a copy. It stays valid only until a write moves c
    /// to another buffer and releases the old one.
    /// </summary>
    public static unsafe sbyte* GetString(CSimpleStringT* c)
    {
        return (sbyte*)(*(int*)c);
    }

    /// <summary>
    /// A null source counts as length 0, so SetString is always called with a valid length.
    /// </summary>
    [SpecialName]
    public static unsafe CStringT* ConstructFromString(CStringT* c, sbyte* pszSrc)
    {
        int length;

        if (pszSrc != null)
        {
            length = (int)strlen(pszSrc);
        }
        else
        {
            length = 0;
        }
        // SetString allocates only when c holds 0, so c must start zeroed or already hold a valid
        // buffer.
        SetString((CSimpleStringT*)c, pszSrc, length);
        return c;
    }

    /// <summary>
    /// Applies the same null-as-empty rule as ConstructFromString, but to a string that already
    /// exists.
    /// </summary>
    public static unsafe void SetString(CSimpleStringT* c, sbyte* pszSrc)
    {
        int length;
        if (pszSrc != null)
        {
            length = (int)strlen(pszSrc);
        }
        else
        {
            length = 0;
        }
        SetString(c, pszSrc, length);
    }

    /// <summary>
    /// Walks the string one multibyte character at a time, so a trail byte is never tested as a
    /// space. It remembers where the last run of spaces began and forgets that position whenever a
    /// non-space follows. For example, "  ab  " keeps its leading spaces and passes 4 to
    /// SetLength. A string with no trailing space is left untouched.
    /// </summary>
    public static unsafe CStringT* TrimRight(CStringT* c)
    {
        sbyte* current;
        sbyte* trailingStart;
        sbyte ch;
        sbyte character;
        current = *(sbyte**)c;
        trailingStart = null;
        for (ch = *current; ch != 0; ch = *current)
        {
            character = ch;
            if (_ismbcspace((uint)character) != 0)
            {
                if (trailingStart == null)
                {
                    trailingStart = current;
                }
            }
            else
            {
                trailingStart = null;
            }
            current = (sbyte*)_mbsinc((byte*)current);
        }
        if (trailingStart != null)
        {
            // The difference between the two pointers is a byte count. SetLength takes it as the
            // new length and puts the terminator where the trailing run of spaces began.
            SetLength((CSimpleStringT*)c, (int)(trailingStart - *(sbyte**)c));
        }
        return c;
    }

    /// <summary>
    /// Frees the GCHandle whose integer value sits in the slot, then zeroes the slot. After this,
    /// GetDelegate and AssignHandle must not use the slot, and it must not be freed a second time.
    /// </summary>
    public static unsafe void FreeHandle(gcroot* c)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)c);
        handle.Free();
        *(int*)c = 0;
    }

    /// <summary>
    /// A pointer to c+4 is the inline storage AllocateTempBuffer set up and is not freed. Any other
    /// pointer came from malloc and goes back through free.
    /// </summary>
    public static unsafe void ReleaseTempBuffer(CTempBuffer* c)
    {
        if (*(int*)c != (nint)c + 4)
        {
            FreeTempBuffer(c);
        }
    }

    /// <summary>
    /// Requests above 128 bytes go to the heap, and 128 or fewer use storage inside c starting at
    /// +4. For example, 100 bytes returns c+4 and 200 bytes returns a fresh malloc block; either
    /// way ReleaseTempBuffer is what gives a heap block back.
    /// </summary>
    public static unsafe sbyte* AllocateTempBuffer(CTempBuffer* c, uint nBytes)
    {
        if (nBytes > 128u)
        {
            AllocateTempBufferOnHeap(c, nBytes);
        }
        else
        {
            *(int*)c = (int)((nint)c + 4);
        }
        return (sbyte*)(*(int*)c);
    }

    public static unsafe void FreeTempBuffer(CTempBuffer* c)
    {
        free((void*)(*(int*)c));
    }

    /// <summary>
    /// A failed malloc throws through ThrowHResult with the out-of-memory code, so c is never left
    /// holding a null pointer.
    /// </summary>
    public static unsafe void AllocateTempBufferOnHeap(CTempBuffer* c, uint nBytes)
    {
        sbyte* buffer;

        buffer = (sbyte*)malloc(nBytes);
        if (buffer == null)
        {
            ThrowHResult(-2147024882);
        }
        *(int*)c = (int)buffer;
    }

    /// <summary>
    /// ldv_register_event is first given a null event, and then the port is closed. The handle at
    /// +9 is set to -1 only when ldv_close returns 0, while the byte at +8 is cleared either way.
    /// </summary>
    public static unsafe void ClosePort(CZComMain* c)
    {
        ldv_register_event(*(short*)((nint)c + 9), null);
        if (ldv_close(*(short*)((nint)c + 9)) == 0)
        {
            *(short*)((nint)c + 9) = -1;
        }
        *(sbyte*)((nint)c + 8) = 0;
    }

    /// <summary>
    /// Puts the delegate held by r's handle into c's existing handle instead of allocating a new
    /// one. So c must already own a live handle, and afterwards both slots refer to the same
    /// delegate. A target that is not a ResponseDelegate makes the cast throw InvalidCastException.
    /// </summary>
    [SpecialName]
    public static unsafe gcroot* AssignHandle(gcroot* c, gcroot* r)
    {
        GCHandle targetHandle;
        ResponseDelegate target;
        GCHandle sourceHandle;

        sourceHandle = (GCHandle)new IntPtr(*(int*)r);
        target = (ResponseDelegate)sourceHandle.Target;
        targetHandle = (GCHandle)new IntPtr(*(int*)c);
        targetHandle.Target = target;
        return c;
    }

    /// <summary>
    /// Returns the delegate that the slot's handle currently holds, or null if it holds none.
    /// </summary>
    public static unsafe ResponseDelegate GetDelegate(gcroot* c)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)c);
        return (ResponseDelegate)handle.Target;
    }

    /// <summary>
    /// Constructs the list in place in the memory c points at, with a block size of 10.
    /// </summary>
    public static unsafe void InitializeStringList(CStringList* c)
    {
        ConstructStringList(c, 10);
    }

    /// <summary>
    /// Works through each byte least significant bit first, starting from wStartCRC. If dwSize is 0
    /// the start value comes back unchanged. Passing one call's result as the next call's wStartCRC
    /// continues the sum over a buffer split into pieces.
    /// </summary>
    public static unsafe ushort ComputeCrc16(byte* pbyBuff, uint dwSize, ushort wStartCRC)
    {
        ushort crc;
        ushort data;
        uint index;
        uint bit;

        crc = wStartCRC;
        index = 0;
        if (0u < dwSize)
        {
            do
            {
                data = pbyBuff[index];
                for (bit = 8; bit != 0; --bit)
                {
                    // When the data bit differs from the low bit of crc, the step works out to
                    // (crc >> 1) ^ 0xA001; otherwise crc only shifts. For example, start 0 and
                    // byte 0x01 give 0xA001 after the first bit, and 0xF001 after the second.
                    if (((data ^ crc) & 1) != 0)
                    {
                        data >>= 1;
                        crc = (ushort)((crc ^ 0x4002) >> 1 | 0x8000);
                    }
                    else
                    {
                        crc >>= 1;
                        data >>= 1;
                    }
                }
            }
            while (++index < dwSize);
        }
        return crc;
    }

    /// <summary>
    /// Acts only on message 1: it sends message 1126 to the window with wParam 1 and the caller's
    /// lpData, then positions the window at 358,180 with zero size and flag 1. Every message,
    /// message 1 included, gets 0 back.
    /// </summary>
    public static unsafe int BrowseCallback(HWND__* hwnd, uint uMsg, int lParam, int lpData)
    {
        if (uMsg == 1)
        {
            SendMessageA(hwnd, 1126, 1, lpData);
            SetWindowPos(hwnd, null, 358, 180, 0, 0, 1u);
        }
        return 0;
    }

    /// <summary>
    /// Calls AfxTryCleanup and does not read or change c.
    /// </summary>
    public static unsafe void CleanupExceptionLink(AFX_EXCEPTION_LINK* c)
    {
        AfxTryCleanup();
    }

    /// <summary>
    /// Writes and reads nothing, whichever direction the archive goes.
    /// </summary>
    public static unsafe void Serialize(CObject* c, CArchive* ar)
    {
    }

    /// <summary>
    /// *lRslt is always set to 0, whatever strtol parsed, so the parsed value exists only as the
    /// return value. Text with no digits also returns 0, so a 0 return cannot tell the two apart.
    /// </summary>
    public static unsafe int ParseLong(sbyte* lpStr, int lBase, int* lRslt)
    {
        int result;

        result = strtol(lpStr, null, lBase);
        *lRslt = 0;
        return result;
    }

    /// <summary>
    /// XORs every byte together, and an iLen of 0 or less returns 0. For example, bytes 0x12 and
    /// 0x34 give 0x26, and any byte that appears an even number of times cancels out.
    /// </summary>
    public static unsafe byte ComputeXorChecksum(byte* pbyBuff, int iLen)
    {
        uint remaining;
        byte checksum;

        checksum = 0;
        if (iLen > 0)
        {
            remaining = (uint)iLen;
            do
            {
                checksum = (byte)(*pbyBuff ^ checksum);
                pbyBuff++;
                --remaining;
            }
            while (remaining != 0u);
        }
        return checksum;
    }

    /// <summary>
    /// Stores the FindEntry result at +20 whether or not an entry was found, and starts the request
    /// only for a nonzero entry. A 0 left at +20 therefore marks that no entry matched the command.
    /// </summary>
    public static unsafe void OnRequest(CZProtocol* c, _tCOM_REQUEST_PARAM* request)
    {
        int protocolEntry;
        protocolEntry = FindEntry(c, request->command);
        *(int*)((nint)c + 20) = protocolEntry;
        if (protocolEntry != 0)
        {
            StartRequest(protocolEntry, request);
        }
    }

    /// <summary>
    /// Passes the int stored at +16, together with the response, to CallHandler.
    /// </summary>
    public static unsafe void OnResponse(CZProtocol* c, _tCOM_RESPONSE_PARAM* rsp)
    {
        CallHandler(*(int*)((nint)c + 16), rsp);
    }

    /// <summary>
    /// Builds the application object: the CStrings at +64 and +68 hold the paths of the work copy
    /// of the software image being downloaded and of the index of the last log download.
    /// </summary>
    public static unsafe CPTEApp* ConstructApp(CPTEApp* c)
    {
        string[] paths = { "VALTAVO_DL.BIN", "VALTAVO_LOG.IDX" };
        for (int i = 0; i < 2; i++)
        {
            // The combined path becomes an ANSI copy in unmanaged memory. It can be freed right
            // after because SetString copies the characters into the CString's own buffer.
            IntPtr path = Marshal.StringToHGlobalAnsi(System.IO.Path.Combine(System.IO.Path.GetTempPath(), paths[i]));
            // The two CStrings sit 4 bytes apart, at +64 for i = 0 and +68 for i = 1. They must
            // start zeroed so that SetString allocates for them.
            ConstructFromString((CStringT*)((byte*)c + 64 + 4 * i), (sbyte*)path);
            Marshal.FreeHGlobal(path);
        }
        return c;
    }

    /// <summary>
    /// Releases the two CStrings that ConstructApp built.
    /// </summary>
    public static unsafe void DestroyApp(CPTEApp* c)
    {
        // The pointers at +64 and +68 are left as they were, so the object must not be destroyed
        // again or have its strings used afterwards.
        Release((CStringData*)((nint)(*(int*)((byte*)c + 64)) - 16));
        Release((CStringData*)((nint)(*(int*)((byte*)c + 68)) - 16));
    }

    /// <summary>
    /// Drops one reference; the last one frees the buffer.
    /// </summary>
    public static unsafe void Release(CStringData* data)
    {
        // A count of 1 drops to 0 and frees the buffer. A count of 3 drops to 2, and the buffer
        // stays for the other holders.
        if (--*(int*)((nint)data + 12) <= 0)
        {
            free(data);
        }
    }

    /// <summary>
    /// A new, unshared buffer for nLength characters, holding the empty string.
    /// </summary>
    public static unsafe CStringData* Allocate(int nLength)
    {
        // The size is the 16-byte header plus nLength characters plus one terminator, so nLength
        // 10 asks malloc for 27 bytes.
        CStringData* data = (CStringData*)malloc((uint)(16 + nLength + 1));
        if (data == null)
        {
            // ThrowOutOfMemory throws, so the header writes below never go through a null pointer.
            ThrowOutOfMemory();
        }
        *(int*)data = 0;
        *(int*)((nint)data + 4) = 0;
        *(int*)((nint)data + 8) = nLength;
        *(int*)((nint)data + 12) = 1;
        *(sbyte*)((nint)data + 16) = 0;
        return data;
    }

    /// <summary>
    /// Moves c to a buffer of its own for nLength characters, keeping as much of the content as
    /// fits, and releases the one it shared.
    /// </summary>
    public static unsafe void Fork(CSimpleStringT* c, int nLength)
    {
        CStringData* old = (CStringData*)((nint)(*(int*)c) - 16);
        CStringData* data = Allocate(nLength);
        int length = Math.Min(*(int*)((nint)old + 4), nLength);
        // length + 1 bytes are copied, so when the whole string fits, its terminator moves along
        // with it. An old length of 3 forked to nLength 10 copies 4 bytes.
        Buffer.MemoryCopy((void*)((nint)old + 16), (void*)((nint)data + 16), nLength + 1, length + 1);
        *(int*)((nint)data + 4) = length;
        // The old buffer is released only after the copy, because Release frees it when c was its
        // last holder.
        Release(old);
        *(int*)c = (int)((nint)data + 16);
    }

    /// <summary>
    /// Grows an unshared buffer to nLength characters. The content moves to a new buffer as in
    /// Fork, and the old one, held by c alone, is freed.
    /// </summary>
    public static unsafe void Reallocate(CSimpleStringT* c, int nLength)
    {
        Fork(c, nLength);
    }

    /// <summary>
    /// Shares the buffer with one more holder.
    /// </summary>
    public static unsafe CStringData* CloneData(CStringData* data)
    {
        ++*(int*)((nint)data + 12);
        return data;
    }

    /// <summary>
    /// Sets the string to nLength characters from pszSrc. A CString that holds no buffer yet
    /// (a zeroed one, as Module.@new gives) gets one first.
    /// </summary>
    public static unsafe void SetString(CSimpleStringT* c, sbyte* pszSrc, int nLength)
    {
        if (*(int*)c == 0)
        {
            *(int*)c = (int)((nint)Allocate(nLength) + 16);
        }
        // GetBuffer makes the buffer private and at least nLength long before nLength bytes are
        // copied in. The terminator is then written by SetLength, not by the copy.
        Buffer.MemoryCopy(pszSrc, GetBuffer(c, nLength), nLength + 1, nLength);
        SetLength(c, nLength);
    }

    /// <summary>
    /// Cuts the string to nLength characters.
    /// </summary>
    public static unsafe void SetLength(CSimpleStringT* c, int nLength)
    {
        *(int*)((nint)(*(int*)c) - 12) = nLength;
        *(sbyte*)((nint)(*(int*)c) + nLength) = 0;
    }

    /// <summary>
    /// Copies the store's image for ptn (unit code in the low byte, type above it: 0 APP.BIN,
    /// 1 BOOT.BIN, 2 DATA.BIN, in Soft\UNIT beside the program) to the work file at CPTEApp +64
    /// and returns its size; 0 when there is no image.
    /// </summary>
    public static unsafe int CopyImageToWorkFile(int ptn)
    {
        // A missing image returns 0 before the work file is touched, so any earlier work file
        // stays as it was.
        string image = StoreImagePath(ptn);
        if (!System.IO.File.Exists(image))
        {
            return 0;
        }
        // The work-file path is read from the CString at +64 of the application object. Overwrite
        // is true, so any earlier copy is replaced.
        System.IO.File.Copy(image, new string(GetString((CSimpleStringT*)((byte*)VALTAVO.VALTAVOMain.pApp + 64))), true);
        // The size comes from the store image rather than the copy, and is cast to int.
        return (int)new System.IO.FileInfo(image).Length;
    }

    public static string StoreImagePath(int ptn)
    {
        string[] names = { "APP.BIN", "BOOT.BIN", "DATA.BIN" };
        // The low byte picks the unit folder and the bits above it index names. So ptn 0x0105
        // gives BOOT.BIN in the folder UnitName(5) under Soft in the program's base directory. A
        // type above 2, or a negative ptn, indexes outside names and throws
        // IndexOutOfRangeException.
        return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Soft", CConstCommPID.UnitName(ptn & 255), names[ptn >> 8]);
    }
}
