/*
 * Main window that creates the game when it loads and shuts it down when it closes. Form1_Load
 * builds a 1280-by-720 GameBase on this form and the Prireto object around it, then fixes the
 * client size and border. FormClosed calls prireto.Dispose.
 */
using Prireto;
using Prireto.Game;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace OpenTK
{
    public partial class Form1 : Form
    {
        public delegate void CloseMessage();

        Prireto.Prireto prireto;
        static Form1 form;
        public Form1()
        {
            form = this;
            InitializeComponent();
        }

        void Form1_Load(object sender, EventArgs e)
        {
            GameBase game_app = new GameBase(this,1280,720,false);

            prireto = new Prireto.Prireto(game_app);

            this.ClientSize = new Size(1280, 720);
            this.FormClosed += new FormClosedEventHandler(Form1_FormClosed);


            
            
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Text = "となえてアカネちゃん ～ゼロの魔術師～ ver0.00.00";

        }

        void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            prireto.Dispose();
        }

        private void Gl_control_Resize(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Control.Invoke runs _close on the window's own thread and blocks until it returns, which
        /// is how other threads close the form.
        /// </summary>
        public void CloseByOtherThread()
        {
            this.Invoke(new CloseMessage(_close));
        }
        void _close()
        {
            this.Close();
        }
        Timer _end_timer = new Timer();
        private void _end_timer_Tick(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
