/*
 * Draws a 40 x 20 texture with a differently coloured corner block and reads framebuffer pixels
 * back, checking that the image appears neither flipped nor mirrored.
 */
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using Xunit;

namespace Prireto.Tests
{
    public class TextureTest
    {
        [Fact]
        public void ATextureIsDrawnUpright()
        {
            using (var game = new Game())
            {
                game.Frames(1);
                // In the bitmap's y-down coordinates, red is top-left, lime top-right, yellow
                // bottom-left and blue everywhere else.
                var bitmap = new Bitmap(40, 20);
                for (int x = 0; x < 40; x++)
                {
                    for (int y = 0; y < 20; y++)
                    {
                        var color = Color.Blue;
                        if (x < 10 && y < 10) color = Color.Red;
                        if (x >= 30 && y < 10) color = Color.Lime;
                        if (x < 10 && y >= 10) color = Color.Yellow;
                        bitmap.SetPixel(x, y, color);
                    }
                }
                var texture = new Texture(bitmap);
                // Clearing first means only the rectangle's colours can match.
                GL.Clear(ClearBufferMask.ColorBufferBit);
                texture.Bind();
                // The image goes up as it is, row after row.
                GL.GetTexLevelParameter(TextureTarget.Texture2D, 0, GetTextureParameter.TextureWidth, out int width);
                Assert.Equal(40, width);
                // Drawing in white keeps the texture colours untinted.
                GL.Color4(1d, 1d, 1d, 1d);
                // Centred on the 1280x720 screen: x 620..660 and y 350..370, y upwards.
                game.P.draw_manager.DrawRect(0, 0, 40, 20);
                // GL's y runs upward, so y 365 is in the rectangle's upper half. Red there means
                // the bitmap's top row was drawn on top.
                Assert.Equal(Color.Red.ToArgb(), Game.Pixel(625, 365).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), Game.Pixel(655, 365).ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), Game.Pixel(625, 355).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), Game.Pixel(655, 355).ToArgb());
                texture.Dispose();
            }
        }
    }
}
