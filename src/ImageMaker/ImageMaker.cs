/*
 * Turns bitmaps into CPC screen bytes and palette files, and rearranges raw screen bytes into 16K
 * memory images made of 2048-byte blocks, one block per scanline of a character row.
 * CreateMode0Raw and CreateMode1Raw call a Palette's AddColor for each pixel, pack the returned
 * indices through PixelHelper, and write the bytes with four palette exports. ConvertRawToVRAM
 * reads a ".cpcRaw" file back and spreads its lines over the blocks, while the top/bottom methods
 * copy a raw stream into two 16K images. Paths are joined by plain concatenation, so folder
 * arguments need their trailing separator.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ImageMaker
{
    public static class ImageMaker
    {
        /// <summary>
        /// Packs four pixels per byte. The caller's palette object receives every AddColor call, so
        /// pens added here stay in it. Bitmap width should be a multiple of 4, since pixels x+1 to
        /// x+3 are read unguarded. With formatAsCpcScreen the output is a (R9+1)*2048-byte memory
        /// image shortened by removeLastBytesCount; otherwise bytes follow the bitmap row by row.
        /// </summary>
        public static void CreateMode1Raw(string rawFolder, string compiledFolder, string bmpFilename, Boolean formatAsCpcScreen, int cpcScreenWidthInBytes, Palette palette, int removeLastBytesCount, int R9 = 7)
        {
            Bitmap bitmap = new Bitmap(rawFolder + bmpFilename);

            if (palette == null)
            {
                palette = new Palette();
            }

            byte[] bytes = new byte[(bitmap.Width / 4) * bitmap.Height];

            // With the default R9 of 7 this is 8 * 2048 = 16384 bytes, one 2048-byte block per
            // scanline of a character row.
            UInt16 ramSizePerChar = (UInt16)((R9 + 1) * 2048);

            if (formatAsCpcScreen)
            {
                // Output buffersize is the size of VRAM minus the number of bytes to remove.
                bytes = new byte[ramSizePerChar - removeLastBytesCount];
            }

            // In linear mode VRAMIndex is never reset, so it counts up one per output byte across
            // all rows.
            int VRAMIndex = 0;

            for (int y = 0; y < bitmap.Height; y++)
            {
                if (formatAsCpcScreen)
                {
                    VRAMIndex = ((y / (R9 + 1)) * cpcScreenWidthInBytes);   // R9 +1 = amount of lines per char. Normally 8. If R9 is set (8), there are 9 lines per char.
                    // Scanline y%(R9+1) selects the 2048-byte block and y/(R9+1) the character row
                    // within it; with R9 7 and 80-byte rows, y = 10 gives 1*80 + 2*2048 = 4176.
                    VRAMIndex += (y % (R9 + 1)) * 2048;
                }

                for (int x = 0; x < bitmap.Width; x += 4)
                {
                    Color color1 = bitmap.GetPixel(x, y);
                    Color color2 = bitmap.GetPixel(x + 1, y);
                    Color color3 = bitmap.GetPixel(x + 2, y);
                    Color color4 = bitmap.GetPixel(x + 3, y);

                    PaletteEntry entry1 = palette.AddColor(color1);
                    PaletteEntry entry2 = palette.AddColor(color2);
                    PaletteEntry entry3 = palette.AddColor(color3);
                    PaletteEntry entry4 = palette.AddColor(color4);

                    byte b1 = PixelHelper.ToMode1Byte(entry1.IndexInPalette,
                        entry2.IndexInPalette,
                        entry3.IndexInPalette,
                        entry4.IndexInPalette
                    );

                    // Writes past the shortened buffer end are dropped but the index still
                    // advances, so the last removeLastBytesCount bytes of the layout are cut off;
                    // the same limit is applied in linear mode.
                    if (VRAMIndex < (ramSizePerChar - removeLastBytesCount))
                    {
                        bytes[VRAMIndex] = b1;
                    }
                    VRAMIndex++;
                }
            }

            DirHelper.CreateDirectory(compiledFolder);

            File.WriteAllBytes(compiledFolder + bmpFilename + ".cpcRaw", bytes);
            // The label is the file name without its directory, with ".bmp" and ".png" removed and
            // upper-cased, so "logo.png" gives "LOGO".
            String labelName = new FileInfo(bmpFilename).Name.Replace(".bmp", "").Replace(".png", "").ToUpper();
            File.WriteAllText(compiledFolder + bmpFilename + ".palette.table.z80", palette.ToZ80TableString());
            File.WriteAllText(compiledFolder + bmpFilename + ".palette.macro.z80", palette.ToZ80MacroString(labelName));
            File.WriteAllBytes(compiledFolder + bmpFilename + ".palette.firmware.bin", palette.ToFirmwareByteArray());
            File.WriteAllBytes(compiledFolder + bmpFilename + ".palette.gatearray.bin", palette.ToGateArrayByteArray());
        }

        /// <summary>
        /// Spreads a linear raw screen over (r9+1) blocks of 2048 bytes: source line n lands in
        /// block n%(r9+1) at row n/(r9+1), and a two-byte register pair is recorded for every
        /// source line. A partial last line is ignored, each block's rows must fit in its 2048
        /// bytes, and compiledFolder must already exist because it is not created here.
        /// </summary>
        public static void ConvertRawToVRAM(string rawFolder, string compiledFolder, string rawFilename, int widthBytes, int r9, int startPage, int pageOffset)
        {
            byte[] bytes = File.ReadAllBytes(rawFolder + rawFilename);

            int cpcScreenWidthInBytes = widthBytes;
            int cpcScreenHeightInLines = bytes.Length / widthBytes;

            byte[] compiledBytes = new byte[(r9 + 1) * 2048];

            List<byte> r12r13Bytes = new List<byte>();
            Int32 VLC = 0;
            Int32 line = 0;
            for (int sourceLine = 0; sourceLine < cpcScreenHeightInLines; sourceLine++)
            {
                // Create R12/R13 pairs in VLC screens we're going to save.
                // Notice the first R13 is always 0.

                byte r12 = (byte)(((((byte)startPage) >> 6) << 4) + 12);
                r12 += (byte)(line * 16); // 16384 / 1024 = 16
                // r13 is the row's byte offset inside its block; halved, its high part is added
                // onto r12 and its low byte is stored second, so width 80 at VLC 3 gives 240/2 =
                // 120 and the pair r12 + 0, 120.
                UInt16 r13 = (UInt16)(VLC * cpcScreenWidthInBytes);
                byte r13_high = (byte)(r12 + (r13 / 2 >> 8));
                byte r13_low = (byte)((r13 / 2 & 0b11111111));

                r12r13Bytes.Add(r13_high); // because bit0 on r13 is bit7 on r12...
                r12r13Bytes.Add(r13_low);

                Int32 destinationOffset = VLC * cpcScreenWidthInBytes + (line * 2048);
                Int32 sourceOffset = sourceLine * cpcScreenWidthInBytes;
                for (int i = 0; i < cpcScreenWidthInBytes; i++)
                {
                    // Breaks into an attached debugger when a destination byte already holds
                    // nonzero data, meaning two source lines were mapped to one place.
                    if (compiledBytes[destinationOffset + i] != 0)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                    compiledBytes[destinationOffset + i] = bytes[sourceOffset + i];
                }
                line++;
                // After r9+1 scanlines the next character row begins again in block 0.
                if (line == r9 + 1)
                {
                    line = 0;
                    VLC++;
                }
            }
            // Save the R13 and R12 list into 1 file.
            // The R13 values are used in the extended firmware call to setup CRTC.
            // The R12 values are used by the GA to quickly swap screens.
            String compiledR12R13PairsFilename = rawFilename.Replace(".cpcRaw", ".R12R13");
            // Two bytes per source line, high then low, in source-line order; the output names
            // differ from each other only through the ".cpcRaw" replacement, so rawFilename is
            // expected to contain it.
            File.WriteAllBytes(compiledFolder + compiledR12R13PairsFilename, r12r13Bytes.ToArray());


            String compiledFullVRAMFilename = rawFilename.Replace(".cpcRaw", ".cpcVRAM");
            File.WriteAllBytes(compiledFolder + compiledFullVRAMFilename, compiledBytes);

            // Create a raw screen for each VLC
            for (line = 0; line < r9 + 1; line++)
            {
                String compiledVLCFilename = rawFilename.Replace(".cpcRaw", ".cpcVRAM.VLC" + line);
                // Each VLC file is one 2048-byte block, that is, all character rows of one
                // scanline.
                File.WriteAllBytes(compiledFolder + compiledVLCFilename, (new List<byte>(compiledBytes)).GetRange(line * 2048, 2048).ToArray());
            }
        }

        /// <summary>
        /// Packs two pixels per byte after the helper may halve the width; an odd width repeats
        /// each row's last pixel in the second half of its final byte. Output names get a leading
        /// "_", unlike those of CreateMode1Raw, and skipPensInPalette goes to the Palette
        /// constructor.
        /// </summary>
        public static void CreateMode0Raw(string rawFolder, string compiledFolder, string bmpFilename, int skipPensInPalette = 0)
        {
            Bitmap bitmap = new Bitmap(rawFolder + bmpFilename);
            bitmap = BitmapHelper.DivideWidthBy2IfNecessary(ref bitmap);

            Palette palette = new Palette(skipPensInPalette);

            // (w+1)/2 rounds odd widths up, so 161 pixels give 81 bytes per row.
            byte[] bytes = new byte[((bitmap.Width + 1) / 2) * bitmap.Height];

            int byteIndex = 0;

            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x += 2)
                {
                    Color color1 = bitmap.GetPixel(x, y);
                    Color color2 = color1;

                    if (x + 1 < bitmap.Width)
                    {
                        color2 = bitmap.GetPixel(x + 1, y);
                    }

                    PaletteEntry entry1 = palette.AddColor(color1);
                    PaletteEntry entry2 = palette.AddColor(color2);

                    byte b1 = PixelHelper.ToMode0Byte(entry1.IndexInPalette, entry2.IndexInPalette);
                    bytes[byteIndex++] = b1;
                }
            }

            DirHelper.CreateDirectory(compiledFolder);
            File.WriteAllBytes(compiledFolder + "_" + bmpFilename + ".cpcRaw", bytes);
            String labelName = new FileInfo(bmpFilename).Name.Replace(".bmp", "").Replace(".png", "").ToUpper();
            File.WriteAllText(compiledFolder + "_" + bmpFilename + ".palette.table.z80", palette.ToZ80TableString());
            File.WriteAllText(compiledFolder + "_" + bmpFilename + ".palette.macro.z80", palette.ToZ80MacroString(labelName));
            File.WriteAllBytes(compiledFolder + "_" + bmpFilename + ".palette.firmware.bin", palette.ToFirmwareByteArray());
            File.WriteAllBytes(compiledFolder + "_" + bmpFilename + ".palette.gatearray.bin", palette.ToGateArrayByteArray());
        }

        /// <summary>
        /// Builds one palette per image in the same pixel order, then for every pixel copies the
        /// colors of the fade pen at that position onto the base pen used there. Showing the base
        /// pixel data with the result reproduces the fade image wherever each base pen lines up
        /// with a single fade pen. Only palette files are written, named after the fade image, and
        /// compiledFolder is not created here. Both bitmaps need the same size, because the index
        /// lists are read with the fade bitmap's dimensions.
        /// </summary>
        public static void CreateFadeMode0Raw(string rawFolder, string compiledFolder, string baseBmpFilename, string fadeBmpFilename, int skipPensInPalette = 0)
        {
            Bitmap baseBitmap = new Bitmap(rawFolder + baseBmpFilename);
            Bitmap fadeBitmap = new Bitmap(rawFolder + fadeBmpFilename);
            baseBitmap = BitmapHelper.DivideWidthBy2IfNecessary(ref baseBitmap);
            fadeBitmap = BitmapHelper.DivideWidthBy2IfNecessary(ref fadeBitmap);

            Palette basePalette = new Palette(skipPensInPalette);
            Palette fadePalette = new Palette(skipPensInPalette);

            List<byte> baseIndexList = new List<byte>();
            List<byte> fadeIndexList = new List<byte>();

            for (int BaseScreenY = 0; BaseScreenY < baseBitmap.Height; BaseScreenY++)
            {
                for (int BaseScreenX = 0; BaseScreenX < baseBitmap.Width; BaseScreenX += 2)
                {
                    Color color1 = baseBitmap.GetPixel(BaseScreenX, BaseScreenY);
                    Color color2 = color1;

                    if (BaseScreenX + 1 < baseBitmap.Width)
                    {
                        color2 = baseBitmap.GetPixel(BaseScreenX + 1, BaseScreenY);
                    }

                    PaletteEntry entry1 = basePalette.AddColor(color1);
                    PaletteEntry entry2 = basePalette.AddColor(color2);

                    baseIndexList.Add(entry1.IndexInPalette);
                    baseIndexList.Add(entry2.IndexInPalette);
                }
            }

            for (int FadeScreenY = 0; FadeScreenY < fadeBitmap.Height; FadeScreenY++)
            {
                for (int FadeScreenX = 0; FadeScreenX < fadeBitmap.Width; FadeScreenX += 2)
                {
                    Color color1 = fadeBitmap.GetPixel(FadeScreenX, FadeScreenY);
                    Color color2 = color1;

                    if (FadeScreenX + 1 < fadeBitmap.Width)
                    {
                        color2 = fadeBitmap.GetPixel(FadeScreenX + 1, FadeScreenY);
                    }

                    PaletteEntry entry1 = fadePalette.AddColor(color1);
                    PaletteEntry entry2 = fadePalette.AddColor(color2);

                    fadeIndexList.Add(entry1.IndexInPalette);
                    fadeIndexList.Add(entry2.IndexInPalette);
                }
            }

            for (int FadeScreenY = 0; FadeScreenY < fadeBitmap.Height; FadeScreenY++)
            {
                for (int FadeScreenX = 0; FadeScreenX < fadeBitmap.Width; FadeScreenX++)
                {
                    int offset = FadeScreenY * fadeBitmap.Width + FadeScreenX;

                    int baseIndex = baseIndexList[offset];
                    int fadeIndex = fadeIndexList[offset];

                    PaletteEntry baseEntry = basePalette.PaletteEntries[baseIndex];
                    PaletteEntry fadeEntry = fadePalette.PaletteEntries[fadeIndex];

                    // When one base pen lines up with several fade colors, the last pixel visited
                    // sets its colors.
                    baseEntry.Color = fadeEntry.Color;
                    baseEntry.FirmwareColor = fadeEntry.FirmwareColor;
                    baseEntry.GateArrayColor = fadeEntry.GateArrayColor;
                }
            }

            String labelName = new FileInfo(fadeBmpFilename).Name.Replace(".bmp", "").Replace(".png", "").ToUpper();
            File.WriteAllText(compiledFolder + fadeBmpFilename + ".palette.table.z80", basePalette.ToZ80TableString());
            File.WriteAllText(compiledFolder + fadeBmpFilename + ".palette.macro.z80", basePalette.ToZ80MacroString(labelName));
            File.WriteAllBytes(compiledFolder + fadeBmpFilename + ".palette.firmware.bin", basePalette.ToFirmwareByteArray());
            File.WriteAllBytes(compiledFolder + fadeBmpFilename + ".palette.gatearray.bin", basePalette.ToGateArrayByteArray());
        }

        /// <summary>
        /// Copies a raw byte stream into two 16384-byte images laid out as 8 blocks of 2048 bytes.
        /// The top image takes 18 character rows of 8 scanlines and 96 bytes, and the bottom image
        /// takes the next 17. Each row advances 96 + 4*R2_Shift bytes, and every byte is placed a
        /// further 4*R2_Shift on. Slots without source data stay zero.
        /// </summary>
        public static void CreateShiftedTopBottom(int R2_Shift, string rawFolder, string compiledFolder, string bmpFilename)
        {
            // Create the top.
            byte[] topRenderTo = new byte[16384];
            // Create the bottom.
            byte[] bottomRenderTo = new byte[16384];

            byte[] buffer = File.ReadAllBytes(rawFolder + bmpFilename);
            DirHelper.CreateDirectory(compiledFolder);

            int screenBufferPosition;

            string topFilename = compiledFolder + bmpFilename + ".top.bin";
            string bottomFilename = compiledFolder + bmpFilename + ".bottom.bin";

            // The negative start makes the first 7 * 96 = 672 slots skip, so source byte 0 lands
            // on scanline 7 of the first top row, at 32 + 7*2048 + 4*R2_Shift.
            screenBufferPosition = (96 * 7) * -1;

            int currentReadPosition = 32;

            // Copy every char (8 lines on screen with unrolled CRTC) to their respective location on the screen.
            // Read the chars from top to bottom and left to right.

            for (int y = 0; y < 18; y++)
            {
                int readPosition = currentReadPosition;

                for (int i = 0; i < 8; i++)
                {
                    int scanLine = readPosition;
                    for (int j = 0; j < 96; j++)
                    {
                        // Negative positions and reads past the end of the source leave the slot
                        // untouched.
                        if (screenBufferPosition >= 0 && screenBufferPosition < buffer.Length)
                        {
                            // The highest index reached is 16095 + 72*R2_Shift, so R2_Shift must
                            // stay at or below 4 (giving 16383) to fit the top image.
                            topRenderTo[scanLine + (R2_Shift * 4)] = buffer[screenBufferPosition];
                        }
                        scanLine++;
                        screenBufferPosition++;
                    }
                    readPosition += 2048;
                }
                currentReadPosition += 96 + (R2_Shift * 4);
            }

            // The bottom image continues from the current source position, so it receives source
            // bytes from 18*768 - 672 = 13152 onward.
            currentReadPosition = 0;

            for (int x = 0; x < 17; x++)
            {
                int readPosition = currentReadPosition;

                for (int i = 0; i < 8; i++)
                {
                    int scanLine = readPosition;
                    for (int j = 0; j < 96; j++)
                    {
                        if (screenBufferPosition >= 0 && screenBufferPosition < buffer.Length)
                        {
                            bottomRenderTo[scanLine + (R2_Shift * 4)] = buffer[screenBufferPosition];
                        }
                        scanLine++;
                        screenBufferPosition++;
                    }
                    readPosition += 2048;
                }
                currentReadPosition += 96 + (R2_Shift * 4);
            }
            // Creates the output file's own directory, which covers any subfolder inside
            // bmpFilename.
            DirHelper.CreateDirectory((new FileInfo(bottomFilename)).Directory.FullName);

            File.WriteAllBytes(topFilename, topRenderTo);
            File.WriteAllBytes(bottomFilename, bottomRenderTo);
        }

        /// <summary>
        /// Same top/bottom split with a fixed 108-byte row stride: 19 rows from offset 0 in the top
        /// image and 16 rows from offset 4 in the bottom. The bottom image is first filled with
        /// 0x34, so its unwritten bytes keep that value. Both images are also cut into per-block
        /// ".VLC" files.
        /// </summary>
        public static void CreateTopBottom(string rawFolder, string compiledFolder, string bmpFilename)
        {
            // Create the top.
            byte[] topRenderTo = new byte[16384];
            // Create the bottom.
            byte[] bottomRenderTo = new byte[16384];

            byte[] buffer = File.ReadAllBytes(rawFolder + bmpFilename);
            DirHelper.CreateDirectory(compiledFolder);

            Int32 screenBufferPosition;

            string topFilename = compiledFolder + bmpFilename + ".top.bin";
            string bottomFilename = compiledFolder + bmpFilename + ".bottom.bin";

            // As in CreateShiftedTopBottom, the first 672 slots are skipped, so source byte 0 goes
            // to offset 7*2048 = 14336.
            screenBufferPosition = (96 * 7) * -1;

            int currentReadPosition = 0;

            // Copy every char (8 lines on screen with unrolled CRTC) to their respective location on the screen.
            // Read the chars from top to bottom and left to right.

            for (int y = 0; y < 19; y++)
            {
                int readPosition = currentReadPosition;

                for (int i = 0; i < 8; i++)
                {
                    int scanLine = readPosition;
                    for (int j = 0; j < 96; j++)
                    {
                        if (screenBufferPosition >= 0 && screenBufferPosition < buffer.Length)
                        {
                            if (scanLine < 0x4000)
                            {
                                topRenderTo[scanLine] = buffer[screenBufferPosition];
                            }
                        }
                        scanLine++;
                        screenBufferPosition++;
                    }
                    scanLine += 12;
                    readPosition += 2048;
                }
                // Rows are 96 bytes wide within a 108-byte stride, leaving 12 unwritten bytes
                // between them; 19 rows end at 18*108 + 95 = 2039 in each block.
                currentReadPosition += 108;
            }

            for (int l = 0; l < 0x4000; l++)
            {
                bottomRenderTo[l] = 0x34;
            }

            // The bottom image starts at source byte 19*768 - 672 = 13920.
            currentReadPosition = 4;

            for (int x = 0; x < 16; x++)
            {
                int readPosition = currentReadPosition;

                for (int i = 0; i < 8; i++)
                {
                    int scanLine = readPosition;
                    for (int j = 0; j < 96; j++)
                    {
                        if (screenBufferPosition >= 0 && screenBufferPosition < buffer.Length)
                        {
                            if (scanLine > 0 && scanLine < 0x4000 - 12)
                            {
                                bottomRenderTo[scanLine] = buffer[screenBufferPosition];
                            }
                        }
                        scanLine++;
                        screenBufferPosition++;
                    }
                    scanLine += 12;
                    readPosition += 2048;
                }
                currentReadPosition += 108;
            }
            DirHelper.CreateDirectory((new FileInfo(bottomFilename)).Directory.FullName);

            File.WriteAllBytes(topFilename, topRenderTo);
            File.WriteAllBytes(bottomFilename, bottomRenderTo);

            List<byte> topVLCFiles = new List<byte>(topRenderTo);
            List<byte> bottomVLCFiles = new List<byte>(bottomRenderTo);

            // 8 VLCs in this 16K without CRTC R12/R13 shifting.
            for (int i = 0; i < 8; i++)
            {
                File.WriteAllBytes(topFilename + ".VLC" + i, topVLCFiles.GetRange(i * 2048, 2048).ToArray());
                // Bottom rows end at 4 + 15*108 + 95 = 1719 in each block, so 1720 bytes hold all
                // of them, while top slices keep the full 2048.
                File.WriteAllBytes(bottomFilename + ".VLC" + i, bottomVLCFiles.GetRange(i * 2048, 1720).ToArray());
            }
        }

        /// <summary>
        /// Same split as CreateShiftedTopBottom without the shift and with a configurable row
        /// width: 18 rows from offset 32 in the top image and 17 from offset 0 in the bottom, each
        /// lineWidth bytes long with stride lineWidth. Only the two .bin files are written.
        /// Destination indices outside 16384 are skipped, so a large lineWidth drops the
        /// overflowing bytes.
        /// </summary>
        public static void CreateTopBottomBabyR2(string rawFolder, string compiledFolder, string bmpFilename, Int32 lineWidth = 96)
        {
            Int32 screenBufferPosition;
            byte[] topRenderTo = new byte[16384];
            byte[] bottomRenderTo = new byte[16384];
            byte[] buffer = File.ReadAllBytes(rawFolder + bmpFilename);

            DirHelper.CreateDirectory(compiledFolder);
            string topFilename = compiledFolder + bmpFilename + ".top.bin";
            string bottomFilename = compiledFolder + bmpFilename + ".bottom.bin";

            // The first 7*lineWidth slots are skipped, which is 672 with the default width of 96.
            screenBufferPosition = (lineWidth * 7) * -1;

            // Copy every char (8 lines on screen with unrolled CRTC) to their respective location on the screen.
            // Read the chars from top to bottom and left to right.

            Int32 currentReadPosition = 32;

            for (int y = 0; y < 18; y++)
            {
                int readPosition = currentReadPosition;

                for (int i = 0; i < 8; i++)
                {
                    int scanLine = readPosition;
                    for (int j = 0; j < lineWidth; j++)
                    {
                        if (screenBufferPosition >= 0 && screenBufferPosition < buffer.Length)
                        {
                            if (scanLine >= 0 && scanLine < topRenderTo.Length)
                            {
                                topRenderTo[scanLine] = buffer[screenBufferPosition];
                            }
                        }
                        scanLine++;
                        screenBufferPosition++;
                    }
                    readPosition += 2048;
                }
                currentReadPosition += lineWidth;
            }

            // reset read position for bottom.
            currentReadPosition = 0;

            for (int y = 0; y < 17; y++)
            {
                int readPosition = currentReadPosition;

                for (int i = 0; i < 8; i++)
                {
                    int scanLine = readPosition;
                    for (int j = 0; j < lineWidth; j++)
                    {
                        if (screenBufferPosition >= 0 && screenBufferPosition < buffer.Length)
                        {
                            if (scanLine >= 0 && scanLine < bottomRenderTo.Length)
                            {
                                bottomRenderTo[scanLine] = buffer[screenBufferPosition];
                            }
                        }
                        scanLine++;
                        screenBufferPosition++;
                    }
                    readPosition += 2048;
                }
                currentReadPosition += lineWidth;
            }
            // Creates the directory of the output file, covering a subfolder inside bmpFilename.
            DirHelper.CreateDirectory((new FileInfo(topFilename)).Directory.FullName);

            File.WriteAllBytes(topFilename, topRenderTo);
            File.WriteAllBytes(bottomFilename, bottomRenderTo);
        }
    }
}
