using System.Collections.Generic;
using System.Windows.Forms;
using Sytavia.CSpaceEngine;
using Sytavia.MathStuff;
using Xunit;

namespace SpaceTactics35.Tests
{
    /// <summary>
    /// The player's panel, as Player.updateGUI builds it, clicked where its buttons are.
    /// </summary>
    public class PanelTests
    {
        /// <summary>
        /// A press held while the panel's update comes round, as a click of a user is.
        /// </summary>
        private static void click(Player p, UpdateGUIStruct ugs, double x, double y)
        {
            List<GLUIControl> controls = ugs.controls;
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
            foreach (GLUIControl c in controls.ToArray())
                if (c.transmitMouseDown(x, y, e))
                    break;
            p.updateGUI(ugs);
            foreach (GLUIControl c in controls.ToArray())
                if (c.transmitMouseUp(x, y, e))
                    break;
        }

        [Fact]
        public void trainCancelGhostAndTypeButtons()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            UnitBase centre = w.add<U2ColonyCenter>(a, 0, 0);
            UnitBase g1 = w.add<U2Gatherer>(a, 400, 0);
            w.add<U2Gatherer>(a, 500, 0);
            UpdateGUIStruct ugs = new UpdateGUIStruct();
            ugs.controls = new List<GLUIControl>();
            ugs.ghost = new ReferenceTo<UnitBase>(null);
            ugs.aspectRatio = 4.0 / 3;

            w.order(0, 0, 0, 0);
            w.run(3);
            a.updateGUI(ugs);
            // The first train button of a single unit: below its stats, after the minimap link.
            click(a, ugs, -0.8, -0.3);
            w.run(3);
            Assert.IsType<U2Gatherer>(centre.getTrainableBeingTrained());
            Assert.Equal(950, (double)a.getResources().getResource(1));
            a.updateGUI(ugs);
            // The item in training heads the queue column; clicking cancels and refunds it.
            click(a, ugs, 0.6, -0.83);
            w.run(3);
            Assert.Null(centre.getTrainableBeingTrained());
            Assert.Equal(1000, (double)a.getResources().getResource(1));
            // The centre's button let go after the selection moved on still trains at the centre.
            a.updateGUI(ugs);
            w.order(400, 0, 400, 0);
            click(a, ugs, -0.8, -0.3);
            w.run(3);
            Assert.IsType<U2Gatherer>(centre.getTrainableBeingTrained());
            Assert.Null(ugs.ghost.content);

            w.order(400, 0, 400, 0);
            a.updateGUI(ugs);
            click(a, ugs, -0.8, -0.3);
            Assert.IsType<U2DepositPlace>(ugs.ghost.content);
            Assert.Same(a, ugs.ghost.content.getOwner());

            w.engine.selectUnits(new Vector3D(-300, -300, 0), new Vector3D(600, 300, 0), TestWorld.replace);
            a.updateGUI(ugs);
            // Mixed types: one button per type, the centre's first.
            click(a, ugs, -0.8, -0.84);
            Assert.Equal(new[] { centre }, a.getSelectedUnits());
            w.engine.selectUnits(new Vector3D(300, -300, 0), new Vector3D(600, 300, 0), TestWorld.replace);
            a.updateGUI(ugs);
            // One type: one button per unit; a right click drops that unit from the selection.
            MouseEventArgs right = new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0);
            foreach (GLUIControl c in ugs.controls.ToArray())
                if (c.transmitMouseDown(-0.8, -0.84, right) && c.transmitMouseUp(-0.8, -0.84, right))
                    break;
            Assert.DoesNotContain(g1, a.getSelectedUnits());
        }

        [Fact]
        public void aDoubleClickOnATrainButtonTrainsTwiceAndAPressLetGoElsewhereEnds()
        {
            WindowTests.onWindow(delegate(St35Window w)
            {
                w.sendCommand("/addplayer Bob human 1 0 0 255");
                PlayerBase bob = w.engine.players[0];
                w.engine.selectUnits(w.getCenter(), w.getCenter(), TestWorld.replace);
                WindowTests.pump(600);
                // The first train button, at (-0.8, -0.3) of the panel.
                int x = w.ClientSize.Width / 10, y = w.ClientSize.Height * 35 / 100;
                string[] events = { "OnMouseDown", "OnMouseUp", "OnMouseDown", "OnMouseDoubleClick", "OnMouseUp" };
                foreach (string name in events)
                    WindowTests.call(w, name, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                WindowTests.pump(300);
                Assert.Equal(1000 - 2 * 50, (double)bob.getResources().getResource(1));

                // Pressed on the button, let go over empty space: the panel follows the selection.
                WindowTests.call(w, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                WindowTests.call(w, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, w.ClientSize.Width / 2, y, 0));
                Vector3D far = new Vector3D(1e6, 1e6, 0);
                w.engine.selectUnits(far, far, TestWorld.replace);
                WindowTests.pump(600);
                Assert.Single((List<GLUIControl>)WindowTests.field(w, "glUiControls"));
            });
        }
    }
}
