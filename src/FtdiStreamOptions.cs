/*
 * Carries the serial line settings that FtdiStream.Open applies, with defaults of 115200 baud, 8
 * data bits, 1 stop bit and no parity. The byte fields hold D2XX constants and are passed through
 * unchecked. Because Open reads them once, changing them later does not reach a stream that is
 * already open.
 */
using System;
using FTD2XX_NET;

namespace IXSALIA.Communication.FTDI
{
    public class FtdiStreamOptions
    {
        const UInt32 DefaultBaudRate = 115200;
        const byte DefaultDataBits = FTD2XX_NET.FTDI.FT_DATA_BITS.FT_BITS_8;
        const byte DefaultStopBits = FTD2XX_NET.FTDI.FT_STOP_BITS.FT_STOP_BITS_1;
        const byte DefaultParity = FTD2XX_NET.FTDI.FT_PARITY.FT_PARITY_NONE;

        private UInt32 baudRate;
        private byte dataBits;
        private byte stopBits;
        private byte parity;

        public FtdiStreamOptions() : this(DefaultBaudRate, DefaultDataBits, DefaultStopBits, DefaultParity)
        {
        }

        /// <summary>
        /// Stores the values as given; a combination the driver rejects shows up as the error
        /// CheckError raises in Open.
        /// </summary>
        public FtdiStreamOptions(UInt32 baudRate, byte dataBits, byte stopBits, byte parity)
        {
            this.baudRate = baudRate;
            this.dataBits = dataBits;
            this.stopBits = stopBits;
            this.parity = parity;
        }

        public UInt32 BaudRate
        {
            get
            {
                return baudRate;
            }
            set
            {
                baudRate = value;
            }
        }

        public byte DataBits
        {
            get
            {
                return dataBits;
            }
            set
            {
                dataBits = value;
            }
        }

        public byte StopBits
        {
            get
            {
                return stopBits;
            }
            set
            {
                stopBits = value;
            }
        }

        public byte Parity
        {
            get
            {
                return parity;
            }
            set
            {
                parity = value;
            }
        }
    }
}
