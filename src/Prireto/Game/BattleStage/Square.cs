/*
 * Plain record of one battle grid cell: the group string it belongs to, its column/row index in
 * pos, and its rectangle on screen.
 */
using System.Drawing;

namespace Prireto.Game.BattleStage
{
    public class Square
    {
        public string group;
        public Point pos;
        public Rectangle rect;
        public Square(string group, Point pos, Rectangle rect)
        {
            this.group = group;
            this.pos = pos;
            this.rect = rect;
        }
    }
}
