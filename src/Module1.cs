/*
 * Gives a TUIO client its native plumbing: P/Invoke bindings into the C runtime, kernel32, Winsock
 * and winmm, plus helpers that read and write native structures at fixed byte offsets, storing
 * every pointer as a 32-bit int, so each offset holds only in a 32-bit process. Datagrams travel
 * from the socket object that UdpReceiver_constructor builds, through
 * SocketReceiveMultiplexer_Implementation_Run, to each attached listener, while the OSC helpers
 * check big-endian messages and bundles before use. Lists start from a self-linked sentinel node,
 * and vectors keep begin, end and capacity pointers in words 0, 4 and 8. Construction must come
 * before Bind and AttachSocketListener, and those before Run, which reads the attached sockets
 * only once. A shared counter in NetworkInitializer starts Winsock with the first socket and
 * cleans it up after the last.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1 {
    /// <summary>
    /// EncodePointer and DecodePointer are inverses: a pointer passed through EncodePointer comes
    /// back unchanged from DecodePointer in the same process, but the encoded value itself cannot
    /// be used as an address.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* DecodePointer(void* Ptr);

    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* EncodePointer(void* Ptr);

    /// <summary>
    /// Imports declared ThisCall take the C++ object pointer as p0, as in a member call, while the
    /// Cdecl and StdCall imports below are free functions.
    /// </summary>
    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool ios_base_good(std.ios_base* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ios_base_rdstate(std.ios_base* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long ios_base_width(std.ios_base* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long ios_base_width(std.ios_base* p0, long p1);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ios_base_Addstd(std.at* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.ar* ios_base__Addstd(std.at* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.au* ios_base_getloc(std.au* p0, int p1);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte ios_base_narrow(std.at* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.au* ios_base__Getloc(std.at* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ios_base__Tidy(std.au* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.au* ios_base__Init(std.au* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int stringbuf_underflow(std.ar* p0, sbyte p1);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long stringbuf_xsgetn(std.ar* p0, sbyte* p1, long p2);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte at_widen(std.at* p0, sbyte p1);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.au* locale_ctype(std.au* p0, sbyte p1);

    /// <summary>
    /// The @ prefix escapes the C# keyword; callers pass byte counts such as 8, 12, 36 and 65536
    /// and use the result as raw storage.
    /// </summary>
    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(uint p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CloseHandle(void* p0);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ReleaseMutex(void* p0);

    /// <summary>
    /// CreateMutexA here is called with no security attributes, 0 for the initial owner so the
    /// mutex starts unowned, and no name, so each call makes a separate unnamed mutex.
    /// </summary>
    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* CreateMutexA(_SECURITY_ATTRIBUTES* p0, int p1, sbyte* p2);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete_array(void* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint WaitForSingleObject(void* p0, uint p1);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool uncaught_exception();

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void throw_length_error(sbyte* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.exception* std_exception_constructor(std.exception* p0, std.exception* p1);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.exception* std_exception_constructor(std.exception* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void std_exception_std_exception_destructor(std.exception* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void invalid_parameter_noinfo();

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void container_Orphan_all(std._Container_base0* p0);

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ioctlsocket(uint p0, int p1, uint* p2);

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int recvfrom(uint p0, sbyte* p1, int p2, int p3, sockaddr* p4, int* p5);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint WaitForMultipleObjects(uint p0, void** p1, int p2, uint p3);

    /// <summary>
    /// These convert 32-bit and 16-bit values between host order and big-endian network order; Bind
    /// uses the host-to-network pair and Run the reverse pair on sockaddr fields.
    /// </summary>
    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint ntohl(uint p0);

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint htonl(uint p0);

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ushort htons(ushort p0);

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WSAEventSelect(uint p0, void* p1, int p2);

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ushort ntohs(ushort p0);

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int setsockopt(uint p0, int p1, int p2, sbyte* p3, int p4);

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int bind(uint p0, sockaddr* p1, int p2);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* CreateEventA(_SECURITY_ATTRIBUTES* p0, int p1, int p2, sbyte* p3);

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint socket(int p0, int p1, int p2);

    /// <summary>
    /// Both timeGetTime and GetTickCount return milliseconds as a uint that wraps to 0 after about
    /// 49.7 days, so differences between readings should be taken with unsigned subtraction.
    /// </summary>
    [DllImport("WINMM.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint timeGetTime();

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int closesocket(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* allocate_memory(uint p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.exception* std_exception_constructor(std.exception* p0, sbyte** p1);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetTickCount();

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WSAStartup(ushort p0, WSAData* p1);

    [DllImport("WS2_32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int WSACleanup();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("MSVCRT.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    internal static unsafe void delete(void* A_0, void* A_1) {
    }

    /// <summary>
    /// The runtime_error pointer is handed on as its exception base, which works only because that
    /// base sits at offset 0.
    /// </summary>
    internal static unsafe void std_runtime_error_destructor(std.runtime_error* a) {
        std_exception_std_exception_destructor((std.exception*)a);
    }

    internal static unsafe sbyte* osc_Exception_what(osc.Exception* a) {
        // The message pointer is read from offset 12 and returned without a copy, so it stays
        // valid only as long as the exception object does.
        sbyte* message = (sbyte*)(*(int*)((nint)a + 12));
        return message;
    }

    internal static unsafe sbyte* osc_ReceivedMessage_AddressPattern(osc.ReceivedMessage* a) {
        // Word 0 is the pointer the ReceivedMessage constructors store: the start of the packet
        // data or of the bundle element's payload, where the address pattern begins.
        return (sbyte*)(*(int*)a);
    }

    internal static unsafe void TuioTime_destructor(TUIO.TuioTime* a) {
    }

    internal static unsafe void TuioPoint_destructor(TUIO.TuioPoint* a) {
    }

    internal static unsafe float TuioPoint_getX(TUIO.TuioPoint* a) {
        // X is the float at offset 0 and Y the float at offset 4; the container getters below read
        // their fields further on in the same object.
        float x = *(float*)a;
        return x;
    }
    internal static unsafe float TuioPoint_getY(TUIO.TuioPoint* a) {
        float y = *(float*)((nint)a + 4);
        return y;
    }
    internal static unsafe float TuioPoint_getDistance(TUIO.TuioPoint* a, float xp, float yp) {
        // Each difference and the sum of squares are worked in double and cut back to float; for a
        // point at (3, 4) measured from (0, 0), dx is 3, dy is 4 and the result is sqrt(25) = 5.
        float dx = (float)((double)TuioPoint_getX(a) - (double)xp);
        float dy = (float)((double)TuioPoint_getY(a) - (double)yp);
        return (float)System.Math.Sqrt((double)(float)((double)dx * dx + (double)dy * dy));
    }

    internal static unsafe int TuioContainer_getSessionID(TUIO.TuioContainer* a) {
        // The container's fields follow the point: session ID at 28, X and Y speed at 32 and 36,
        // motion speed at 40, motion acceleration at 44 and state at 56.
        int sessionID = *(int*)((nint)a + 28);
        return sessionID;
    }

    internal static unsafe float TuioContainer_getXSpeed(TUIO.TuioContainer* a) {
        float xSpeed = *(float*)((nint)a + 32);
        return xSpeed;
    }
    internal static unsafe float TuioContainer_getYSpeed(TUIO.TuioContainer* a) {
        float ySpeed = *(float*)((nint)a + 36);
        return ySpeed;
    }

    internal static unsafe float TuioContainer_getMotionSpeed(TUIO.TuioContainer* a) {
        float motionSpeed = *(float*)((nint)a + 40);
        return motionSpeed;
    }
    internal static unsafe float TuioContainer_getMotionAccel(TUIO.TuioContainer* a) {
        float motionAccel = *(float*)((nint)a + 44);
        return motionAccel;
    }

    internal static unsafe int TuioContainer_getTuioState(TUIO.TuioContainer* a) {
        int state = *(int*)((nint)a + 56);
        return state;
    }

    internal static unsafe bool TuioContainer_isMoving(TUIO.TuioContainer* a) {
        // Only states 1 and 2 count as moving; 0 and every other value fall through to false.
        switch (TuioContainer_getTuioState(a)) {
        case 1:
        case 2:
            return true;
        }
        return false;
    }

    internal static unsafe bool TuioObject_isMoving(TUIO.TuioObject* a) {
        // Reads the same state word at offset 56 directly, and unlike the container version also
        // counts state 5 as moving.
        switch (*(int*)((nint)a + 56)) {
        case 1:
        case 2:
        case 5:
            return true;
        }
        return false;
    }

    internal static unsafe int TuioCursor_getCursorID(TUIO.TuioCursor* a) {
        // The cursor ID at offset 60 comes directly after the container's state word.
        int cursorID = *(int*)((nint)a + 60);
        return cursorID;
    }

    internal static unsafe uint UdpReceiver_ClientThreadFunc(void* obj) {
        // Offset 4 of obj holds the 12-byte socket object stored by UdpReceiver_constructor, and
        // its multiplexer sits 8 bytes in; Run blocks this thread until its wait fails, then 0 is
        // returned as the thread's exit code.
        SocketReceiveMultiplexer_Run((SocketReceiveMultiplexer*)(*(int*)((nint)obj + 4) + 8));
        return 0;
    }

    /// <summary>
    /// Builds the 12-byte socket object that UdpReceiver_ClientThreadFunc runs: a UdpSocket at 0,
    /// bound to (any address, port), and at 8 its SocketReceiveMultiplexer with the listener
    /// attached. The object is stored at offset 4 of the receiver.
    /// </summary>
    internal static unsafe void* UdpReceiver_constructor(void* receiver, int port, PacketListener* listener) {
        // The UdpSocket takes bytes 0 to 7, with its implementation pointer at 4, and the
        // multiplexer pointer takes 8 to 11; the socket is built first because Bind and
        // AttachSocketListener need it.
        sbyte* socketObject = (sbyte*)@new(12u);
        UdpSocket_constructor((UdpSocket*)socketObject);
        SocketReceiveMultiplexer_constructor((SocketReceiveMultiplexer*)(socketObject + 8));
        // Address 0 in word 0 means any local interface, and the port goes in word 4 in host
        // order; Bind converts both to network order.
        IpEndpointName endpoint;
        *(int*)&endpoint = 0;
        *(int*)((nint)(&endpoint) + 4) = port;
        // Bind runs before the socket is attached and before the object is stored in the receiver,
        // so a bind failure throws before offset 4 of the receiver is written.
        UdpSocket_Bind((UdpSocket*)socketObject, &endpoint);
        SocketReceiveMultiplexer_AttachSocketListener((SocketReceiveMultiplexer*)(socketObject + 8), (UdpSocket*)socketObject, listener);
        *(int*)((nint)receiver + 4) = (int)socketObject;
        return receiver;
    }

    /// <summary>
    /// Creates the cursor-list mutex (offset 100) and the message-queue mutex (104), and stores
    /// locking in the byte at 109 that the lock functions test.
    /// </summary>
    internal static unsafe TUIO.TuioClient* TuioClient_constructor(TUIO.TuioClient* a, bool locking) {
        *(int*)((nint)a + 100) = (int)CreateMutexA(null, 0, null);
        *(int*)((nint)a + 104) = (int)CreateMutexA(null, 0, null);
        *(byte*)((nint)a + 109) = (byte)(locking ? 1 : 0);
        // Both mutexes start unowned, so the first lock call on each returns at once; when locking
        // is false the handles are still created but never waited on.
        return a;
    }

    internal static unsafe void TuioClient_lockCursorList(TUIO.TuioClient* a) {
        // The wait uses uint.MaxValue, INFINITE for Win32, so it blocks until the mutex is free; a
        // Win32 mutex can be taken again by the thread that owns it, and each take then needs its
        // own release.
        if (*(byte*)((nint)a + 109) != 0) {
            WaitForSingleObject((void*)(*(int*)((nint)a + 100)), uint.MaxValue);
        }
    }
    /// <summary>
    /// ReleaseMutex succeeds only on the thread that owns the mutex, so each unlock must run on the
    /// thread that locked.
    /// </summary>
    internal static unsafe void TuioClient_unlockCursorList(TUIO.TuioClient* a) {
        if (*(byte*)((nint)a + 109) != 0) {
            ReleaseMutex((void*)(*(int*)((nint)a + 100)));
        }
    }
    /// <summary>
    /// The message-queue lock follows the same rule as the cursor-list lock, but with the handle at
    /// offset 104 and entirely independent of the other mutex.
    /// </summary>
    internal static unsafe void TuioClient_lockMsgQueue(TUIO.TuioClient* a) {
        if (*(byte*)((nint)a + 109) != 0) {
            WaitForSingleObject((void*)(*(int*)((nint)a + 104)), uint.MaxValue);
        }
    }
    internal static unsafe void TuioClient_unlockMsgQueue(TUIO.TuioClient* a) {
        if (*(byte*)((nint)a + 109) != 0) {
            ReleaseMutex((void*)(*(int*)((nint)a + 104)));
        }
    }

    /// <summary>
    /// An iterator is a single word, so making one just copies word 0 of the source into b.
    /// </summary>
    internal static unsafe std.ad* list_iterator_make(std.av* a, std.ad* b) {
        *(int*)b = *(int*)a;
        return b;
    }

    internal static unsafe std.an* list_iterator_make(std.aq* a, std.an* b) {
        *(int*)b = *(int*)a;
        return b;
    }

    /// <summary>
    /// Only the node pointer words are compared, so two iterators are equal exactly when they hold
    /// the same node address.
    /// </summary>
    internal static unsafe bool list_iterator_eq(std.aa* a, std.aa* _Right) {
        bool equal;
        if (*(int*)a == *(int*)_Right) {
            equal = true;
        } else {
            equal = false;
        }
        return equal;
    }

    internal static unsafe TUIO.TuioListener** list_iterator_Ptr(std.ad* a) {
        // Returns the address of the value slot at node offset 8, following the next 0, prev 4,
        // value 8 layout that list_Buynode lays out.
        return (TUIO.TuioListener**)(*(int*)a + 8);
    }
    internal static unsafe bool list_iterator_ne(std.ah* a, std.ah* _Right) {
        return *(int*)a != *(int*)_Right;
    }

    /// <summary>
    /// A default iterator holds a null node pointer.
    /// </summary>
    internal static unsafe std.an* list_iterator_constructor(std.an* a) {
        *(int*)a = 0;
        return a;
    }

    internal static unsafe TUIO.TuioCursor** list_iterator_Ptr(std.an* a) {
        return (TUIO.TuioCursor**)(*(int*)a + 8);
    }
    internal static unsafe bool list_iterator_eq(std.ab* a, std.ab* _Right) {
        bool equal;
        if (*(int*)a == *(int*)_Right) {
            equal = true;
        } else {
            equal = false;
        }
        return equal;
    }
    internal static unsafe bool list_iterator_ne(std.ab* a, std.ab* _Right) {
        return *(int*)a != *(int*)_Right;
    }

    internal static unsafe void list_destructor(std.ay* a) {
        // Each list destructor passes word 0, the node that the list constructors put there as the
        // sentinel, to delete.
        delete((void*)(*(int*)a));
    }
    internal static unsafe void list_destructor(std.az* a) {
        delete((void*)(*(int*)a));
    }
    internal static unsafe void list_destructor(std.ba* a) {
        delete((void*)(*(int*)a));
    }
    internal static unsafe void list_destructor(std.bb* a) {
        delete((void*)(*(int*)a));
    }
    internal static unsafe void list_destructor(std.bc* a) {
        delete((void*)(*(int*)a));
    }

    internal static unsafe std.bi* list_iterator_make(std.ap* a, std.bi* b) {
        *(int*)b = *(int*)a;
        return b;
    }

    internal static unsafe std.am* list_iterator_make(std.ax* a, std.am* b) {
        *(int*)b = *(int*)a;
        return b;
    }

    /// <summary>
    /// Word 0 and word 4 are zeroed first, then word 0 receives a fresh sentinel linked to itself;
    /// the allocator argument is not read.
    /// </summary>
    internal static unsafe std.bb* list_constructor(std.bb* a, std.bn* _Al) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)a = (int)list_Buynode((std.bp*)a, null, null);
        return a;
    }
    /// <summary>
    /// Like list_iterator_make, this copies only the node pointer in word 0.
    /// </summary>
    internal static unsafe std.br* list_iterator_node(std.aq* a, std.br* b) {
        *(int*)b = *(int*)a;
        return b;
    }
    internal static unsafe std.bc* list_constructor(std.bc* a, std.bt* _Al) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)a = (int)list_Buynode((std.bu*)a, null, null);
        return a;
    }

    /// <summary>
    /// The node is freed without any change to the links of its neighbours.
    /// </summary>
    internal static unsafe void list_Freenode(std.bc* a, std.bs* _Pnode) {
        delete((void*)_Pnode);
    }

    /// <summary>
    /// Allocates a list node: next at 0, prev at 4, value at 8. A null next or prev links the node
    /// to itself, so a new list's sentinel has itself as next and prev.
    /// </summary>
    internal static unsafe void* list_Buynode(void* list, void* next, void* prev) {
        // The list argument is not read; for a node at address N, list_Buynode(list, null, null)
        // gives next = N and prev = N, and the value word at 8 is left as new returned it.
        void* node = @new(12u);
        *(int*)node = next != null ? (int)next : (int)node;
        *(int*)((nint)node + 4) = prev != null ? (int)prev : (int)node;
        return node;
    }

    internal static unsafe std.bh* list_constructor(std.bh* a, std.bf* _Al) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)a = (int)list_Buynode(a, null, null);
        return a;
    }

    internal static unsafe std.bl* list_constructor(std.bl* a, std.bk* _Al) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)a = (int)list_Buynode(a, null, null);
        return a;
    }

    internal static unsafe std.bp* list_constructor(std.bp* a, std.bn* _Al) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)a = (int)list_Buynode(a, null, null);
        return a;
    }

    internal static unsafe std.bu* list_constructor(std.bu* a, std.bt* _Al) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)a = (int)list_Buynode(a, null, null);
        return a;
    }

    /// <summary>
    /// These iterator constructors keep only the node pointer; the list pointer is ignored.
    /// </summary>
    internal static unsafe std.ai* list_iterator_constructor(std.ai* a, std.bj* _Pnode, std.bm* _Plist) {
        *(int*)a = (int)_Pnode;
        return a;
    }
    internal static unsafe std.aj* list_iterator_constructor(std.aj* a, std.bo* _Pnode, std.bq* _Plist) {
        *(int*)a = (int)_Pnode;
        return a;
    }
    internal static unsafe std.ak* list_iterator_constructor(std.ak* a, std.bs* _Pnode, std.bv* _Plist) {
        *(int*)a = (int)_Pnode;
        return a;
    }
    internal static unsafe std.af* list_iterator_constructor(std.af* a, std.bw* _Pnode, std.bx* _Plist) {
        *(int*)a = (int)_Pnode;
        return a;
    }

    /// <summary>
    /// Finds the end of an OSC string, which is zero-terminated and padded with zeros to a multiple
    /// of 4 bytes, and returns the address just past the padding, or null when no terminator lies
    /// before end.
    /// </summary>
    internal static unsafe sbyte* osc_FindStr4End(sbyte* p, sbyte* end) {
        // An empty range has no string in it, so the result is null.
        if ((nuint)p >= (nuint)end) {
            return null;
        }
        // A zero first byte is an empty string whose padding fills the rest of the 4-byte block,
        // so the next string starts at p + 4.
        if (*p == 0) {
            return p + 4;
        }
        // Because of the padding, a string that ends inside a block always leaves a zero in that
        // block's last byte, so only bytes 3, 7, 11 and so on need testing; end is moved back one
        // so the last byte of the range is left for the check after the loop.
        p += 3;
        end -= 1;
        // For "abcd" and four zeros with end at p + 8, p starts at p + 3 ('d'), steps to p + 7,
        // the loop stops, the zero there is found and p + 8 is returned.
        while ((nuint)p < (nuint)end) {
            if (*p == 0) {
                return p + 1;
            }
            p += 4;
        }
        // This tests the block whose last byte is the range's final byte; for "abc" and a zero
        // with end at p + 4, the loop never runs, byte 3 is zero and p + 4 is returned.
        if (*p != 0) {
            return null;
        }
        return p + 1;
    }

    /// <summary>
    /// Reads the big-endian 32-bit integer at p, the byte order of every OSC size and int32.
    /// </summary>
    internal static unsafe int osc_ToInt32(sbyte* p) {
        // Each byte is cast to byte before shifting so a byte of 0x80 or above does not
        // sign-extend and set the high bits; bytes 00 00 01 02 give 258.
        return (byte)p[0] << 24 | (byte)p[1] << 16 | (byte)p[2] << 8 | (byte)p[3];
    }

    internal static unsafe int osc_ReceivedBundleElement_Size(osc.ReceivedBundleElement* a) {
        // Word 0 of an element points at its 4-byte big-endian size prefix, not at its payload.
        return (int)osc_ToInt32((sbyte*)(*(int*)a));
    }

    internal static unsafe osc.ReceivedMessage* osc_ReceivedMessage_constructor(osc.ReceivedMessage* a, osc.ReceivedPacket* packet) {
        *(int*)a = *(int*)packet;
        osc_ReceivedMessage_Init(a, (sbyte*)(*(int*)packet), (uint)(*(int*)((nint)packet + 4)));
        return a;
    }

    internal static unsafe osc.ReceivedMessage* osc_ReceivedMessage_constructor(osc.ReceivedMessage* a, osc.ReceivedBundleElement* bundleElement) {
        *(int*)a = *(int*)bundleElement + 4;
        int size = (int)osc_ToInt32((sbyte*)(*(int*)bundleElement));
        osc_ReceivedMessage_Init(a, (sbyte*)(*(int*)bundleElement + 4), (uint)size);
        return a;
    }

    /// <summary>
    /// Refuses an empty message, a size that is not a multiple of 4 and an address pattern that
    /// has no terminator before the end, each with an SEHException naming the fault.
    /// </summary>
    internal static unsafe void osc_ReceivedMessage_Init(osc.ReceivedMessage* a, sbyte* message, uint size) {
        // The zero and alignment checks run before the address scan, so FindStr4End only ever sees
        // a nonempty range whose length is a multiple of 4.
        if (size == 0) {
            throw new SEHException("zero length messages not permitted");
        }
        if ((size & 3) != 0) {
            throw new SEHException("message size must be multiple of four");
        }
        if (osc_FindStr4End(message, message + size) == null) {
            throw new SEHException("unterminated address pattern");
        }
    }

    internal static unsafe osc.ReceivedBundle* osc_ReceivedBundle_constructor(osc.ReceivedBundle* a, osc.ReceivedPacket* packet) {
        *(int*)((nint)a + 8) = 0;
        osc_ReceivedBundle_Init(a, (sbyte*)(*(int*)packet), (uint)(*(int*)((nint)packet + 4)));
        return a;
    }

    internal static unsafe osc.ReceivedBundle* osc_ReceivedBundle_constructor(osc.ReceivedBundle* a, osc.ReceivedBundleElement* bundleElement) {
        *(int*)((nint)a + 8) = 0;
        int size = (int)osc_ToInt32((sbyte*)(*(int*)bundleElement));
        osc_ReceivedBundle_Init(a, (sbyte*)(*(int*)bundleElement + 4), (uint)size);
        return a;
    }

    /// <summary>
    /// A bundle is "#bundle\0", an 8-byte time tag and then elements, each a 4-byte big-endian size
    /// and that many bytes. The time-tag pointer goes to offset 0, the end pointer to 4, and the
    /// elements are counted into offset 8. A short or misaligned bundle, a wrong header and an
    /// element size that is negative, misaligned or reaches past the end throw an SEHException.
    /// </summary>
    internal static unsafe void osc_ReceivedBundle_Init(osc.ReceivedBundle* a, sbyte* bundle, uint size) {
        // The 16 bytes are the 8-byte "#bundle\0" header and the 8-byte time tag; a bundle of
        // exactly 16 bytes is valid and has zero elements.
        if (size < 16) {
            throw new SEHException("packet too short for bundle");
        }
        if ((size & 3) != 0) {
            throw new SEHException("bundle size must be multiple of four");
        }
        for (int i = 0; i < 8; i++) {
            // All 8 bytes are compared, including the final zero, so a longer address that starts
            // with "#bundle" is refused.
            if (bundle[i] != (sbyte)"#bundle\0"[i]) {
                throw new SEHException("bad bundle address pattern");
            }
        }
        sbyte* end = bundle + size;
        *(int*)a = (int)(bundle + 8);
        *(int*)((nint)a + 4) = (int)end;
        // Elements begin after the header and the time tag; since size and every element size are
        // multiples of 4, p stays aligned to 4 from bundle and at least 4 bytes remain whenever p
        // is before end.
        sbyte* p = bundle + 16;
        while ((nuint)p < (nuint)end) {
            int elementSize = osc_ToInt32(p);
            // The last test bounds the element by the bytes left after its prefix; in a 36-byte
            // bundle the first prefix is at 16 with 16 bytes behind it, so a size of 16 is
            // accepted and a size of 20 throws.
            if (elementSize < 0 || (elementSize & 3) != 0 || elementSize > end - p - 4) {
                throw new SEHException("bundle element size is invalid or runs past the end of the bundle");
            }
            // Skips the prefix and the payload; in the 36-byte example p reaches end and the count
            // is 1.
            p += 4 + elementSize;
            *(int*)((nint)a + 8) = *(int*)((nint)a + 8) + 1;
        }
    }

    /// <summary>
    /// Allocates the implementation (socket handle at 0, its NetworkInitializer at 4), opens an
    /// IPv4 UDP socket and stores the implementation at offset 4. An invalid socket throws an
    /// SEHException.
    /// </summary>
    internal static unsafe UdpSocket* UdpSocket_constructor(UdpSocket* a) {
        // The NetworkInitializer is constructed before socket() is called because Winsock must be
        // started before any socket can be created.
        UdpSocket.Implementation* impl = (UdpSocket.Implementation*)@new(8u);
        NetworkInitializer_constructor((NetworkInitializer*)((nint)impl + 4));
        // Arguments 2, 2 and 0 are AF_INET, SOCK_DGRAM and the default protocol, which is UDP; a
        // failed call returns INVALID_SOCKET, all bits set, which equals uint.MaxValue.
        uint handle = socket(2, 2, 0);
        if (handle == uint.MaxValue) {
            throw new SEHException("unable to create udp socket");
        }
        *(uint*)impl = handle;
        *(int*)((nint)a + 4) = (int)impl;
        return a;
    }

    internal static unsafe void UdpSocket_destructor(UdpSocket* a) {
        // Teardown runs in reverse of construction: the socket is closed while Winsock is still
        // up, then the initializer is released, which may call WSACleanup, then the memory is
        // freed.
        UdpSocket.Implementation* impl = (UdpSocket.Implementation*)(*(int*)((nint)a + 4));
        closesocket(*(uint*)impl);
        NetworkInitializer_destructor((NetworkInitializer*)((nint)impl + 4));
        delete((void*)impl);
    }

    internal static unsafe void UdpSocket_Bind(UdpSocket* a, IpEndpointName* localEndpoint) {
        UdpSocket_Implementation_Bind((UdpSocket.Implementation*)(*(int*)((nint)a + 4)), localEndpoint);
    }

    /// <summary>
    /// Binds the socket handle at offset 0 to the endpoint's address and port, in a 16-byte IPv4
    /// sockaddr. A failure throws an SEHException naming the port.
    /// </summary>
    internal static unsafe void UdpSocket_Implementation_Bind(UdpSocket.Implementation* a, IpEndpointName* localEndpoint) {
        // All 16 bytes of the sockaddr_in are zeroed, then family 2 (AF_INET) goes at 0, the port
        // at 2 and the address at 4, both in network order; port 4000 (0x0FA0) is stored as bytes
        // 0F A0, and bind returns -1 on failure.
        sockaddr address;
        *(long*)&address = 0;
        *(long*)((nint)(&address) + 8) = 0;
        *(short*)&address = 2;
        *(ushort*)((nint)(&address) + 2) = htons((ushort)*(int*)((nint)localEndpoint + 4));
        *(uint*)((nint)(&address) + 4) = htonl((uint)*(int*)localEndpoint);
        if (bind(*(uint*)a, &address, 16) < 0) {
            throw new SEHException("unable to bind udp socket to port " + *(int*)((nint)localEndpoint + 4));
        }
    }

    /// <summary>
    /// Compares the double at the start of each entry with a strict less-than, so equal values are
    /// ordered neither way, as sorting and heap routines require.
    /// </summary>
    internal static unsafe bool CompareScheduledTimerCalls(std.dm* lhs, std.dm* rhs) {
        return *(double*)lhs < *(double*)rhs;
    }

    internal static unsafe SocketReceiveMultiplexer* SocketReceiveMultiplexer_constructor(SocketReceiveMultiplexer* a) {
        // Of the 36 bytes allocated, the Implementation constructor sets only the first 12; if
        // that constructor throws, the flag is still false and the finally block deletes the
        // memory, and a null allocation leaves impl null.
        SocketReceiveMultiplexer.Implementation* memory = (SocketReceiveMultiplexer.Implementation*)@new(36u);
        bool constructed = false;
        SocketReceiveMultiplexer.Implementation* impl;
        try {
            if (memory != null) {
                impl = SocketReceiveMultiplexer_Implementation_constructor(memory);
            } else {
                impl = null;
            }
            constructed = true;
        } finally {
            if (!constructed) {
                delete((void*)memory);
            }
        }
        *(int*)a = (int)impl;
        return a;
    }

    internal static unsafe void SocketReceiveMultiplexer_destructor(SocketReceiveMultiplexer* a) {
        // A null implementation, possible when the allocation in the constructor returned null, is
        // skipped.
        SocketReceiveMultiplexer.Implementation* impl = (SocketReceiveMultiplexer.Implementation*)(*(int*)a);
        if (impl != null) {
            SocketReceiveMultiplexer_Implementation_destructor(impl);
            delete((void*)impl);
        }
    }

    internal static unsafe void SocketReceiveMultiplexer_AttachSocketListener(SocketReceiveMultiplexer* a, UdpSocket* socket, PacketListener* listener) {
        // Attaching only appends to the vector; Run takes its snapshot of the vector once at the
        // start, so sockets attached after Run begins are never waited on.
        SocketReceiveMultiplexer_Implementation_AttachSocketListener((SocketReceiveMultiplexer.Implementation*)(*(int*)a), socket, listener);
    }

    internal static unsafe void SocketReceiveMultiplexer_Run(SocketReceiveMultiplexer* a) {
        SocketReceiveMultiplexer_Implementation_Run((SocketReceiveMultiplexer.Implementation*)(*(int*)a));
    }

    /// <summary>
    /// The implementation starts with an empty vector of (listener, socket) pairs.
    /// </summary>
    internal static unsafe SocketReceiveMultiplexer.Implementation* SocketReceiveMultiplexer_Implementation_constructor(SocketReceiveMultiplexer.Implementation* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }

    internal static unsafe void SocketReceiveMultiplexer_Implementation_destructor(SocketReceiveMultiplexer.Implementation* a) {
        vector_destructor((std.dn*)a);
    }

    internal static unsafe void SocketReceiveMultiplexer_Implementation_AttachSocketListener(SocketReceiveMultiplexer.Implementation* a, UdpSocket* socket, PacketListener* listener) {
        // Each pair is 8 bytes with the listener at 0 and the socket at 4; Run reads them at
        // exactly these offsets.
        std.dp pair;
        *(int*)&pair = (int)listener;
        *(int*)((nint)(&pair) + 4) = (int)socket;
        vector_push_back((std.dn*)a, &pair);
    }

    /// <summary>
    /// Ties an event to each attached socket and waits on all of them. For each datagram that
    /// arrives, the pair's listener gets it through slot 0 of its vtable, ProcessPacket(data, size,
    /// sender). Any wait result that is not a socket's, such as the failure with no sockets, ends
    /// the loop.
    /// </summary>
    internal static unsafe void SocketReceiveMultiplexer_Implementation_Run(SocketReceiveMultiplexer.Implementation* a) {
        // The pair count is the byte span divided by 8; two attached sockets give 16 bytes and a
        // count of 2.
        int begin = *(int*)a;
        uint count = (uint)((*(int*)((nint)a + 4) - begin) >> 3);
        // With no sockets the array has length 0, WaitForMultipleObjects fails and returns
        // 0xFFFFFFFF, and the loop ends at once.
        void** events = stackalloc void*[(int)count];
        for (int i = 0; i < count; i++) {
            events[i] = CreateEventA(null, 0, 0, null);
            // The socket handle is reached as pair+4 to the UdpSocket, its +4 to the
            // implementation, and word 0 there; each event is auto-reset and starts unsignaled,
            // and mask 1 (FD_READ) signals it when data arrives, with WSAEventSelect also making
            // the socket non-blocking.
            WSAEventSelect(*(uint*)(*(int*)(*(int*)(begin + i * 8 + 4) + 4)), events[i], 1);
        }
        // 65536 bytes is larger than any UDP payload over IPv4, so recvfrom never truncates a
        // datagram into this buffer.
        sbyte* buffer = (sbyte*)@new(65536u);
        try {
            while (true) {
                // A wait-all flag of 0 returns when any one event is signaled, giving
                // WAIT_OBJECT_0 (0) plus the index of the lowest signaled one; with an INFINITE
                // timeout, the only value of count or more is a failure.
                uint result = WaitForMultipleObjects(count, events, 0, uint.MaxValue);
                if (result >= count) {
                    break;
                }
                int pair = begin + (int)result * 8;
                sockaddr from;
                // fromLength starts at 16, the size of sockaddr_in; a result of 0 or -1
                // (SOCKET_ERROR) is skipped, and Winsock signals the event again if more datagrams
                // are still queued, so reading one per wake-up loses none.
                int fromLength = 16;
                int size = recvfrom(*(uint*)(*(int*)(*(int*)(pair + 4) + 4)), buffer, 65536, 0, &from, &fromLength);
                if (size > 0) {
                    // The sender is converted back to host order into the same layout Bind reads,
                    // address in word 0 and port in word 4.
                    IpEndpointName remote;
                    *(uint*)&remote = ntohl(*(uint*)((nint)(&from) + 4));
                    *(int*)((nint)(&remote) + 4) = ntohs(*(ushort*)((nint)(&from) + 2));
                    PacketListener* listener = (PacketListener*)(*(int*)pair);
                    // Word 0 of the listener is its vtable; the buffer is refilled by the next
                    // datagram and freed when Run exits, so a listener must copy any bytes it
                    // keeps after the call.
                    delegate*<PacketListener*, sbyte*, int, IpEndpointName*, void> processPacket = *(delegate*<PacketListener*, sbyte*, int, IpEndpointName*, void>*)(*(int*)listener);
                    processPacket(listener, buffer, size, &remote);
                }
            }
        } finally {
            // Runs on a normal break and when a listener throws, so the buffer is freed and every
            // event handle closed either way.
            delete((void*)buffer);
            for (int i = 0; i < count; i++) {
                CloseHandle(events[i]);
            }
        }
    }

    /// <summary>
    /// When _Val points into the vector's own storage, its index is computed before Reserve can
    /// move that storage and then turned back into an address; with _Val at begin + 8 the index is
    /// 1 and source becomes the new begin + 8.
    /// </summary>
    internal static unsafe void vector_push_back(std.dn* a, std.dp* _Val) {
        uint last = (uint)(*(int*)((nint)a + 4));
        std.dp* source;
        if ((nuint)_Val < last && (uint)(*(int*)a) <= (nuint)_Val) {
            nint index = ((nint)_Val - *(int*)a) >> 3;
            // The vector is full when the end word equals the capacity word.
            if ((int)last == *(int*)((nint)a + 8)) {
                vector_Reserve(a, 1u);
            }
            source = (std.dp*)(index * 8 + *(int*)a);
        } else {
            if ((int)last == *(int*)((nint)a + 8)) {
                vector_Reserve(a, 1u);
            }
            source = _Val;
        }
        std.dp* target = (std.dp*)(*(int*)((nint)a + 4));
        // The element is written into the slot at the old end, only when that slot is non-null,
        // and then end moves past it by 8.
        if (target != null) {
            *(int*)target = *(int*)source;
            *(int*)((nint)target + 4) = *(int*)((nint)source + 4);
        }
        *(int*)((nint)a + 4) = *(int*)((nint)a + 4) + 8;
    }

    /// <summary>
    /// Makes room for count more 8-byte elements. New storage comes from new, growing by at least
    /// half, the elements are copied over and the old storage is deleted.
    /// </summary>
    internal static unsafe void vector_Reserve(std.dn* a, uint count) {
        // Growth works in bytes: with 32 bytes in use and capacity 32, one more element gives
        // max(32 + 32 / 16 * 8, 40) = 48; an empty vector gets max(0, 8) = 8.
        int begin = *(int*)a;
        uint size = (uint)(*(int*)((nint)a + 4) - begin);
        uint capacity = (uint)(*(int*)((nint)a + 8) - begin);
        if (size + count * 8 <= capacity) {
            return;
        }
        uint newCapacity = System.Math.Max(capacity + capacity / 16 * 8, size + count * 8);
        sbyte* storage = (sbyte*)@new(newCapacity);
        // Only the size bytes in use are copied; an empty vector with begin 0 has size 0 and
        // copies nothing.
        System.Buffer.MemoryCopy((void*)begin, storage, newCapacity, size);
        // A vector that never held storage has begin 0, and that value is not passed to delete.
        if (begin != 0) {
            delete((void*)begin);
        }
        *(int*)a = (int)storage;
        *(int*)((nint)a + 4) = (int)(storage + size);
        *(int*)((nint)a + 8) = (int)(storage + newCapacity);
    }

    internal static unsafe void vector_destructor(std.dn* a) {
        vector_Tidy(a);
    }

    internal static unsafe void vector_destructor(std.dq* a) {
        vector_Tidy(a);
    }

    internal static unsafe void vector_destructor(std.ds* a) {
        vector_Tidy(a);
    }

    internal static unsafe void vector_destructor(std.dt* a) {
        vector_Tidy(a);
    }

    internal static unsafe std.dl* vector_iterator_make(std.dt* a, std.dl* b) {
        *(int*)b = *(int*)a;
        return b;
    }

    /// <summary>
    /// Any iterators are orphaned before the storage is freed, and all three words are reset to 0
    /// so a second Tidy, or a Tidy on a never-filled vector, does nothing; the overloads below
    /// repeat this for other element types.
    /// </summary>
    internal static unsafe void vector_Tidy(std.dn* a) {
        if (*(int*)a != 0) {
            container_Orphan_all((std._Container_base0*)a);
            delete((void*)(*(int*)a));
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }

    internal static unsafe void vector_Tidy(std.dq* a) {
        if (*(int*)a != 0) {
            container_Orphan_all((std._Container_base0*)a);
            delete((void*)(*(int*)a));
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }

    internal static unsafe void vector_Tidy(std.ds* a) {
        if (*(int*)a != 0) {
            container_Orphan_all((std._Container_base0*)a);
            delete((void*)(*(int*)a));
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }

    internal static unsafe void vector_Tidy(std.dt* a) {
        if (*(int*)a != 0) {
            container_Orphan_all((std._Container_base0*)a);
            delete((void*)(*(int*)a));
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }

    /// <summary>
    /// The iterator is just the raw element pointer; the vector pointer is not stored.
    /// </summary>
    internal static unsafe std.dj* vector_iterator_constructor(std.dj* a, std.dp* _Parg, std._Container_base0* _Pvector) {
        *(int*)a = (int)_Parg;
        return a;
    }

    internal static unsafe std.dk* vector_iterator_constructor(std.dk* a, AttachedTimerListener* _Parg, std._Container_base0* _Pvector) {
        *(int*)a = (int)_Parg;
        return a;
    }

    internal static unsafe std.du* vector_iterator_constructor(std.du* a, std.dm* _Parg, std._Container_base0* _Pvector) {
        *(int*)a = (int)_Parg;
        return a;
    }

    /// <summary>
    /// Swaps the two doubles through a temporary.
    /// </summary>
    internal static unsafe void std_swap(double* _Left, double* _Right) {
        double temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
    }

    /// <summary>
    /// networkInitializerCount counts live NetworkInitializer instances across all threads and
    /// changes only through Interlocked; winsockInitialized is true only while a successful
    /// WSAStartup has not yet been matched by WSACleanup.
    /// </summary>
    internal static int networkInitializerCount;
    internal static bool winsockInitialized;

    /// <summary>
    /// Increments the shared count of live initializers atomically. The instance that brings it to
    /// 1 starts Winsock, and winsockInitialized records that the start succeeded.
    /// </summary>
    internal static unsafe NetworkInitializer* NetworkInitializer_constructor(NetworkInitializer* a) {
        // Only the 0-to-1 transition calls WSAStartup, asking for version 2.2 (0x0202); if the
        // call fails the count still rises and winsockInitialized stays false.
        if (System.Threading.Interlocked.Increment(ref networkInitializerCount) == 1) {
            WSAData data;
            if (WSAStartup(0x0202, &data) == 0) {
                winsockInitialized = true;
            }
        }
        return a;
    }

    /// <summary>
    /// Only the instance that brings the count back to 0 cleans up, and only if the start
    /// succeeded, so a failed WSAStartup is never matched with a WSACleanup.
    /// </summary>
    internal static unsafe void NetworkInitializer_destructor(NetworkInitializer* a) {
        if (System.Threading.Interlocked.Decrement(ref networkInitializerCount) == 0 && winsockInitialized) {
            WSACleanup();
            winsockInitialized = false;
        }
    }
}
