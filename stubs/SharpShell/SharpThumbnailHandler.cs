// Stand-in for SharpShell, which isn't available here: the base class of a thumbnail handler, with
// the two calls that Windows Explorer, the host, makes.
using System;
using System.Drawing;
using System.IO;

namespace SharpShell.SharpThumbnailHandler {
    public abstract class SharpThumbnailHandler {
        protected Stream SelectedItemStream { get; private set; }

        protected abstract Bitmap GetThumbnailImage(uint width);

        protected void LogError(string message, Exception exception) {
            Console.Error.WriteLine(message);
            Console.Error.WriteLine(exception);
        }

        // Explorer hands over the file's stream.
        public void Initialize(Stream stream) {
            SelectedItemStream = stream;
        }

        // Explorer asks for the thumbnail.
        public Bitmap GetThumbnail(uint width) {
            return GetThumbnailImage(width);
        }
    }
}
