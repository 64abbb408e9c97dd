// Stand-in for SevenZip.SevenZipCompressor (SevenZipSharp, a wrapper of the native 7z.dll; not served
// by any registry). The parts pack a folder into a ".zip" backup, so this writes a zip archive with
// the framework's ZipFile; the native library path is only remembered.
using System;
using System.IO;
using System.IO.Compression;

namespace SevenZip
{
    public enum CompressionLevel
    {
        None,
        Fast,
        Low,
        Normal,
        High,
        Ultra,
    }

    /// <summary>Progress of an archive operation, in percent.</summary>
    public partial class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(byte percentDone, byte percentDelta) { PercentDone = percentDone; PercentDelta = percentDelta; }
        public byte PercentDone { get; }
        public byte PercentDelta { get; }
    }

    public partial class SevenZipCompressor
    {
        public static string LibraryPath { get; private set; }

        /// <summary>Where the native library would be loaded from (kept; the zip writer needs none).</summary>
        public static void SetLibraryPath(string libraryPath) { LibraryPath = libraryPath; }

        public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Normal;

        /// <summary>Packs every file under directory (paths relative to it) into archiveName.</summary>
        public void CompressDirectory(string directory, string archiveName)
        {
            System.IO.Compression.CompressionLevel level =
                CompressionLevel == CompressionLevel.None ? System.IO.Compression.CompressionLevel.NoCompression
                : CompressionLevel == CompressionLevel.Fast || CompressionLevel == CompressionLevel.Low ? System.IO.Compression.CompressionLevel.Fastest
                : System.IO.Compression.CompressionLevel.Optimal;
            if (File.Exists(archiveName))
                File.Delete(archiveName);
            ZipFile.CreateFromDirectory(directory, archiveName, level, false);
        }
    }
}
