/*
 * Loads a fixed set of part textures for layered human figures and draws one figure per Draw call.
 * Draw turns an arm pose string and a face string into per-layer offsets, rotations and sprite
 * keys. It then draws each layer at 300 by 300 through DrawTexture in a fixed order, or draws a
 * single incapacitated sprite instead. The animated poses share one counter field across all Draw
 * calls on the instance, so drawing several figures with one instance advances a single cycle.
 * Dispose releases the loaded textures.
 */
using static Prireto.Prireto;
using Prireto.Game.Character.Enemy;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;

namespace Prireto.Game.Character
{
    public class DrawHuman : IDisposable
    {
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        /// <summary>
        /// Animation tick shared by every Draw call on this instance. Only the "up move" and "down
        /// move" arm poses advance it; the "詠唱中" face only reads it.
        /// </summary>
        private int counter;

        /// <summary>
        /// Texture keys are a part label, a space, and then a figure name or item name. Draw builds
        /// its lookups in the same format, so a name or item_r value not registered here makes Draw
        /// throw KeyNotFoundException. Each texture is loaded once per instance.
        /// </summary>
        public DrawHuman()
        {
            textures.Add("目 1", new Texture("data/image/human/pc_eye_01.png"));
            textures.Add("目 2", new Texture("data/image/human/pc_eye_02.png"));
            textures.Add("目 3", new Texture("data/image/human/pc_eye_03.png"));
            textures.Add("まゆ 1", new Texture("data/image/human/pc_head_mayu_01.png"));
            textures.Add("まゆ 2", new Texture("data/image/human/pc_head_mayu_02.png"));
            textures.Add("まゆ 3", new Texture("data/image/human/pc_head_mayu_03.png"));
            textures.Add("口 1", new Texture("data/image/human/pc_kuti_01.png"));
            textures.Add("口 2", new Texture("data/image/human/pc_kuti_02.png"));
            textures.Add("口 3", new Texture("data/image/human/pc_kuti_03.png"));
            textures.Add("口 4", new Texture("data/image/human/pc_kuti_04.png"));
            textures.Add("頭A 琴葉茜", new Texture("data/image/human/pc_head_01.png"));
            textures.Add("頭A 結月ゆかり", new Texture("data/image/human/pc_head_02.png"));
            textures.Add("頭A 琴葉葵", new Texture("data/image/human/pc_head_03.png"));
            textures.Add("頭B 琴葉茜", new Texture("data/image/human/pc_head_back_01.png"));
            textures.Add("頭B 結月ゆかり", new Texture("data/image/human/pc_head_back_02.png"));
            textures.Add("頭B 琴葉葵", new Texture("data/image/human/pc_head_back_03.png"));
            textures.Add("体 琴葉茜", new Texture("data/image/human/pc_body_01.png"));
            textures.Add("体 結月ゆかり", new Texture("data/image/human/pc_body_02.png"));
            textures.Add("体 琴葉葵", new Texture("data/image/human/pc_body_03.png"));
            textures.Add("腕/右 琴葉茜", new Texture("data/image/human/pc_ude_r_01.png"));
            textures.Add("腕/右 結月ゆかり", new Texture("data/image/human/pc_ude_r_02.png"));
            textures.Add("腕/右 琴葉葵", new Texture("data/image/human/pc_ude_r_03.png"));
            textures.Add("腕/左 琴葉茜", new Texture("data/image/human/pc_ude_l_01.png"));
            textures.Add("腕/左 結月ゆかり", new Texture("data/image/human/pc_ude_l_02.png"));
            textures.Add("腕/左 琴葉葵", new Texture("data/image/human/pc_ude_l_03.png"));
            textures.Add("足 琴葉茜", new Texture("data/image/human/pc_ashi_01.png"));
            textures.Add("足 結月ゆかり", new Texture("data/image/human/pc_ashi_02.png"));
            textures.Add("足 琴葉葵", new Texture("data/image/human/pc_ashi_03.png"));
            textures.Add("アイテム右 杖", new Texture("data/image/human/pc_item_r_01.png"));
            textures.Add("アイテム右 剣", new Texture("data/image/human/pc_item_r_02.png"));
            textures.Add("アイテム右 短剣", new Texture("data/image/human/pc_item_r_03.png"));
            textures.Add("戦闘不能 琴葉茜", new Texture("data/image/human/pc_sentoufunou_01.png"));
            textures.Add("戦闘不能 結月ゆかり", new Texture("data/image/human/pc_sentoufunou_02.png"));
            textures.Add("戦闘不能 琴葉葵", new Texture("data/image/human/pc_sentoufunou_03.png"));
        }

        /// <summary>
        /// Every layer is drawn at 300 by 300, starting from (x, y) plus that layer's own offset.
        /// Only the arm, item and mouth values change below; the head, leg and body offsets and
        /// rotations keep their zero defaults.
        /// </summary>
        public void Draw(int x, int y, string name, string face, string ude_r, string ude_l, string item_r)
        {
            double head_rot = 0;
            double head_x = 0;
            double head_y = 0;
            double ude_r_x = 0;
            double ude_r_y = 0;
            double ude_r_rot = 0;
            double ude_l_x = 0;
            double ude_l_y = 0;
            double ude_l_rot = 0;
            double ashi_x = 0;
            double ashi_y = 0;
            double ashi_rot = 0;
            double item_r_x = 0;
            double item_r_y = 0;
            double item_r_rot = 0;
            double face_scale = 1;
            double face_pos_x = 0;
            double face_pos_y = 0;
            double body_x = 0;
            double body_y = 0;
            double body_rot = 0;
            // Any arm pose other than the three listed leaves both arms and the item unshifted.
            switch (ude_r)
            {
                case "up move":
                    // counter runs 1, 2 … 120, and the call that would make it 121 resets it to 0,
                    // so it cycles through 0..120. counter / 60 > 0 holds for 60..120, giving 61
                    // raised calls after 60 resting calls. The raised arm also moves and tilts the
                    // held item.
                    counter++;
                    if (counter > 120)
                    {
                        counter = 0;
                    }
                    if (counter / 60 > 0)
                    {
                        ude_r_x = 35;
                        ude_r_y = -30;
                        ude_r_rot = -60;
                        item_r_x = -8;
                        item_r_y = 35;
                        item_r_rot = -5;
                    }
                    break;
                case "down move":
                    counter++;
                    if (counter > 120)
                    {
                        counter = 0;
                    }
                    // Same cycle as "up move", but for the second half both arms take the lowered
                    // offsets.
                    if (counter / 60 > 0)
                    {
                        ude_r_x = -8;
                        ude_r_y = 2;
                        ude_r_rot = 10;
                        ude_l_x = 8;
                        ude_l_y = 2;
                        ude_l_rot = -10;
                    }
                    break;
                // Holds the lowered arm offsets of "down move" without touching counter.
                case "down":
                    ude_r_x = -8;
                    ude_r_y = 2;
                    ude_r_rot = 10;
                    ude_l_x = 8;
                    ude_l_y = 2;
                    ude_l_rot = -10;
                    break;
            }
            // Defaults used for any face string not listed below; they match "入力待ち".
            string mouth_sprite = "口 2";
            string eye_sprite = "目 1";
            string mayu_sprite = "まゆ 1";
            switch (face)
            {
                case "待機中":
                    mouth_sprite = "口 4";
                    eye_sprite = "目 1";
                    mayu_sprite = "まゆ 2";
                    break;
                case "入力待ち":
                    mouth_sprite = "口 2";
                    eye_sprite = "目 1";
                    mayu_sprite = "まゆ 1";
                    break;
                case "詠唱中":
                    mouth_sprite = "口 1";
                    eye_sprite = "目 2";
                    mayu_sprite = "まゆ 2";
                    // Reads counter without advancing it. With counter at 30 or more, the mouth
                    // layer is scaled to 90% and shifted up and left.
                    if (counter / 30 > 0)
                    {
                        face_scale = 0.9;
                        face_pos_x = -1;
                        face_pos_y = -3;
                    }
                    break;
                case "攻撃":
                    mouth_sprite = "口 1";
                    eye_sprite = "目 1";
                    mayu_sprite = "まゆ 1";
                    break;
                case "ダメージ":
                    mouth_sprite = "口 1";
                    eye_sprite = "目 3";
                    mayu_sprite = "まゆ 3";
                    break;
                case "戦闘不能":
                    break;
            }
            // An incapacitated figure is one sprite drawn at the body offset; the arm pose, face
            // sprites and item are ignored.
            if(face== "戦闘不能")
            {
                this.DrawTexture(
                    textures[$"戦闘不能 {name}"],
                    x + body_x, y + body_y, 300, 300, body_rot);
            }
            else
            {
                this.DrawTexture(textures[$"足 {name}"], x + ashi_x, y + ashi_y, 300, 300, ashi_rot);
                this.DrawTexture(textures[$"頭B {name}"], x + head_x, y + head_y, 300, 300, head_rot);
                // An empty item_r skips the item layer; any other value must name a registered
                // item.
                if (item_r != "")
                {
                    this.DrawTexture(textures[$"アイテム右 {item_r}"], x + item_r_x, y + item_r_y, 300, 300, item_r_rot);
                }
                this.DrawTexture(textures[$"腕/右 {name}"], x + ude_r_x, y + ude_r_y, 300, 300, ude_r_rot);
                this.DrawTexture(textures[$"体 {name}"], x + body_x, y + body_y, 300, 300, body_rot);
                this.DrawTexture(textures[$"腕/左 {name}"], x + ude_l_x, y + ude_l_y, 300, 300, ude_l_rot);
                this.DrawTexture(textures[$"頭A {name}"], x + head_x, y + head_y, 300, 300, head_rot);
                // Only the mouth layer is scaled, so the smaller mouth stays anchored at the head
                // offset plus face_pos.
                this.DrawTexture(textures[mouth_sprite], x + head_x + face_pos_x, y + head_y + face_pos_y, 300 * face_scale, 300 * face_scale, head_rot);
                this.DrawTexture(textures[eye_sprite], x + head_x, y + head_y, 300, 300, head_rot);
                this.DrawTexture(textures[mayu_sprite], x + head_x, y + head_y, 300, 300, head_rot);
            }
        }

        /// <summary>
        /// Binds texture, then resets the current colour to opaque white so that a colour set by
        /// earlier drawing is not carried into this rectangle. rot is passed to
        /// draw_manager.DrawRect unchanged.
        /// </summary>
        public void DrawTexture(Texture texture, double x, double y, double w, double h, double rot = 0)
        {
            texture.Bind();
            OpenTK.Graphics.OpenGL.GL.Color4(1.0, 1.0, 1.0, 1.0);
            prireto.draw_manager.DrawRect(x, y, w, h, rot);
        }

        /// <summary>
        /// Disposes each loaded texture; the dictionary still holds the disposed objects
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (KeyValuePair<string, Texture> pair in textures)
            {
                pair.Value.Dispose();
            }
        }
    }
}
