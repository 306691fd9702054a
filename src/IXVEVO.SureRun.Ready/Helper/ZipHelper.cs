/*
 * Unpacks a zip archive into one folder and GZip-compresses or decompresses byte arrays in memory.
 * ExtractZip catches every exception, logs it through HpLogger and reports the outcome as a bool,
 * while Compress and Decompress are extension methods that let exceptions reach the caller.
 */
using System;
using System.IO;
using System.IO.Compression;
using IXVEVO.SureRun.Ready.Logging;

namespace IXVEVO.SureRun.Ready.Helper
{
    public static class ZipHelper
    {
        public static bool ExtractZip(string destDir, string zipPath)
        {
            var successful = false;

            try
            {
                using (var archive = ZipFile.OpenRead(zipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Only the entry's file name is kept, so archive subfolders are flattened
                        // into destDir and a later entry with the same name overwrites an earlier
                        // one. Folder entries have an empty name and are skipped.
                        if (string.IsNullOrEmpty(entry.Name)) continue;
                        var path = Path.Combine(destDir, entry.Name);
                        HpLogger.Log.Verbose($"Extracting {entry.Name} to {path}");
                        entry.ExtractToFile(path, true);
                    }
                }
                // Reached only when every entry has been written; a failure midway leaves the
                // earlier files in destDir and returns false.
                successful = true;
            }
            catch (Exception e)
            {
                HpLogger.Log.Exception(e, "HEP Exception");
            }

            return successful;
        }

        public static byte[] Compress(this byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var output = new MemoryStream())
            {
                using (var compressionStream = new GZipStream(output, CompressionMode.Compress))
                {
                    input.CopyTo(compressionStream);
                    compressionStream.Flush();
                }
                // Read after the GZipStream is disposed, because that disposal writes the final
                // block and footer; disposal also closes output, but MemoryStream.ToArray still
                // works afterwards.
                return output.ToArray();
            }
        }

        public static byte[] Decompress(this byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var output = new MemoryStream())
            {
                // Data that is not valid GZip makes the copy throw, and nothing here catches it.
                using (var decompressionStream = new GZipStream(input, CompressionMode.Decompress))
                {
                    decompressionStream.CopyTo(output);
                }
                return output.ToArray();
            }
        }
    }
}
