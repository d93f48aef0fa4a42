/*
 * Lists the devices the D2XX driver reports and keeps those whose combined vendor and product id
 * equals that of one of the given products. GetFtdiDevices sizes an array from the device count
 * and lets the driver fill it. GetDevices then pairs each node with each product, and
 * CreateFtdiDevice joins the node's serial number with the product's name and ids.
 */
using System.Collections.Generic;
using FTD2XX_NET;

namespace IXSALIA.Communication.FTDI
{
    public class FtdiDeviceFinder
    {
        public static List<FtdiDevice> GetDevices(FtdiProduct[] products)
        {
            List<FtdiDevice> result = new List<FtdiDevice>();

            FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] ftdiDevices = GetFtdiDevices();

            foreach (FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE deviceInfo in ftdiDevices)
            {
                // A device is added once per matching product, so two products with the same ids
                // yield the same device twice; an empty products array yields an empty list.
                foreach (FtdiProduct product in products)
                {
                    if (deviceInfo.ID == product.GetId())
                    {
                        result.Add(CreateFtdiDevice(product, deviceInfo));
                    }
                }
            }

            return result;
        }

        static FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] GetFtdiDevices()
        {
            uint numFtdiDevices = 0;

            // Instantiate the FTDI D2XX device class first

        	FTD2XX_NET.FTDI ftdi = new FTD2XX_NET.FTDI();

            // Get the number of FTDI devices

	        ftdi.GetNumberOfDevices(ref numFtdiDevices);

            FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] ftdiDevices = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[numFtdiDevices];

            // Fill the device list

            ftdi.GetDeviceList(ftdiDevices);

            return ftdiDevices;
        }

        static FtdiDevice CreateFtdiDevice(FtdiProduct product, FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE deviceInfo)
        {
            FtdiDevice device = new FtdiDevice();
            device.SerialNumber = deviceInfo.SerialNumber;
            device.ProductName = product.ProductName;
            device.VendorId = product.GetVendorId();
            device.ProductId = product.GetProductId();
            return device;
        }
    }
}
