using System.Text;
using Xunit;

namespace IXSALIA.Communication.FTDI.Tests
{
    public class CRC16Tests
    {
        [Fact]
        public void ChecksumOfTheStandardCheckString()
        {
            // (0xFFFF * x^72 + M(x)) mod (x^16 + 0x8005), worked out apart from the class.
            CRC16 crc = new CRC16().Shift(Encoding.ASCII.GetBytes("123456789"));
            Assert.Equal(0x8521, crc.Checksum);

            crc.Shift(new byte[0]);
            Assert.Equal(0x8521, crc.Checksum);
            Assert.Equal(CRC16.INITAL_VALUE, crc.Init().Checksum);
        }
    }
}
