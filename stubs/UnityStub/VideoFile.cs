// Part of the video stand-ins (UnityEngine.Video.VideoPlayer, AVPro MediaPlayer): what a player learns when it
// opens a video file, read from the boxes of an MP4 or QuickTime file. No frame is decoded.
using System;
using System.IO;
using System.Text;

namespace UnityStub
{
    /// <summary>Length, size, frame count and audio tracks of a video file.</summary>
    internal sealed class VideoFile
    {
        /// <summary>
        /// Reads an MP4 or QuickTime box tree without decoding any frame. ReadBoxes descends into
        /// moov, trak, mdia, minf and stbl, and for each track keeps the handler type, media
        /// timescale and duration, the integer part of the tkhd size and the stsz sample count.
        /// EndTrack runs after each trak: it counts sound tracks and copies the first video track's
        /// values, with its sample count as the frame count. Open gives null for a missing or
        /// unreadable file or zero frames.
        /// </summary>
        private string _handler;
        private long _timescale;
        private long _duration;
        private int _width;
        private int _height;
        private long _samples;

        public double Duration { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public long FrameCount { get; private set; }
        public int AudioTracks { get; private set; }
        public double FrameRate => Duration > 0 ? FrameCount / Duration : 0;

        /// <summary>The video at a path or file:// address, or null when it is missing, remote or has no video track.</summary>
        public static VideoFile Open(string url)
        {
            string path = Uri.TryCreate(url ?? "", UriKind.Absolute, out Uri uri) ? (uri.IsFile ? uri.LocalPath : null) : url;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            var video = new VideoFile();
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    video.ReadBoxes(stream, stream.Length);
                }
            }
            catch (IOException)
            {
                return null;
            }
            return video.FrameCount > 0 ? video : null;
        }

        private void ReadBoxes(Stream stream, long end)
        {
            while (stream.Position + 8 <= end)
            {
                long start = stream.Position;
                long size = Read(stream, 4);
                string type = ReadType(stream);
                size = size == 1 ? Read(stream, 8) : size == 0 ? end - start : size;
                if (size < 8 || start + size > end)
                {
                    return;
                }
                switch (type)
                {
                    case "moov":
                    case "mdia":
                    case "minf":
                    case "stbl":
                        ReadBoxes(stream, start + size);
                        break;
                    case "trak":
                        _handler = null;
                        ReadBoxes(stream, start + size);
                        EndTrack();
                        break;
                    case "tkhd":
                        stream.Position = start + size - 8;
                        _width = (int)(Read(stream, 4) >> 16);
                        _height = (int)(Read(stream, 4) >> 16);
                        break;
                    case "mdhd":
                        bool longTimes = stream.ReadByte() == 1;
                        stream.Position += longTimes ? 19 : 11;
                        _timescale = Read(stream, 4);
                        _duration = Read(stream, longTimes ? 8 : 4);
                        break;
                    case "hdlr":
                        stream.Position += 8;
                        _handler = ReadType(stream);
                        break;
                    case "stsz":
                        stream.Position += 8;
                        _samples = Read(stream, 4);
                        break;
                }
                stream.Position = start + size;
            }
        }

        private void EndTrack()
        {
            if (_handler == "soun")
            {
                AudioTracks++;
            }
            else if (_handler == "vide" && FrameCount == 0 && _timescale > 0)
            {
                Duration = (double)_duration / _timescale;
                FrameCount = _samples;
                Width = _width;
                Height = _height;
            }
        }

        private static long Read(Stream stream, int bytes)
        {
            long value = 0;
            for (int i = 0; i < bytes; i++)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }
                value = value << 8 | (uint)b;
            }
            return value;
        }

        private static string ReadType(Stream stream)
        {
            var bytes = new byte[4];
            stream.ReadExactly(bytes, 0, 4);
            return Encoding.ASCII.GetString(bytes);
        }
    }
}
