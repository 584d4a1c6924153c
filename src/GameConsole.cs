using System;
using System.Windows.Forms;

namespace SpaceTactics35
{
    class GameConsole : Form
    {
        public GameConsole(St35Window w) { throw new NotImplementedException(); }
        public void putString(string line) { throw new NotImplementedException(); }
        public string getLastLines(int n) { throw new NotImplementedException(); }
    }
}
