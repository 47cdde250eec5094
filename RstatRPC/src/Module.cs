/*
 * Declares native entry points for the C++ exception runtime, memory, string and host-statistics
 * routines, and builds and tears down a native string object by writing its raw fields directly.
 * Each string starts empty: the value at offset 24 is set to 15, the int at offset 20 is zeroed
 * and the byte at offset 4 is cleared. Destruction frees the pointer held at offset 4 only when
 * the value at offset 24 is 16 or more, then restores that empty state.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

partial class Module {

  /// <summary>
  /// Every extern here has a native body, so Unmanaged with PreserveSig calls it directly with its
  /// native signature, and SuppressUnmanagedCodeSecurity skips the per-call permission check.
  /// </summary>
  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  public extern static unsafe void __CxxUnregisterExceptionObject(void* exceptionObj,
                 int isUncaught
                );

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  public extern static unsafe void _CxxThrowException(void* exceptionObj,
                     _s__ThrowInfo* pThrowInfo);

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  public extern static unsafe int __CxxRegisterExceptionObject(void* exceptionObj,
                 void* frameInfo
                );

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [DllImport("rstatprog")]
  public extern static unsafe void DestroyRstatProg(RstatProg* thisPtr);

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  public extern static int __CxxQueryExceptionSize();

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  public extern static unsafe int __CxxDetectRethrow(void* exceptionObj);

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  public extern static unsafe int __CxxExceptionFilter(void* ppExcept,
                      void* __CxxLongjmpUnwind,
                      int isTerminate,
                      void* pType
                     );

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [DllImport("libc")]
  public extern static unsafe uint strlen(
		  sbyte *__s
		);

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [DllImport("libc")]
  public extern static unsafe void *memmove(
		  void *         __dst,
		  void *         __src,
		  uint           __len
		);

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [DllImport("libc", EntryPoint = "free")]
  public extern static unsafe void delete(void *ptr);

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [DllImport("libc", EntryPoint = "malloc")]
  public extern static unsafe void *@new (uint n);

  /// <summary>
  /// Queries the host given by hostaddr through the RstatProg at thisPtr, and the caller supplies
  /// the HostStats storage in returnValue.
  /// </summary>
  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [DllImport("rstatprog")]
  public extern static unsafe HostStats* GetHostStats(RstatProg* thisPtr, HostStats* returnValue, int hostaddr);

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  public extern static unsafe void ReleaseStringBase(std._String_base* thisPtr);

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  public extern static unsafe void DestroyStringBase(std._String_base* thisPtr);

  /// <summary>
  /// Builds an RstatProg in place at thisPtr from a host name, interval, timeout and local address,
  /// so the caller owns the memory it occupies.
  /// </summary>
  [SpecialName, SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [DllImport("rstatprog")]
  public extern static unsafe RstatProg* ConstructRstatProg(RstatProg* thisPtr, std.basic_string* hname,
		  int interval, int timeOut, std.basic_string* localaddr)
		  ;

  [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
  [DllImport("libc", EntryPoint = "malloc")]
  public extern static unsafe void *Allocate(uint _Size);
  
  /// <summary>
  /// Both overloads write the empty state before assigning, so the memory at str needs no prior
  /// setup.
  /// </summary>
  [SpecialName]
  public static unsafe std.basic_string *ConstructString(std.basic_string *str, std.basic_string *_Right)
  {	// construct empty string, then assign from string
	*(int *)((byte *)str + 24) = 15; //_BUF_SIZE - 1;
	*(int *)((byte *)str + 20) = 0;
	*(sbyte *)((byte *)str + 4) = 0;
	Assign(str, _Right, 0u, uint.MaxValue);
	return (str);
  }

  public static unsafe void DestroyString(std.basic_string *str)
  {	// destroy the object
	// From 16 up, the characters live in a separately allocated block whose pointer sits at offset
	// 4, and below 16 they sit inline there; for example, 15 skips the delete and 31 frees the
	// block. The reset afterward leaves str empty, so a second call frees nothing.
	if (16u <= *(uint *)((byte *)str + 24))	// _BUF_SIZE = 16
	  delete(*(void **)((byte *)str + 4));
	*(int *)((byte *)str + 24) = 15; //_BUF_SIZE - 1;
	*(int *)((byte *)str + 20) = 0;
	*(sbyte *)((byte *)str + 4) = 0;
  }

  [SpecialName]
  public static unsafe std.basic_string *ConstructString(std.basic_string *str, sbyte *_Ptr)
  {	// construct empty string, then assign from _Ptr
	*(int *)((byte *)str + 24) = 15; //_BUF_SIZE - 1;
	*(int *)((byte *)str + 20) = 0;
	*(sbyte *)((byte *)str + 4) = 0;
	// strlen counts bytes up to the terminating zero, so _Ptr must be non-null and
	// zero-terminated, and an empty _Ptr gives a count of 0.
	uint _Count = strlen(_Ptr);
	Assign(str, _Ptr, _Count);

	return (str);
  }

  public static unsafe std.basic_string *Assign(std.basic_string *str, std.basic_string *_Right, uint _Roff, uint _Count)
  {	// assign _Right [_Roff, _Roff + _Count), clipped to its end
	uint _Size = *(uint *)((byte *)_Right + 20);
	if (_Size - _Roff < _Count)
	  _Count = _Size - _Roff;
	sbyte *_Chars = 16u <= *(uint *)((byte *)_Right + 24) ? *(sbyte **)((byte *)_Right + 4) : (sbyte *)_Right + 4;
	return (Assign(str, _Chars + _Roff, _Count));
  }

  public static unsafe std.basic_string *Assign(std.basic_string *str, sbyte *_Ptr, uint _Count)
  {	// assign [_Ptr, _Ptr + _Count): inline up to 15 chars, else in a block from new
	uint _Res = *(uint *)((byte *)str + 24);
	sbyte *_Buf = 16u <= _Res ? *(sbyte **)((byte *)str + 4) : (sbyte *)str + 4;
	sbyte *_New = _Res < _Count ? (sbyte *)@new(_Count + 1) : _Buf;
	memmove(_New, _Ptr, _Count);
	_New[_Count] = 0;
	if (_New != _Buf)
	{	// the old buffer is too small: free it if it was a block, and keep the new one
	  if (16u <= _Res)
		delete(_Buf);
	  *(sbyte **)((byte *)str + 4) = _New;
	  *(uint *)((byte *)str + 24) = _Count;
	}
	*(uint *)((byte *)str + 20) = _Count;
	return (str);
  }

}
