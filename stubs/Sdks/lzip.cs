// Stand-in for the lzip native zip/gzip plugin: real gzip and deflate, on System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
    /// <summary>
    /// Compresses source into outBuffer as gzip (raw deflate without header and footer) and returns
    /// the compressed length, or -1 when outBuffer is too small.
    /// </summary>
    public static int gzip(byte[] source, byte[] outBuffer, int level, bool addHeader, bool addFooter)
    {
        byte[] zip = Compress(source, level, addHeader || addFooter);
        if (zip.Length > outBuffer.Length)
        {
            return -1;
        }
        Array.Copy(zip, outBuffer, zip.Length);
        return zip.Length;
    }

    /// <summary>
    /// Decompresses source into outBuffer and returns the decompressed length, or -1 when the data
    /// is not valid or does not fit.
    /// </summary>
    public static int unGzip(byte[] source, byte[] outBuffer, bool hasHeader, bool hasFooter)
    {
        byte[] data = Decompress(source, hasHeader || hasFooter);
        if (data == null || data.Length > outBuffer.Length)
        {
            return -1;
        }
        Array.Copy(data, outBuffer, data.Length);
        return data.Length;
    }

    public static byte[] compressBuffer(byte[] source, int level)
    {
        return Compress(source, level, true);
    }

    /// <summary>
    /// Gives null when the data is not valid.
    /// </summary>
    public static byte[] decompressBuffer(byte[] source)
    {
        return Decompress(source, true);
    }

    static byte[] Compress(byte[] source, int level, bool gzip)
    {
        CompressionLevel compression = level <= 0 ? CompressionLevel.NoCompression : level <= 3 ? CompressionLevel.Fastest : level >= 9 ? CompressionLevel.SmallestSize : CompressionLevel.Optimal;
        using (MemoryStream output = new MemoryStream())
        {
            using (Stream z = gzip ? new GZipStream(output, compression, true) : new DeflateStream(output, compression, true))
            {
                z.Write(source, 0, source.Length);
            }
            return output.ToArray();
        }
    }

    static byte[] Decompress(byte[] source, bool gzip)
    {
        try
        {
            using (MemoryStream input = new MemoryStream(source))
            using (Stream z = gzip ? new GZipStream(input, CompressionMode.Decompress) : new DeflateStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                z.CopyTo(output);
                return output.ToArray();
            }
        }
        catch (InvalidDataException)
        {
            return null;
        }
    }
}
