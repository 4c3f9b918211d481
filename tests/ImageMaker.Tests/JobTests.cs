using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace ImageMaker.Tests
{
    public class JobTests : IDisposable
    {
        private static readonly Color Black = Color.FromArgb(0, 0, 0);
        private static readonly Color White = Color.FromArgb(255, 255, 255);
        private static readonly Color Red = Color.FromArgb(255, 0, 0);
        private static readonly Color Green = Color.FromArgb(0, 255, 0);
        private static readonly Color Blue = Color.FromArgb(0, 0, 255);

        /// <summary>
        /// Each test gets a unique folder. The trailing separator is needed because paths are built
        /// with + rather than Path.Combine.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;

        public JobTests()
        {
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// xUnit disposes after each test, and the recursive delete also removes out/.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The pixel count must be a multiple of width. Otherwise the extra pixels fall below the
        /// last row and SetPixel throws.
        /// </summary>
        private void SavePicture(string filename, int width, params Color[] pixels)
        {
            using (Bitmap bitmap = new Bitmap(width, pixels.Length / width))
            {
                for (int i = 0; i < pixels.Length; i++)
                {
                    bitmap.SetPixel(i % width, i / width, pixels[i]);
                }
                bitmap.Save(folder + filename, ImageFormat.Png);
            }
        }

        private byte[] SaveScreen(string filename)
        {
            // Values run from 1 to 255 and are never 0, so a zero in the output marks padding
            // rather than copied screen data.
            byte[] bytes = new byte[14016];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)(i % 255 + 1);
            }
            File.WriteAllBytes(folder + filename, bytes);
            return bytes;
        }

        private byte[] Read(string filename)
        {
            return File.ReadAllBytes(folder + "out/" + filename);
        }

        [Fact]
        public void CreateMode1RawLaysOutLinearAndScreenBytesAndWritesPalette()
        {
            SavePicture("pic.png", 8,
                Black, White, Red, Blue, Black, Black, Black, Black,
                White, White, White, White, White, White, White, White);

            // Row 0 has pens 0,1,2,3 (black, white, red, blue). White's bit 0 gives 0x40, red's
            // bit 1 gives 0x02 and blue gives 0x11, which total 0x53. A row of four whites gives
            // 0xF0.
            ImageMaker.CreateMode1Raw(folder, folder + "out/", "pic.png", false, 2, null, 0);

            Assert.Equal(new byte[] { 0x53, 0x00, 0xF0, 0xF0 }, Read("pic.png.cpcRaw"));
            Assert.Equal("\tdb COLOR0\n\tdb COLOR26\n\tdb COLOR6\n\tdb COLOR2\n", File.ReadAllText(folder + "out/pic.png.palette.table.z80"));
            Assert.StartsWith("macro PIC_PALETTE\n", File.ReadAllText(folder + "out/pic.png.palette.macro.z80"));
            Assert.Equal(new byte[] { 0, 26, 6, 2 }, Read("pic.png.palette.firmware.bin"));
            Assert.Equal(new byte[] { 0x54, 0x4B, 0x4C, 0x55 }, Read("pic.png.palette.gatearray.bin"));

            // These calls expect the second row to start at offset 2048. They expect a 2049-byte
            // file here and exactly 2048 bytes in the next call.
            ImageMaker.CreateMode1Raw(folder, folder + "out/", "pic.png", true, 2, null, 16384 - 2049);
            byte[] screen = Read("pic.png.cpcRaw");
            Assert.Equal(2049, screen.Length);
            Assert.Equal(0x53, screen[0]);
            Assert.Equal(0xF0, screen[2048]);

            ImageMaker.CreateMode1Raw(folder, folder + "out/", "pic.png", true, 2, null, 0, 0);
            screen = Read("pic.png.cpcRaw");
            Assert.Equal(2048, screen.Length);
            Assert.Equal(new byte[] { 0x53, 0x00, 0xF0, 0xF0 }, new ArraySegment<byte>(screen, 0, 4));
        }

        [Fact]
        public void ConvertRawToVRAMSplitsLinesIntoCharBlocks()
        {
            Directory.CreateDirectory(folder + "out/");
            File.WriteAllBytes(folder + "pic.cpcRaw", new byte[] { 1, 2, 3, 4, 5, 6 });

            // Expected layout: bytes 1,2 and 5,6 go in the first 2048-byte block, and 3,4 start
            // the second. Each block is also saved as its own VLC file.
            ImageMaker.ConvertRawToVRAM(folder, folder + "out/", "pic.cpcRaw", 2, 1, 0xC0, 0);

            Assert.Equal(new byte[] { 0x3C, 0, 0x4C, 0, 0x3C, 1 }, Read("pic.R12R13"));
            byte[] vram = Read("pic.cpcVRAM");
            Assert.Equal(4096, vram.Length);
            Assert.Equal(new byte[] { 1, 2, 5, 6 }, new ArraySegment<byte>(vram, 0, 4));
            // The trailing zero shows that unfilled VRAM stays zero.
            Assert.Equal(new byte[] { 3, 4, 0 }, new ArraySegment<byte>(vram, 2048, 3));
            Assert.Equal(new ArraySegment<byte>(vram, 0, 2048), Read("pic.cpcVRAM.VLC0"));
            Assert.Equal(new ArraySegment<byte>(vram, 2048, 2048), Read("pic.cpcVRAM.VLC1"));
        }

        [Fact]
        public void CreateMode0RawHalvesDoubledPictureAndSkipsPens()
        {
            // The doubled 6-pixel row halves to red, blue and green. Skipping one pen moves them
            // to pens 1, 2 and 3.
            SavePicture("pic.png", 6, Red, Red, Blue, Blue, Green, Green);

            ImageMaker.CreateMode0Raw(folder, folder + "out/", "pic.png", 1);

            // The first byte, 0x84, is ToMode0Byte(1, 2). Outputs get a "_" prefix.
            Assert.Equal(new byte[] { 0x84, 0xCC }, Read("_pic.png.cpcRaw"));
            Assert.Equal("\tdb COLOR0\n\tdb COLOR6\n\tdb COLOR2\n\tdb COLOR18\n", File.ReadAllText(folder + "out/_pic.png.palette.table.z80"));
            Assert.Equal("macro PIC_PALETTE\n\tdb COLOR0\n\tdb COLOR6\n\tdb COLOR2\n\tdb COLOR18\nendm\n", File.ReadAllText(folder + "out/_pic.png.palette.macro.z80"));
            Assert.Equal(new byte[] { 0, 6, 2, 18 }, Read("_pic.png.palette.firmware.bin"));
            Assert.Equal(new byte[] { 0x54, 0x4C, 0x55, 0x52 }, Read("_pic.png.palette.gatearray.bin"));
        }

        [Fact]
        public void CreateFadeMode0RawGivesBasePensTheFadeColours()
        {
            Directory.CreateDirectory(folder + "out/");
            // Red in the base lies under green and white in the fade picture. The expected pen 0
            // is white (26), and black's pen gets blue (2).
            SavePicture("base.png", 4, Red, Black, Black, Red);
            SavePicture("fade.png", 4, Green, Blue, Blue, White);

            ImageMaker.CreateFadeMode0Raw(folder, folder + "out/", "base.png", "fade.png");

            Assert.Equal(new byte[] { 26, 2 }, Read("fade.png.palette.firmware.bin"));
            Assert.Equal(new byte[] { 0x4B, 0x55 }, Read("fade.png.palette.gatearray.bin"));
            Assert.Equal("\tdb COLOR26\n\tdb COLOR2\n", File.ReadAllText(folder + "out/fade.png.palette.table.z80"));
            Assert.StartsWith("macro FADE_PALETTE\n", File.ReadAllText(folder + "out/fade.png.palette.macro.z80"));
        }

        [Fact]
        public void CreateTopBottomSplitsScreenIntoHalvesAndVLCs()
        {
            byte[] screen = SaveScreen("screen.bin");

            ImageMaker.CreateTopBottom(folder, folder + "out/", "screen.bin");

            byte[] top = Read("screen.bin.top.bin");
            byte[] bottom = Read("screen.bin.bottom.bin");
            // A zero here cannot come from the screen, whose bytes are never zero.
            Assert.Equal(0, top[0]);
            Assert.Equal(screen[0], top[7 * 2048]);
            Assert.Equal(screen[96], top[108]);
            Assert.Equal(0x34, bottom[0]);
            Assert.Equal(screen[13920], bottom[4]);
            Assert.Equal(0x34, bottom[100]);
            // Each top VLC file is a 2048-byte slice, and each bottom one is the first 1720 bytes
            // of its 2048-byte block.
            for (int i = 0; i < 8; i++)
            {
                Assert.Equal(new ArraySegment<byte>(top, i * 2048, 2048), Read("screen.bin.top.bin.VLC" + i));
                Assert.Equal(new ArraySegment<byte>(bottom, i * 2048, 1720), Read("screen.bin.bottom.bin.VLC" + i));
            }
        }

        [Fact]
        public void CreateShiftedTopBottomShiftsEachCharRow()
        {
            byte[] screen = SaveScreen("screen.bin");

            ImageMaker.CreateShiftedTopBottom(1, folder, folder + "out/", "screen.bin");

            byte[] top = Read("screen.bin.top.bin");
            byte[] bottom = Read("screen.bin.bottom.bin");
            // Compared with the unshifted split, screen byte 0 moves 36 bytes further into block
            // 7.
            Assert.Equal(screen[0], top[7 * 2048 + 36]);
            Assert.Equal(screen[96], top[136]);
            Assert.Equal(screen[13152], bottom[4]);
        }

        [Fact]
        public void CreateTopBottomBabyR2SplitsScreenIntoHalves()
        {
            byte[] screen = SaveScreen("screen.bin");

            ImageMaker.CreateTopBottomBabyR2(folder, folder + "out/", "screen.bin");

            byte[] top = Read("screen.bin.top.bin");
            byte[] bottom = Read("screen.bin.bottom.bin");
            Assert.Equal(screen[0], top[7 * 2048 + 32]);
            Assert.Equal(screen[96], top[128]);
            Assert.Equal(screen[13152], bottom[0]);
        }

        [Fact]
        public void GradientMakerWritesColourOfEachLeftPixel()
        {
            // Only the left pixel counts. 0x7F has left bits 5,3,1 set, which makes pen 14, so the
            // output is COLOR24 (the 15th palette byte).
            File.WriteAllBytes(folder + "grad.raw", new byte[] { 0x00, 0x80, 0x08, 0x20, 0x02, 0x7F });
            File.WriteAllBytes(folder + "grad.pal", new byte[] { 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25 });

            GradientMaker.Create(folder, folder + "out/", "grad.raw", "grad.pal");

            Assert.Equal("\tdb COLOR10\n\tdb COLOR11\n\tdb COLOR12\n\tdb COLOR14\n\tdb COLOR18\n\tdb COLOR24\n",
                File.ReadAllText(folder + "out/grad.raw.raster.z80"));
        }
    }
}
