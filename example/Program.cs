/*
 * Reads three arguments (raw folder, compiled folder, picture name), runs ImageMaker and then
 * GradientMaker on file names derived from the picture name, and prints every compiled-folder file
 * named with an underscore plus that name.
 */
using System;
using System.IO;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string rawFolder = args[0];
            string compiledFolder = args[1];
            string pictureFilename = args[2];

            ImageMaker.ImageMaker.CreateMode0Raw(rawFolder, compiledFolder, pictureFilename);
            ImageMaker.GradientMaker.Create(compiledFolder, compiledFolder, "_" + pictureFilename + ".cpcRaw", "_" + pictureFilename + ".palette.firmware.bin");

            foreach (string file in Directory.GetFiles(compiledFolder, "_" + pictureFilename + "*"))
            {
                Console.WriteLine(file);
            }
        }
    }
}
