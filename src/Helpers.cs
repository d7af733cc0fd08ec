/*
 * Reads big-endian integers, converts images to and from byte arrays, and pulls the GIF thumbnail
 * out of an .ndv stream. NdvToByteArray walks the file's index with the big-endian readers, and
 * ByteArrayToImage decodes the bytes it returns.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

public static class Helpers {
    /// <summary>
    /// Reverses in place and returns the same array, so the caller's buffer changes too.
    /// </summary>
    public static byte[] Reverse(this byte[] b) {
        Array.Reverse(b);
        return b;
    }

    /// <summary>
    /// Reversal puts big-endian bytes in the order BitConverter reads on a little-endian machine:
    /// bytes 01 02 become 02 01 and yield 258.
    /// </summary>
    public static UInt16 ReadUInt16BE(this BinaryReader binRdr) {
        return BitConverter.ToUInt16(binRdr.ReadBytesRequired(sizeof(UInt16)).Reverse(), 0);
    }

    public static Int16 ReadInt16BE(this BinaryReader binRdr) {
        return BitConverter.ToInt16(binRdr.ReadBytesRequired(sizeof(Int16)).Reverse(), 0);
    }

    public static UInt32 ReadUInt32BE(this BinaryReader binRdr) {
        return BitConverter.ToUInt32(binRdr.ReadBytesRequired(sizeof(UInt32)).Reverse(), 0);
    }

    public static UInt64 ReadUInt64BE(this BinaryReader binRdr) {
        return BitConverter.ToUInt64(binRdr.ReadBytesRequired(sizeof(UInt64)).Reverse(), 0);
    }

    public static int ReadInt32BE(this BinaryReader binRdr) {
        return BitConverter.ToInt32(binRdr.ReadBytesRequired(sizeof(Int32)).Reverse(), 0);
    }

    public static byte[] ReadBytesRequired(this BinaryReader binRdr, int byteCount) {
        var result = binRdr.ReadBytes(byteCount);

        // ReadBytes returns fewer bytes at end of stream rather than throwing, so a short read
        // becomes an exception here.
        if (result.Length != byteCount) {
            throw new EndOfStreamException(string.Format("{0} bytes required from stream, but only {1} returned.", byteCount, result.Length));
        }

        return result;
    }

    public static byte[] ImageToByteArray(Image imageIn) {
        using (var ms = new MemoryStream()) {
            imageIn.Save(ms, ImageFormat.Gif);
            return ms.ToArray();
        }
    }

    public static Image ByteArrayToImage(byte[] byteArrayIn) {
        if (byteArrayIn == null || byteArrayIn.Length == 0) {
            return null;
        }

        // The stream stays undisposed because an image loaded from a stream needs it open while
        // the image is used.
        var ms = new MemoryStream(byteArrayIn);
        return Image.FromStream(ms);
    }

    public static byte[] NdvToByteArray(Stream file) {
        var noResult = new byte[0];
        var reader = new BinaryReader(file, Encoding.UTF8);

        // Index start and end offsets are two big-endian 64-bit values at byte 120.
        reader.BaseStream.Position = 120;
        UInt64 indexOffset = reader.ReadUInt64BE();
        UInt64 indexEndOffset = reader.ReadUInt64BE();

        // An empty, reversed or out-of-file index range gives an empty array, which
        // ByteArrayToImage turns into null.
        if (indexEndOffset <= indexOffset || indexEndOffset > (UInt64)file.Length) {
            return noResult;
        }

        reader.BaseStream.Position = (long)indexOffset;

        // id_table
        var tableSize = reader.ReadUInt32BE();
        // Each section begins with a size; when it is nonzero, a 32-bit length follows and that
        // many bytes are skipped.
        if (tableSize > 0) {
            var idLen = reader.ReadUInt32BE();
            reader.BaseStream.Position += idLen;
        }

        // link ?
        reader.BaseStream.Position += 8;

        // meta1
        var meta1Size = reader.ReadUInt32BE();
        if (meta1Size > 0) {
            var meta1DataSize = reader.ReadUInt32BE();
            reader.BaseStream.Position += meta1DataSize;
        }

        // thumbnail
        var thumbSize = reader.ReadUInt32BE();
        if (thumbSize > 0) {
            var thumbDataSize = reader.ReadUInt32BE();

            reader.BaseStream.Position += 1; // gif file is preceded by a 0x00 byte

            // The size counts the leading 0x00 byte, so 1001 means 1000 GIF bytes; zero is
            // rejected since subtracting one would wrap.
            if (thumbDataSize == 0
                || thumbDataSize - 1 > int.MaxValue
                || thumbDataSize - 1 > reader.BaseStream.Length - reader.BaseStream.Position) {
                return noResult;
            }

            return reader.ReadBytes((int)(thumbDataSize - 1));
        }

        return noResult;
    }
}
