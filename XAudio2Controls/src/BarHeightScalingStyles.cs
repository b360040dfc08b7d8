namespace XAudio2Controls
{
    /// <summary>
    /// Decibel maps level logarithmically before linear scaling; Sqrt and Linear work on the raw
    /// wet/dry ratio, with Sqrt lifting quiet bars more.
    /// </summary>
    public enum BarHeightScalingStyles
    {
        /// <summary>
        /// linear scaling on a Decibel scale
        /// </summary>
        Decibel,
        /// <summary>
        /// square root scaling on a wet/dry ratio
        /// </summary>
        Sqrt,
        /// <summary>
        /// linear scaling on a wet/dry ratio
        /// </summary>
        Linear
    }
}
