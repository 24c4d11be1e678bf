// Stand-in for UnityEngine.AudioClip: the decoded samples of a sound file. WAV is read here and MP3 is
// decoded with NLayer; other formats are not decoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>A sound as interleaved float samples in [-1, 1].</summary>
    public sealed class AudioClip : Object
    {
        private readonly float[] _data;

        internal AudioClip(float[] data, int channels, int frequency)
        {
            _data = data;
            this.channels = channels;
            this.frequency = frequency;
        }

        /// <summary>Length in sample frames (one sample of each channel).</summary>
        public int samples => _data.Length / channels;

        public int channels { get; }

        public int frequency { get; }

        /// <summary>
        /// Fills data with interleaved samples from the frame offsetSamples on; reading past the end goes on
        /// from the start of the clip.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (_data.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = _data[(offsetSamples * channels + i) % _data.Length];
            }
            return true;
        }

        /// <summary>The clip in the file's bytes, or null when the type is not decoded here or the bytes are not of it.</summary>
        internal static AudioClip Decode(byte[] bytes, AudioType type)
        {
            try
            {
                return type == AudioType.WAV ? ReadWav(bytes) : type == AudioType.MPEG ? ReadMp3(bytes) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>PCM of 8, 16, 24 or 32 bits, or 32-bit float.</summary>
        private static AudioClip ReadWav(byte[] bytes)
        {
            if (Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
            {
                return null;
            }
            int format = 0, channels = 0, frequency = 0, bits = 0;
            float[] data = null;
            for (int pos = 12; pos + 8 <= bytes.Length;)
            {
                string id = Encoding.ASCII.GetString(bytes, pos, 4);
                int size = Math.Min(BitConverter.ToInt32(bytes, pos + 4), bytes.Length - pos - 8);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToUInt16(bytes, body);
                    channels = BitConverter.ToInt16(bytes, body + 2);
                    frequency = BitConverter.ToInt32(bytes, body + 4);
                    bits = BitConverter.ToInt16(bytes, body + 14);
                    if (format == 0xFFFE)
                    {
                        format = BitConverter.ToUInt16(bytes, body + 24);
                    }
                }
                else if (id == "data" && bits > 0)
                {
                    int width = bits / 8;
                    data = new float[size / width];
                    for (int i = 0; i < data.Length; i++)
                    {
                        int at = body + i * width;
                        data[i] = format == 3 ? BitConverter.ToSingle(bytes, at)
                            : bits == 8 ? (bytes[at] - 128) / 128f
                            : bits == 16 ? BitConverter.ToInt16(bytes, at) / 32768f
                            : bits == 24 ? (bytes[at] | bytes[at + 1] << 8 | (sbyte)bytes[at + 2] << 16) / 8388608f
                            : BitConverter.ToInt32(bytes, at) / 2147483648f;
                    }
                }
                pos = body + size + (size & 1);
            }
            return data == null || channels == 0 || (format != 1 && format != 3) ? null : new AudioClip(data, channels, frequency);
        }

        private static AudioClip ReadMp3(byte[] bytes)
        {
            using (var mpeg = new NLayer.MpegFile(new MemoryStream(bytes)))
            {
                var data = new List<float>();
                var buffer = new float[8192];
                int read;
                while ((read = mpeg.ReadSamples(buffer, 0, buffer.Length)) > 0)
                {
                    data.AddRange(new ArraySegment<float>(buffer, 0, read));
                }
                return data.Count == 0 ? null : new AudioClip(data.ToArray(), mpeg.Channels, mpeg.SampleRate);
            }
        }
    }

    /// <summary>Sound file formats.</summary>
    public enum AudioType
    {
        MPEG,
        OGGVORBIS,
        WAV
    }
}
