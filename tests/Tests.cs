/*
 * Tests the Helpers conversions and the thumbnail handler against .ndv files built in memory. Ndv
 * writes a minimal index holding a GIF of a blank 5x3 bitmap, and its parameters break one size or
 * offset at a time. The tests check that the GIF comes back intact, that each broken layout gives
 * an empty array, and that the handler turns these into a bitmap or null.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using WelvoZo;
using Xunit;

public class HelpersTests {
    static readonly byte[] Gif = Helpers.ImageToByteArray(new Bitmap(5, 3));

    /// <summary>
    /// The array is reversed in place, so on a little-endian host the BitConverter bytes are
    /// written big-endian.
    /// </summary>
    static void WriteBE(BinaryWriter w, byte[] b) {
        Array.Reverse(b);
        w.Write(b);
    }

    // An .ndv laid out as NdvToByteArray reads it: the index offsets at byte 120, then the index.
    public static byte[] Ndv(uint thumbSize = 1, long dataSize = -1, long indexEnd = -1) {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        // The index begins at 136, right after the two 8-byte offsets at 120 and 128.
        ms.Position = 136;
        WriteBE(w, BitConverter.GetBytes(1u)); // id table
        WriteBE(w, BitConverter.GetBytes(2u));
        w.Write(new byte[2 + 8]); // id, link
        WriteBE(w, BitConverter.GetBytes(1u)); // meta1
        WriteBE(w, BitConverter.GetBytes(3u));
        w.Write(new byte[3]);
        WriteBE(w, BitConverter.GetBytes(thumbSize));
        // The default is Gif.Length + 1 because one zero byte comes before the GIF.
        WriteBE(w, BitConverter.GetBytes((uint)(dataSize < 0 ? Gif.Length + 1 : dataSize)));
        w.Write((byte)0);
        w.Write(Gif);
        // The offsets are written last so that the default index end can be the finished stream
        // length.
        ms.Position = 120;
        WriteBE(w, BitConverter.GetBytes(136ul));
        WriteBE(w, BitConverter.GetBytes((ulong)(indexEnd < 0 ? ms.Length : indexEnd)));
        return ms.ToArray();
    }

    [Fact]
    public void ImageToByteArrayGivesGifThatReadsBack() {
        Assert.Equal("GIF8", Encoding.ASCII.GetString(Gif, 0, 4));

        var img = Helpers.ByteArrayToImage(Gif);
        Assert.Equal(5, img.Width);
        Assert.Equal(3, img.Height);

        Assert.Null(Helpers.ByteArrayToImage(null));
        Assert.Null(Helpers.ByteArrayToImage(new byte[0]));
    }

    [Fact]
    public void NdvToByteArrayGivesTheGif() {
        Assert.Equal(Gif, Helpers.NdvToByteArray(new MemoryStream(Ndv())));
    }

    [Fact]
    public void NdvToByteArrayGivesEmptyWithoutThumbnail() {
        var length = Ndv().Length;
        Assert.Empty(Helpers.NdvToByteArray(new MemoryStream(Ndv(thumbSize: 0))));
        Assert.Empty(Helpers.NdvToByteArray(new MemoryStream(Ndv(indexEnd: 136))));
        // An index end one byte past the data exceeds the stream.
        Assert.Empty(Helpers.NdvToByteArray(new MemoryStream(Ndv(indexEnd: length + 1))));
        Assert.Empty(Helpers.NdvToByteArray(new MemoryStream(Ndv(dataSize: 0))));
        Assert.Empty(Helpers.NdvToByteArray(new MemoryStream(Ndv(dataSize: Gif.Length + 2))));
    }

    [Fact]
    public void BigEndianReaders() {
        // The bytes 0xFF 0xFE read as -2, and 0,0,0,0,0,0,1,0 read as 256. Only the final 7 is
        // then left, so the last 16-bit read throws.
        var reader = new BinaryReader(new MemoryStream(new byte[] {
            1, 2, 0xFF, 0xFE, 0, 0, 0, 5, 0xFF, 0xFF, 0xFF, 0xFB, 0, 0, 0, 0, 0, 0, 1, 0, 7 }));
        Assert.Equal(0x0102, reader.ReadUInt16BE());
        Assert.Equal(-2, reader.ReadInt16BE());
        Assert.Equal(5u, reader.ReadUInt32BE());
        Assert.Equal(-5, reader.ReadInt32BE());
        Assert.Equal(256ul, reader.ReadUInt64BE());
        Assert.Throws<EndOfStreamException>(() => reader.ReadUInt16BE());
    }
}

public class NdvThumbnailHandlerTests {
    static Bitmap Thumbnail(byte[] ndv) {
        var handler = new NdvThumbnailHandler();
        handler.Initialize(new MemoryStream(ndv));
        return handler.GetThumbnail(256);
    }

    [Fact]
    public void GivesTheGifAsBitmap() {
        var bmp = Thumbnail(HelpersTests.Ndv());
        Assert.Equal(5, bmp.Width);
        Assert.Equal(3, bmp.Height);
    }

    [Fact]
    public void ShortFileOrNoThumbnailGivesNull() {
        // 135 bytes ends one short of the index start at 136.
        Assert.Null(Thumbnail(new byte[135]));
        Assert.Null(Thumbnail(HelpersTests.Ndv(thumbSize: 0)));
    }
}
