/*
 * One pen as Palette.AddEntry fills it: list position, snapped colour, firmware number, table
 * byte.
 */
using System.Drawing;

namespace Shared
{
    public class PaletteEntry
    {
        public byte IndexInPalette { get; set; }
        public Color Color { get; set; }
        public byte FirmwareColor { get; set; }
        public byte GateArrayColor { get; set; }
    }
}
