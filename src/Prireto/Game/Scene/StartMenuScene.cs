/*
 * Title screen. It paints a flat pink background and the title image, then types out the
 * instructions one character at a time on the right. When the static `is_call_start` flag is set,
 * each `Update` queues a new `BattleScene`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using OpenTK.Graphics.OpenGL;

namespace Prireto.Game.Scene
{
    public class StartMenuScene : SceneBase
    {
        Texture title_image;
        string setumei_text = "このゲームは\n音声入力で操作します\n「スタート」の声を\nマイクで認しくすると\nゲームが始まります\n\nマイクがない場合は\nF3で入力欄を表示し\nコマンドを直接\n入力してください\n\nエコに作ったので\nチュートリアルは\nありません\nReadMeを読んでネ";
        string message_text_now_line="";
        int message_pos;
        List<DrawString> draw_strings = new List<DrawString>();
        /// <summary>
        /// Static, so code that can't reach this instance can still request the start. The
        /// constructor resets it.
        /// </summary>
        public static bool is_call_start;

        int message_speed = 5;
        int message_timer;
        public StartMenuScene()
        {
            is_call_start = false;
        }
        double color_timer = 0;
        public override void Update()
        {
            if (is_call_start)
            {
                Prireto.prireto.game_app.scene_manager.NextScene(new Scene.BattleScene());
            }
        }
        public override void Draw()
        {
            int start_x = -141;
            int start_y=0;
            // Counts from 0 to 200 and wraps; the colour uses color_offset, which is fixed at 0, so
            // the counter has no visible effect yet.
            color_timer++;
            int color_timer_max = 200;
            if (color_timer > color_timer_max)
            {
                color_timer = 0;
            }
            double color_offset = 0;
            // Each channel is a 0–255 value scaled to 0–1, then clamped below so it never goes
            // above 1.
            double red = 242 / (double)255 + color_offset;
            double green = 142 / (double)255 + color_offset;
            double blue = 164/ (double)255 + color_offset;

            if (red > 1)
            {
                red = 1;
            }
            if (green > 1)
            {
                green = 1;
            }
            if (blue > 1)
            {
                blue = 1;
            }

            // Binding texture 0 leaves the background rectangle untextured, so it takes only the
            // flat `GL.Color4` colour.
            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.Color4(red, green, blue, 1);

            Prireto.prireto.draw_manager.DrawRect(0, 0, 1280, 720, 0);


            // The title texture is loaded on the first `Draw` and reused afterward.
            if (title_image == null)
            {
                title_image = new Texture($@"data/image/title_image.png");
            }
            title_image.Bind();

            // The colour is reset to white so the title image is drawn in its own colours, not
            // tinted pink.
            GL.Color4(1d, 1, 1, 1);
            Prireto.prireto.draw_manager.DrawRect(start_x,start_y, 1000, 1000, 0);

            
            message_timer++;
            // One character is revealed every 6 `Draw` calls. A newline adds an empty placeholder
            // line that the next character replaces, so the double newlines in the text leave
            // blank lines.
            if (message_timer > message_speed)
            {
                message_timer = 0;
                if (setumei_text.Count() > message_pos)
                {
                    char append_char = setumei_text[message_pos];
                    if (append_char == '\n')
                    {
                        message_text_now_line = "";
                        draw_strings.Add(new DrawString($@"", Prireto.prireto.game_app.font_family, FontStyle.Bold, 12f,
            new SolidBrush(Color.FromArgb(255, 255, 255, 255)), new Pen(Color.FromArgb(0, 255, 255, 255), 0)));
                    }
                    else
                    {
                        message_text_now_line += append_char.ToString();
                        if (draw_strings.Count() > 0)
                        {
                            draw_strings.RemoveAt(draw_strings.Count() - 1);
                        }
                        draw_strings.Add(new DrawString($@"{message_text_now_line}", Prireto.prireto.game_app.font_family, FontStyle.Bold, 12f,
                            new SolidBrush(Color.FromArgb(255, 255, 255, 255)), new Pen(Color.FromArgb(0, 255, 255, 255), 0)));
                    }


                    message_pos += 1;
                }
            }

            double dispos = 0;
            int dispos_one = 36;
            foreach (var draw_string in draw_strings)
            {
                // The offset `dispos_one * Count / 2` uses integer division. It lifts the whole
                // block as lines are added, keeping it roughly centred vertically. For example,
                // with 5 lines the first line sits at y 90 and the last at -54.
                draw_string.Draw(370, 0 + dispos + (dispos_one * draw_strings.Count() / 2));
                dispos -= dispos_one;
            }
        }

        public override void Dispose()
        {

        }
    }
}
