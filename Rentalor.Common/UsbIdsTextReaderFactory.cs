using System;
using System.IO;

namespace Rentalor.Common
{
    /// <summary>
    /// Opens the USB id list, usb.ids, that ships in the program's own folder.
    /// </summary>
    public class UsbIdsTextReaderFactory : ITextReaderFactory
    {
        public TextReader Create()
        {
            return new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usb.ids"));
        }
    }
}
