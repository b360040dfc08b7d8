using System;
using System.Threading;
using SharpDX.XAudio2;

namespace ScheduledXAudio2
{
    /// <summary>
    /// MIDI channels.
    /// </summary>
    public enum Channel
    {
        CH_00, CH_01, CH_02, CH_03, CH_04, CH_05, CH_06, CH_07,
        CH_08, CH_09, CH_10, CH_11, CH_12, CH_13, CH_14, CH_15
    }

    /// <summary>
    /// Something the <see cref="Clock"/> does once its <see cref="Time"/>, in beats, is reached.
    /// </summary>
    public abstract class Message
    {
        protected Message(float time)
        {
            Time = time;
        }

        public float Time { get; private set; }

        public abstract void Dispatch();
    }

    /// <summary>
    /// Plays a sample on a drum patch.
    /// </summary>
    public class DrumMessage : Message
    {
        private readonly DrumPatchHost host;
        private readonly AudioBuffer unit;

        /// <param name="channel">The MIDI channel of the note; the host alone decides the voice.</param>
        public DrumMessage(DrumPatchHost host, Channel channel, AudioBuffer unit, float time)
            : base(time)
        {
            this.host = host;
            this.unit = unit;
        }

        public override void Dispatch()
        {
            host.Play(unit);
        }
    }

    /// <summary>
    /// Invokes a callback on the synchronization context it was made on (the UI thread), or
    /// directly where there was none.
    /// </summary>
    public class CallbackMessage : Message
    {
        private readonly Delegate callback;
        private readonly SynchronizationContext context;

        /// <param name="bar">The bar the callback plays; the callback keeps its own count.</param>
        public CallbackMessage(Delegate callback, int bar, float time)
            : base(time)
        {
            this.callback = callback;
            context = SynchronizationContext.Current;
        }

        public override void Dispatch()
        {
            if (context == null) callback.DynamicInvoke();
            else context.Post(state => callback.DynamicInvoke(), null);
        }
    }
}
