/*
 * Activates, checks and deactivates this installation against a licensing web service and a local
 * license store. A successful activation stores a ProductLicense whose Signature is the
 * server-signed machine id. IsLocallyActivated later verifies that signature with an RSA public
 * key against a freshly generated machine id. Trial status is fetched separately, an offline
 * request string is built without any network call, and deactivation notifies the server before
 * deleting the local license.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Rentalor.Common;
using RestSharp;
using RestSharp.Serializers;
using RestSharp.Serialization.Json;

namespace Rentalor.UI.Activation
{
    public class RestActivationService : IActivationService
    {
        /// <summary>
        /// The REST client is created once here and reused for every request. The verification key
        /// starts as the built-in key and can be replaced through the property.
        /// </summary>
        public RestActivationService(IRestClientFactory restClientFactory, IMachineIdGenerator machineIdGenerator, ILicenseStore licenseStore)
        {
            this.RestClient = restClientFactory.Create();
            this.IdGenerator = machineIdGenerator;
            this.LicenseStore = licenseStore;
            this.SignatureVerificationPublicKey = DefaultPublicKey;
        }

        public IRestClient RestClient { get; set; }

        public IMachineIdGenerator IdGenerator { get; set; }

        public ILicenseStore LicenseStore { get; set; }

        public string SignatureVerificationPublicKey { get; set; }

        private static string DefaultPublicKey = "<RSAKeyValue>" +
                                               "<Modulus>" +
                                               "tfqreK6v5DbRjbCuHURO4KoFuLZITQMg55GsWMqq8bx6ltgHXC0tBviGwyb7HcG7Vshtgp+jjHLPQcbemCro3kQMlfn9iA7bzpBqBqK82b2d/aoOGWg24L0xGwqOwDNjMESpdHQncWAiOBAJveAOl6jltEBQwPAK9ZTjOh7Bj8k=" +
                                               "</Modulus>" +
                                               "<Exponent>AQAB</Exponent>" +
                                               "</RSAKeyValue>";

        public Task<ActivationResult> TryActivateAsync(string productKey, CancellationToken cancellationToken)
        {
            // The work runs inside Task.Run, so the argument exceptions below surface through the
            // returned task rather than at call time.
            return Task.Run(async () =>
            {
                var machineId = this.IdGenerator.Generate();
                var result = new ActivationResult();

                //Check if the product key or machine id exist or not
                if (string.IsNullOrEmpty(productKey) || string.IsNullOrEmpty(machineId))
                {
                    throw new ArgumentNullException();
                }

                //Check if productKey is valid or not
                if (productKey.Length != 29)
                {
                    throw new ArgumentException("The product key does not have the correct length");
                }

                //Testing if the product key matches the format  which is 5x5.
                if (!Regex.IsMatch(productKey, "(.{5})-(.{5})-(.{5})-(.{5})-(.{5})"))
                {
                    // Reached only when the unanchored pattern finds no match. Because the length
                    // is already 29, which is exactly five groups of five plus four dashes, any
                    // match spans the whole key.
                    throw new ArgumentException("The product key does not match the format: XXXXX-XXXXX-XXXXX-XXXXX-XXXXX");
                }

                // Both values become path segments of the POST URL, and no body is added.
                var request = new RestRequest("licenses/{key}/activations/{machineId}", Method.POST);
                request.AddUrlSegment("key", productKey);
                request.AddUrlSegment("machineId", machineId);

                var restResult = await this.RestClient.ExecuteTaskAsync<ActivationResult>(request, cancellationToken);

                //verifing if the result is empty or not
                if (restResult.Data == null)
                {
                    // A null Data covers both a missing response and one that could not be
                    // deserialized into ActivationResult.
                    result.Succeeded = false;
                    result.Error = "An internal server error occurred (empty response). Please try again later.";
                    result.SignedMachineId = null;
                    return result;
                }

                result = restResult.Data;

                //Storing Product License once the product key is successful
                if (result.Succeeded)
                {
                    // Only the last five characters of the key are kept. For example,
                    // ABCDE-FGHIJ-KLMNO-PQRST-UVWXY is stored as XXXXX-XXXXX-XXXXX-XXXXX-UVWXY.
                    var b = new StringBuilder();
                    b.Append("XXXXX-XXXXX-XXXXX-XXXXX-");
                    b.Append(productKey.Substring(productKey.Length - 5));

                    var license = new ProductLicense
                    {
                        ActivationTime = DateTime.UtcNow,
                        MachineId = machineId,
                        Signature = result.SignedMachineId,
                        ObfuscatedProductKey = b.ToString()
                    };

                    // The store swallows write errors, so a successful result is still returned
                    // even if the license was not saved.
                    this.LicenseStore.Put(license);
                }

                return result;
            });
        }

        public bool IsLocallyActivated()
        {
            // A stored license with an empty Signature makes IsValidSignature throw, so this can
            // raise ArgumentNullException instead of returning false.
            var license = this.LicenseStore.Retrieve();
            if (license == null)
            {
                return false;
            }

            return this.IsValidSignature(license.Signature);
        }

        public bool IsValidSignature(string signature)
        {
            if (string.IsNullOrEmpty(signature))
            {
                throw new ArgumentNullException("signature");
            }

            var result = false;
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(this.SignatureVerificationPublicKey);
                try
                {
                    // The current machine id must be Base64 text. The stored license's MachineId
                    // is not consulted, so the signature only verifies on a machine that still
                    // generates the id that was signed.
                    var machineId = Convert.FromBase64String(this.IdGenerator.Generate());
                    var signaturebytes = Convert.FromBase64String(signature);
                    // Checks an RSA PKCS#1 signature over the SHA-256 hash of the machine id
                    // bytes.
                    result = rsa.VerifyData(machineId, CryptoConfig.MapNameToOID("SHA256"), signaturebytes);
                }
                finally
                {
                    // Clearing PersistKeyInCsp keeps the imported key from remaining in the key
                    // container once the provider is disposed.
                    rsa.PersistKeyInCsp = false; //remove key
                }
            }
            return result;
        }

        public string GenerateOfflineActivationRequestString()
        {
            var request = new OfflineActivationRequest
            {
                MachineName = System.Environment.MachineName,
                MachineId = this.IdGenerator.Generate()
            };

            // Whole seconds since the Unix epoch in UTC, floored and written in invariant culture.
            // For example, 1000.7 seconds becomes "1000".
            var t = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            request.Timestamp = Math.Floor(t.TotalSeconds).ToString(CultureInfo.InvariantCulture);

            using (var sha256 = new SHA256CryptoServiceProvider())
            {
                // The hash covers name, id and timestamp joined in that order with no separator,
                // so a checker must concatenate them the same way.
                var buffer = Encoding.UTF8.GetBytes(request.MachineName + request.MachineId + request.Timestamp);
                var verification = sha256.ComputeHash(buffer);
                request.Verification = Convert.ToBase64String(verification);
            }

            return new JsonSerializer().Serialize(request);
        }

        public async Task<TrialStatus> GetOnlineStatusAsync(CancellationToken cancellationToken)
        {
            var machineId = this.IdGenerator.Generate();
            var result = new TrialStatus();

            var request = new RestRequest("trials/{machineId}/", Method.GET);
            request.AddUrlSegment("machineId", machineId);

            var trialResult = await this.RestClient.ExecuteGetTaskAsync<TrialStatus>(request, cancellationToken);

            if (trialResult.Data == null)
            {
                // With no usable response, the fallback reports not activated and not expired,
                // sets the expiry to the current UTC time and puts the message in Error.
                result.Error = "An internal server error occurred (empty response). Please try again later.";
                result.IsActivated = false;
                result.IsExpired = false;
                result.TrialExpiryDate = DateTime.UtcNow;
            }
            else
            {
                result = trialResult.Data;
            }

            return result;
        }

        public void DeactivateInstallation()
        {
            // Nothing happens, not even the server call, unless a valid local license is found.
            if (this.IsLocallyActivated())
            {
                var machineId = this.IdGenerator.Generate();
                var request = new RestRequest("licenses/activations/{machineId}", Method.DELETE);
                request.AddUrlSegment("machineId", machineId);
                // The DELETE runs synchronously and its response is not checked, so the local
                // license is destroyed whether or not the server accepted it.
                this.RestClient.Execute(request);

                this.LicenseStore.Destroy();
            }
        }
    }
}
