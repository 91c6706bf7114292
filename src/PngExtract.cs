/*
 * Reads the file named on the command line and carves out byte runs that start with a fixed header
 * pattern and end with a fixed trailer pattern, writing each run as its own file beside the input.
 * Main passes both patterns to WriteFiles, which alternates ByteSearch calls for header then
 * trailer, resumes each header search where the previous run ended, and copies each span with
 * IsolateBytes.
 */
using System;
using System.IO;

class PngExtract {
  public static int ByteSearch(byte[] data, int StartPos, byte[] pattern) {
    int result = -1;
    // The loop bound keeps i + j inside data; an empty pattern never sets result, so the search
    // returns -1.
    for (int i = StartPos; i < data.Length - (pattern.Length - 1); ++i) {
      for (int j = 0; j < pattern.Length; ++j) {
        if (data[i+j] != pattern[j]) {
          result = -1;
          break;
        } else {
          result = i;
        }
      }
      if (result != -1)
        break;
    }

    return result;
  }

  // Seperate region
  private static byte[] IsolateBytes(byte[] data, int StartPos, int EndPos) {
    int length = EndPos - StartPos;
    byte[] result = new byte[length];
    Array.Copy(data, StartPos, result, 0, length);
    return result;
  }

  // Write files
  private static void WriteFiles(byte[] data, byte[] header, byte[] end, string path, string ext) {
    int iHeader = 0;
    int iEnd = 0;
    while (true) {
      iHeader = ByteSearch(data, iEnd, header);
      if (iHeader == -1)
        break;
      iEnd = ByteSearch(data, iHeader, end);
      if (iEnd == -1) {
        iEnd = data.Length - 1;
        break;
      }
      // Moves iEnd past the trailer so the copy includes it and the next header search starts
      // after it.
      iEnd += end.Length;

      byte[] result = IsolateBytes(data, iHeader, iEnd);
      // A run from offset 16 to 300 gets the name "0x10 to 0x12C.jpg".
      string toFile = "0x" + iHeader.ToString("x").ToUpper() +
                      " to 0x" + iEnd.ToString("x").ToUpper() +
                      "." + ext;
      Console.WriteLine("Extracting: " + toFile);
      File.WriteAllBytes(Path.Combine(path, toFile), result);
    }
  }

  // Main
  static void Main(string[] args) {
    if (args.Length == 1) {
      byte[] data = File.ReadAllBytes(args[0]);
      byte[] jpgHeader = new byte[] {0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46 }, jpgEnd = new byte[] { 0xFF, 0xD9 };
      string jpgExt;
      // JPG
      jpgExt = "jpg";
      WriteFiles(data, jpgHeader, jpgEnd, Path.GetDirectoryName(Path.GetFullPath(args[0])), jpgExt);
    } else {
      Console.WriteLine("JpgExtract 1.0, (c) Sample Author");
      Console.WriteLine("Usage: JpgExtract file.bin");
    }

    Console.WriteLine();
    Console.WriteLine("Press any key . . .");
    Console.ReadKey(true);
  }
}
