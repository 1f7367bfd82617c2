/*
 * Builds and draws the battle grid and keeps track of the current targets. The constructor lays
 * out two mirrored 2-by-3 blocks of squares, one for the "味方" group and one for the "敵" group.
 * GetSquare finds a square by group and grid index. DrawStage draws every square faintly, then
 * draws a cursor over the enemy target point and over the friend target character's square.
 */
using Prireto.Game.Character;
using Prireto.Game.Character.Player;
using Prireto.Game.Scene;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Prireto.Game.BattleStage
{
    public class BattleStage
    {
        CharacterBase friend_target;
        BattleScene battle_scene;

        List<Square> squares = new List<Square>();
        /// <summary>
        /// Squares are spaced SQUARE_SIZE + SQUARE_MARGIN = 180 apart along both axes.
        /// </summary>
        readonly int SQUARE_SIZE = 170;
        readonly int SQUARE_MARGIN = 10;

        public BattleStage(BattleScene battle_scene)
        {
            this.battle_scene = battle_scene;

            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < 3; ++j)
                {
                    // For "味方", columns i = 0 and 1 give x = 300 and 480, and rows j = 0, 1 and 2
                    // give y = -200, -20 and 160.
                    var x = i * (SQUARE_SIZE + SQUARE_MARGIN) + 300;
                    var y = j * (SQUARE_SIZE + SQUARE_MARGIN) - 200;
                    Square square = new Square("味方", new Point(i, j), new Rectangle(x, y, SQUARE_SIZE, SQUARE_SIZE));
                    squares.Add(square);
                }
            }

            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < 3; ++j)
                {
                    // The "敵" block mirrors it: column 0 is at x = -300 and column 1 at -480, so
                    // column 0 of each group sits nearest the centre.
                    var x = -i * (SQUARE_SIZE + SQUARE_MARGIN) - 300;
                    var y = j * (SQUARE_SIZE + SQUARE_MARGIN) - 200;
                    Square square = new Square("敵", new Point(i, j), new Rectangle(x, y, SQUARE_SIZE, SQUARE_SIZE));
                    squares.Add(square);
                }
            }
        }
        public void DrawStage()
        {
            // Binding texture 0 draws the squares as plain colour, and alpha 0.2 keeps them faint.
            GL.BindTexture(TextureTarget.Texture2D, 0);

            GL.Color4(1d, 1d, 1d, 0.2);

            foreach (var i in squares)
            {
                Prireto.prireto.draw_manager.DrawRect(i.rect.X, i.rect.Y, i.rect.Width, i.rect.Height, 0);
            }



            // Only X is tested. The start value (-1, -1) means there is no enemy target, and any
            // other point must name a real "敵" square, or GetSquare throws.
            if (enemy_target_pos.X >= 0)
            {
                var s = GetSquare("敵", enemy_target_pos.X, enemy_target_pos.Y);
                Prireto.prireto.game_app.textures.cursor_texture.Bind();
                GL.Color4(1d, 1d, 1d, 1d);
                Prireto.prireto.draw_manager.DrawRect(s.rect.X, s.rect.Y, SQUARE_SIZE, SQUARE_SIZE, 0);
                
            }
            if (friend_target != null)
            {
                var s = friend_target.status.square;
                Prireto.prireto.game_app.textures.cursor_texture.Bind();
                GL.Color4(1d, 1d, 1d, 1d);
                Prireto.prireto.draw_manager.DrawRect(s.rect.X, s.rect.Y, SQUARE_SIZE, SQUARE_SIZE, 0);
            }
        }

        public Square GetSquare(string group, int x, int y)
        {
            foreach (var i in squares)
            {
                if (i.group == group && i.pos.X == x && i.pos.Y == y)
                {
                    return i;
                }
            }
            // Reached only when no square matches, for example an index outside columns 0–1 and
            // rows 0–2, or an unknown group.
            throw new ArgumentException("グループ名、またはX,Yなどの引数が無効です");
        }

        Point enemy_target_pos = new Point(-1, -1);
        public void SetEnemyTargetPoint(int x, int y)
        {
            enemy_target_pos = new Point(x, y);
        }
        public Point GetEnemyTargetPoint()
        {
            return enemy_target_pos;
        }
        /// <summary>
        /// The target is cleared first, so an unrecognised name leaves none and hides the friend
        /// cursor. Each of the three known names picks the first scene character of its matching
        /// player class.
        /// </summary>
        public void SetFriendTarget(string name)
        {
            friend_target = null;
            switch (name)
            {
                case "琴葉茜":
                    foreach (var i in battle_scene.characters)
                    {
                        if (i is Akanechan)
                        {
                            friend_target = i;
                            break;
                        }
                    }
                    break;
                case "琴葉葵":
                    foreach (var i in battle_scene.characters)
                    {
                        if (i is Aoichan)
                        {
                            friend_target = i;
                            break;
                        }
                    }
                    break;
                case "結月ゆかり":
                    foreach (var i in battle_scene.characters)
                    {
                        if (i is Yukarisan)
                        {
                            friend_target = i;
                            break;
                        }
                    }
                    break;
            }
        }
        public CharacterBase GetFriendTarget()
        {
            return friend_target;
        }
    }


}
