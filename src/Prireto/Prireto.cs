/*
 * Draws textured quads and outlined text through OpenGL immediate mode, and wires the game's
 * managers together at startup. DrawManager scales pixel-like values so that 640 units of x and
 * 360 of y become 1.0, and it emits one rotated quad per call using whatever texture is bound.
 * DrawStringChar renders one character into a square bitmap and texture, and DrawString keeps one
 * per character and lays them out in a row. DrawString reaches DrawManager through the static
 * Prireto.prireto, so a Prireto must be constructed before any text is drawn.
 */
using Prireto.Game;
using Prireto.Game.Character;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Prireto
{
    public class DrawManager
    {
        public DrawManager()
        {
            ;
        }

        /// <summary>
        /// Draws a w×h quad centred at (x, y) and rotated by rot degrees. The centre goes into the
        /// translation, and the corners are rotated about the origin. Example: w = 100, h = 50 and
        /// rot = 0 put corner 1 at (-50, 25), which becomes (-0.078125, about 0.0694).
        /// </summary>
        public void DrawRect( double x, double y, double w, double h, double rot = 0 )
        {
            GL.LoadIdentity();
            GL.Translate( x / 1280 * 2, y / 720 * 2, 0 );
            rot = rot * Math.PI / 180.0;

            // The centre is already applied by GL.Translate, so the corners are computed relative
            // to zero.
            x = 0;
            y = 0;
            double x1 = x + ( -w / 2 ) * Math.Cos( rot ) - ( h / 2 ) * Math.Sin( rot );
            double y1 = y + ( -w / 2 ) * Math.Sin( rot ) + ( h / 2 ) * Math.Cos( rot );
            double x2 = x + ( -w / 2 ) * Math.Cos( rot ) - ( -h / 2 ) * Math.Sin( rot );
            double y2 = y + ( -w / 2 ) * Math.Sin( rot ) + ( -h / 2 ) * Math.Cos( rot );
            double x3 = y + ( w / 2 ) * Math.Cos( rot ) - ( -h / 2 ) * Math.Sin( rot );
            double y3 = y + ( w / 2 ) * Math.Sin( rot ) + ( -h / 2 ) * Math.Cos( rot );
            double x4 = y + ( w / 2 ) * Math.Cos( rot ) - ( h / 2 ) * Math.Sin( rot );
            double y4 = y + ( w / 2 ) * Math.Sin( rot ) + ( h / 2 ) * Math.Cos( rot );

            double wx1 = x1 / 1280 * 2;
            double wy1 = y1 / 720 * 2;
            double wx2 = x2 / 1280 * 2;
            double wy2 = y2 / 720 * 2;
            double wx3 = x3 / 1280 * 2;
            double wy3 = y3 / 720 * 2;
            double wx4 = x4 / 1280 * 2;
            double wy4 = y4 / 720 * 2;
            // The order 1, 4, 2, 3 (top-left, top-right, bottom-left, bottom-right in unrotated
            // terms) lets the two strip triangles cover the rectangle.
            GL.Begin( BeginMode.TriangleStrip );
            GL.TexCoord2( 0,0 ); GL.Vertex3( wx1, wy1, 0.0 );
            GL.TexCoord2( 1,0 ); GL.Vertex3( wx4, wy4, 0.0f );
            GL.TexCoord2( 0,1 ); GL.Vertex3( wx2, wy2, 0.0f );
            GL.TexCoord2( 1,1 ); GL.Vertex3( wx3, wy3, 0.0f );
            GL.End();
        }
    };

    public class DrawStringChar
    {
        private const bool DEBUG = false;
        public double x;
        public double y;
        public double offset_x;
        public double offset_y;
        public double bounds_w;
        public double bounds_h;

        public int bitmap_bounds_margin = 5;

        public string text;
        public Bitmap bitmap;
        public Texture texture;

        public DrawStringChar(
            string text,
            FontFamily font_family, FontStyle font_style, double font_size, Brush brush, Pen frame_pen )
        {
            InitUnion( text, font_family, font_style, font_size, brush, frame_pen );
        }

        void InitUnion(
            string text,
            FontFamily font_family, FontStyle font_style, double font_size, Brush brush, Pen frame_pen )
        {
            this.text = text;


            StringFormat sf = new StringFormat();

            Font font = new Font( font_family, (float)font_size );

            // Converts the font's pixel line height into an em size, since GraphicsPath.AddString
            // takes an em size rather than a line height.
            float edge = (float)font.Height * font.FontFamily.GetEmHeight( font.Style ) / font.FontFamily.GetLineSpacing( font.Style );
            PointF dp = new PointF( 0, 0 );

            GraphicsPath gp = new GraphicsPath();
            gp.AddString( text, font_family, (int)font_style, edge, dp, sf );

            RectangleF trect = gp.GetBounds();

            int width = (int)( trect.Width + bitmap_bounds_margin * 2 );
            int height = (int)( trect.Height + bitmap_bounds_margin * 2 );
            // Squares the bitmap to its larger side: bounds of 20×30 with margin 5 give 30×40,
            // then 40×40.
            if( width < height )
            {
                width = height;
            }
            else
            {
                height = width;
            }

            bitmap = new Bitmap( width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb );

            // offset_x and offset_y record where the bitmap's top-left sits relative to the text
            // origin, and the second path is shifted so the glyph box starts at (margin, margin)
            // inside the bitmap.
            offset_x = trect.Left - bitmap_bounds_margin;
            offset_y = trect.Top - bitmap_bounds_margin;

            PointF wdp = new PointF( bitmap_bounds_margin - trect.Left, bitmap_bounds_margin - trect.Top );
            GraphicsPath wgp = new GraphicsPath();
            wgp.AddString( text, font_family, (int)font_style, edge, wdp, sf );

            bounds_w = trect.Width + bitmap_bounds_margin * 2;
            bounds_h = trect.Height + bitmap_bounds_margin * 2;

            using( Graphics g = Graphics.FromImage( bitmap ) )
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                // The outline is drawn first, so the fill covers the inner half of the pen stroke.
                g.DrawPath( frame_pen, wgp );
                g.FillPath( brush, wgp );
            }
            wgp.Dispose();
            gp.Dispose();
            font.Dispose();
            sf.Dispose();

            texture = new Texture( bitmap );
        }
    };

    /// <summary>
    /// Text as a row of per-character textures; a DrawStringChar is built for every char of the
    /// string at construction.
    /// </summary>
    public class DrawString
    {
        const bool DEBUG = false;
        List<DrawStringChar> items = new List<DrawStringChar>();
        public enum HorizontalPosType
        {
            Left,
            Center,
            Right,
        }
        HorizontalPosType horizontal_pos_type;

        double font_size;
        double font_margin;

        public DrawString(
            string text,
            FontFamily font_family, FontStyle font_style, double font_size, Brush brush, Pen frame_pen )
        {
            InitUnion( text, font_family, font_style, font_size, brush, frame_pen );
        }

        public DrawString(
            string text,
            string font_family, FontStyle font_style, double font_size, Brush brush, Pen frame_pen )
        {
            InitUnion( text, new FontFamily( font_family ), font_style, font_size, brush, frame_pen );
        }

        void InitUnion(
            string text,
            FontFamily font_family, FontStyle font_style, double font_size, Brush brush, Pen frame_pen )
        {
            this.font_size = font_size;
            // The default gap between characters is a tenth of the font size, and SetMargin can
            // replace it.
            this.font_margin = font_size * 0.1;
            foreach( char ch in text )
            {
                DrawStringChar dsc = new DrawStringChar( ch.ToString(), font_family, font_style, font_size, brush, frame_pen );
                items.Add( dsc );
            }
        }

        public void SetPosType( HorizontalPosType horizontal_pos_type )
        {
            this.horizontal_pos_type = horizontal_pos_type;
        }

        public void SetMargin( double font_margin )
        {
            this.font_margin = font_margin;
        }

        /// <summary>
        /// Places each quad with its left edge at the running x plus offset_x. The y is mirrored
        /// (wy - offset_y - height/2) because bitmap rows grow downward while the GL y axis grows
        /// upward. The Center case draws nothing.
        /// </summary>
        public void Draw( double x, double y )
        {
            double wx = x;
            double wy = y;
            switch( horizontal_pos_type )
            {
                case HorizontalPosType.Left:
                    {
                        foreach( DrawStringChar item in items )
                        {
                            GL.Color4( OpenTK.Graphics.Color4.White );
                            item.texture.Bind();

                            Prireto.prireto.draw_manager.DrawRect( wx + item.offset_x + item.bitmap.Width / 2.0, wy - item.offset_y - item.bitmap.Height / 2.0, item.bitmap.Width, item.bitmap.Height, 0 );

                            // Advance per character: e.g. font_margin 2, bounds_w 24 and offset_x
                            // -3 move the next character 23 units right.
                            wx += this.font_margin + item.bounds_w + item.offset_x;
                        }

                        wx -= this.font_margin;
                    }
                    break;
                case HorizontalPosType.Right:
                    {
                        // whole_width uses the same advance as the drawing loop, minus one
                        // trailing margin, so shifting every quad left by it makes the string end
                        // at x.
                        double whole_width = 0;
                        foreach( DrawStringChar item in items )
                        {
                            whole_width += this.font_margin + item.bounds_w + item.offset_x;
                        }
                        whole_width -= font_margin;

                        foreach( DrawStringChar item in items )
                        {
                            GL.Color4( OpenTK.Graphics.Color4.White );
                            item.texture.Bind();

                            Prireto.prireto.draw_manager.DrawRect( wx + item.offset_x + item.bitmap.Width / 2.0 - whole_width, wy - item.offset_y - item.bitmap.Height / 2.0, item.bitmap.Width, item.bitmap.Height, 0 );

                            wx += this.font_margin + item.bounds_w + item.offset_x;
                        }
                        wx -= this.font_margin;
                    }
                    break;
                case HorizontalPosType.Center:
                    break;
            }
        }

        /// <summary>
        /// Prints the name of each installed family that has a regular style. The Font constructor
        /// used here asks for that style, so families without it are skipped first.
        /// </summary>
        public static void FontFamiyLog()
        {
            InstalledFontCollection installedFontCollection = new InstalledFontCollection();
            foreach( FontFamily fontFamily in installedFontCollection.Families )
            {
                if( fontFamily.IsStyleAvailable( FontStyle.Regular ) )
                {
                    Font font = new Font( fontFamily, 8.0f );
                    System.Console.WriteLine( font.Name );
                    font.Dispose();
                }
            }
        }
    };

    /// <summary>
    /// Root object; its constructor publishes itself in the static prireto, which other classes
    /// read, so only the most recent instance is reachable.
    /// </summary>
    public class Prireto
    {
        public static Prireto prireto;

        public GameBase game_base;
        public GameApp game_app;
        public DrawManager draw_manager;
        public SoundManager sound_manager;
        public DrawHuman draw_human;
        public SpeechToDo speach_to_do;

        public System.Random random = new System.Random();

        public Prireto( GameBase game_base )
        {
            // Assigned before any manager is constructed, so those constructors already find this
            // instance in the static field.
            prireto = this;
            this.game_base = game_base;
            sound_manager = new SoundManager();
            draw_manager = new DrawManager();
            draw_human = new DrawHuman();
            speach_to_do = new SpeechToDo();
            game_app = new GameApp();
            // Binds the loop to this GameApp instance, whose Update becomes the game_base main
            // loop action.
            this.game_base.main_loop_action = new Action( game_app.Update );
        }

        public void Dispose()
        {
            draw_human.Dispose();
            game_app.Dispose();
            game_base.Dispose();
            sound_manager.Dispose();
        }
    };
}
