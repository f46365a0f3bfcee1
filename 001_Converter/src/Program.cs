/*
 * Pairs the PNG files in the current directory by sorted name and runs a convert command for each
 * image and mask pair through the command shell, writing a numbered PNG that takes its opacity
 * from the mask. Each pair whose command writes nothing to standard error is moved into a done
 * subfolder.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Converter
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.Out.WriteLine("Getting files to process...");
            String[] files = Directory.GetFiles(".", "*.png");
            Array.Sort(files);
            int gifFrame = 0;
            // Files are sorted, so they are paired in name order: an image, then its mask.
            // With an odd count, the last file is left unprocessed.
            for (int i = 0; i < files.Length - 1; i += 2)
            {
                // GetFiles returns names with a leading .\ part, and stripping it lets the same
                // bare name be reused under done.
                files[i] = files[i].Replace(".\\", "");
                files[i + 1] = files[i + 1].Replace(".\\", "");

                Console.Out.WriteLine("Masking image " + files[i] + " with mask " + files[i + 1] + "...");
                
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = false;
                startInfo.WorkingDirectory = Directory.GetCurrentDirectory();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = Environment.GetEnvironmentVariable("ComSpec") ?? @"C:\Windows\System32\cmd.exe";
                startInfo.Verb = "runas";
                startInfo.RedirectStandardError = true;
                startInfo.RedirectStandardOutput = true;
                // The output name is the pair counter padded to four digits, so the third pair
                // writes 0002.png.
                startInfo.Arguments = "/C convert \"" + files[i] + "\" \"" + files[i + 1] + "\" -alpha Off -compose CopyOpacity -composite " + gifFrame.ToString().PadLeft(4, '0') + ".png";
                Process p = Process.Start(startInfo);
                // Both pipes are drained before the wait, so a full pipe cannot stall the child.
                p.BeginOutputReadLine();
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                p.Dispose();

                // Success is judged only by an empty standard error, and the exit code is not
                // read.
                if (error.Length == 0)
                {
                    Console.Out.WriteLine("Done. Moving image and mask to done...");
                    Directory.CreateDirectory(@".\done");
                    Directory.Move(files[i], @".\done\" + files[i]);
                    Directory.Move(files[i + 1], @".\done\" + files[i + 1]);
                }
                else
                {
                    Console.Out.WriteLine("An error occured masking these two images.");
                }

                // The counter also advances for failed pairs, so frame numbers follow pair
                // position.
                gifFrame += 1;
            }
        }
    }
}
