/*
 * Drives the UDP receiver, socket, multiplexer and network initializer against real loopback
 * sockets. The listener is built by hand: a vtable from new whose slot 0 points at the static
 * ProcessPacket, and a 4-byte object holding that vtable's address. The receiver thread hands each
 * datagram to that listener. Results land in a static list that the test thread reads after the
 * join.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

/// <summary>One class, so that its tests run one at a time: they share the count of network starts.</summary>
public unsafe class UdpTests {
    /// <summary>
    /// Written on the receiver thread and read on the test thread; writes are made under a lock on
    /// the list.
    /// </summary>
    static readonly List<(byte[] data, int port)> received = new List<(byte[], int)>();

    /// <summary>Records each datagram; the second one ends the receiver by throwing through Run.</summary>
    static void ProcessPacket(PacketListener* listener, sbyte* data, int size, IpEndpointName* remote) {
        var bytes = new byte[size];
        Marshal.Copy((IntPtr)data, bytes, 0, size);
        lock (received) {
            // The sender's port is the int at offset 4 of the remote endpoint.
            received.Add((bytes, *(int*)((nint)remote + 4)));
            if (received.Count == 2) {
                throw new OperationCanceledException();
            }
        }
    }

    static int FreePort() {
        // Port 0 lets the system pick a free port. The probe closes before the receiver binds, so
        // the port can only be expected to still be free.
        using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
            return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }
    }

    [Fact]
    public void ReceiverHandsEachDatagramToItsListenerInOrder() {
        void** vtable = (void**)Module1.@new(8u);
        vtable[0] = (void*)(delegate*<PacketListener*, sbyte*, int, IpEndpointName*, void>)&ProcessPacket;
        // The listener object is just its vtable pointer, stored as an int because addresses here
        // are 32-bit.
        PacketListener* listener = (PacketListener*)Module1.@new(4u);
        *(int*)listener = (int)vtable;
        void* receiver = Module1.@new(8u);
        int port = FreePort();
        Module1.UdpReceiver_constructor(receiver, port, listener);
        var thread = new Thread(() => {
            try {
                // This blocks until ProcessPacket throws on the second datagram; the exception
                // passes back out and is caught so the thread ends.
                Module1.UdpReceiver_ClientThreadFunc(receiver);
            } catch (OperationCanceledException) {
            }
        }) { IsBackground = true };
        thread.Start();

        byte[] first = { 0x2f, 0x61, 0, 0, 0x2c, 0, 0, 0 };
        byte[] second = { 0x2f, 0x62, 0x63, 0, 0x2c, 0x69, 0, 0, 0, 0, 0, 5 };
        using (var sender = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
            sender.Send(first, first.Length, "127.0.0.1", port);
            sender.Send(second, second.Length, "127.0.0.1", port);
            // Join succeeds only once the second datagram has stopped the receiver.
            Assert.True(thread.Join(5000));
            int senderPort = ((IPEndPoint)sender.Client.LocalEndPoint).Port;
            Assert.Equal(new[] { (first, senderPort), (second, senderPort) }, received);
        }
        // The receiver keeps its socket pointer at 4, and a multiplexer sits 8 bytes into that
        // object; the multiplexer is destroyed before the socket.
        UdpSocket* socket = (UdpSocket*)*(int*)((nint)receiver + 4);
        Module1.SocketReceiveMultiplexer_destructor((SocketReceiveMultiplexer*)((nint)socket + 8));
        Module1.UdpSocket_destructor(socket);
    }

    [Fact]
    public void BindingToAPortInUseThrows() {
        using (var holder = new UdpClient(new IPEndPoint(IPAddress.Any, 0))) {
            UdpSocket socket;
            Module1.UdpSocket_constructor(&socket);
            IpEndpointName endpoint;
            *(int*)&endpoint = 0;
            *(int*)((nint)(&endpoint) + 4) = ((IPEndPoint)holder.Client.LocalEndPoint).Port;
            UdpSocket* s = &socket;
            IpEndpointName* e = &endpoint;
            Assert.Throws<SEHException>(() => Module1.UdpSocket_Bind(s, e));
            Module1.UdpSocket_destructor(&socket);
        }
    }

    [Fact]
    public void MultiplexerWithNoSocketReturnsFromRun() {
        SocketReceiveMultiplexer* multiplexer = (SocketReceiveMultiplexer*)Module1.@new(4u);
        // With no socket attached, Run has nothing to wait on and returns, so the join finishes
        // within the timeout.
        Module1.SocketReceiveMultiplexer_constructor(multiplexer);
        var thread = new Thread(() => Module1.SocketReceiveMultiplexer_Run(multiplexer)) { IsBackground = true };
        thread.Start();
        Assert.True(thread.Join(5000));
        Module1.SocketReceiveMultiplexer_destructor(multiplexer);
    }

    [Fact]
    public void NetworkStartsWithTheFirstInitializerAndEndsWithTheLast() {
        NetworkInitializer first, second;
        Module1.NetworkInitializer_constructor(&first);
        Module1.NetworkInitializer_constructor(&second);
        Module1.NetworkInitializer_destructor(&second);
        // One initializer is still alive, so the network stays started; only the last destructor
        // clears the flag.
        Assert.True(Module1.winsockInitialized);
        Module1.NetworkInitializer_destructor(&first);
        Assert.False(Module1.winsockInitialized);
    }
}
