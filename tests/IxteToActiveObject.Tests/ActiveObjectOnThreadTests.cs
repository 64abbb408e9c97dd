/*
 * Tests two active-object types that run queued delegates on one owning thread: a dedicated worker
 * thread, and the window message loop of the thread that creates the object. Each test posts
 * fire-and-forget tasks with DoAsync and blocking calls with DoSync. It checks execution order,
 * which thread runs the work, how exceptions and timeouts reach the caller, and the Start/Stop
 * lifecycle. A DoSync call also serves as a barrier: earlier async tasks have finished when it
 * returns, so the test can read their shared variables afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using IxteTo.ActiveObject;
using Xunit;

namespace IxteToActiveObject.Tests
{
    public class ActiveObjectOnThreadTests
    {
        [Fact]
        public void TasksRunInOrderOnTheWorkerThread()
        {
            using (var ao = new ActiveObjectOnThread())
            {
                var order = new List<int>();
                int callerThread = Thread.CurrentThread.ManagedThreadId;
                // Written by the worker's async tasks and read only after the DoSync barrier below
                // has returned.
                int workerThread = 0;
                for (int i = 0; i < 5; i++)
                {
                    // The for variable is shared by every iteration, so each delegate copies it
                    // into its own n to record 0 to 4 rather than the final value.
                    int n = i;
                    ao.DoAsync(delegate { order.Add(n); workerThread = Thread.CurrentThread.ManagedThreadId; });
                }
                // The five async entries plus this one make 6, and 6 * 10 = 60, which shows that
                // every async task ran before this call.
                int result = ao.DoSync(delegate { order.Add(5); return order.Count * 10; });
                Assert.Equal(60, result);
                Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, order);
                Assert.NotEqual(callerThread, workerThread);
            }
        }

        [Fact]
        public void SynchronousFailuresReachTheCallerAndTheWorkerGoesOn()
        {
            using (var ao = new ActiveObjectOnThread())
            {
                // Covers both the void overload and the DoSync<int> overload, and expects the
                // original exception type and message to come back.
                var e1 = Assert.Throws<InvalidOperationException>(() => ao.DoSync(delegate { throw new InvalidOperationException("void"); }));
                Assert.Equal("void", e1.Message);
                var e2 = Assert.Throws<ArgumentException>(() => ao.DoSync<int>(delegate { throw new ArgumentException("result"); }));
                Assert.Equal("result", e2.Message);
                Assert.True(ao.IsActive);
                Assert.Equal(7, ao.DoSync(delegate { return 7; }));
            }
        }

        [Fact]
        public void SyncCallTimesOutWhileTheWorkerIsBusy()
        {
            using (var ao = new ActiveObjectOnThread())
            using (var release = new ManualResetEvent(false))
            {
                // Keeps the worker busy for up to 5000 ms, so the 50 ms sync call below cannot
                // start in time.
                ao.DoAsync(delegate { release.WaitOne(5000); });
                Assert.Throws<TimeoutException>(() => ao.DoSync(delegate { }, 50));
                release.Set();
                // After the worker is released, a later sync call must still succeed, so a timeout
                // does not break the queue.
                Assert.Equal(1, ao.DoSync(delegate { return 1; }));
            }
        }

        [Fact]
        public void StoppedObjectRefusesTasksUntilStartedAgain()
        {
            // With false the object is created stopped, and it refuses work until Start.
            var ao = new ActiveObjectOnThread(false);
            Assert.False(ao.IsActive);
            Assert.Throws<InvalidOperationException>(() => ao.DoAsync(delegate { }));
            ao.Start();
            Assert.True(ao.IsActive);
            Assert.Equal(2, ao.DoSync(delegate { return 2; }));
            ao.Stop();
            Assert.False(ao.IsActive);
            Assert.Throws<InvalidOperationException>(() => ao.DoSync(delegate { return 3; }));
        }

        [Fact]
        public void StopWithExecuteAllRunsQueuedTasksFirst()
        {
            var ao = new ActiveObjectOnThread();
            int done = 0;
            using (var release = new ManualResetEvent(false))
            {
                ao.DoAsync(delegate { release.WaitOne(5000); });
                for (int i = 0; i < 3; i++)
                    ao.DoAsync(delegate { Interlocked.Increment(ref done); });
                release.Set();
                // The first task blocks until released and three increments wait behind it.
                // Stop(true) is expected to run all of them before stopping.
                ao.Stop(true);
            }
            Assert.Equal(3, done);
        }

        [Fact]
        public void SyncCallFromTheWorkerThreadRunsInPlace()
        {
            using (var ao = new ActiveObjectOnThread())
            {
                // A nested DoSync on the worker cannot wait for its turn behind the outer call
                // without deadlocking, so it must run in place: 4 + 1 = 5.
                int inner = ao.DoSync(delegate { return ao.DoSync(delegate { return 4; }) + 1; });
                Assert.Equal(5, inner);
            }
        }
    }

    public class ActiveObjectOnWindowMessagesTests
    {
        [Fact]
        public void CallFromAnotherThreadRunsOnTheUiThreadAndItsFailureReachesTheCaller()
        {
            using (var ao = new ActiveObjectOnWindowMessages(true))
            {
                int uiThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
                Exception failure = null;
                var caller = new Thread(() =>
                {
                    ranOn = ao.DoSync(() => Thread.CurrentThread.ManagedThreadId, 5000);
                    try { ao.DoSync(delegate { throw new InvalidOperationException("ui"); }, 5000); }
                    catch (Exception e) { failure = e; }
                });
                caller.Start();
                // The test thread owns the message loop and pumps it in 10 ms slices. Without
                // this, the caller's DoSync would never be served before its 5000 ms timeout.
                while (!caller.Join(10))
                    Application.DoEvents();
                Assert.Equal(uiThread, ranOn);
                Assert.Equal("ui", Assert.IsType<InvalidOperationException>(failure).Message);
            }
        }

        [Fact]
        public void StoppedObjectIsInactiveAndRefusesTasksUntilStartedAgain()
        {
            using (var ao = new ActiveObjectOnWindowMessages(true))
            {
                // Stopping the message-based object must refuse tasks too, and Start must make it
                // usable again.
                ao.Stop();
                Assert.False(ao.IsActive);
                Assert.Throws<InvalidOperationException>(() => ao.DoAsync(delegate { }));
                ao.Start();
                Assert.True(ao.IsActive);
                Assert.Equal(2, ao.DoSync(delegate { return 2; }));
            }
        }
    }
}
