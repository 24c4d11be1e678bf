/*
 * Checks that a recorded drill comment survives the trip into storage and back. A one-second
 * stereo WAV tone is written to the temporary folder and loaded as an AudioClip, encoded to MP3,
 * attached to a newly added scene through SceneRepository, and loaded again from the path the
 * repository reports. The checks compare channel count, sample rate and duration.
 */
using System;
using System.IO;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Models;
using TELTALIA.Utilities;
using UnityEngine;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// A drill's audio comment, stored as EditFileViewModel stores it and loaded back as the editor loads it.
    /// </summary>
    public class AudioCommentTests
    {
        [Fact]
        public void AudioCommentIsSavedAsMp3AndReadBackWithItsLength()
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                // The scene is added before the comment, so AddAudioComment below works on a
                // stored scene.
                var scenes = new SceneRepository(database.CreateSynchronizationService(), application, new SpielfeldModelSerializer());
                var scene = new Scene { Name = "Forecheck" };
                scenes.Add(scene);
                // Passing 44100 and 1 gives 44100 frames, so the source clip is one second long at
                // 44100 Hz on two channels.
                AudioClip recorded = AudioUtilities.LoadAudioClipFromFile(writeStereoTone(Path.Combine(application.TemporaryFolderPath, "take.wav"), 44100, 1));

                string mp3 = Path.Combine(application.TemporaryFolderPath, Path.GetRandomFileName() + ".mp3");
                Mp3Utility.SaveAudioClip(recorded, mp3);
                scenes.AddAudioComment(scene, mp3);
                // The clip is read from the path the repository reports rather than from mp3, so
                // the check covers where the comment was stored.
                AudioClip loaded = AudioUtilities.LoadAudioClipFromFile(scenes.GetAudioCommentPath(scene));

                Assert.Equal(2, loaded.channels);
                Assert.Equal(44100, loaded.frequency);
                // The encoder pads the start and the last frame, by less than 0.1 s.
                Assert.InRange((double)loaded.samples / loaded.frequency, 1.0, 1.1);
            }
        }

        /// <summary>
        /// A 16-bit PCM WAV file of a 440 Hz tone at half volume on both channels.
        /// </summary>
        private static string writeStereoTone(string path, int rate, int seconds)
        {
            int frames = rate * seconds;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray());
                // The RIFF size counts everything after this field: 36 bytes of header (WAVE tag,
                // the fmt chunk with its 8-byte head and 16-byte body, and the data chunk head)
                // plus the samples, each frame being 4 bytes.
                writer.Write(36 + frames * 4);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                // Format tag 1 is PCM; the next field is the channel count, 2.
                writer.Write((short)1);
                writer.Write((short)2);
                writer.Write(rate);
                // Byte rate is rate × 2 channels × 2 bytes, and the block align of 4 is one frame.
                writer.Write(rate * 4);
                writer.Write((short)4);
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(frames * 4);
                for (int i = 0; i < frames; i++)
                {
                    // 16000 is about half of the 16-bit maximum, and i / rate is the time in
                    // seconds, so the sine runs 440 cycles per second.
                    short sample = (short)(16000 * Math.Sin(2 * Math.PI * 440 * i / rate));
                    // The same sample goes to left then right, interleaved frame by frame.
                    writer.Write(sample);
                    writer.Write(sample);
                }
            }
            return path;
        }
    }
}
