// Types that Module1 reaches only through pointers and byte offsets: each is the size of what the code reads.
using System.Runtime.InteropServices;

namespace std {
    // Iterators: one node or element pointer.
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct aa { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ab { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ad { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct af { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ah { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ai { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct aj { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ak { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct am { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct an { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ap { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct aq { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct av { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ax { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct bi { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct br { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct dj { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct dk { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct dl { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct du { }
    // Lists: head (sentinel) pointer at 0, size at 4.
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ay { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct az { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ba { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bb { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bc { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bh { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bl { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bm { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bq { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bu { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bv { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bx { }
    // List nodes: next at 0, prev at 4, value at 8.
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct bj { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct bo { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct bs { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct bw { }
    // Allocators and the container base hold nothing.
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Container_base0 { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct bf { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct bk { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct bn { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct bt { }
    // Stream and locale parts that only the runtime reads.
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ar { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct at { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct au { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ios_base { }
    // A scheduled timer call: its time, a double, at 0.
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct dm { }
    // Vectors: begin at 0, last at 4, end at 8.
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct dn { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct dq { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ds { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct dt { }
    // A (listener, socket) pair, as the multiplexer keeps it.
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct dp { }
    // Exceptions: vtable at 0, message at 4, owns-message flag at 8.
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct exception { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct runtime_error { }
}

namespace osc {
    // The message that what() returns sits at 12.
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct Exception { }
    // Address pattern pointer at 0.
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ReceivedMessage { }
    // Pointer to the element's 4-byte big-endian size; the element follows it.
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ReceivedBundleElement { }
    // Data pointer at 0, size at 4.
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ReceivedPacket { }
    // Time-tag pointer at 0, end pointer at 4, element count at 8.
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ReceivedBundle { }
}

namespace TUIO {
    // Seconds and microseconds.
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct TuioTime { }
    // x at 0, y at 4.
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct TuioPoint { }
    // A point with session id at 28, speeds at 32 to 44 and state at 56.
    [StructLayout(LayoutKind.Sequential, Size = 60)] internal struct TuioContainer { }
    [StructLayout(LayoutKind.Sequential, Size = 60)] internal struct TuioObject { }
    // A container with its cursor id at 60.
    [StructLayout(LayoutKind.Sequential, Size = 64)] internal struct TuioCursor { }
    // Vtable pointer at 0.
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct TuioListener { }
    // Cursor-list mutex at 100, message-queue mutex at 104, locking flag at 109.
    [StructLayout(LayoutKind.Sequential, Size = 112)] internal struct TuioClient { }
}

// Address (host order, 0 = any) at 0, port at 4.
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct IpEndpointName { }
// Vtable pointer at 0; slot 0 is ProcessPacket(data, size, remote endpoint).
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct PacketListener { }
// A timer period and its listener.
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct AttachedTimerListener { }
// Holds nothing: it only counts the live instances.
[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct NetworkInitializer { }
// Windows structures, 32-bit layout.
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct _SECURITY_ATTRIBUTES { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _s__ThrowInfo { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct sockaddr { }
[StructLayout(LayoutKind.Sequential, Size = 400)] internal struct WSAData { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _EXCEPTION_POINTERS { }

/// <summary>Socket handle at 0, a NetworkInitializer at 4; the socket keeps it at 4.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct UdpSocket {
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct Implementation { }
}

/// <summary>Implementation pointer at 0; the implementation holds the vector of (listener, socket) pairs at 0.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct SocketReceiveMultiplexer {
    [StructLayout(LayoutKind.Sequential, Size = 36)] internal struct Implementation { }
}
