using System.IO;

namespace Rentalor.UI
{
    /// <summary>
    /// Opens the files that the stores read and write.
    /// </summary>
    public interface IFileStreamFactory
    {
        Stream CreateFileStream(string path);
    }
}
