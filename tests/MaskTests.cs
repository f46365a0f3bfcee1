/*
 * Tests run the built converter under mono in a fresh temp folder, make input PNGs there with
 * ImageMagick's convert, then check which files it writes, moves or leaves. Run starts any program
 * in that folder and returns its standard output, Mask runs the converter, and Has checks for a
 * file there.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Runs the built 001 Converter.exe as the README starts it, in a fresh folder of PNGs.
public class MaskTests : IDisposable
{
    static readonly string Checkout = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(dir, true);

    string Run(string file, string arguments)
    {
        // Setting the environment on start affects only the child process, not the test process.
        var start = new ProcessStartInfo(file, arguments) { WorkingDirectory = dir, RedirectStandardOutput = true };
        start.Environment["ComSpec"] = Path.Combine(Checkout, "stubs/cmd.exe");
        start.Environment["MONO_IOMAP"] = "all";
        using var process = Process.Start(start);
        // Reading all output before WaitForExit keeps a full output pipe from stalling both
        // processes.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    string Mask() => Run("mono", Path.Combine(Checkout, "001_Converter/bin/Debug/net48/Converter.exe"));

    bool Has(string path) => File.Exists(Path.Combine(dir, path));

    [Fact]
    public void MasksPairsInNameOrderIntoFrames()
    {
        Run("convert", "-size 2x2 xc:rgb(200,100,50) a.png");
        Run("convert", "-size 2x2 xc:rgb(64,64,64) b.png");
        Run("convert", "-size 2x2 xc:blue c.png");
        Run("convert", "-size 2x2 xc:white d.png");
        Run("convert", "-size 2x2 xc:green e.png");

        Mask();

        Assert.True(Has("0000.png") && Has("0001.png"));
        // Frame 0000 keeps a's colour, and its alpha equals b's grey level of 64.
        Assert.Equal("200,100,50,64", Run("convert", "0000.png -format %[fx:round(255*r)],%[fx:round(255*g)],%[fx:round(255*b)],%[fx:round(255*a)] info:"));
        Assert.All(new[] { "a", "b", "c", "d" }, name => Assert.True(Has($"done/{name}.png")));
        // The fifth file has no partner, so it stays unmoved.
        Assert.True(Has("e.png"));
    }

    [Fact]
    public void LeavesPairWhoseMaskIsNoPicture()
    {
        Run("convert", "-size 2x2 xc:red a.png");
        File.WriteAllText(Path.Combine(dir, "b.png"), "not a picture");

        Assert.Contains("An error occured masking these two images.", Mask());
        Assert.True(Has("a.png") && Has("b.png"));
    }
}
