/*
 * xUnit tests for the shared helpers: colour snapping and pen reuse in Palette, reserved pens and
 * every export format, bit placement in both pixel packers, and when BitmapHelper halves a
 * picture.
 */
using System.Drawing;
using Shared;
using Xunit;

namespace ImageMaker.Tests
{
    public class SharedTests
    {
        /// <summary>
        /// Each row gives an RGB input with the expected firmware number and table byte; 128 falls
        /// in the middle level on every channel, so 9+3+1 = 13.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 0, 0, 0x54)]
        [InlineData(128, 128, 128, 13, 0x40)]
        [InlineData(255, 255, 255, 26, 0x4B)]
        [InlineData(0x60, 0x10, 0xF0, 5, 0x5D)]
        public void PaletteMapsColourToNearestCpcColour(int red, int green, int blue, byte firmwareColor, byte gateArrayColor)
        {
            PaletteEntry entry = new Palette().AddColor(Color.FromArgb(red, green, blue));

            Assert.Equal(firmwareColor, entry.FirmwareColor);
            Assert.Equal(gateArrayColor, entry.GateArrayColor);
        }

        [Fact]
        public void PaletteKeepsPenOfColourSeenTwice()
        {
            Palette palette = new Palette();

            PaletteEntry red = palette.AddColor(Color.FromArgb(255, 0, 0));

            // A near-red snaps to the same levels as pure red, so the existing entry object comes
            // back, and blue then takes the next pen.
            Assert.Same(red, palette.AddColor(Color.FromArgb(250, 10, 10)));
            Assert.Equal(1, palette.AddColor(Color.Blue).IndexInPalette);
        }

        [Fact]
        public void PaletteKeepsSkippedPensOutOfUseAndInOutputs()
        {
            // The two reserved pens are black with firmware 0 yet are excluded from matching.
            Palette palette = new Palette(2);

            PaletteEntry black = palette.AddColor(Color.Black);
            palette.AddColor(Color.White);

            // Black therefore gets pen 2 instead of reusing a reserved pen.
            Assert.Equal(2, black.IndexInPalette);
            Assert.Same(black, palette.PaletteEntries[2]);
            // Reserved pens appear in every export, ahead of the added colours.
            Assert.Equal("\tdb COLOR0\n\tdb COLOR0\n\tdb COLOR0\n\tdb COLOR26\n", palette.ToZ80TableString());
            Assert.Equal("macro LOGO_PALETTE\n\tdb COLOR0\n\tdb COLOR0\n\tdb COLOR0\n\tdb COLOR26\nendm\n", palette.ToZ80MacroString("LOGO"));
            Assert.Equal(new byte[] { 0, 0, 0, 26 }, palette.ToFirmwareByteArray());
            Assert.Equal(new byte[] { 0x54, 0x54, 0x54, 0x4B }, palette.ToGateArrayByteArray());
        }

        [Fact]
        public void PixelHelperPlacesEachPenBit()
        {
            // Expected target bit for each source bit 0-3 of the left and right pen.
            int[] mode0LeftBits = { 7, 3, 5, 1 };
            int[] mode0RightBits = { 6, 2, 4, 0 };

            for (int bit = 0; bit < 4; bit++)
            {
                byte pen = (byte)(1 << bit);
                Assert.Equal(1 << mode0LeftBits[bit], PixelHelper.ToMode0Byte(pen, 0));
                Assert.Equal(1 << mode0RightBits[bit], PixelHelper.ToMode0Byte(0, pen));
            }

            Assert.Equal(0x80, PixelHelper.ToMode1Byte(1, 0, 0, 0));
            Assert.Equal(0x08, PixelHelper.ToMode1Byte(2, 0, 0, 0));
            Assert.Equal(0x44, PixelHelper.ToMode1Byte(0, 3, 0, 0));
            Assert.Equal(0x20, PixelHelper.ToMode1Byte(0, 0, 1, 0));
            Assert.Equal(0x02, PixelHelper.ToMode1Byte(0, 0, 2, 0));
            Assert.Equal(0x11, PixelHelper.ToMode1Byte(0, 0, 0, 3));
        }

        [Fact]
        public void BitmapHelperHalvesOnlyDoubledPictures()
        {
            Bitmap doubled = new Bitmap(4, 1);
            doubled.SetPixel(0, 0, Color.Red);
            doubled.SetPixel(1, 0, Color.Red);
            Bitmap original = doubled;

            Bitmap halved = BitmapHelper.DivideWidthBy2IfNecessary(ref doubled);

            // ref replaced the caller's variable with the returned bitmap.
            Assert.Same(halved, doubled);
            Assert.Equal(2, halved.Width);
            Assert.Equal(Color.Red.ToArgb(), halved.GetPixel(0, 0).ToArgb());
            // The second halved pixel is column 2 of the source, which was never set.
            Assert.Equal(original.GetPixel(2, 0).ToArgb(), halved.GetPixel(1, 0).ToArgb());

            // Making columns 2 and 3 differ stops halving, so the same object comes back.
            original.SetPixel(3, 0, Color.Blue);
            Assert.Same(original, BitmapHelper.DivideWidthBy2IfNecessary(ref original));

            // An odd width is returned unchanged before any pixel is checked.
            Bitmap odd = new Bitmap(3, 1);
            Assert.Same(odd, BitmapHelper.DivideWidthBy2IfNecessary(ref odd));
        }
    }
}
