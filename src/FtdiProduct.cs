/*
 * Describes a product to look for by name, vendor id and product id. The ids are stored as
 * numbers, but the string properties read and write them as hexadecimal text. GetVendorId,
 * GetProductId and GetId give the raw values used for matching.
 */
using System;
using System.Globalization;

namespace IXSALIA.Communication.FTDI
{
    public class FtdiProduct
    {
        private string productName;
        private UInt16 vendorId;
        private UInt16 productId;

        public FtdiProduct()
        {
            productName = string.Empty;
            vendorId = 0;
            productId = 0;

        }

        public FtdiProduct(string productName, UInt16 vendorId, UInt16 productId)
        {
            this.productName = productName;
            this.vendorId = vendorId;
            this.productId = productId;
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

        public string VendorId
        {
            get
            {
                return string.Format("{0:X}", vendorId);
            }
            set
            {
                // Parses hex digits without a 0x prefix; text that is not hex throws
                // FormatException, and a value above FFFF throws OverflowException.
                vendorId = UInt16.Parse(value, NumberStyles.HexNumber); 
            }
        }

        public string ProductId
        {
            get
            {
                return string.Format("{0:X}", productId);
            }
            set
            {
                productId = UInt16.Parse(value, NumberStyles.HexNumber);
            }
        }

        public UInt16 GetVendorId()
        {
            return vendorId;
        }

        public UInt16 GetProductId()
        {
            return productId;
        }

        public UInt32 GetId()
        {
            // The vendor id goes in the upper 16 bits and the product id in the lower: vendor
            // 0x1234 and product 0x00AB give 0x123400AB, while ProductId reads back as AB because
            // X adds no padding.
            return (UInt32) ((UInt32) vendorId << 16 | productId & 0xFFFF);
        }
    }
}
