/*
 * Encodes a Unity AudioClip to an MP3 file. The clip's float samples are read in batches,
 * converted to 16-bit PCM bytes and streamed into a LAME writer whose wave format matches the
 * clip's frequency and channel count, with 128 passed as its bitrate.
 */
using NAudio.Lame;
using NAudio.Wave.WZT;
using System;
using System.IO;
using UnityEngine;

namespace TELTALIA.Utilities
{
    public class Mp3Utility
    {
        private const int batchSize = 1024;

        public static void SaveAudioClip(AudioClip audioClip, string filePath)
        {
            using (var fileStream = File.Create(filePath))
            {
                using (var writer = new LameMP3FileWriter(fileStream, new WaveFormat(audioClip.frequency, 16, audioClip.channels), 128))
                {
                    WriteAudioClipData(writer, audioClip);
                }
            }
        }

        private static int WriteAudioClipData(Stream outputStream, AudioClip audioClip)
        {
            // The buffer length is rounded down to whole frames so each batch starts on a frame
            // boundary: 2 channels keep 1024 and 3 channels give 1023.
            var buffer = new float[batchSize - batchSize % audioClip.channels];
            int position = 0;
            int totalSamples = audioClip.samples * audioClip.channels;
            while (position < totalSamples)
            {
                audioClip.GetData(buffer, position / audioClip.channels);
                // The last batch writes only the remaining samples; 2500 samples write 1024, 1024,
                // then 452.
                ConvertAudioClipDataToInt16ByteArray2(buffer, Math.Min(buffer.Length, totalSamples - position), outputStream);
                position += buffer.Length;
            }
            return totalSamples;
        }

        private static void ConvertAudioClipDataToInt16ByteArray2(float[] data, int size, Stream outputStream)
        {
            int bytesPerSample = 2;
            short maxValue = 32767;
            for (int i = 0; i < size; i++)
            {
                // Each sample is scaled by 32767 and rounded; Convert.ToInt16 throws
                // OverflowException for a sample far enough outside -1..1 to leave the short
                // range.
                outputStream.Write(BitConverter.GetBytes(Convert.ToInt16(data[i] * maxValue)), 0, bytesPerSample);
            }
        }
    }
}
