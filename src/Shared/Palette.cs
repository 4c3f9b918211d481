/*
 * Builds a pen palette by snapping each RGB colour to one of 27 three-level colours, reusing a pen
 * when that colour is already present. Optional leading pens are reserved as black and never
 * matched. The entries can then be exported, in pen order, as assembler db lines, as a macro
 * wrapping them, or as byte arrays of firmware numbers or table bytes.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Shared
{
    public class Palette
    {
        /// <summary>
        /// Indexed by firmware number 0 to 26, with one byte per possible colour.
        /// </summary>
        private static readonly byte[] GateArrayColors =
        {
            0x54, 0x44, 0x55, 0x5C, 0x58, 0x5D, 0x4C, 0x45, 0x4D,
            0x56, 0x46, 0x57, 0x5E, 0x40, 0x5F, 0x4E, 0x47, 0x4F,
            0x52, 0x42, 0x53, 0x5A, 0x59, 0x5B, 0x4A, 0x43, 0x4B
        };

        /// <summary>
        /// Channel value stored for levels 0, 1 and 2.
        /// </summary>
        private static readonly int[] LevelValues = { 0x00, 0x80, 0xFF };

        private readonly int skipPensInPalette;

        public List<PaletteEntry> PaletteEntries { get; } = new List<PaletteEntry>();

        public Palette() : this(0)
        {
        }

        public Palette(int skipPensInPalette)
        {
            this.skipPensInPalette = skipPensInPalette;

            // Reserved pens come first, so real colours start at index skipPensInPalette.
            for (int pen = 0; pen < skipPensInPalette; pen++)
            {
                AddEntry(0, Color.Black);
            }
        }

        public PaletteEntry AddColor(Color color)
        {
            int red = ToLevel(color.R);
            int green = ToLevel(color.G);
            int blue = ToLevel(color.B);
            // Three levels per channel give 27 colours. For example (0x60,0x10,0xF0) gives red 1,
            // green 0 and blue 2, so 9*0+3*1+2 = 5.
            int firmwareColor = 9 * green + 3 * red + blue;

            // The search starts after the reserved pens, so black added to a palette with skipped
            // pens still gets its own pen.
            for (int pen = skipPensInPalette; pen < PaletteEntries.Count; pen++)
            {
                if (PaletteEntries[pen].FirmwareColor == firmwareColor)
                {
                    return PaletteEntries[pen];
                }
            }

            // The stored colour is the snapped one, not the input colour.
            return AddEntry((byte)firmwareColor, Color.FromArgb(LevelValues[red], LevelValues[green], LevelValues[blue]));
        }

        public string ToZ80TableString()
        {
            string lines = "";

            foreach (PaletteEntry entry in PaletteEntries)
            {
                lines = lines + "\tdb COLOR" + entry.FirmwareColor + "\n";
            }

            return lines;
        }

        public string ToZ80MacroString(string labelName)
        {
            return "macro " + labelName + "_PALETTE\n" + ToZ80TableString() + "endm\n";
        }

        public byte[] ToFirmwareByteArray()
        {
            byte[] bytes = new byte[PaletteEntries.Count];

            for (int pen = 0; pen < bytes.Length; pen++)
            {
                bytes[pen] = PaletteEntries[pen].FirmwareColor;
            }

            return bytes;
        }

        public byte[] ToGateArrayByteArray()
        {
            byte[] bytes = new byte[PaletteEntries.Count];

            for (int pen = 0; pen < bytes.Length; pen++)
            {
                bytes[pen] = PaletteEntries[pen].GateArrayColor;
            }

            return bytes;
        }

        /// <summary>
        /// Splits 0-255 into thirds: below 0x55 gives 0, below 0xAA gives 1, else 2, so 128 gives
        /// 1.
        /// </summary>
        private static int ToLevel(byte value)
        {
            if (value < 0x55)
            {
                return 0;
            }

            if (value < 0xAA)
            {
                return 1;
            }

            return 2;
        }

        private PaletteEntry AddEntry(byte firmwareColor, Color color)
        {
            PaletteEntry entry = new PaletteEntry();
            // The index equals the entry's list position at insertion.
            entry.IndexInPalette = (byte)PaletteEntries.Count;
            entry.Color = color;
            entry.FirmwareColor = firmwareColor;
            entry.GateArrayColor = GateArrayColors[firmwareColor];
            PaletteEntries.Add(entry);

            return entry;
        }
    }
}
