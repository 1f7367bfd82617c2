/*
 * Reads an image's pixels into a flat byte array, 4 bytes a pixel, row after row, in the
 * in-memory byte order of Format32bppArgb: the layout BinaryImage.GetBitmap writes back.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Teltelix.Teltelix
{
    public class ImageToBinary_32bitRGBA : IDisposable
    {
        public byte[] pixels;
        public int width;
        public int height;

        public ImageToBinary_32bitRGBA(Image image)
        {
            width = image.Width;
            height = image.Height;
            pixels = new byte[width * height * 4];
            // A Bitmap is read as it is; any other Image is drawn into one first.
            Bitmap bmp = image as Bitmap ?? new Bitmap(image);
            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpData.Scan0, pixels, 0, pixels.Length);
            bmp.UnlockBits(bmpData);
            if (bmp != image)
            {
                bmp.Dispose();
            }
        }

        public void Dispose()
        {
        }
    }
}
