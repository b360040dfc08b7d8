using System;

namespace XAudio2Controls
{
    /// <summary>
    /// A control of this library cannot reach the XAudio2 engine.
    /// </summary>
    public class XAudio2ControlsException : Exception
    {
        public XAudio2ControlsException(string message)
            : base(message)
        {
        }
    }
}
