using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// The tests share one player loop (its frames, the schedulers and the scene's objects), so no two
// collections run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELTALIA.Tests
{
    /// <summary>
    /// The backend stand-in (stubs/Server, built with the tests) run as a child process on a free
    /// loopback port, with a new database and a seed that makes PortalAdmin an ADMIN of organisation 2,
    /// gives ContentManager the permission CONTENT_MANAGEMENT and puts a priced and a free package in the drill store;
    /// the drill store has a global sponsor image at location 1 and organisation 2 one at location 3 (each file's
    /// bytes are its name).
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public const string PortalAdmin = "admin@portal.test";
        public const int Organisation = 2;
        public const string ContentManager = "content@manager.test";
        public const string GlobalSponsorImage = "global.png";
        public const string ClubSponsorImage = "club.png";

        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private readonly Process _process;

        public string Url { get; }

        public ServerFixture()
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "stubs", "Server", "Server.csproj")))
            {
                root = root.Parent ?? throw new FileNotFoundException("stubs/Server not found above " + AppContext.BaseDirectory);
            }
            var server = new DirectoryInfo(Path.Combine(root.FullName, "stubs", "Server", "bin")).GetFiles("Server.dll", SearchOption.AllDirectories)
                .Where(x => x.Directory.Name == "net10.0").OrderByDescending(x => x.LastWriteTimeUtc).First();

            var seed = Path.Combine(_folder, "seed.json");
            File.WriteAllText(seed, "{\"organisations\":[{\"uid\":" + Organisation + ",\"name\":\"Club\",\"members\":[{\"email\":\"" + PortalAdmin + "\",\"memberType\":\"ADMIN\"}],"
                + "\"sponsorImages\":[{\"location\":\"3\",\"name\":\"" + ClubSponsorImage + "\",\"updated\":1}]},"
                + "{\"uid\":1,\"name\":\"Drill store\",\"articles\":[{\"uid\":1001,\"name\":\"Breakouts\",\"price\":4.99},{\"uid\":1002,\"name\":\"Warm-ups\"}],"
                + "\"sponsorImages\":[{\"location\":\"1\",\"name\":\"" + GlobalSponsorImage + "\",\"updated\":1}]}],"
                + "\"permissions\":{\"" + ContentManager + "\":\"CONTENT_MANAGEMENT\"},"
                + "\"configuration\":{\"CoachVersionPrice\":\"49\",\"CoachLimitedConfiguration:MaxNumberOfShares\":\"5\",\"Unknown:Key\":\"1\"}}");
            foreach (var (organisation, image) in new[] { (1, GlobalSponsorImage), (Organisation, ClubSponsorImage) })
            {
                File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(_folder, "images", "organisations_" + organisation)).FullName, image), Encoding.UTF8.GetBytes(image));
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var argument in new[] { server.FullName, "--port", port.ToString(), "--db", Path.Combine(_folder, "server.db"), "--seed", seed })
            {
                start.ArgumentList.Add(argument);
            }
            _process = Process.Start(start);
            _process.OutputDataReceived += (sender, e) => { };
            _process.ErrorDataReceived += (sender, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            Url = "http://127.0.0.1:" + port;

            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
            {
                for (var deadline = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(100))
                {
                    try
                    {
                        client.GetAsync(Url + "/app/articles/shop").Result.EnsureSuccessStatusCode();
                        break;
                    }
                    catch (Exception) when (!_process.HasExited && DateTime.UtcNow < deadline)
                    {
                    }
                }
            }
        }

        public void Dispose()
        {
            _process.Kill(true);
            _process.WaitForExit();
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// Tests that share process state (TELTALIA_DATA_PATH, the main-thread queue) run one at a time; those
    /// that talk to the server get it from here.
    /// </summary>
    [CollectionDefinition("TELTALIA_DATA_PATH")]
    public class ProcessStateCollection : ICollectionFixture<ServerFixture>
    {
    }
}
