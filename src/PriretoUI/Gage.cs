/*
 * Draws a vertical segmented gauge with OpenGL. value and max are first divided by down_scale, and
 * each row of the gauge then stands for 10 units. Each row is a grey cell with a 2-pixel black
 * border, filled line by line in the color_r/g/b colour up to the scaled value.
 */
using OpenTK.Graphics.OpenGL;

namespace PriretoUI
{
    public class Gage
    {
        public int value = 15;
        public int max = 30;
        public int down_scale = 1;
        public double color_r = 0.3;
        public double color_g = 1;
        public double color_b = 0.3;

        public void Draw(double x,double y)
        {
            GL.BindTexture(TextureTarget.Texture2D, 0);

            int width = 20;
            int height = 10;
            int height_half = 12;


            float _x = (float)x;
            float _y = (float)y;
            int border_size = 2;
            // Integer division: a down_scale of 0 throws, and a scaled max that is not a multiple
            // of 10 loses its remainder, so max 35 gives 3 rows.
            int max_ = max / down_scale;
            int now_ = value / down_scale;

            for (int row = 0; row < max_ / height; ++row)
            {
                // Rows advance by height_half (12) while each row holds height (10) lines, which
                // leaves room for the borders.
                _y = (float)y + row*height_half ;

                GL.Color4(0.6, 0.6, 0.6, 1.0);
                Prireto.Prireto.prireto.draw_manager.DrawRect(_x, _y, width, height_half, 0);

                GL.Color4(0.0, 0.0, 0.0, 1.0);
                for (int border = 0; border < border_size; ++border)
                {
                    Prireto.Prireto.prireto.draw_manager.DrawRect(_x, _y-height_half/2+border, width+border_size, 1, 0);
                }
                for (int border = 0; border < border_size; ++border)
                {
                    Prireto.Prireto.prireto.draw_manager.DrawRect(_x, _y+height_half/2 + border, width + border_size, 1, 0);
                }
                for (int border = 0; border < border_size; ++border)
                {
                    Prireto.Prireto.prireto.draw_manager.DrawRect(_x - width / 2 + border, _y, 1, height_half+border_size, 0);
                }
                for (int border = 0; border < border_size; ++border)
                {
                    Prireto.Prireto.prireto.draw_manager.DrawRect(_x + width / 2 + border, _y, 1, height_half + border_size, 0);
                }

                for (int line = 0; line < height; ++line)
                {
                    if (row * height + line >= now_)
                    {
                        GL.Color4(0.6, 0.6, 0.6, 1);
                    }
                    else
                    {
                        GL.Color4(color_r, color_g, color_b, 1);
                    }

                    Prireto.Prireto.prireto.draw_manager.DrawRect(_x, _y + line - 4, width - border_size, 1, 0);
                }

            }
        }
    }


}
