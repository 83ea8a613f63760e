/*
 * Tests TuioClient's two locks from a second thread, plus point distance, which container states
 * count as moving and the ordering of scheduled timer calls. Each test works on raw memory laid
 * out as Types.cs describes, so plain arrays stand in for points, containers and timer calls.
 */
using System.Threading;
using Xunit;

public unsafe class TuioTests {
    [Fact]
    public void CursorListLockMakesASecondThreadWaitWhileTheMessageQueueStaysFree() {
        // The 112 bytes match TuioClient's size, and passing true turns locking on.
        TUIO.TuioClient* client = (TUIO.TuioClient*)Module1.@new(112u);
        Module1.TuioClient_constructor(client, true);
        var queueTaken = new ManualResetEventSlim();
        var cursorsTaken = new ManualResetEventSlim();
        Module1.TuioClient_lockCursorList(client);
        var thread = new Thread(() => {
            // Taking and releasing the message-queue lock works while the test thread holds the
            // cursor-list lock, so the two locks are independent.
            Module1.TuioClient_lockMsgQueue(client);
            Module1.TuioClient_unlockMsgQueue(client);
            queueTaken.Set();
            Module1.TuioClient_lockCursorList(client);
            cursorsTaken.Set();
            Module1.TuioClient_unlockCursorList(client);
        }) { IsBackground = true };
        thread.Start();
        Assert.True(queueTaken.Wait(5000));
        // After 200 ms with no signal, the second thread is known to be waiting on the cursor-list
        // lock.
        Assert.False(cursorsTaken.Wait(200));
        Module1.TuioClient_unlockCursorList(client);
        Assert.True(cursorsTaken.Wait(5000));
    }

    [Fact]
    public void WithLockingOffASecondThreadDoesNotWait() {
        TUIO.TuioClient* client = (TUIO.TuioClient*)Module1.@new(112u);
        Module1.TuioClient_constructor(client, false);
        var cursorsTaken = new ManualResetEventSlim();
        // With locking off the lock calls do not block, so the second thread gets through although
        // the cursor-list lock is never released.
        Module1.TuioClient_lockCursorList(client);
        new Thread(() => {
            Module1.TuioClient_lockCursorList(client);
            cursorsTaken.Set();
        }) { IsBackground = true }.Start();
        Assert.True(cursorsTaken.Wait(5000));
    }

    [Fact]
    public void DistanceIsStraightLine() {
        float* point = stackalloc float[2] { 0.3f, 0.4f };
        // sqrt(0.3² + 0.4²) = sqrt(0.25) = 0.5, compared to six decimal places because the point
        // holds floats.
        Assert.Equal(0.5, Module1.TuioPoint_getDistance((TUIO.TuioPoint*)point, 0f, 0f), 6);
        Assert.Equal(0f, Module1.TuioPoint_getDistance((TUIO.TuioPoint*)point, 0.3f, 0.4f));
    }

    [Fact]
    public void ContainersMoveInStates1And2AndObjectsAlsoIn5() {
        // Fifteen ints make the 60 bytes of a container, and index 14 is the state at byte 56.
        int* state = stackalloc int[15];
        var containerMoving = new bool[6];
        var objectMoving = new bool[6];
        for (int s = 0; s < 6; s++) {
            state[14] = s;
            containerMoving[s] = Module1.TuioContainer_isMoving((TUIO.TuioContainer*)state);
            objectMoving[s] = Module1.TuioObject_isMoving((TUIO.TuioObject*)state);
        }
        Assert.Equal(new[] { false, true, true, false, false, false }, containerMoving);
        Assert.Equal(new[] { false, true, true, false, false, true }, objectMoving);
    }

    [Fact]
    public void TimerCallsOrderByTimeAndSwap() {
        // A dm's time is the double at its offset 0. Equal times compare false both ways, so the
        // comparison is a strict less-than.
        double* times = stackalloc double[3] { 1.5, 2.5, 1.5 };
        std.dm* early = (std.dm*)times, late = (std.dm*)(times + 1), same = (std.dm*)(times + 2);
        Assert.True(Module1.CompareScheduledTimerCalls(early, late));
        Assert.False(Module1.CompareScheduledTimerCalls(late, early));
        Assert.False(Module1.CompareScheduledTimerCalls(early, same));
        Assert.False(Module1.CompareScheduledTimerCalls(same, early));
        // The swap exchanges the two doubles, so late now holds 1.5 and early holds 2.5.
        Module1.std_swap(times, times + 1);
        Assert.True(Module1.CompareScheduledTimerCalls(late, early));
    }
}
