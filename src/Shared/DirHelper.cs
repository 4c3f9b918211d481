/*
 * Creates the folder and missing parents; existing folders are left untouched.
 */
using System.IO;

namespace Shared
{
    public static class DirHelper
    {
        public static void CreateDirectory(string folder)
        {
            Directory.CreateDirectory(folder);
        }
    }
}
