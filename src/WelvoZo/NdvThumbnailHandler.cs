/*
 * Supplies shell thumbnails for .ndv files through SharpShell, extracting the embedded GIF from
 * the selected item's stream with Helpers and decoding it. It returns null when nothing usable is
 * found.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using SharpShell.Attributes;
using SharpShell.SharpThumbnailHandler;

namespace WelvoZo {
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.ClassOfExtension, ".ndv")]
    [Guid("98EEDEA4-DCB8-4574-86D5-FCDBBAACD444")]
    public class NdvThumbnailHandler : SharpThumbnailHandler, IDisposable {

        public NdvThumbnailHandler() {

        }

        public void Dispose() {
            // nop
        }

        protected override Bitmap GetThumbnailImage(uint width) {
            try {
                var img = Helpers.ByteArrayToImage(Helpers.NdvToByteArray(this.SelectedItemStream));
                if (img == null) {
                    return null;
                }
                // A decoded image that is not a Bitmap throws here and, like any parse error, is
                // logged and yields no thumbnail.
                return (Bitmap) img;
            } catch (Exception ex) {
                LogError("An exception occured opening the thumbnail file.", ex);
                return null;
            }
        }

    }
}
