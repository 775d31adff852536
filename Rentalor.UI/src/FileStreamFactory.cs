using System.IO;

namespace Rentalor.UI
{
    /// <summary>
    /// Opens the file for reading and writing, creating it when it is missing; it is not truncated.
    /// </summary>
    public class FileStreamFactory : IFileStreamFactory
    {
        public Stream CreateFileStream(string path)
        {
            return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        }
    }
}
