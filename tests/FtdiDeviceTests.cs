/*
 * Checks device discovery, hex id binding and the byte stream against the FTDI class, which reads
 * its units from FTD2XX_DEVICES and echoes back what is written to an open unit. xUnit builds a
 * new instance per test, so the constructor sets that variable before each test. The tests expect
 * GetDevices to keep only units of the two listed products. The stream test walks one stream from
 * Open through writes, partial and timed-out reads, Flush and Close. The last test expects a plain
 * Exception carrying the driver status when the unit was never opened or is not attached.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace IXSALIA.Communication.FTDI.Tests
{
    public class FtdiDeviceTests
    {
        // One value for every test, since they may run in parallel. The third unit is of a
        // product that the tests do not ask for.
        const string Devices = "FT000001:0403:6001,FT000002:0403:6015,FT000003:1234:5678";

        static readonly FtdiProduct[] Products = new FtdiProduct[]
        {
            new FtdiProduct("FT232R", 0x0403, 0x6001),
            new FtdiProduct("FT230X", 0x0403, 0x6015)
        };

        public FtdiDeviceTests()
        {
            Environment.SetEnvironmentVariable("FTD2XX_DEVICES", Devices);
        }

        [Fact]
        public void GetDevicesReturnsTheAttachedUnitsOfTheKnownProducts()
        {
            List<FtdiDevice> devices = FtdiDeviceFinder.GetDevices(Products);

            // Two, not three: the 1234:5678 unit matches neither product.
            Assert.Equal(2, devices.Count);
            Assert.Equal("FT000001", devices[0].SerialNumber);
            Assert.Equal("FT232R", devices[0].ProductName);
            Assert.Equal(0x0403, devices[0].VendorId);
            Assert.Equal(0x6001, devices[0].ProductId);
            Assert.Equal("FT000002", devices[1].SerialNumber);
            Assert.Equal("FT230X", devices[1].ProductName);
            Assert.Equal(0x6015, devices[1].ProductId);
        }

        [Fact]
        public void ProductIdsBindAsHexStrings()
        {
            FtdiProduct product = new FtdiProduct();
            product.VendorId = "403";
            product.ProductId = "6001";

            // The vendor id goes to the high 16 bits and the product id to the low 16 bits: 0x0403
            // << 16 | 0x6001 = 0x04036001.
            Assert.Equal(0x04036001u, product.GetId());
            Assert.Equal("403", product.VendorId);
            Assert.Throws<FormatException>(() => product.VendorId = "0x0403");
        }

        [Fact]
        public void StreamReadsBackWhatItWrites()
        {
            FtdiStream stream = FtdiDeviceFinder.GetDevices(Products)[0].createStream(new FtdiStreamOptions());
            stream.Open();
            Assert.True(stream.IsOpen);

            stream.Write(new byte[] { 1, 2, 3 });
            stream.Write((byte) 4);
            Assert.Equal(4u, stream.GetRxBytesAvailable());
            Assert.Equal(new byte[] { 1, 2 }, stream.Read(2));
            Assert.Equal(new byte[] { 3 }, stream.Read(1u));
            Assert.Equal(4, stream.Read());

            stream.Write(new byte[] { 5, 6 });
            // Flush is expected to drop the two bytes still waiting on the receive side.
            stream.Flush();
            Assert.Equal(0u, stream.GetRxBytesAvailable());

            // A read that times out short hands back only the bytes that came.
            stream.Write((byte) 7);
            Assert.Equal(new byte[] { 7 }, stream.Read(3));
            Assert.Empty(stream.Read(2u));
            // With nothing waiting, the single-byte Read throws TimeoutException instead of
            // returning an empty result.
            Assert.Throws<TimeoutException>(() => stream.Read());

            stream.Close();
            Assert.False(stream.IsOpen);
        }

        [Fact]
        public void StreamThrowsWhenTheUnitIsNotOpen()
        {
            FtdiStream neverOpened = FtdiDeviceFinder.GetDevices(Products)[0].createStream(new FtdiStreamOptions());
            Exception error = Assert.Throws<Exception>(() => neverOpened.Read(1));
            Assert.Contains("ftdi error", error.Message);
            Assert.Throws<Exception>(() => neverOpened.GetRxBytesAvailable());

            FtdiDevice missing = new FtdiDevice();
            missing.SerialNumber = "NOTATTACHED";
            FtdiStream stream = missing.createStream(new FtdiStreamOptions());
            // The serial is not in FTD2XX_DEVICES, so opening by serial fails with the not-found
            // status.
            error = Assert.Throws<Exception>(() => stream.Open());
            Assert.Contains("DEVICE_NOT_FOUND", error.Message);
            error = Assert.Throws<Exception>(() => stream.Write(new byte[] { 1 }));
            Assert.Contains("ftdi error", error.Message);
        }
    }
}
