namespace SynergyLib.DSP
{
    /// <summary>
    /// The effects a patch can add; each has its panel in XAudio2Controls.
    /// </summary>
    public enum EffectTypes
    {
        Chorus,
        Flanger,
        Tremolo,
        Delay_Vibrato,
        Limiter,
        Ring_Modulation,
        Schroeder,
        Shelving_Peak_Filter
    }
}
