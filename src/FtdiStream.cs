/*
 * Drives one FTDI device through the D2XX driver as a byte stream. Open looks the device up by its
 * serial number, then applies the baud rate, the data format, no flow control and the stored
 * timeout in turn. Each step hands its status to CheckError, which throws on anything but FT_OK.
 * Reads return however many bytes came before the timeout, while a single-byte read and every
 * write turn a shortfall into a TimeoutException.
 */
using System;
using FTD2XX_NET;

namespace IXSALIA.Communication.FTDI
{
    /// <summary>
    /// Wraps one D2XX handle. Every call checks status except the Timeout setter, which may run
    /// before Open(), and Close.
    /// </summary>
    public class FtdiStream
    {
        const UInt16 FlowControl = FTD2XX_NET.FTDI.FT_FLOW_CONTROL.FT_FLOW_NONE;
        const byte Xon = 0;
        const byte Xoff = 0;
        /// <summary>
        /// In milliseconds, used for both reads and writes until Timeout is set.
        /// </summary>
        const int DefaultTimeout = 1000;

        private FTD2XX_NET.FTDI ftdi;
        private FtdiDevice device;
        private FtdiStreamOptions options;
        private int timeout;

        public FtdiStream(FtdiDevice device, FtdiStreamOptions options)
        {
            ftdi = new FTD2XX_NET.FTDI();
            this.device = device;
            this.options = options;

            timeout = DefaultTimeout;
        }

        public int Timeout 
        {
            get 
            {
                return timeout;
            }
            set 
            {
                timeout = value;
                // A negative value wraps when cast, so -1 becomes a timeout of 4294967295 ms.
                ftdi.SetTimeouts((uint) value, (uint) value);
            }
        }

        public FtdiStreamOptions Options
        {
            get
            {
                return options;
            }
        }

        public FtdiDevice Device
        {
            get
            {
                return device;
            }
        }

        public bool IsOpen
        {
            get
            {
                return ftdi.IsOpen;
            }
        }

        public void Open()
        {
            // The handle must be open before any setting can be applied; if a later step throws,
            // the handle stays open with only the earlier settings in place.
            CheckError(ftdi.OpenBySerialNumber(device.SerialNumber));
            CheckError(ftdi.SetBaudRate(options.BaudRate));
            CheckError(ftdi.SetDataCharacteristics(options.DataBits, options.StopBits, options.Parity));
            CheckError(ftdi.SetFlowControl(FlowControl, Xon, Xoff));
            CheckError(ftdi.SetTimeouts((uint) timeout, (uint) timeout));
        }

        public void SetBitMode(byte mask, byte bitMode)
        {
            CheckError(ftdi.SetBitMode(mask, bitMode));
        }

        public void SetBaudRate(uint baudRate)
        {
            CheckError(ftdi.SetBaudRate(baudRate));
        }

        /// <summary>
        /// Reports how many received bytes wait in the driver's queue, so a caller can pass that
        /// count to Read and get them without waiting for the timeout.
        /// </summary>
        public uint GetRxBytesAvailable()
        {
            uint numBytesAvailable = 0;
            CheckError(ftdi.GetRxBytesAvailable(ref numBytesAvailable));
            return numBytesAvailable;
        }

        public void Close()
        {
            ftdi.Close();
        }

        /// <summary>
        /// The single-byte form relies on Read(int) and throws a TimeoutException when no byte came.
        /// </summary>
        public byte Read()
        {
            byte[] data = Read(1);
            if (data.Length == 0)
            {
                throw new TimeoutException("ftdi read timed out");
            }
            return data[0];
        }

        public byte[] Read(int length)
        {
            // On a timeout the array is cut to the bytes that actually arrived.
            byte[] data = new byte[length];
            uint nBytesRead = 0;
            CheckError(ftdi.Read(data, (uint)length, ref nBytesRead));
            // Example: Read(8) returns a 3-byte array when 3 bytes arrive before the timeout, and
            // an empty array when none arrive; a negative length already throws when the array is
            // created.
            Array.Resize(ref data, (int) nBytesRead);
            return data;
        }

        public byte[] Read(uint length)
        {
            byte[] data = new byte[length];
            uint nBytesRead = 0;
            CheckError(ftdi.Read(data, length, ref nBytesRead));
            Array.Resize(ref data, (int) nBytesRead);
            return data;
        }

        public void Write(byte data)
        {
            byte[] buffer = new byte[1];
            buffer[0] = data;
            // Goes through the array form so that a single byte gets the same timeout check.
            Write(buffer);
        }

        public void Write(byte[] data)
        {
            uint nBytesWritten = 0;
            // A write that times out before all of data went out throws, as no byte may be lost.
            CheckError(ftdi.Write(data, data.Length, ref nBytesWritten));
            if (nBytesWritten != data.Length)
            {
                throw new TimeoutException("ftdi write timed out");
            }
        }

        public void Flush()
        {
            // Discards what waits in both the receive and transmit queues rather than sending it.
            CheckError(ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX));
        }

        private void CheckError(FTD2XX_NET.FTDI.FT_STATUS status)
        {
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                // Throws a plain Exception whose message names the status, for example "ftdi
                // error: FT_DEVICE_NOT_FOUND".
                throw new Exception(string.Format("ftdi error: {0}", status));
            }
        }
    }
}
