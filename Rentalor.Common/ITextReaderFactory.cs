using System.IO;

namespace Rentalor.Common
{
    /// <summary>
    /// Opens a text source afresh for each reader that is asked for.
    /// </summary>
    public interface ITextReaderFactory
    {
        TextReader Create();
    }
}
