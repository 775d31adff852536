/*
 * Tests HidProductLookup, both the id lookup backed by a reader factory and the static ParseUsbIds
 * parser fed in-memory text. Together they pin the parse rules: one-tab product lines join the
 * vendor above, two-tab lines are skipped, the class-list header ends reading, a malformed line
 * stops parsing but keeps earlier entries, and a failing reader leaves lookups with ids only.
 */
using System;
using System.IO;
using System.Linq;
using Rentalor.Common;
using Rentalor.Devices.ProductLookup;
using Xunit;

namespace Rentalor.Tests
{
    public class HidProductLookupTests
    {
        [Fact]
        public void UsbIdsNameAVendorAndProduct()
        {
            var lookup = new HidProductLookup(new UsbIdsTextReaderFactory());

            var known = lookup.QueryProductInfo(0x046d, 0xc077);
            Assert.Equal("Logitech, Inc.", known.VendorName);
            Assert.Equal("Mouse", known.ProductName);

            // Unmatched ids still give a result that carries the ids, with both names null.
            var unknown = lookup.QueryProductInfo(0x1234, 0x5678);
            Assert.Equal((ushort)0x1234, unknown.VendorId);
            Assert.Equal((ushort)0x5678, unknown.ProductId);
            Assert.Null(unknown.VendorName);
            Assert.Null(unknown.ProductName);
        }

        [Fact]
        public void ProductLinesTakeTheVendorAboveAndInterfaceLinesAreSkipped()
        {
            // Id and name are split by two spaces; the two-tab "01  Interface" line adds no entry.
            var list = Parse("# comment\n1111  First\n\t0001  One\n\t\t01  Interface\n2222  Second\n\t0002  Two\n");

            Assert.Equal(new[] { "First/One", "Second/Two" }, list.Select(p => p.VendorName + "/" + p.ProductName));
            Assert.Equal((ushort)0x2222, list[1].VendorId);
            Assert.Equal((ushort)0x0002, list[1].ProductId);
        }

        [Fact]
        public void ReadingStopsAtTheClassListHeader()
        {
            // The "Two" product after the header is never read, so only product 1 remains.
            var list = Parse("1111  First\n\t0001  One\n# List of known device classes, subclasses and protocols\n2222  Second\n\t0002  Two\n");

            Assert.Equal(new ushort[] { 1 }, list.Select(p => p.ProductId));
        }

        [Fact]
        public void AMalformedLineEndsTheParseAndKeepsWhatWasRead()
        {
            // "0002 single space" has one space, so parsing ends there and 0003 is never reached.
            var list = Parse("1111  First\n\t0001  One\n\t0002 single space\n\t0003  Three\n");

            Assert.Equal(new ushort[] { 1 }, list.Select(p => p.ProductId));
        }

        [Fact]
        public void AReaderThatThrowsLeavesEveryLookupIdsOnly()
        {
            // Create throws IOException, and the lookup must still answer instead of failing.
            var lookup = new HidProductLookup(new ThrowingReaderFactory());

            var info = lookup.QueryProductInfo(0x046d, 0xc077);
            Assert.Null(info.VendorName);
            Assert.Null(info.ProductName);
            Assert.Equal((ushort)0xc077, info.ProductId);
        }

        private static System.Collections.Generic.List<HidProductInfo> Parse(string text)
        {
            // StringReader lets the parser run on inline text without any file.
            return HidProductLookup.ParseUsbIds(new StringReader(text));
        }

        private class ThrowingReaderFactory : ITextReaderFactory
        {
            public TextReader Create()
            {
                throw new IOException("usb.ids is missing");
            }
        }
    }
}
