// The library's example: receives OSC over UDP on the port given and prints what arrives.
// mono example/bin/Debug/net48/Example.exe PORT
using System;
using System.Runtime.InteropServices;
using System.Threading;

unsafe class Program {
    /// <summary>Slot 0 of the listener's vtable: prints the sender's port and the message's address pattern or the bundle's element count.</summary>
    static void ProcessPacket(PacketListener* listener, sbyte* data, int size, IpEndpointName* remote) {
        osc.ReceivedPacket packet;
        *(int*)&packet = (int)data;
        *(int*)((nint)(&packet) + 4) = size;
        int port = *(int*)((nint)remote + 4);
        try {
            if (size >= 7 && new string(data, 0, 7) == "#bundle") {
                osc.ReceivedBundle bundle;
                Module1.osc_ReceivedBundle_constructor(&bundle, &packet);
                Console.WriteLine($"from port {port}: bundle of {*(int*)((nint)(&bundle) + 8)} elements");
            } else {
                osc.ReceivedMessage message;
                Module1.osc_ReceivedMessage_constructor(&message, &packet);
                Console.WriteLine($"from port {port}: {new string(Module1.osc_ReceivedMessage_AddressPattern(&message))}");
            }
        } catch (SEHException e) {
            Console.WriteLine($"from port {port}: {e.Message}");
        }
    }

    static void Main(string[] args) {
        void** vtable = (void**)Module1.@new(8u);
        vtable[0] = (void*)(delegate*<PacketListener*, sbyte*, int, IpEndpointName*, void>)&ProcessPacket;
        PacketListener* listener = (PacketListener*)Module1.@new(4u);
        *(int*)listener = (int)vtable;
        void* receiver = Module1.@new(8u);
        Module1.UdpReceiver_constructor(receiver, int.Parse(args[0]), listener);
        var thread = new Thread(() => Module1.UdpReceiver_ClientThreadFunc(receiver));
        thread.Start();
        thread.Join();
    }
}
