// Stand-in for NAudio.Lame's LameMP3FileWriter: a write-only stream that takes 16-bit little-endian PCM
// and writes it as a constant-bit-rate MP3 to the output stream through Debian's libmp3lame (libmp3lame0).
using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave.WZT;

namespace NAudio.Lame
{
    /// <summary>
    /// Encodes the PCM written to it as it comes; Dispose encodes the rest and flushes the last frames.
    /// The output stream is left open.
    /// </summary>
    public class LameMP3FileWriter : Stream
    {
        private const string Lame = "libmp3lame.so.0";
        private const int ChunkBytes = 64 * 1024;

        private readonly Stream _outStream;
        private readonly int _blockAlign;
        private readonly int _channels;
        private readonly byte[] _pcm = new byte[ChunkBytes];
        private int _pcmLength;
        private IntPtr _lame;

        /// <summary>
        /// Every format is encoded as 16-bit PCM here, with nothing checking its encoding or sample
        /// size, unlike NAudio.Lame, which also accepts 32-bit IEEE float input and throws
        /// ArgumentException for any other format.
        /// </summary>
        public LameMP3FileWriter(Stream outStream, WaveFormat format, int bitRate)
        {
            _outStream = outStream;
            _channels = format.Channels;
            _blockAlign = format.BlockAlign;
            _lame = lame_init();
            lame_set_in_samplerate(_lame, format.SampleRate);
            lame_set_num_channels(_lame, format.Channels);
            lame_set_brate(_lame, bitRate);
            // Without a placeholder Xing/Info frame, which could only be filled in by seeking back.
            lame_set_bWriteVbrTag(_lame, 0);
            if (lame_init_params(_lame) < 0)
            {
                lame_close(_lame);
                throw new ArgumentException("libmp3lame does not accept this format or bit rate.");
            }
        }

        public override bool CanRead => false;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int take = Math.Min(count, _pcm.Length - _pcmLength);
                Buffer.BlockCopy(buffer, offset, _pcm, _pcmLength, take);
                _pcmLength += take;
                offset += take;
                count -= take;
                if (_pcmLength == _pcm.Length)
                {
                    encode();
                }
            }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (_lame != IntPtr.Zero)
            {
                encode();
                byte[] mp3 = new byte[7200];
                writeOut(mp3, lame_encode_flush(_lame, mp3, mp3.Length));
                lame_close(_lame);
                _lame = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Encodes the whole sample frames buffered so far and keeps a trailing partial one.
        /// </summary>
        private void encode()
        {
            int frames = _pcmLength / _blockAlign;
            if (frames > 0)
            {
                byte[] mp3 = new byte[frames * 5 / 4 + 7200];
                int written = _channels == 1
                    ? lame_encode_buffer(_lame, _pcm, _pcm, frames, mp3, mp3.Length)
                    : lame_encode_buffer_interleaved(_lame, _pcm, frames, mp3, mp3.Length);
                writeOut(mp3, written);
                int used = frames * _blockAlign;
                Buffer.BlockCopy(_pcm, used, _pcm, 0, _pcmLength - used);
                _pcmLength -= used;
            }
        }

        private void writeOut(byte[] mp3, int length)
        {
            if (length < 0)
            {
                throw new IOException("libmp3lame failed to encode (" + length + ").");
            }
            _outStream.Write(mp3, 0, length);
        }

        [DllImport(Lame)]
        private static extern IntPtr lame_init();

        [DllImport(Lame)]
        private static extern int lame_set_in_samplerate(IntPtr lame, int sampleRate);

        [DllImport(Lame)]
        private static extern int lame_set_num_channels(IntPtr lame, int channels);

        [DllImport(Lame)]
        private static extern int lame_set_brate(IntPtr lame, int bitRate);

        [DllImport(Lame)]
        private static extern int lame_set_bWriteVbrTag(IntPtr lame, int write);

        [DllImport(Lame)]
        private static extern int lame_init_params(IntPtr lame);

        [DllImport(Lame)]
        private static extern int lame_encode_buffer(IntPtr lame, byte[] left, byte[] right, int samples, byte[] mp3, int mp3Size);

        [DllImport(Lame)]
        private static extern int lame_encode_buffer_interleaved(IntPtr lame, byte[] pcm, int samples, byte[] mp3, int mp3Size);

        [DllImport(Lame)]
        private static extern int lame_encode_flush(IntPtr lame, byte[] mp3, int mp3Size);

        [DllImport(Lame)]
        private static extern int lame_close(IntPtr lame);
    }
}
