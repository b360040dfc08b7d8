/*
 * Tests the shared Clock singleton and the XA2IOFront audio engine together. Messages scheduled at
 * beat times are checked for order, timing, tempo changes and dropping on Stop. The audio tests
 * load a generated wav into a drum host and read the engine's voice counts. All tests share the
 * same static state, so the constructor sets each one to 600 beats a minute and Dispose stops the
 * clock and sets the tempo back to 120.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using ScheduledXAudio2;
using SharpDX.Multimedia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class EngineFrontTests : IDisposable
    {
        /// <summary>
        /// Appends to a shared list the beat time each message was scheduled for, in the order the
        /// messages run. It also keeps the clock's reading at the moment it ran, so a test can
        /// check it did not run early.
        /// </summary>
        private class Recorder : Message
        {
            private readonly List<float> log;

            public Recorder(List<float> log, float time) : base(time) { this.log = log; }

            /// <summary>
            /// Stays NaN until Dispatch runs, so a message that never ran fails the range check in
            /// the first test.
            /// </summary>
            public float DispatchedAt = float.NaN;

            public override void Dispatch()
            {
                DispatchedAt = Clock.Instance.Time;
                lock (log) log.Add(Time);
            }
        }

        private class Notifier : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Each call raises one change notification named MetronomeIsEnabled; the last test
            /// calls it twice to switch the engine on and then off.
            /// </summary>
            public void Flip() { PropertyChanged(this, new PropertyChangedEventArgs("MetronomeIsEnabled")); }
        }

        /// <summary>
        /// Counts posts and runs the callback at once on the posting thread, so a test can see that
        /// work went through this context without needing a message loop.
        /// </summary>
        private class PostingContext : SynchronizationContext
        {
            public int Posts;

            public override void Post(SendOrPostCallback d, object state) { Posts++; d(state); }
        }

        /// <summary>
        /// Exposes how many buffers the host's voice has queued, so a test can see whether repeated
        /// hits stack up or replace each other.
        /// </summary>
        private class QueueProbe : DrumPatchHost
        {
            public QueueProbe() : base(XA2IOFront.Engine) { }

            public int BuffersQueued { get { return Voice.State.BuffersQueued; } }
        }

        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, and the assembly
        /// attribute runs tests one at a time because they all share the clock.
        /// </summary>
        public EngineFrontTests()
        {
            XA2IOFront.Initialize();
            Clock.Instance.BeatsPerMinute = 600;
        }

        public void Dispose()
        {
            Clock.Instance.Stop();
            Clock.Instance.BeatsPerMinute = 120;
        }

        /// <summary>
        /// Polls every 5 ms until the condition holds or 5 seconds pass, then returns either way;
        /// the assertions that follow turn a timeout into a failure.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000) Thread.Sleep(5);
        }

        [Fact]
        public void MessagesAtBeatOffsetsAreDispatchedInTimeOrderAtTheTempo()
        {
            List<float> log = new List<float>();
            Clock.Instance.Start();
            Stopwatch watch = Stopwatch.StartNew();
            List<Recorder> messages = new List<Recorder>();
            // The beats are scheduled out of order and 0.25 appears twice, so the log must show
            // both sorting and a duplicate time dispatched twice.
            foreach (float beat in new[] { 0.75f, 0.25f, 0.5f, 0.25f })
            {
                messages.Add(new Recorder(log, beat));
                Clock.Instance.Schedule(messages[messages.Count - 1]);
            }

            WaitFor(() => log.Count == 4);

            Assert.Equal(new[] { 0.25f, 0.25f, 0.5f, 0.75f }, log);
            // Each message must run no earlier than its beat and at most one beat after it, which
            // is 100 ms at this tempo.
            Assert.All(messages, m => Assert.InRange(m.DispatchedAt, m.Time, m.Time + 1f));
            // 0.75 beats at 600 beats a minute take 75 ms.
            Assert.InRange(watch.ElapsedMilliseconds, 70, 1000);
        }

        [Fact]
        public void TempoChangeKeepsTheTimeAndLaterBeatsFollowTheNewRate()
        {
            Clock.Instance.Start();
            Thread.Sleep(100);
            float before = Clock.Instance.Time;
            Clock.Instance.BeatsPerMinute = 60;
            // Moving from 600 to 60 beats a minute must leave the current time within half a beat
            // of where it was, rather than rescaling the time already elapsed.
            Assert.InRange(Clock.Instance.Time, before, before + 0.5f);
            Thread.Sleep(100);
            // 100 ms at 60 beats a minute is a tenth of a beat, not a whole one.
            Assert.InRange(Clock.Instance.Time - before, 0.05f, 0.5f);
        }

        [Fact]
        public void StopDropsPendingMessages()
        {
            List<float> log = new List<float>();
            Clock.Instance.Start();
            Clock.Instance.Schedule(new Recorder(log, 1f));
            Clock.Instance.Stop();
            Clock.Instance.Start();

            // 250 ms is 2.5 beats at 600 beats a minute, so the clock passes beat 1 while the log
            // stays empty: the message was dropped, not delayed.
            Thread.Sleep(250);

            Assert.Empty(log);
            Assert.True(Clock.Instance.Time > 1f);
        }

        [Fact]
        public void CallbackRunsOnceAtItsTimeOnTheContextItWasMadeOn()
        {
            int calls = 0;
            float dispatchedAt = 0;
            PostingContext context = new PostingContext();
            // The context is current only while the message is built and is cleared before
            // scheduling, so a post through it shows the message captured the context when it was
            // created.
            SynchronizationContext.SetSynchronizationContext(context);
            CallbackMessage message = new CallbackMessage(new Action(() =>
            {
                dispatchedAt = Clock.Instance.Time;
                Interlocked.Increment(ref calls);
            }), 0, 0.5f);
            SynchronizationContext.SetSynchronizationContext(null);
            Clock.Instance.Start();
            Clock.Instance.Schedule(message);

            WaitFor(() => calls > 0);
            // The extra 100 ms, a full beat at this tempo, gives a second dispatch time to show up
            // before calls is checked.
            Thread.Sleep(100);

            Assert.Equal(1, calls);
            Assert.True(dispatchedAt >= 0.5f);
            Assert.Equal(1, context.Posts);
        }

        [Fact]
        public void LoadedWavGivesItsInfoAndADrumMessagePlaysIt()
        {
            QueueProbe host = new QueueProbe();
            Assert.Null(host.UNIT);
            // 300 frames of 16-bit stereo give block align 2 times 16 / 8 = 4, average bytes 22050
            // times 4 = 88200 and data 300 times 4 = 1200, which the asserts below expect.
            host.Load(Wav.Build(22050, 2, 16, 300));

            PatchInfo info = DrumPatchLoader.LastLoadedPatchInfo;
            Assert.Equal(22050, info.PatchSampleRate);
            Assert.Equal(2, info.PatchChannels);
            Assert.Equal(16, info.PatchBitsPerSample);
            Assert.Equal(4, info.PatchBlockAlign);
            Assert.Equal(88200, info.PatchAvgBytesPerSec);
            Assert.Equal(WaveFormatEncoding.Pcm, info.PatchWaveFormatEncoding);
            Assert.Equal(0, info.PatchExtraBytes);
            Assert.Equal(1200, info.PatchSize);
            Assert.Equal(1200, host.UNIT.AudioBytes);

            new DrumMessage(host, (Channel)9, host.UNIT, 0).Dispatch();
            new DrumMessage(host, (Channel)9, host.UNIT, 0).Dispatch();
            // A hit with a null patch is dispatched too; the counts below must still show a single
            // queued buffer.
            new DrumMessage(host, (Channel)9, null, 0).Dispatch();

            // Each hit restarts the sample: one buffer queued, one source voice playing.
            Assert.Equal(1, host.BuffersQueued);
            Assert.Equal(1, XA2IOFront.Engine.PerformanceData.ActiveSourceVoiceCount);
            Assert.Equal(1, XA2IOFront.Engine.PerformanceData.ActiveSubmixVoiceCount);
            XA2IOFront.DisposeAHost(host);
            // Disposing the host through the front releases its source voice, so the engine has
            // none left.
            Assert.Equal(0, XA2IOFront.Engine.PerformanceData.TotalSourceVoiceCount);
        }

        [Fact]
        public void OnOffNotifierFlipsTheEngineAndTheClock()
        {
            Notifier notifier = new Notifier();
            // The flips below toggle rather than set a value, so the first must turn both the
            // engine and the clock on and the second must turn them off.
            XA2IOFront.OnOffNotifier = notifier;

            notifier.Flip();
            Assert.True(XA2IOFront.IsRunning);
            Assert.True(XA2IOFront.IsReceiving);

            notifier.Flip();
            Assert.False(XA2IOFront.IsRunning);
            Assert.False(XA2IOFront.IsReceiving);
        }
    }
}
