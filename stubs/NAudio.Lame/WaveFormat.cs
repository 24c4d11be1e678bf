// Stand-in for NAudio.Wave.WZT.WaveFormat, the project's copy of NAudio's WaveFormat under its own
// namespace: here it is NAudio's WaveFormat itself.
namespace NAudio.Wave.WZT
{
    /// <summary>
    /// A PCM format: sample rate, bits per sample and channels.
    /// </summary>
    public class WaveFormat : NAudio.Wave.WaveFormat
    {
        public WaveFormat(int rate, int bits, int channels)
            : base(rate, bits, channels)
        {
        }
    }
}
