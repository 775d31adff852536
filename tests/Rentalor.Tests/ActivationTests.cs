/*
 * Tests RestActivationService against the licence server that Rentalor.Stubs.LicenseServer.Program
 * starts on a loopback port, with the licence file kept in a temporary folder of its own. xUnit
 * builds a new instance for each test, so every test gets its own server, folder, store and
 * service. Dispose closes the server and deletes the folder. The store is shared with the service,
 * so tests can check through Store what an activation left on disk. Tests that need no answer
 * point a second service at a port nothing listens on, or at a bare TcpListener that shows whether
 * any connection was made.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Rentalor.Common;
using Rentalor.UI;
using Rentalor.UI.Activation;
using RestSharp;
using Xunit;

namespace Rentalor.Tests
{
    /// <summary>
    /// RestActivationService as the start joins it, against the licence server stand-in, with the
    /// licence file in a folder of its own.
    /// </summary>
    public class ActivationTests : IDisposable
    {
        /// <summary>
        /// The exact text expected when no server answers; both activation and the online status
        /// are expected to give it.
        /// </summary>
        private const string EmptyResponse = "An internal server error occurred (empty response). Please try again later.";
        /// <summary>
        /// A fresh GUID-named path that is not created here; tests that write the file themselves
        /// create the folder first, while Store.Put is expected to manage without that.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly HttpListener server;
        /// <summary>
        /// Field initialisers run before the constructor body, so this port is known by the time
        /// the server is started there.
        /// </summary>
        private readonly int port = FreePort();

        public ActivationTests()
        {
            // The listener returned here is the one Dispose closes.
            server = Rentalor.Stubs.LicenseServer.Program.Start(port);
            Store = new LocalAppDataFileLicenseStore(new FileStreamFactory()) { FilePath = Path.Combine(folder, "ProductLicense.json") };
            Service = Create(port);
        }

        private LocalAppDataFileLicenseStore Store { get; }

        private RestActivationService Service { get; }

        public void Dispose()
        {
            server.Close();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AWellFormedKeyIsRefusedWithTheServersErrorAndNothingIsStored()
        {
            // The key has the right shape, so the call is expected to come back refused rather
            // than faulting, with an error that begins with the key itself.
            var result = Service.TryActivateAsync("ABCDE-FGHIJ-KLMNO-PQRST-UVWXY", CancellationToken.None).Result;

            Assert.False(result.Succeeded);
            Assert.StartsWith("The product key ABCDE-FGHIJ-KLMNO-PQRST-UVWXY was not activated", result.Error);
            Assert.False(File.Exists(Store.FilePath));
            Assert.False(Service.IsLocallyActivated());
        }

        [Fact]
        public void MalformedKeysFaultTheTask()
        {
            // Keys of the wrong length are expected to give ArgumentException and an empty key
            // ArgumentNullException; Assert.IsType matches the exact type, so a derived
            // ArgumentNullException would not pass the first two checks.
            Assert.IsType<ArgumentException>(Fault("ABCDE-FGHIJ"));
            Assert.IsType<ArgumentException>(Fault("ABCDEFGHIJKLMNOPQRSTUVWXYZ012"));
            Assert.IsType<ArgumentNullException>(Fault(""));
        }

        [Fact]
        public void NoServerGivesTheEmptyResponseError()
        {
            // FreePort returns a port it has just released, so nothing answers there and every
            // request fails to connect.
            var service = Create(FreePort());

            var result = service.TryActivateAsync("ABCDE-FGHIJ-KLMNO-PQRST-UVWXY", CancellationToken.None).Result;
            Assert.False(result.Succeeded);
            Assert.Equal(EmptyResponse, result.Error);

            var status = service.GetOnlineStatusAsync(CancellationToken.None).Result;
            Assert.Equal(EmptyResponse, status.Error);
            // A failed status call is expected to report neither activation nor expiry.
            Assert.False(status.IsActivated || status.IsExpired);
        }

        [Fact]
        public void NoOrAnEmptyOrAnUnverifiedLicenceIsNotActivated()
        {
            Assert.False(Service.IsLocallyActivated());

            Directory.CreateDirectory(folder);
            File.WriteAllText(Store.FilePath, "");
            Assert.False(Service.IsLocallyActivated());

            File.Delete(Store.FilePath);
            // A fixed seed gives the same 128 bytes each run: a well-formed Base64 signature that
            // is not expected to verify.
            var forged = new byte[128];
            new Random(7).NextBytes(forged);
            // The machine id is this machine's, so only the signature can make the check fail.
            Store.Put(new ProductLicense { MachineId = new MachineIdGenerator().Generate(), Signature = Convert.ToBase64String(forged), ObfuscatedProductKey = "XXXXX-XXXXX-XXXXX-XXXXX-UVWXY" });
            Assert.False(Service.IsLocallyActivated());
        }

        [Fact]
        public void TheLicenceStoreKeepsReadsBackAndDestroysALicence()
        {
            var time = new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc);
            Store.Put(new ProductLicense { MachineId = "id", Signature = "c2ln", ActivationTime = time, ObfuscatedProductKey = "XXXXX-XXXXX-XXXXX-XXXXX-UVWXY" });

            var read = Store.Retrieve();
            Assert.Equal("id", read.MachineId);
            Assert.Equal("c2ln", read.Signature);
            // ToUniversalTime lets a value read back as local time still compare equal to the UTC
            // original.
            Assert.Equal(time, read.ActivationTime.ToUniversalTime());
            Assert.Equal("XXXXX-XXXXX-XXXXX-XXXXX-UVWXY", read.ObfuscatedProductKey);

            Store.Destroy();
            Assert.Null(Store.Retrieve());
            // Destroy is expected to remove the whole folder, not just the file.
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void TheOfflineRequestCarriesItsFieldsAndTheirHash()
        {
            var request = SimpleJson.DeserializeObject<OfflineActivationRequest>(Service.GenerateOfflineActivationRequestString());

            Assert.Equal(Environment.MachineName, request.MachineName);
            Assert.Equal(new MachineIdGenerator().Generate(), request.MachineId);
            // Timestamp is Unix seconds as text and must fall within the last minute.
            Assert.InRange(long.Parse(request.Timestamp), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            using (var sha256 = SHA256.Create())
            {
                // The verification is the Base64 SHA-256 of the UTF-8 bytes of machine name,
                // machine id and timestamp joined with no separator; for example "PC", "id" and
                // "123" are hashed as "PCid123".
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(request.MachineName + request.MachineId + request.Timestamp));
                Assert.Equal(Convert.ToBase64String(hash), request.Verification);
            }
        }

        [Fact]
        public void TheTrialStatusIsTheServers()
        {
            // The server's answer for this machine is expected to be an expired trial with no
            // error.
            var status = Service.GetOnlineStatusAsync(CancellationToken.None).Result;

            Assert.True(status.IsExpired);
            Assert.False(status.IsActivated);
            Assert.Null(status.Error);
            Assert.True(status.TrialExpiryDate < DateTime.UtcNow);
        }

        [Fact]
        public void DeactivatingAnInstallationThatIsNotActivatedCallsNothing()
        {
            // Port 0 lets the OS pick a port; the listener stays open so any connection attempt
            // from the service would queue on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var service = Create(((IPEndPoint)listener.LocalEndpoint).Port);

                service.DeactivateInstallation();

                // Pending is true only once a connection waits to be accepted, so a false after
                // 200 ms shows the service made no call.
                Thread.Sleep(200);
                Assert.False(listener.Pending());
                Assert.False(service.IsLocallyActivated());
            }
            finally
            {
                listener.Stop();
            }
        }

        private RestActivationService Create(int serverPort)
        {
            return new RestActivationService(new RestClientFactory($"http://127.0.0.1:{serverPort}/"), new MachineIdGenerator(), Store);
        }

        private Exception Fault(string key)
        {
            // The call sits outside Assert.Throws, so a key check that threw at once instead of
            // faulting the task would fail the test.
            var task = Service.TryActivateAsync(key, CancellationToken.None);
            // Wait wraps the task's fault in an AggregateException; its InnerException is the
            // fault itself.
            return Assert.Throws<AggregateException>(() => task.Wait()).InnerException;
        }

        private static int FreePort()
        {
            // Binding port 0 makes the OS choose a free port; stopping the listener releases it
            // for the caller.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
