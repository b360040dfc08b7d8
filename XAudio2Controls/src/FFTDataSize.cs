namespace XAudio2Controls
{
    /// <summary>
    /// Points of the FFT a <see cref="SpectrumAnalyzer"/> reads.
    /// </summary>
    public enum FFTDataSize
    {
        FFT2048 = 2048
    }
}
