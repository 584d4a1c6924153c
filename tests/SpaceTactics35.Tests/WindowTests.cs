/*
 * Runs the real game window and drives it through its private handlers and its command line.
 * onWindow creates the window on its own STA thread, pumps messages with pump, runs the test body
 * there and rethrows any failure on the test thread. The helpers field, call and console reach
 * private members of St35Window by reflection. One test reads the drawn frame back through libGL
 * and checks console output; another presses keys, scrolls, clicks the minimap and toggles
 * fullscreen.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SpaceTactics35.Tests
{
    /// <summary>
    /// The real game window under X (Xvfb): it draws with OpenGL and its command line reaches the
    /// console.
    /// </summary>
    public class WindowTests
    {
        /// <summary>
        /// The last frame; Mesa's software GLX keeps it after the swap.
        /// </summary>
        private const uint GL_BACK = 0x0405;
        private const uint GL_RGB = 0x1907;
        private const uint GL_UNSIGNED_BYTE = 0x1401;

        /// <summary>
        /// These calls need the window's GL context current on the calling thread, so run calls
        /// them on the window's thread.
        /// </summary>
        [DllImport("libGL.so.1")] private static extern void glReadBuffer(uint mode);
        [DllImport("libGL.so.1")] private static extern void glReadPixels(int x, int y, int width, int height, uint format, uint type, byte[] pixels);

        [Fact]
        public void windowDrawsAndRunsCommands()
        {
            onWindow(run);
        }

        /// <summary>
        /// Runs the body with the shown game window on a thread of its own, where every form and
        /// the GL context live, and closes the forms after.
        /// </summary>
        internal static void onWindow(Action<St35Window> body)
        {
            // Set on the window thread and read after Join, so a failing assertion is rethrown
            // with the original as its inner exception.
            Exception error = null;
            Thread ui = new Thread(delegate()
            {
                // Created inside the thread so the window and its context belong to the thread
                // that pumps its messages.
                St35Window w = new St35Window();
                try
                {
                    w.Show();
                    pump(1000);
                    body(w);
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    // The open forms are copied first because disposing a form removes it from
                    // Application.OpenForms during the loop.
                    List<Form> open = new List<Form>();
                    foreach (Form f in Application.OpenForms)
                        open.Add(f);
                    foreach (Form f in open)
                        f.Dispose();
                }
            });
            // WinForms needs a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            if (error != null)
                throw new Exception("A játékablak tesztje elbukott.", error);
        }

        internal static void pump(int milliseconds)
        {
            // Waits by wall-clock time, handling pending messages every 5 ms, so timers and
            // redraws get to run.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        internal static string console(St35Window w)
        {
            GameConsole c = (GameConsole)typeof(St35Window)
                .GetField("gameConsole", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w);
            // Gives the console's last 100 lines as one string for Contains checks.
            return c.getLastLines(100);
        }

        private static void run(St35Window w)
        {
            int width = w.ClientSize.Width, height = w.ClientSize.Height;
            // Three bytes a pixel for GL_RGB with GL_UNSIGNED_BYTE.
            byte[] pixels = new byte[width * height * 3];
            glReadBuffer(GL_BACK);
            glReadPixels(0, 0, width, height, GL_RGB, GL_UNSIGNED_BYTE, pixels);
            // Any byte above 100 shows that something bright was drawn, not just an empty frame.
            Assert.Contains(pixels, delegate(byte b) { return b > 100; });

            w.sendCommand("/help");
            Assert.Contains("ADDPLAYER : ", console(w));
            w.sendCommand("/version");
            w.sendCommand("/getlatency");
            w.sendCommand("/seed 1");
            // Connects to a port from NetworkTests.freePort on the local host; the console is then
            // expected to hold the line asserted below.
            w.sendCommand("/connect 127.0.0.1 " + NetworkTests.freePort());
            // Text without a leading slash shows in the console after a name tag, as the last
            // assertion checks.
            w.sendCommand("szia mindenki");
            string text = console(w);
            Assert.Contains("Játék verzió: 35", text);
            Assert.Contains("A latency most 2 frame", text);
            Assert.Contains("A véletlenszámgenerátornak két alapszáma van.", text);
            Assert.Contains("A művelet közben híba történt", text);
            Assert.Contains("<Játékos>:szia mindenki", text);
        }

        internal static object field(St35Window w, string name)
        {
            // A wrong name gives a null field and a NullReferenceException.
            return typeof(St35Window).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w);
        }

        internal static void call(St35Window w, string method, object e)
        {
            // An exception thrown by the handler arrives wrapped in a TargetInvocationException.
            typeof(St35Window).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w, new object[] { e });
        }

        [Fact]
        public void keysOpenTheWindowsAndTheCameraFollowsWheelSpaceAndMinimap()
        {
            onWindow(delegate(St35Window w)
            {
                // Paired by index with keys: Escape shows the first form, and so on.
                string[] forms = { "gameMenu", "gameConsole", "playersForm", "settingsForm", "quickChat" };
                Keys[] keys = { Keys.Escape, Keys.C | Keys.Control, Keys.P | Keys.Control, Keys.S | Keys.Control, Keys.Return };
                for (int i = 0; i < keys.Length; i++)
                {
                    Form f = (Form)field(w, forms[i]);
                    // Hidden first so that only the key press can make it visible.
                    f.Hide();
                    // The shown window takes the key-up, so none comes back here.
                    call(w, "OnKeyDown", new KeyEventArgs(keys[i]));
                    Assert.True(f.Visible, forms[i]);
                    f.Close();
                    // After Close the form is hidden but not disposed, so it can be shown again.
                    Assert.False(f.Visible || f.IsDisposed, forms[i]);
                }

                double zoom = w.getRecZoom();
                // A wheel delta of -120 raises the zoom value.
                call(w, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 400, 300, -120));
                Assert.True(w.getRecZoom() > zoom);
                call(w, "OnKeyDown", new KeyEventArgs(Keys.Space));
                // Space resets the zoom to the client area's height.
                Assert.Equal(w.ClientSize.Height, w.getRecZoom());

                w.sendCommand("/addplayer Bob human 1 0 0 255");
                pump(600);
                // Right of the minimap's centre: the camera goes that far right of the map's centre.
                double aspect = (double)w.ClientSize.Width / w.ClientSize.Height;
                // The point is 0.11 of the width from the left and (2 - 0.15 * aspect) / 2 of the
                // height down; for an 800 by 600 client area that is x 88, y 540.
                int x = (int)((1 - 0.78) / 2 * w.ClientSize.Width), y = (int)((2 - 0.15 * aspect) / 2 * w.ClientSize.Height);
                call(w, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                call(w, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                Assert.InRange(w.getCenter().x, 4000, 5300);
                Assert.InRange(w.getCenter().y, -700, 700);
                // A box let go over the minimap ends there; with no players left, no panel stays.
                call(w, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, w.ClientSize.Width / 2, w.ClientSize.Height / 2, 0));
                call(w, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                Assert.False((bool)field(w, "selecting"));
                w.sendCommand("/clearall");
                pump(600);
                Assert.Empty((List<GLUIControl>)field(w, "glUiControls"));

                w.sendCommand("/fullscreen");
                Assert.False(w.ControlBox);
                w.sendCommand("/fullscreen");
                Assert.True(w.ControlBox);
            });
        }
    }
}
