using System.Drawing;
using System.IO;
using System.Text;
using WelvoZo;
using Xunit;

public class HelpersTests {
    [Fact]
    public void ImageToByteArrayGivesGifThatReadsBack() {
        var gif = Helpers.ImageToByteArray(new Bitmap(5, 3));
        Assert.Equal("GIF8", Encoding.ASCII.GetString(gif, 0, 4));

        var img = Helpers.ByteArrayToImage(gif);
        Assert.Equal(5, img.Width);
        Assert.Equal(3, img.Height);

        Assert.Null(Helpers.ByteArrayToImage(null));
        Assert.Null(Helpers.ByteArrayToImage(new byte[0]));
    }
}

public class NdvThumbnailHandlerTests {
    [Fact]
    public void ShortFileGivesNull() {
        var handler = new NdvThumbnailHandler();
        handler.Initialize(new MemoryStream(new byte[135]));
        Assert.Null(handler.GetThumbnail(256));
    }
}
