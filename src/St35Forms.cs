using System;
using System.Windows.Forms;
using Sytavia.CSpaceEngine;
using SpaceTactics35;

namespace St35
{
    class QuickChat : Form
    {
        public QuickChat(St35Window w) { throw new NotImplementedException(); }
    }

    class GameMenu : Form
    {
        public GameMenu(Form[] forms) { throw new NotImplementedException(); }
    }

    class PlayersForm : Form
    {
        public PlayersForm(St35Window w, St35Server server, RTSEngine engine) { throw new NotImplementedException(); }
    }

    class SettingsForm : Form
    {
        public SettingsForm(St35Window w) { throw new NotImplementedException(); }
    }

    class ConnectGame : Form
    {
        public ConnectGame(St35Window w) { throw new NotImplementedException(); }
    }
}
