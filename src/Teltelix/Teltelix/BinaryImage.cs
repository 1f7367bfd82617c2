/*
 * Holds an image as a flat byte array with px_size (4) bytes per pixel, stored row after row. It
 * can be copied from another BinaryImage, read from an Image or a file through
 * ImageToBinary_32bitRGBA, or created blank. GetBitmap writes the bytes back into a new 32-bit
 * ARGB Bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace Teltelix.Teltelix
{
    public class BinaryImage : IDisposable
    {
        public byte[] pixels;
        public int width;
        public int height;
        public int size;
        public int px_size = 4;

        #region ctor

        public BinaryImage(BinaryImage img)
        {
            this.width = img.width;
            this.height = img.height;
            // The copy gets its own array, so changing one image's pixels leaves the other
            // unchanged.
            this.size = img.pixels.Count();
            this.pixels = new byte[size];

            Array.Copy(img.pixels, this.pixels, size);
        }
        public BinaryImage(Image image)
        {
            using (var bin = new ImageToBinary_32bitRGBA(image))
            {
                this.pixels = bin.pixels;
                this.width = bin.width;
                this.height = bin.height;
                this.size = pixels.Count();
            }
        }
        public BinaryImage(string file_path)
        {
            using (var img = Image.FromFile(file_path))
            using (var bin = new ImageToBinary_32bitRGBA(img))
            {
                pixels = bin.pixels;
                width = bin.width;
                height = bin.height;
                size = pixels.Count();
            }
        }

        public BinaryImage(int width, int height)
        {
            this.width = width;
            this.height = height;

            // For example, 2 by 3 pixels gives 24 bytes, all zero.
            size = width * height * px_size;
            pixels = new byte[size];
            for (int i = 0; i < size; ++i)
            {
                pixels[i] = 0;
            }
        }

        #endregion
        public Bitmap GetBitmap()
        {
            Rectangle rect = new Rectangle(0, 0, width, height);

            Bitmap bmp = new Bitmap(width, height);
            BitmapData bmpData = bmp.LockBits(rect,
                System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            // Bitmapに書き込む
            // A single straight copy works because a 32bpp bitmap's stride is width × 4, so the
            // rows line up with no padding. The bytes are taken in the bitmap's in-memory order
            // for Format32bppArgb.
            Marshal.Copy(pixels, 0, bmpData.Scan0, pixels.Length);

            bmp.UnlockBits(bmpData);

            return bmp;
        }

        public void Dispose()
        {
        }
    }
}
