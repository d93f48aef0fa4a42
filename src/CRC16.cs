/*
 * Computes a 16-bit CRC bit by bit, using polynomial 0x8005 and a register seeded with 0xFFFF.
 * Each data bit, most significant first, is shifted into the low end of the register, and the
 * polynomial is XORed in when the bit pushed out of the top was set. Calls chain, so new
 * CRC16().Shift(bytes).Checksum works, and Init resets the register for another message.
 */
namespace IXSALIA.Communication.FTDI
{
    public class CRC16
    {
        public const ushort POLYNOM = 0x8005;
        public const ushort INITAL_VALUE = 0xFFFF;

        ushort checksum;

        public ushort Checksum
        {
            get
            {
                return checksum;
            }
        }

        public CRC16()
        {
            Init();
        }

        public CRC16 Init()
        {
            checksum = INITAL_VALUE;
            return this;
        }

        public CRC16 Shift(byte value)
        {
            for (byte i = 0; i < 8; i++)
            {
                // c15 = checksum & 0x8000
                bool c15 = (checksum & 0x8000) != 0;

                // checksum = checksum << 1 | (value & 0x80)
                checksum <<= 1;
                if ((value & 0x80) != 0)
                {
                    checksum |= 0x0001;
                }
                value = (byte)(value << 1);

                if (c15)
                {
                    // Example from 0xFFFF with a first data bit of 1: the shift gives 0xFFFE, the
                    // data bit makes it 0xFFFF, and because bit 15 was set the XOR yields 0x7FFA.
                    checksum = (ushort)(checksum ^ POLYNOM);
                }
            }
            return this;
        }

        public CRC16 Shift(byte[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                Shift(values[i]);
            }
            return this;
        }
    }
}
