/*
 * Runs the built extractor under a pseudo-terminal from a temporary directory and checks its
 * printed lines and written files. One test feeds two complete images with filler and an
 * unterminated trailing header; the other checks the usage text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class PngExtractTests {
  // Runs the built program in a terminal, as a user does; the closed input ends its wait for a key.
  static string Run(string workDir, string args) {
    string dll = Path.Combine(AppContext.BaseDirectory, "PngExtract.dll");
    // script -qec runs the quoted command in a pseudo-terminal and sends its typescript to
    // /dev/null.
    var info = new ProcessStartInfo("script", new[] { "-qec", "dotnet \"" + dll + "\" " + args, "/dev/null" }) {
      WorkingDirectory = workDir, RedirectStandardInput = true, RedirectStandardOutput = true
    };
    using var p = Process.Start(info);
    p.StandardInput.Close();
    string output = p.StandardOutput.ReadToEnd();
    p.WaitForExit();
    return output;
  }

  [Fact]
  public void ExtractsEachImageBesideTheInput() {
    string top = Directory.CreateTempSubdirectory().FullName;
    string dir = Directory.CreateDirectory(Path.Combine(top, "d")).FullName;
    byte[] header = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46 };
    byte[] first = header.Concat(new byte[] { 0x01, 0xFF, 0xD9 }).ToArray();
    byte[] second = header.Concat(new byte[] { 0x02, 0x03, 0xFF, 0xD9 }).ToArray();
    // Offsets: first covers 0x2 to 0xF exclusive, filler sits at 0xF, second covers 0x10 to 0x1E
    // exclusive, and the final header has no end marker.
    byte[] input = new byte[] { 0x61, 0x62 }.Concat(first).Concat(new byte[] { 0x7A })
      .Concat(second).Concat(header).Concat(new byte[] { 0x05 }).ToArray();
    File.WriteAllBytes(Path.Combine(dir, "x.bin"), input);

    string output = Run(top, "d/x.bin");

    Assert.Contains("Extracting: 0x2 to 0xF.jpg", output);
    Assert.Contains("Extracting: 0x10 to 0x1E.jpg", output);
    Assert.Equal(first, File.ReadAllBytes(Path.Combine(dir, "0x2 to 0xF.jpg")));
    Assert.Equal(second, File.ReadAllBytes(Path.Combine(dir, "0x10 to 0x1E.jpg")));
    // The input plus two images, so the unterminated header yields no file.
    Assert.Equal(3, Directory.GetFiles(dir).Length);
    // Only d remains, so nothing was written to the working directory.
    Assert.Single(Directory.GetFileSystemEntries(top));
    Directory.Delete(top, true);
  }

  [Fact]
  public void PrintsUsageForTwoArguments() {
    Assert.Contains("Usage: JpgExtract file.bin", Run(Path.GetTempPath(), "a b"));
  }
}
