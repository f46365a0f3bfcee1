/*
 * Deletes every PNG in the working directory whose width or height is at or below a threshold
 * taken from the first argument, defaulting to 150. Each file is opened, its first frame decoded
 * for size, its result printed, and its stream closed before any deletion.
 */
using System;
using System.Drawing.Imaging;
using System.IO;

namespace Converter
{
    class Program
    {
        static void Main(string[] args)
        {
            string[] fileNames = Directory.GetFiles(".", "*.png");
            int dim;
            try
            {
                // A missing or non-numeric argument throws here and falls back to 150.
                dim = int.Parse(args[0]);
            }
            catch(Exception)
            {
                dim = 150;
            }

            Console.Out.WriteLine("Deleting images smaller than, or equal to " + dim + "x" + dim + ".");

            for (int i = 0; i < fileNames.Length; i++)
            {
                // Strips the ".\" prefix that GetFiles puts on each path.
                fileNames[i] = fileNames[i].Replace(@".\", "") ;

                Stream imageStreamSource = new FileStream(fileNames[i], FileMode.Open, FileAccess.Read, FileShare.Read);
                System.Windows.Media.Imaging.PngBitmapDecoder decoder = new System.Windows.Media.Imaging.PngBitmapDecoder(
                imageStreamSource, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat,
                System.Windows.Media.Imaging.BitmapCacheOption.Default);

                Console.Out.Write(fileNames[i] + ": " + decoder.Frames[0].PixelWidth + "x" + decoder.Frames[0].PixelHeight + "... ");

                // One small side is enough: with dim 150, 300x150 is removed and 151x151 is kept.
                if (decoder.Frames[0].PixelWidth <= dim || decoder.Frames[0].PixelHeight <= dim)
                {
                    Console.Out.Write(" removed.\n");
                    // The stream shares only read access, so it is closed before File.Delete.
                    imageStreamSource.Close();
                    File.Delete(fileNames[i]);
                }
                else
                {
                    Console.Out.Write(" kept.\n");
                    imageStreamSource.Close();
                }
            }
        }
    }
}
