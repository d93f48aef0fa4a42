/*
 * Finds the attached units of two FTDI products by vendor and product id and prints each one. It
 * then sends a UTF-8 text (the first argument, or "hello") followed by its CRC-16 through the
 * first unit found, and reads the same number of bytes back. The reply is split into text and
 * checksum, and the checksum is recomputed over the returned text. The exit code is 0 only when a
 * full reply came back and both checksums agree; otherwise it is 1.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace IXSALIA.Communication.FTDI.Example
{
    /// <summary>
    /// Lists the attached FT232R and FT230X units, then sends a text with its CRC-16 through the
    /// first one and checks what comes back.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            FtdiProduct[] products = new FtdiProduct[]
            {
                new FtdiProduct("FT232R", 0x0403, 0x6001),
                new FtdiProduct("FT230X", 0x0403, 0x6015)
            };

            List<FtdiDevice> devices = FtdiDeviceFinder.GetDevices(products);
            if (devices.Count == 0)
            {
                Console.WriteLine("No FT232R or FT230X unit is attached.");
                return 1;
            }
            foreach (FtdiDevice device in devices)
            {
                Console.WriteLine("{0}  {1}  {2:X4}:{3:X4}", device.SerialNumber, device.ProductName, device.VendorId, device.ProductId);
            }

            // The text, then its checksum in two bytes, high byte first.
            byte[] text = Encoding.UTF8.GetBytes(args.Length > 0 ? args[0] : "hello");
            ushort checksum = new CRC16().Shift(text).Checksum;
            byte[] frame = new byte[text.Length + 2];
            Array.Copy(text, frame, text.Length);
            // Shifting by 8 takes the high byte, and the cast keeps the low one; for "123456789",
            // whose checksum is 0x8521, the frame ends 0x85, 0x21.
            frame[text.Length] = (byte) (checksum >> 8);
            frame[text.Length + 1] = (byte) checksum;

            FtdiStream stream = devices[0].createStream(new FtdiStreamOptions());
            stream.Open();
            stream.Write(frame);
            // Asks for exactly the frame length; a read that times out returns fewer bytes, which
            // the check below catches before the indexing that follows.
            byte[] reply = stream.Read(frame.Length);
            stream.Close();
            if (reply.Length < frame.Length)
            {
                Console.WriteLine("Only {0} of {1} bytes came back through {2}.", reply.Length, frame.Length, devices[0].SerialNumber);
                return 1;
            }

            byte[] replyText = new byte[text.Length];
            Array.Copy(reply, replyText, text.Length);
            ushort replyChecksum = (ushort) (reply[text.Length] << 8 | reply[text.Length + 1]);
            bool matches = replyChecksum == new CRC16().Shift(replyText).Checksum;

            Console.WriteLine("Sent through {0}: {1}", devices[0].SerialNumber, Encoding.UTF8.GetString(text));
            Console.WriteLine("Came back: {0}", Encoding.UTF8.GetString(replyText));
            Console.WriteLine("Checksum 0x{0:X4}: {1}", replyChecksum, matches ? "matches" : "does not match");
            return matches ? 0 : 1;
        }
    }
}
