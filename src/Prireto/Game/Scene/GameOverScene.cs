/*
 * Shows the game-over screen: the title and the final six-digit score appear at once, and a help
 * message types out one character at a time. `Update` reacts to two static flags. A restart
 * request queues a fresh `BattleScene`; an exit request closes the form once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK.Graphics.OpenGL;
using System.Drawing;

namespace Prireto.Game.Scene
{
    class GameOverScene : SceneBase
    {
        int score;
        DrawString draw_string_title;
        DrawString draw_string_score;

        List<DrawString> draw_strings = new List<DrawString>();
        /// <summary>
        /// Shown by the typewriter in `Draw`; the constructor swaps in a shorter text when
        /// `is_pettanko` is set.
        /// </summary>
        string setumei_text = "なかかやりますね\n「リスタート」で再チャレンジできます\n「終了」でゲームを終了できます";
        string message_text_now_line = "";
        int message_pos;
        /// <summary>
        /// Both flags are static and reset in the constructor, so a request left over from an
        /// earlier game-over screen does not carry over.
        /// </summary>
        public static bool is_call_restart;
        public static bool is_call_game_end;

        int message_speed = 5;
        int message_timer;

        public GameOverScene(int score)
        {
            if (BattleScene.is_pettanko)
            {
                setumei_text = "「リスタート」で再チャレンジできます\n「終了」でゲームを終了できます";
            }
            is_call_restart = false;
            is_call_game_end= false;

            this.score = score;
        }
        public override void Update()
        {
            // `NextScene` is queued each time `Update` sees the flag. Nothing clears the flag
            // here.
            if (is_call_restart)
            {
                Prireto.prireto.game_app.scene_manager.NextScene(new BattleScene());
            }
            if (is_call_game_end)
            {
                ((OpenTK.Form1)Prireto.prireto.game_base.form).CloseByOtherThread();
                // Clearing the flag makes the close request go out only once.
                is_call_game_end = false;
            }

        }
        public override void Draw()
        {
            // Title and score are built on the first `Draw` and reused, since the score cannot
            // change on this screen.
            if (draw_string_score == null)
            {
                draw_string_title = new DrawString($"Game Over", Prireto.prireto.game_app.font_family, FontStyle.Bold, 30f,
                    new SolidBrush(Color.FromArgb(255, 255, 255, 255)), new Pen(Color.FromArgb(0, 255, 255, 255), 0));
                draw_string_score = new DrawString($@"SCORE {string.Format("{0:000000}", score)}", Prireto.prireto.game_app.font_family, FontStyle.Bold, 50f,
                    new SolidBrush(Color.FromArgb(255, 255, 255, 255)), new Pen(Color.FromArgb(0, 255, 255, 255), 0));
            }
            GL.Color4(1d, 1, 1, 1);
            draw_string_title.Draw(-500, 200);
            draw_string_score.Draw(-507, 140);

            message_timer++;
            // The timer must pass 5, so one character is revealed every 6 `Draw` calls. Pacing
            // follows the draw rate.
            if (message_timer > message_speed)
            {
                message_timer = 0;
                if (setumei_text.Count() > message_pos)
                {
                    char append_char = setumei_text[message_pos];
                    // A newline starts a new line as an empty 12pt placeholder. The next visible
                    // character replaces it, so only consecutive newlines leave a blank line
                    // behind.
                    if (append_char == '\n')
                    {
                        message_text_now_line = "";
                        draw_strings.Add(new DrawString("", Prireto.prireto.game_app.font_family, FontStyle.Bold, 12f,
                            new SolidBrush(Color.FromArgb(255, 255, 255, 255)), new Pen(Color.FromArgb(0, 255, 255, 255), 0)));
                    }
                    else
                    {
                        message_text_now_line += append_char.ToString();
                        if (draw_strings.Count() > 0)
                        {
                            // The last entry is always the line being typed, so it is rebuilt with
                            // one more character.
                            draw_strings.RemoveAt(draw_strings.Count() - 1);
                        }
                        draw_strings.Add(new DrawString(message_text_now_line, Prireto.prireto.game_app.font_family, FontStyle.Bold, 15f,
                            new SolidBrush(Color.FromArgb(255, 255, 255, 255)), new Pen(Color.FromArgb(0, 255, 255, 255), 0)));
                    }


                    message_pos += 1;
                }
            }

            double dispos = 0;
            int dispos_one = 40;
            foreach (var draw_string in draw_strings)
            {
                // Lines stack downward from y 0 in 40-unit steps: 0, -40, -80 and so on.
                draw_string.Draw(-500, 0 + dispos);
                dispos -= dispos_one;
            }
        }

        public override void Dispose()
        {

        }
    }
}
