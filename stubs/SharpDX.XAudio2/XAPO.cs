// Stand-in for the XAudio2 engine's audio processor (XAPO) API, which cannot be had here. The
// engine stand-in only checks and locks effects; their Process runs when a caller such as a
// test calls it.
using System;
using SharpDX.Multimedia;

namespace SharpDX.XAPO
{
    public interface AudioProcessor : IDisposable
    {
        RegistrationProperties RegistrationProperties { get; }

        void LockForProcess(LockParameters[] inputLockedParameters, LockParameters[] outputLockedParameters);

        void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled);
    }

    /// <summary>
    /// Base of a processor whose parameters are a struct <typeparamref name="T"/>.
    /// </summary>
    public abstract class AudioProcessorBase<T> : AudioProcessor where T : struct
    {
        public RegistrationProperties RegistrationProperties { get; protected set; }

        /// <summary>
        /// The input format given to the last <see cref="LockForProcess"/>.
        /// </summary>
        public WaveFormat InputFormatLocked { get; private set; }

        public T Parameters { get; set; }

        public virtual void LockForProcess(LockParameters[] inputLockedParameters, LockParameters[] outputLockedParameters)
        {
            InputFormatLocked = inputLockedParameters[0].Format;
        }

        public abstract void Process(BufferParameters[] inputProcessParameters, BufferParameters[] outputProcessParameters, bool isEnabled);

        public virtual void Dispose()
        {
        }
    }

    public struct RegistrationProperties
    {
        public Guid Clsid;
        public string FriendlyName;
        public string CopyrightInfo;
        public PropertyFlags Flags;
        public int MinInputBufferCount;
        public int MaxInputBufferCount;
        public int MinOutputBufferCount;
        public int MaxOutputBufferCount;
    }

    public enum PropertyFlags
    {
        Default
    }

    public struct LockParameters
    {
        public WaveFormat Format;
        public int MaxFrameCount;
    }

    /// <summary>
    /// <see cref="Buffer"/> points at <see cref="ValidFrameCount"/> frames of interleaved 32-bit floats.
    /// </summary>
    public struct BufferParameters
    {
        public IntPtr Buffer;
        public BufferFlags BufferFlags;
        public int ValidFrameCount;
    }

    public enum BufferFlags
    {
        Silent,
        Valid
    }
}
