using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SpaceTactics35
{
    /// <summary>
    /// The console window: the scrollback of everything the game prints, and an input line whose
    /// entries go to the window's command interpreter.
    /// </summary>
    class GameConsole : Form
    {
        private St35Window window;
        private List<string> lines = new List<string>();
        private TextBox scrollback = new TextBox();
        private TextBox input = new TextBox();

        public GameConsole(St35Window w)
        {
            window = w;
            Text = "Konzol";
            Size = new Size(640, 400);
            scrollback.Multiline = true;
            scrollback.ReadOnly = true;
            scrollback.ScrollBars = ScrollBars.Vertical;
            scrollback.Dock = DockStyle.Fill;
            input.Dock = DockStyle.Bottom;
            input.KeyDown += onInputKeyDown;
            Controls.Add(scrollback);
            Controls.Add(input);
        }

        private void onInputKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return)
                return;
            e.SuppressKeyPress = true;
            string command = input.Text;
            input.Text = String.Empty;
            window.sendCommand(command);
        }

        /// <summary>
        /// Adds the text, which may hold several lines, to the scrollback; may be called from any
        /// thread.
        /// </summary>
        public void putString(string text)
        {
            lock (lines)
                lines.AddRange(text.Replace("\r\n", "\n").Split('\n'));
            if (!IsHandleCreated)
                return;
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(delegate { appendToScrollback(text); }));
            else
                appendToScrollback(text);
        }

        private void appendToScrollback(string text)
        {
            scrollback.AppendText(text.Replace("\r\n", "\n").Replace("\n", "\r\n") + "\r\n");
        }

        /// <summary>
        /// The last n lines, joined with CR/LF.
        /// </summary>
        public string getLastLines(int n)
        {
            lock (lines)
                return String.Join("\r\n", lines.GetRange(Math.Max(0, lines.Count - n), Math.Min(n, lines.Count)).ToArray());
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            lock (lines)
                scrollback.Text = String.Join("\r\n", lines.ToArray()) + "\r\n";
        }

        /// <summary>
        /// Closing only hides the window, so it can be shown again.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
