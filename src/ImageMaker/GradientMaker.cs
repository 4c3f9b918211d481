/*
 * Reads a raw data file and a palette file. Four bits of each data byte pick one palette byte, and
 * each pick becomes one assembler "db COLOR<n>" line in a ".raster.z80" file.
 */
using Shared;
using System.IO;

namespace ImageMaker
{
    public static class GradientMaker
    {
        public static void Create(string rawFolder, string compiledFolder, string rawDataFilename, string paletteFilename)
        {
            byte[] rawData = File.ReadAllBytes(rawFolder + rawDataFilename);
            byte[] paletteColors = File.ReadAllBytes(rawFolder + paletteFilename);
            string Lines = "";

            foreach(byte rawPixels in rawData)
            {
                byte BitA = (byte)((rawPixels & 0b10000000) >> 7);
                byte BitB = (byte)((rawPixels & 0b00100000) >> 5);
                byte BitC = (byte)((rawPixels & 0b00001000) >> 3);
                byte BitD = (byte)((rawPixels & 0b00000010) >> 1);

                // Bits 7, 3, 5 and 1 become index bits 0 to 3, so indices run 0 to 15; byte 0x88
                // gives 1 + 2 = 3.
                int PaletteIndex = BitA + (BitC << 1) + (BitB << 2) + (BitD << 3);

                byte color = paletteColors[PaletteIndex];

                Lines = Lines + "\tdb COLOR" + color + "\n";
            }

            DirHelper.CreateDirectory(compiledFolder);

            File.WriteAllText(compiledFolder + rawDataFilename + ".raster.z80", Lines);
        }
    }
}
