/*
 * Declares contracts for audio visualization: a visualizer holds a spectrum analyzer and an
 * XAudio2 effect descriptor, while a spectrum player adds FFT data queries to a playback state
 * that raises property-change notifications.
 */
using System.ComponentModel;
using System.Windows;

namespace XAudio2Controls 
{
    public interface ISoundVisualizer
    {
        SpectrumAnalyzer DynamicSpectrumAnalyzer { get; set; }

        SharpDX.XAudio2.EffectDescriptor DynamicGrapherEffectDescriptor { get; set; }
    }

    public interface ISpectrumPlayer : ISoundPlayer
    {
        bool GetFFTData(float[] fftDataBuffer);

        int GetFFTFrequencyIndex(int frequency);
    }

    public interface ISoundPlayer : INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }
}
