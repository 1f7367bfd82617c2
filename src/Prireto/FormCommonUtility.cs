/*
 * Places a WinForms control inside a parent by setting its Location and Size, then adding it to
 * the parent's Controls collection.
 */
using System.Windows.Forms;

namespace Prireto
{
    public class FormCommonUtility
    {
        /// <summary>
        //表示している親コントロールに収まるようにコントロールを設置する
        /// </summary>
        public static void SetupControl(
            Control parent, Control control, int x, int y, int w, int h )
        {
            control.Location = new System.Drawing.Point( x, y );
            control.Size = new System.Drawing.Size( w, h );
            parent.Controls.Add( control );
        }
    };
}
