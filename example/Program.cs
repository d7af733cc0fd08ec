using System;
using System.Drawing.Imaging;
using System.IO;
using WelvoZo;

// Does Explorer's part: hands an .ndv file's stream to the handler and saves the thumbnail as PNG.
public static class Program {
    public static int Main(string[] args) {
        if (args.Length != 2) {
            Console.WriteLine("usage: dotnet run --project example -- FILE.ndv OUT.png");
            return 1;
        }

        using (var file = File.OpenRead(args[0]))
        using (var handler = new NdvThumbnailHandler()) {
            handler.Initialize(file);
            var bmp = handler.GetThumbnail(256);
            if (bmp == null) {
                Console.WriteLine("{0} has no thumbnail.", args[0]);
                return 1;
            }

            bmp.Save(args[1], ImageFormat.Png);
            Console.WriteLine("{0}x{1}", bmp.Width, bmp.Height);
        }
        return 0;
    }
}
