/*
 * Keeps one ProductLicense as JSON in a per-user file and reads it back. Put creates the folder if
 * needed and writes the serialized license through the injected stream factory. Retrieve turns a
 * missing, empty or unreadable file into null. Destroy deletes the file and then its folder.
 */
using System;
using System.IO;
using RestSharp;

namespace Rentalor.UI.Activation
{
    public class LocalAppDataFileLicenseStore : ILicenseStore
    {
        public LocalAppDataFileLicenseStore(IFileStreamFactory fileStreamFactory)
        {
            // The file lives in a "Rentalor" folder under the user's local application data.
            this.FilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Rentalor",
                "ProductLicense.json");

            this.FileStreamFactory = fileStreamFactory;
        }

        public IFileStreamFactory FileStreamFactory { get; set; }

        public string FilePath { get; set; }

        public void Destroy()
        {
            // The file goes first because Directory.Delete without the recursive flag only removes
            // an empty folder.
            File.Delete(this.FilePath);
            Directory.Delete(Path.GetDirectoryName(this.FilePath));
        }

        public ProductLicense Retrieve()
        {
            if (!File.Exists(this.FilePath))
            {
                return null;
            }

            // Any exception from opening, reading or deserializing is swallowed below, so callers
            // get the same null as for an absent file.
            try
            {
                using (var stream = new StreamReader(this.FileStreamFactory.CreateFileStream(this.FilePath)))
                {
                    var content = stream.ReadToEnd();

                    if (string.IsNullOrEmpty(content))
                    {
                        return null;
                    }

                    return SimpleJson.DeserializeObject<ProductLicense>(content);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        public void Put(ProductLicense license)
        {
            var path = Path.GetDirectoryName(this.FilePath);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            try
            {
                // Exceptions from the write are caught, so Put returns normally even when nothing
                // was saved.
                using (var stream = new StreamWriter(this.FileStreamFactory.CreateFileStream(this.FilePath)))
                {
                    var content = SimpleJson.SerializeObject(license);
                    stream.Write(content);
                    stream.Flush();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
