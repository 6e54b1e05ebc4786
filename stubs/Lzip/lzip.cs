// Stand-in for the zip plug-in class `lzip` (entries of a zip held in memory), handing on to System.IO.Compression.ZipArchive.
// Only the in-memory form is stood in: the archive is the byte buffer (the file path argument is not used when a buffer is given).
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
	static ZipArchiveEntry Find(ZipArchive archive, string entry)
	{
		foreach (ZipArchiveEntry e in archive.Entries)
		{
			if (e.FullName == entry) return e;
		}
		return null;
	}

	static ZipArchive Open(string zipArchive, byte[] FileBuffer)
	{
		if (FileBuffer != null) return new ZipArchive(new MemoryStream(FileBuffer, false), ZipArchiveMode.Read);
		if (zipArchive != null && File.Exists(zipArchive)) return new ZipArchive(File.OpenRead(zipArchive), ZipArchiveMode.Read);
		return null;
	}

	// True when the archive (a file, or the buffer when one is given) holds that entry.
	public static bool entryExists(string zipArchive, string entry, byte[] FileBuffer = null)
	{
		try
		{
			using (ZipArchive archive = Open(zipArchive, FileBuffer))
			{
				return archive != null && Find(archive, entry) != null;
			}
		}
		catch (InvalidDataException)
		{
			return false;
		}
	}

	// The uncompressed bytes of an entry, or null when it is missing or the archive cannot be read.
	public static byte[] entry2Buffer(string zipArchive, string entry, byte[] FileBuffer = null, string password = null)
	{
		try
		{
			using (ZipArchive archive = Open(zipArchive, FileBuffer))
			{
				ZipArchiveEntry e = archive == null ? null : Find(archive, entry);
				if (e == null) return null;
				using (Stream s = e.Open())
				using (MemoryStream output = new MemoryStream())
				{
					s.CopyTo(output);
					return output.ToArray();
				}
			}
		}
		catch (InvalidDataException)
		{
			return null;
		}
	}
}
