/*
 * Collapses a picture whose columns come in identical pairs to half its width and otherwise
 * returns it untouched. Through ref, the caller's variable is replaced only when halving happens.
 */
using System.Drawing;

namespace Shared
{
    public static class BitmapHelper
    {
        public static Bitmap DivideWidthBy2IfNecessary(ref Bitmap bitmap)
        {
            if (bitmap.Width % 2 != 0)
            {
                return bitmap;
            }

            for (int y = 0; y < bitmap.Height; y++)
            {
                // Compares columns x and x+1; a single differing pair in any row cancels halving.
                for (int x = 0; x < bitmap.Width; x += 2)
                {
                    if (bitmap.GetPixel(x, y) != bitmap.GetPixel(x + 1, y))
                    {
                        return bitmap;
                    }
                }
            }

            Bitmap halved = new Bitmap(bitmap.Width / 2, bitmap.Height);

            for (int y = 0; y < halved.Height; y++)
            {
                for (int x = 0; x < halved.Width; x++)
                {
                    // Only even columns are sampled, so a 4-wide row R,R,B,B becomes R,B.
                    halved.SetPixel(x, y, bitmap.GetPixel(x * 2, y));
                }
            }

            bitmap = halved;
            return bitmap;
        }
    }
}
