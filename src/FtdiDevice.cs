/*
 * Holds what identifies one attached FTDI device: its serial number, plus the product name and the
 * vendor and product ids taken from the matched product. Fields start as empty strings and zero.
 * createStream ties a new FtdiStream to this device, and that stream later uses the serial number
 * to open the handle.
 */
using System;

namespace IXSALIA.Communication.FTDI
{
    public class FtdiDevice
    {
        private string serialNumber;
        private string productName;
        private UInt16 vendorId;
        private UInt16 productId;

        public FtdiDevice()
        {
            serialNumber = string.Empty;
            productName = string.Empty;
            vendorId = 0;
            productId = 0;
        }

        public string SerialNumber
        {
            get 
            {
                return serialNumber;
            }
            set 
            {
                serialNumber = value;
            }
        }

        public string ProductName
        {
            get
            {
                return productName;
            }
            set
            {
                productName = value;
            }
        }

        public UInt16 VendorId
        {
            get
            {
                return vendorId;
            }
            set
            {
                vendorId = value;
            }
        }

        public UInt16 ProductId
        {
            get
            {
                return productId;
            }
            set
            {
                productId = value;
            }
        }

        /// <summary>
        /// No handle is opened here; each call gives a separate stream with its own D2XX object,
        /// and the device is touched only once that stream's Open runs.
        /// </summary>
        public FtdiStream createStream(FtdiStreamOptions options)
        {
            return new FtdiStream(this, options);
        }
    }
}
