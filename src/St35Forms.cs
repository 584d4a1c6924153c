/*
 * Small fixed tool windows built on one base class that stacks controls top to bottom and hides
 * instead of closing. QuickChat and ConnectGame turn typed text into commands passed to the
 * window's sendCommand, and SettingsForm writes the nickname back to the window. GameMenu opens a
 * given set of other forms. PlayersForm redraws the player list every second and starts or stops a
 * server's listening, showing either a done message or the exception's message in a status label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sytavia.CSpaceEngine;
using SpaceTactics35;

namespace St35
{
    /// <summary>
    /// A small tool window whose controls are stacked top to bottom; closing it only hides it, so
    /// it can be shown again.
    /// </summary>
    class St35Form : Form
    {
        /// <summary>
        /// Top of the next control in client pixels: it starts at the 8-pixel margin, and add moves
        /// it down past each control it places.
        /// </summary>
        private int nextTop = 8;

        protected St35Form(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            // The height starts as the top margin alone, and add grows it to fit each control.
            ClientSize = new Size(260, 8);
        }

        protected T add<T>(T c) where T : Control
        {
            // Each control spans the width less 8-pixel margins on both sides and keeps its own
            // height. For example, a 20-pixel box placed at nextTop 8 moves nextTop to 32, and the
            // client height becomes 36.
            c.SetBounds(8, nextTop, ClientSize.Width - 16, c.Height);
            nextTop += c.Height + 4;
            Controls.Add(c);
            ClientSize = new Size(ClientSize.Width, nextTop + 4);
            return c;
        }

        protected TextBox addField(string label, string value)
        {
            Label l = new Label();
            l.Text = label;
            // The label is set to 16 pixels so it sits just above the text box that addField
            // places next.
            l.Height = 16;
            add(l);
            TextBox t = new TextBox();
            t.Text = value;
            return add(t);
        }

        protected Button addButton(string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            add(b);
            b.Click += click;
            return b;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Cancelling a user close keeps the form and its controls alive, so a later Show
                // reuses them with their contents. Closes for other reasons still go ahead.
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }

    /// <summary>
    /// One line for chat or commands; Enter sends it.
    /// </summary>
    class QuickChat : St35Form
    {
        private TextBox line;

        public QuickChat(St35Window w)
            : base("Gyorscset")
        {
            line = add(new TextBox());
            line.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode != Keys.Return)
                    return;
                // Suppressing the key press stops the Enter from being handled further by the text
                // box itself.
                e.SuppressKeyPress = true;
                string text = line.Text;
                // The line is cleared and the form hidden before the command is sent, so the next
                // time it opens it starts empty.
                line.Text = String.Empty;
                Hide();
                w.sendCommand(text);
            };
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                // Each time the form becomes visible it takes activation and puts the caret in the
                // line, so typing can start at once.
                Activate();
                line.Focus();
            }
        }
    }

    class GameMenu : St35Form
    {
        public GameMenu(Form[] forms)
            : base("Játékmenü")
        {
            foreach (Form f in forms)
            {
                // A fresh variable for each iteration, so each button's delegate opens its own
                // form whatever the loop variable's capture rules are.
                Form form = f;
                addButton(form.Text, delegate
                {
                    form.Show();
                    form.BringToFront();
                });
            }
        }
    }

    class SettingsForm : St35Form
    {
        public SettingsForm(St35Window w)
            : base("Beállítások")
        {
            TextBox nick = addField("Név:", w.nick);
            addButton("OK", delegate
            {
                // The nickname changes only on OK. The field was filled once from w.nick when the
                // form was made, so later changes made elsewhere do not show in it.
                w.nick = nick.Text;
                Hide();
            });
        }
    }

    /// <summary>
    /// The players in their own colours, and listening for clients on a port.
    /// </summary>
    class PlayersForm : St35Form
    {
        private St35Window window;
        private ListBox list;
        private Label status;

        public PlayersForm(St35Window w, St35Server server, RTSEngine engine)
            : base("Játékosok")
        {
            window = w;
            list = new ListBox();
            list.Height = 120;
            list.BackColor = Color.Black;
            // Owner drawing lets drawPlayer paint each entry in its player's colour on the black
            // background.
            list.DrawMode = DrawMode.OwnerDrawFixed;
            add(list);
            list.DrawItem += drawPlayer;
            TextBox port = addField("Port:", "12345");
            addButton("Hallgatózás indítása", delegate
            {
                int p;
                if (!Int32.TryParse(port.Text, out p))
                    status.Text = "A port 0 és 65535 közötti egész szám.";
                else
                    run(delegate { server.startListening(p); }, String.Format("Hallgatózás a(z) {0} porton.", p));
            });
            addButton("Hallgatózás leállítása", delegate
            {
                run(delegate { server.stopListening(); }, "A hallgatózás leállt.");
            });
            // status is created after the buttons, but their delegates read it only when clicked,
            // and by then it has been assigned.
            status = new Label();
            status.Height = 32;
            add(status);
            // A Windows Forms timer ticks on the UI thread, so refreshPlayers can change the list
            // box directly.
            Timer refresh = new Timer();
            refresh.Interval = 1000;
            refresh.Tick += delegate { refreshPlayers(); };
            refresh.Start();
        }

        private void run(MethodInvoker action, string done)
        {
            try
            {
                // Any exception from the action shows up as its message in the status label
                // instead of leaving the click handler.
                action();
                status.Text = done;
            }
            catch (Exception e)
            {
                status.Text = e.Message;
            }
        }

        private void refreshPlayers()
        {
            // Hidden forms skip the rebuild. When visible, the list is refilled from scratch every
            // second, so a selection in it is not kept.
            if (!Visible)
                return;
            list.Items.Clear();
            foreach (PlayerBase p in window.getPlayers())
                list.Items.Add(p);
        }

        private void drawPlayer(object sender, DrawItemEventArgs e)
        {
            // The background is drawn even for index -1, which the list box uses when it has no
            // item to draw.
            e.DrawBackground();
            if (e.Index < 0)
                return;
            PlayerBase p = (PlayerBase)list.Items[e.Index];
            Player player = p as Player;
            // Only Player entries have their own colour; any other PlayerBase is drawn in white.
            // The brush is disposed after each item.
            using (Brush b = new SolidBrush(player != null ? player.getFormsColor() : Color.White))
                e.Graphics.DrawString(String.Format("{0} (csapat: {1})", p.getName(), p.getTeam()), e.Font, b, e.Bounds);
        }
    }

    class ConnectGame : St35Form
    {
        public ConnectGame(St35Window w)
            : base("Csatlakozás")
        {
            TextBox host = addField("Gép:", "localhost");
            TextBox port = addField("Port:", "12345");
            addButton("Csatlakozás", delegate
            {
                Hide();
                // Host and port are joined with spaces into one command line for the window's
                // command interpreter.
                w.sendCommand("/CONNECT " + host.Text + " " + port.Text);
            });
        }
    }
}
