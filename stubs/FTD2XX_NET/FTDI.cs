// Stand-in for FTDI's D2XX .NET wrapper (FTD2XX_NET), its native driver and the attached USB
// hardware, with only the members that IXSALIA.Communication.FTDI calls.
// The attached units come from the environment variable FTD2XX_DEVICES, a comma-separated list of
// SERIAL:VVVV:PPPP with vendor and product id in hex, read each time the list is asked for or a
// unit is opened. An open unit is a loopback: what Write sends is what Read later returns.
using System;
using System.Collections.Generic;

namespace FTD2XX_NET
{
    public class FTDI
    {
        const string DevicesVariable = "FTD2XX_DEVICES";

        public enum FT_STATUS
        {
            FT_OK,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND
        }

        public class FT_DEVICE_INFO_NODE
        {
            /// <summary>
            /// Vendor id in the high 16 bits, product id in the low 16 bits.
            /// </summary>
            public uint ID;
            public string SerialNumber;
        }

        public class FT_FLOW_CONTROL
        {
            public const ushort FT_FLOW_NONE = 0;
        }

        public class FT_DATA_BITS
        {
            public const byte FT_BITS_8 = 8;
        }

        public class FT_STOP_BITS
        {
            public const byte FT_STOP_BITS_1 = 1;
        }

        public class FT_PARITY
        {
            public const byte FT_PARITY_NONE = 0;
        }

        public class FT_PURGE
        {
            public const byte FT_PURGE_RX = 1;
            public const byte FT_PURGE_TX = 2;
        }

        private bool isOpen;
        private Queue<byte> received;

        public FTDI()
        {
            isOpen = false;
            received = new Queue<byte>();
        }

        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
        }

        public FT_STATUS GetNumberOfDevices(ref uint deviceCount)
        {
            deviceCount = (uint) GetAttachedDevices().Count;
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Fills the slots of the caller's array, one node per attached unit, as far as it reaches.
        /// </summary>
        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] deviceList)
        {
            List<FT_DEVICE_INFO_NODE> attached = GetAttachedDevices();
            for (int i = 0; i < deviceList.Length && i < attached.Count; i++)
            {
                deviceList[i] = attached[i];
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialNumber)
        {
            foreach (FT_DEVICE_INFO_NODE node in GetAttachedDevices())
            {
                if (node.SerialNumber == serialNumber)
                {
                    isOpen = true;
                    received.Clear();
                    return FT_STATUS.FT_OK;
                }
            }
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        /// <summary>
        /// The line settings below have no effect on a loopback, so they only need an open handle.
        /// </summary>
        public FT_STATUS SetBaudRate(uint baudRate)
        {
            return HandleStatus();
        }

        public FT_STATUS SetDataCharacteristics(byte dataBits, byte stopBits, byte parity)
        {
            return HandleStatus();
        }

        public FT_STATUS SetFlowControl(ushort flowControl, byte xon, byte xoff)
        {
            return HandleStatus();
        }

        public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout)
        {
            return HandleStatus();
        }

        public FT_STATUS SetBitMode(byte mask, byte bitMode)
        {
            return HandleStatus();
        }

        public FT_STATUS GetRxBytesAvailable(ref uint numBytesAvailable)
        {
            if (isOpen)
            {
                numBytesAvailable = (uint) received.Count;
            }
            return HandleStatus();
        }

        /// <summary>
        /// Hands back at most what is waiting, without waiting out the timeout.
        /// </summary>
        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            if (!isOpen)
            {
                return FT_STATUS.FT_INVALID_HANDLE;
            }
            numBytesRead = 0;
            while (numBytesRead < numBytesToRead && received.Count > 0)
            {
                dataBuffer[numBytesRead++] = received.Dequeue();
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            if (!isOpen)
            {
                return FT_STATUS.FT_INVALID_HANDLE;
            }
            for (int i = 0; i < numBytesToWrite; i++)
            {
                received.Enqueue(dataBuffer[i]);
            }
            numBytesWritten = (uint) numBytesToWrite;
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Writes go straight to the receive side, so only the RX flag has data to drop.
        /// </summary>
        public FT_STATUS Purge(uint purgeMask)
        {
            if (isOpen && (purgeMask & FT_PURGE.FT_PURGE_RX) != 0)
            {
                received.Clear();
            }
            return HandleStatus();
        }

        public FT_STATUS Close()
        {
            FT_STATUS status = HandleStatus();
            isOpen = false;
            return status;
        }

        private FT_STATUS HandleStatus()
        {
            return isOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_INVALID_HANDLE;
        }

        private static List<FT_DEVICE_INFO_NODE> GetAttachedDevices()
        {
            List<FT_DEVICE_INFO_NODE> result = new List<FT_DEVICE_INFO_NODE>();
            string setting = Environment.GetEnvironmentVariable(DevicesVariable) ?? string.Empty;

            foreach (string entry in setting.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // SERIAL:VVVV:PPPP, with the ids in hex.
                string[] parts = entry.Trim().Split(':');
                FT_DEVICE_INFO_NODE node = new FT_DEVICE_INFO_NODE();
                node.SerialNumber = parts[0];
                node.ID = (uint) Convert.ToUInt16(parts[1], 16) << 16 | Convert.ToUInt16(parts[2], 16);
                result.Add(node);
            }
            return result;
        }
    }
}
