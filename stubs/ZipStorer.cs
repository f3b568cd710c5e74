// Small replacement for ZipStorer, a single-file zip library that no registry here serves. It has
// only what FirewallService.SetLockMode calls and hands the work on to the framework's
// System.IO.Compression.ZipArchive. ZipArchive on .NET Framework writes no comments, so the
// archive and entry comments are not stored.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace WindowsFirewallControl
{
    public class ZipStorer : IDisposable
    {
        public enum Compression
        {
            Store,
            Deflate
        }

        public class ZipFileEntry
        {
            internal ZipFileEntry(string filenameInZip)
            {
                FilenameInZip = filenameInZip;
            }

            internal string FilenameInZip { get; }
        }

        private readonly ZipArchive archive;

        private ZipStorer(Stream stream, ZipArchiveMode mode)
        {
            archive = new ZipArchive(stream, mode);
        }

        /// <summary>
        /// Creates a new archive at the path, replacing any file there.
        /// </summary>
        public static ZipStorer Create(string filename, string comment)
        {
            return new ZipStorer(new FileStream(filename, FileMode.Create, FileAccess.ReadWrite), ZipArchiveMode.Create);
        }

        /// <summary>
        /// Opens an existing archive, read-only for FileAccess.Read and for update otherwise.
        /// </summary>
        public static ZipStorer Open(string filename, FileAccess access)
        {
            if (access == FileAccess.Read)
                return new ZipStorer(new FileStream(filename, FileMode.Open, FileAccess.Read), ZipArchiveMode.Read);

            return new ZipStorer(new FileStream(filename, FileMode.Open, FileAccess.ReadWrite), ZipArchiveMode.Update);
        }

        public void AddFile(Compression method, string pathname, string filenameInZip, string comment)
        {
            var level = method == Compression.Store ? CompressionLevel.NoCompression : CompressionLevel.Optimal;
            var entry = archive.CreateEntry(filenameInZip, level);
            entry.LastWriteTime = File.GetLastWriteTime(pathname);

            using (var input = File.OpenRead(pathname))
            using (var output = entry.Open())
            {
                input.CopyTo(output);
            }
        }

        public List<ZipFileEntry> ReadCentralDir()
        {
            return archive.Entries.Select(e => new ZipFileEntry(e.FullName)).ToList();
        }

        public void ExtractFile(ZipFileEntry zfe, string filename)
        {
            using (var input = archive.GetEntry(zfe.FilenameInZip).Open())
            using (var output = File.Create(filename))
            {
                input.CopyTo(output);
            }
        }

        /// <summary>
        /// Writes the archive and releases its file.
        /// </summary>
        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
