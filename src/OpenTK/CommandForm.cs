/*
 * Small window with one text box for typing commands; pressing Enter sends the box's whole text to
 * speach_to_do.InputCommand.
 */
using System;
using System.Windows.Forms;

namespace OpenTK
{
    public partial class CommandForm : Form
    {
        public CommandForm()
        {
            InitializeComponent();
        }

        private void CommandForm_Load(object sender, EventArgs e)
        {
            textBox1.KeyDown += TextBox1_KeyDown;
        }

        private void TextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    Prireto.Prireto.prireto.speach_to_do.InputCommand(textBox1.Text);
                    // Marking the key handled and suppressing it keeps Enter from reaching the
                    // text box; the typed text is left in place.
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
                default:
                    break;
            }
        }
    }
}
