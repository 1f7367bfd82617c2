using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Windows.Forms;

namespace Prireto
{
    /// <summary>
    /// Puts a GLControl on the form and runs the frame loop on the form's thread: clear, then
    /// main_loop_action, then swap. F3 opens the command box.
    /// </summary>
    public class GameBase : IDisposable
    {
        public Form form;
        public Action main_loop_action;

        GLControl gl_control;
        Timer timer = new Timer();
        CommandForm command_form;

        public GameBase(Form form, int width, int height, bool vsync)
        {
            this.form = form;
            gl_control = new GLControl();
            FormCommonUtility.SetupControl(form, gl_control, 0, 0, width, height);
            gl_control.MakeCurrent();
            gl_control.VSync = vsync;

            // DrawManager maps pixels to -1..1 itself, so both matrices stay identity.
            GL.Viewport(0, 0, width, height);
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();
            GL.Enable(EnableCap.Texture2D);
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            form.KeyPreview = true;
            form.KeyDown += Form_KeyDown;

            timer.Interval = 16;
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        void Form_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F3)
            {
                if (command_form == null || command_form.IsDisposed)
                {
                    command_form = new CommandForm();
                }
                command_form.Show();
                command_form.Activate();
            }
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            GL.Clear(ClearBufferMask.ColorBufferBit);
            main_loop_action();
            // 終了 closes the window inside main_loop_action, which disposes the control.
            if (!gl_control.IsDisposed)
            {
                gl_control.SwapBuffers();
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
            gl_control.Dispose();
        }
    }
}
