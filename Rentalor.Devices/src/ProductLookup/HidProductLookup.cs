using NLog;
using Rentalor.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Rentalor.Devices.ProductLookup
{
    public class HidProductLookup : IHidProductLookupService
    {

        private static ILogger Log = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// A parse failure leaves an empty list, so every lookup then falls back to an ids-only
        /// result.
        /// </summary>
        public HidProductLookup(ITextReaderFactory readerFactory)
        {
            try
            {
                UsbIds = ParseUsbIds(readerFactory.Create());
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Parsing USB Ids failed.");
                UsbIds = new List<HidProductInfo>();
            }
        }

        private List<HidProductInfo> UsbIds { get; set; }

        /// <summary>
        /// Tries to find HidInfo from the usb-ids database.
        /// </summary>
        /// <param name="vendorId">VendorId of a connected USB-device.</param>
        /// <param name="productId">ProductId of the USB-device.</param>
        /// <returns>HidInfo or in case not found by the given ids object with the given ids and without other info.</returns>
        public HidProductInfo QueryProductInfo(ushort vendorId, ushort productId)
        {
            HidProductInfo errInfo = new HidProductInfo();
            errInfo.VendorId = vendorId;
            errInfo.ProductId = productId;

            // A linear search that returns the first match; a duplicate entry further down is
            // never used.
            return UsbIds.Find(p => p.ProductId == productId && p.VendorId == vendorId) ?? errInfo;
        }


        public static List<HidProductInfo> ParseUsbIds(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            string lineString = "";
            string[] splitLineArray = null;
            string[] modifiedStringArray = new string[4];
            string firstChar = "";
            string secondChar = "";
            var infoList = new List<HidProductInfo>();

            //read each line
            while ((lineString = reader.ReadLine()) != null)
            {
                // The device class section follows the vendor list, so reading stops at its
                // header.
                if (lineString.Equals("# List of known device classes, subclasses and protocols") || lineString.Equals("# List of known device classes, subclasses and programming interfaces"))
                {
                    break;
                }

                try
                {
                    // Skips blank and very short lines before Substring(1, 1) could throw.
                    if (lineString.Length <= 3)
                    {
                        continue;
                    }
                    //Split line at two whitespace characters, store to string of array
                    splitLineArray = Regex.Split(lineString, @"\s\s");

                    //read first char of string
                    /*
                     This is how the format goes.
                     Lines starting with # are comments.
                     Lines starting with one tab hold a product id and product name.
                     Lines starting with two tabs are skipped.
                     Other lines hold a vendor id and vendor name.
                     */
                    firstChar = lineString.Substring(0, 1);
                    if (firstChar != "#")
                    {
                        if (firstChar == "\t")
                        {
                            //read second char of string
                            secondChar = lineString.Substring(1, 1);

                            //read product id and product name
                            if (secondChar != "\t")
                            {
                                //Trim() remove space
                                //modified Array element 2, 3
                                modifiedStringArray[2] = splitLineArray[0].Trim();
                                // Throws when the line has no double-space separator; the catch
                                // below then ends parsing and keeps the entries read so far.
                                modifiedStringArray[3] = splitLineArray[1].Trim();

                                //Convert to object
                                var info = new HidProductInfo
                                {
                                    VendorId = ushort.Parse(modifiedStringArray[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                                    ProductId = ushort.Parse(modifiedStringArray[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                                    VendorName = modifiedStringArray[1],
                                    ProductName = modifiedStringArray[3],
                                };
                                infoList.Add(info);
                            }
                        }
                        else
                        {
                            //modified Array element 0, 1
                            Array.Clear(modifiedStringArray, 0, modifiedStringArray.Length);
                            modifiedStringArray[0] = splitLineArray[0].Trim();
                            modifiedStringArray[1] = splitLineArray[1].Trim();
                        }
                    }
                }
                catch
                {
                    // Any malformed line stops the whole parse instead of skipping just that line.
                    break;
                }

            }
            // The reader is closed only on normal exit; an exception thrown from ReadLine leaves
            // it open.
            reader.Close();


            return infoList;
        }
    }
}
