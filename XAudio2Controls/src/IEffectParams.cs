namespace XAudio2Controls
{
    /// <summary>
    /// an interface for XAudio2Controls that can be applied onto other classes to make sense of their Parameter structure (if they have any)
    /// </summary>
    public interface IEffectParams
    {
        /// <summary>
        /// The four parameters pair by number with their names and readouts, so index 1 of each
        /// describes one parameter.
        /// </summary>
        float Param1 { get; }
        float Param2 { get; }
        float Param3 { get; }
        float Param4 { get; }

        string ParamName1 { get; }
        string ParamName2 { get; }
        string ParamName3 { get; }
        string ParamName4 { get; }

        /// <summary>
        /// Returns display text for Param1, separate from its raw float value.
        /// </summary>
        string GetParam1Readout();
        string GetParam2Readout();
        string GetParam3Readout();
        string GetParam4Readout();
    }
}
