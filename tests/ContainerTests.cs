/*
 * Checks Module1's list and vector helpers by reading their raw fields at the offsets Types.cs
 * gives, not through any accessor. One test covers an empty list's sentinel and iterators. The
 * other covers how a vector of pairs fills, grows and empties.
 */
using Xunit;

public unsafe class ContainerTests {
    [Fact]
    public void NewListHasASelfLinkedSentinelAndBeginEqualsEnd() {
        std.bb list;
        // The head pointer at 0 leads to a sentinel node whose next (0) and prev (4) both point
        // back to itself, and the size at 4 is 0.
        Module1.list_constructor(&list, null);
        int head = *(int*)&list;
        Assert.Equal(head, *(int*)head);
        Assert.Equal(head, *(int*)(head + 4));
        Assert.Equal(0, *(int*)((nint)(&list) + 4));
        std.ab begin, end;
        // Begin is built from the sentinel's next and end from the sentinel itself, so on an empty
        // list both name the same node.
        Module1.list_iterator_constructor((std.ak*)&begin, (std.bs*)*(int*)head, null);
        Module1.list_iterator_constructor((std.ak*)&end, (std.bs*)head, null);
        Assert.True(Module1.list_iterator_eq(&begin, &end));
        Assert.False(Module1.list_iterator_ne(&begin, &end));
        Module1.list_destructor(&list);
    }

    static void Push(std.dn* vector, int first, int second) {
        std.dp pair;
        *(int*)&pair = first;
        *(int*)((nint)(&pair) + 4) = second;
        Module1.vector_push_back(vector, &pair);
    }

    [Fact]
    public void VectorKeepsPushedPairsInOrderAndCopiesItsOwnElementWhenFull() {
        std.dn vector;
        // The implementation keeps its vector at 0, so its constructor serves to set up the bare
        // vector.
        Module1.SocketReceiveMultiplexer_Implementation_constructor((SocketReceiveMultiplexer.Implementation*)&vector);
        Push(&vector, 1, 2);
        Push(&vector, 3, 4);
        Push(&vector, 5, 6);
        int* begin = (int*)*(int*)&vector;
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, new[] { begin[0], begin[1], begin[2], begin[3], begin[4], begin[5] });
        // Last equals end after three pushes: the vector is full, so the next push has to grow it.
        Assert.Equal(*(int*)((nint)(&vector) + 4), *(int*)((nint)(&vector) + 8));

        // The pushed pair lies inside the full vector's own buffer; the appended copy must still
        // read 3, 4 once the buffer has moved.
        Module1.vector_push_back(&vector, (std.dp*)(begin + 2));
        int* moved = (int*)*(int*)&vector;
        // Four pairs of two ints each: last lies 8 ints past the new begin.
        Assert.Equal((int)(moved + 8), *(int*)((nint)(&vector) + 4));
        Assert.Equal(new[] { 3, 4 }, new[] { moved[6], moved[7] });

        Module1.vector_Tidy(&vector);
        // Tidying an already emptied vector again still leaves begin, last and end all 0.
        Module1.vector_Tidy(&vector);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { *(int*)&vector, *(int*)((nint)(&vector) + 4), *(int*)((nint)(&vector) + 8) });
    }
}
