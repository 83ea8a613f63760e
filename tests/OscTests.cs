/*
 * Tests the OSC parsing in Module1 on byte buffers built here. Concat joins ASCII strings,
 * big-endian ints and raw arrays. Bytes copies the result into memory from new, so its address
 * fits the 32-bit fields. Packet then fills a ReceivedPacket's data pointer and size. Parse
 * failures show up as SEHException.
 */
using System.Runtime.InteropServices;
using Xunit;

public unsafe class OscTests {
    /// <summary>Copies data into memory from new, whose address fits the int the code keeps.</summary>
    internal static sbyte* Bytes(params byte[] data) {
        sbyte* p = (sbyte*)Module1.@new((uint)data.Length);
        Marshal.Copy(data, 0, (System.IntPtr)p, data.Length);
        return p;
    }

    static byte[] Concat(params object[] parts) {
        var all = new System.Collections.Generic.List<byte>();
        foreach (object part in parts) {
            if (part is string s) {
                all.AddRange(System.Text.Encoding.ASCII.GetBytes(s));
            } else if (part is int n) {
                // Most significant byte first, as OSC sizes and arguments are big-endian: 12
                // becomes 0, 0, 0, 12.
                all.AddRange(new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n });
            } else {
                all.AddRange((byte[])part);
            }
        }
        return all.ToArray();
    }

    static osc.ReceivedPacket Packet(sbyte* data, int size) {
        osc.ReceivedPacket packet;
        *(int*)&packet = (int)data;
        *(int*)((nint)(&packet) + 4) = size;
        return packet;
    }

    static void ParseMessage(sbyte* data, int size) {
        osc.ReceivedPacket packet = Packet(data, size);
        osc.ReceivedMessage message;
        Module1.osc_ReceivedMessage_constructor(&message, &packet);
    }

    static void ParseBundle(sbyte* data, int size) {
        osc.ReceivedPacket packet = Packet(data, size);
        osc.ReceivedBundle bundle;
        Module1.osc_ReceivedBundle_constructor(&bundle, &packet);
    }

    [Fact]
    public void FindStr4EndSkipsPaddedStringsAndRefusesUnterminatedOnes() {
        sbyte* p = Bytes(Concat("abcd\0\0\0\0"));
        // Start equals end, so there is no room even for a terminator and the result is null.
        Assert.True(Module1.osc_FindStr4End(p, p) == null);
        // From p + 4 the four zero bytes form an empty string with its padding, which ends at p +
        // 8.
        Assert.True(Module1.osc_FindStr4End(p + 4, p + 8) == p + 8);
        // abcd fills four bytes, so its terminator and padding take the next four and the end is p
        // + 8.
        Assert.True(Module1.osc_FindStr4End(p, p + 8) == p + 8);
        // Cut at p + 4, abcd has no terminator inside the range.
        Assert.True(Module1.osc_FindStr4End(p, p + 4) == null);
    }

    [Fact]
    public void MessageFromPacketAndFromBundleElementPointsAtItsAddressPattern() {
        sbyte* data = Bytes(Concat(12, "/ab\0,i\0\0", 7));
        // The packet starts after the 4-byte size prefix. Its 12 bytes are the 8 of address and
        // type tags plus the 4-byte int.
        osc.ReceivedPacket packet = Packet(data + 4, 12);
        osc.ReceivedMessage message;
        Module1.osc_ReceivedMessage_constructor(&message, &packet);
        Assert.Equal("/ab", new string(Module1.osc_ReceivedMessage_AddressPattern(&message)));
        Assert.True(Module1.osc_ReceivedMessage_AddressPattern(&message) == data + 4);

        osc.ReceivedBundleElement element;
        *(int*)&element = (int)data;
        // The element points at the size field, and the message starts 4 bytes later, so the
        // address pattern is again data + 4.
        Module1.osc_ReceivedMessage_constructor(&message, &element);
        Assert.True(Module1.osc_ReceivedMessage_AddressPattern(&message) == data + 4);

        // Ten bytes end short of the int argument at offset 8 and are not a multiple of four.
        Assert.Throws<SEHException>(() => ParseMessage(data + 4, 10));
        sbyte* unterminated = Bytes(Concat("/abcdefg"));
        // Eight characters with no zero byte give the address pattern no end inside the packet.
        Assert.Throws<SEHException>(() => ParseMessage(unterminated, 8));
    }

    [Fact]
    public void BundleCountsItsElementsAndParsesNestedBundles() {
        // A bundle is the 8-byte header, an 8-byte time tag, then elements each led by a
        // big-endian size; inner is 8 + 8 + 4 + 8 = 28 bytes, and the outer bundle is 60.
        byte[] inner = Concat("#bundle\0", 0, 1, 8, "/x\0\0,\0\0\0");
        byte[] bytes = Concat("#bundle\0", 0, 1, 8, "/a\0\0,\0\0\0", inner.Length, inner);
        sbyte* data = Bytes(bytes);
        osc.ReceivedPacket packet = Packet(data, bytes.Length);
        osc.ReceivedBundle bundle;
        Module1.osc_ReceivedBundle_constructor(&bundle, &packet);
        // The outer bundle counts 2 elements, the message and the nested bundle; the nested
        // bundle's own message is not counted in it.
        Assert.Equal(2, *(int*)((nint)(&bundle) + 8));
        Assert.Equal((int)(data + 8), *(int*)&bundle);
        Assert.Equal((int)(data + bytes.Length), *(int*)((nint)(&bundle) + 4));

        osc.ReceivedBundleElement first, second;
        *(int*)&first = (int)(data + 16);
        *(int*)&second = (int)(data + 28);
        // Elements are addressed by their size fields: 16 lies past header and time tag, and 28 =
        // 16 + 4 + 8 lies past the first element.
        Assert.Equal(8, Module1.osc_ReceivedBundleElement_Size(&first));
        Assert.Equal(inner.Length, Module1.osc_ReceivedBundleElement_Size(&second));
        osc.ReceivedBundle nested;
        // A bundle can be built straight from an element; the nested one counts its single
        // message.
        Module1.osc_ReceivedBundle_constructor(&nested, &second);
        Assert.Equal(1, *(int*)((nint)(&nested) + 8));

        sbyte* wrongHeader = Bytes(Concat("#bundlX\0", 0, 1));
        Assert.Throws<SEHException>(() => ParseBundle(wrongHeader, 16));
        sbyte* pastEnd = Bytes(Concat("#bundle\0", 0, 1, 12, "/a\0\0,\0\0\0"));
        // The element claims 12 bytes, but only 8 follow it before the packet ends at 28.
        Assert.Throws<SEHException>(() => ParseBundle(pastEnd, 28));
    }
}
