/*
 * Packs pens into one screen byte by interleaving their bits: two pens for mode 0, four for mode
 * 1.
 */
namespace Shared
{
    public static class PixelHelper
    {
        public static byte ToMode0Byte(byte pen0, byte pen1)
        {
            // pen0 bits 0-3 go to bits 7,3,5,1 and pen1 bits to 6,2,4,0; any higher bits are
            // dropped.
            return (byte)(((pen0 & 1) << 7) | ((pen1 & 1) << 6)
                | ((pen0 & 4) << 3) | ((pen1 & 4) << 2)
                | ((pen0 & 2) << 2) | ((pen1 & 2) << 1)
                | ((pen0 & 8) >> 2) | ((pen1 & 8) >> 3));
        }

        public static byte ToMode1Byte(byte pen0, byte pen1, byte pen2, byte pen3)
        {
            byte[] pens = { pen0, pen1, pen2, pen3 };
            int result = 0;

            for (int pixel = 0; pixel < 4; pixel++)
            {
                // Pixel p puts bit 0 at 7-p and bit 1 at 3-p.
                result |= (pens[pixel] & 1) << (7 - pixel);
                result |= ((pens[pixel] >> 1) & 1) << (3 - pixel);
            }

            return (byte)result;
        }
    }
}
