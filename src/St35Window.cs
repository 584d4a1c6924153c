/*
 * Runs the main game window. When the form loads, it sets up OpenGL, sound, the local server, the
 * engine and the tool windows. It then drives two WinForms timers: one calls onControl every 40 ms
 * and the other calls onDraw every 20 ms. Keyboard and mouse handlers turn input into engine calls
 * such as selection, control groups, building placement, rally points and orders, but the GL-drawn
 * controls get the first claim on each mouse event. The camera lives in center and recZoom, which
 * both the world projection in onDraw and the click-to-world conversion read, so clicks land where
 * things are drawn. Text typed into the console or quick chat reaches sendCommand, which runs a
 * matching slash command from the static table or sends the text as chat.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.ComponentModel;

using Sytavia.CSpaceEngine;
using Sytavia.OGL;
using St35;
using Sytavia.OAL;
using Sytavia.Colors;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using CSpaceEngine;
using System.Reflection;
using System.IO;

namespace SpaceTactics35
{
    partial class St35Window: Form
    {
        /// <summary>
        /// Draw frame rate; onLoad turns it into a timer interval of 1000 / 50 = 20 ms.
        /// </summary>
        private const double FPSMAX = 50;
        /// <summary>
        /// Control update rate; onLoad turns it into a timer interval of 1000 / 25 = 40 ms.
        /// </summary>
        private const double FPSCONTROL = 25;
        private const double SCROLLSPEED = 0.1;
        
        /// <summary>
        /// Base of the exponential mouse-wheel zoom in OnMouseWheel.
        /// </summary>
        private const double ZOOMPACE = 1.2;
        /// <summary>
        /// Scales the raw wheel delta into an exponent for ZOOMPACE; one standard notch of 120
        /// gives an exponent of 1.2.
        /// </summary>
        private const double MOUSEWHEELDELTAMULTIPLIER = 0.01;
        private const int SCROLLTHRESHOLD = 5;
        /// <summary>
        /// OnMouseMove passes only one in this many move events to the GL controls.
        /// </summary>
        private const int mouseMoveToGlUIFrames = 10;
        private const int PLAYER_GLUI_CONTROL_UPDATE_IN_FRAMES = 10;
        /// <summary>
        /// Scales a 0-255 colour component into 0..1 for ADDPLAYER. For example, 255 becomes 1.0
        /// and 128 becomes about 0.502.
        /// </summary>
        private const double COLORMULTIPLIER = 1.0 / 255.0;
        /// <summary>
        /// Half of the visible world height. onDraw shows center.y ± recZoom vertically and
        /// center.x ± recZoom × aspectRatio horizontally, and convertWindowCoordsToWorld uses the
        /// same numbers. A smaller value zooms in.
        /// </summary>
        private double recZoom = 600;
        /// <summary>
        /// World point shown at the middle of the view. ADDPLAYER and START move it onto a unit of
        /// the new game, and setCenter replaces it directly.
        /// </summary>
        private Vector3D center = new Vector3D(0, 0, 0);
        private Stars stars = new Stars();
        private Timer controlTimer;
        private Timer drawTimer;
        /// <summary>
        /// Client width over client height. It sets the horizontal extent of the view and the
        /// vertical placement of the console overlay.
        /// </summary>
        private double aspectRatio;
        /// <summary>
        /// World-space corners of the box selection. OnMouseDown sets both to the press point,
        /// onDraw outlines them while selecting is true, and OnMouseUp passes them to
        /// engine.selectUnits.
        /// </summary>
        private Vector3D corner1 = new Vector3D();
        private Vector3D corner2 = new Vector3D();

        /// <summary>
        /// GL-drawn controls. Each mouse handler offers the event to them in list order, in GUI
        /// coordinates, before treating it as a world click. onDraw draws them last, over
        /// everything else.
        /// </summary>
        private List<GLUIControl> glUiControls = new List<GLUIControl>();

        /// <summary>
        /// Width, in world units, of each fading band on either side of the map ring.
        /// </summary>
        private const double FRAME_THICKNESS = 50.0;
        /// <summary>
        /// Segment count of the map ring; each segment spans FRAME_ANGLE = 2π / 50, about 0.1257
        /// radians.
        /// </summary>
        private const int FRAME_SIDES = 50;
        private const double FRAME_ANGLE = (2.0 * Math.PI) / FRAME_SIDES;

        private double scrollingX;
        private double scrollingY;

        /// <summary>
        /// True from a left press on the world until its release. While true, onDraw draws the
        /// green selection box.
        /// </summary>
        bool selecting = false;
        /// <summary>
        /// Modifier state, latched in OnKeyDown and rebuilt on every OnKeyUp. The mouse handlers
        /// read these flags to pick a selection mode.
        /// </summary>
        bool shiftPressed = false;
        bool controlPressed = false;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Static, so all instances share it. It is created on the first onDraw pass and is null
        /// before then, which OnResizeEnd checks.
        /// </summary>
        static TextureFont gameFont=null;


        /// <summary>
        /// Raised on every mouse press and lowered on every release.
        /// </summary>
        int clickLevel = 0;

        /// <summary>
        /// Simulation and game state, created in onLoad. Almost every handler and command goes
        /// through it.
        /// </summary>
        internal RTSEngine engine;
        internal St35Server server;
        /// <summary>
        /// Stays null until a CONNECT command succeeds; sendCommand treats null as not connected.
        /// </summary>
        internal RTSClient client;

        private GameConsole gameConsole;
        private PlayersForm playersForm;
        private SettingsForm settingsForm;
        private QuickChat quickChat;
        private GameMenu gameMenu;
        private ConnectGame connectGameDialog;

        /// <summary>
        /// Maps the top-row digit keys to 0..9 for control groups. The static constructor fills it
        /// once.
        /// </summary>
        private static Dictionary<Keys, int> numberMapping = new Dictionary<Keys,int>();

        /// <summary>
        /// Prototype units passed to engine.generateSimmetricWorld by GENERATESIMMETRIC and START.
        /// onLoad replaces both lists: the world list gets two meteor types and the player list
        /// gets one colony center.
        /// </summary>
        public static List<UnitBase> worldUnits = new List<UnitBase>();
        public static List<UnitBase> playerUnits = new List<UnitBase>();
        /// <summary>
        /// Building being placed; null content means no placement is in progress. A left click
        /// queues it, a right click clears it, and Ctrl plus the wheel turns it.
        /// </summary>
        protected ReferenceTo<UnitBase> buildingGhost= new ReferenceTo<UnitBase>(null);
      
        /// <summary>
        /// Sprite list shared with the engine as userUnitData and passed to the unit constructors.
        /// onDraw shows every sprite each frame after the units.
        /// </summary>
        protected List<Sprite> sprites = new List<Sprite>();

        /// <summary>
        /// The OpenAL instance and the sound buffers are static, so every window shares them.
        /// onLoad loads each buffer from an embedded resource.
        /// </summary>
        static OpenAL oal = new OpenAL();
        static OpenALAdvBuffer sfxAttack = null;
        static OpenALAdvBuffer sfxOther = null;
        static OpenALAdvBuffer sfxMove = null;
        static OpenALAdvBuffer sfxRallyPoint = null;
        static OpenALAdvBuffer sfxConnect = null;

        /// <summary>
        /// Build part of the executing assembly's version, read in onLoad. It is passed to the
        /// server and client constructors, to connect, and printed by VERSION.
        /// </summary>
        static int gameVersion;

        /// <summary>
        /// Prefix of outgoing chat lines, and the name given to the client on CONNECT.
        /// </summary>
        internal string nick = "<Játékos>";
        /// <summary>
        /// Static counter for the throttling in OnMouseMove, so all instances share it.
        /// </summary>
        static int mouseMoveToGlUI = 0;

        /// <summary>
        /// Colour of the map ring, computed once from a 450 nm wavelength; onDraw reads indices 0
        /// to 2.
        /// </summary>
        private double[] color = ColorCalculator.nmToRGB(450);

        public St35Window()
        {
            // Only the designer setup runs here. The real setup waits for the Load event, which
            // InitializeComponent wires to onLoad.
            InitializeComponent();
        }

        /// <summary>
        /// Runs once per process before the class is first used, so every window shares the digit
        /// map and the command table.
        /// </summary>
        static St35Window()
        {
            numberMapping[Keys.D0] = 0;
            numberMapping[Keys.D1] = 1;
            numberMapping[Keys.D2] = 2;
            numberMapping[Keys.D3] = 3;
            numberMapping[Keys.D4] = 4;
            numberMapping[Keys.D5] = 5;
            numberMapping[Keys.D6] = 6;
            numberMapping[Keys.D7] = 7;
            numberMapping[Keys.D8] = 8;
            numberMapping[Keys.D9] = 9;
            // Builds the static command list that sendCommand searches.
            setupCommands();
        }

        /// <summary>
        /// Returns a read-only wrapper over the engine's live list, not a copy. Later additions and
        /// CLEARALL show through it.
        /// </summary>
        internal ReadOnlyCollection<PlayerBase> getPlayers()
        {
            return engine.players.AsReadOnly();
        }

        /// <summary>
        /// Creates the GL context for this form and sets global state. It sets a projection in
        /// screen pixels with y pointing down, enables 2D texturing, and enables source-alpha
        /// blending, which the fading map ring in onDraw depends on. onDraw resets the projection
        /// every frame, so this ortho only lasts until the first frame.
        /// </summary>
        private void SetupOpenGL()
        {
            OpenGL.EnableOpenGLX11(this);
            int w, h;
            w = Screen.PrimaryScreen.Bounds.Width;
            h = Screen.PrimaryScreen.Bounds.Height;

            OpenGLLibrary.glLoadIdentity();
            OpenGLLibrary.glOrtho(0, w, h, 0, 0, 10000);

            OpenGLLibrary.glEnable(OpenGLLibrary.GL_TEXTURE_2D);
            OpenGLLibrary.glEnable(OpenGLLibrary.GL_BLEND);
            OpenGLLibrary.glDisable(OpenGLLibrary.GL_CULL_FACE);
            OpenGLLibrary.glBlendFunc(OpenGLLibrary.GL_SRC_ALPHA, OpenGLLibrary.GL_ONE_MINUS_SRC_ALPHA);
        }


        /// <summary>
        /// Token separators for console input. Runs of spaces or tabs act as one break because
        /// sendCommand drops empty entries.
        /// </summary>
        private char[] SEPARATORS = new char[] { ' ', '\t' };

        /// <summary>
        /// Sends every size change, including maximize and setFullScreen, through OnResizeEnd. That
        /// keeps the GL viewport matched to the window, not just at the end of a drag.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            OnResizeEnd(e);
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Does nothing until onDraw's first pass has created the font and set the viewport. A zero
        /// client height, as when minimized, gives a fixed ratio of 1000 instead of a division by
        /// zero. An 800 by 600 client gives 1.333, which also goes to the font.
        /// </summary>
        protected override void OnResizeEnd(EventArgs e)
        {
            if (!firstRenderDone)
                return;
            OpenGLLibrary.glViewport(0, 0, ClientSize.Width, ClientSize.Height);
            if (ClientSize.Height == 0)
                aspectRatio = 1000;
            else
                aspectRatio = (double)ClientSize.Width / ClientSize.Height;
            if (gameFont != null)
                gameFont.SetAR((float)aspectRatio);
        }

        /// <summary>
        /// Load handler, wired in InitializeComponent. The steps run in a fixed order: window size
        /// and aspect ratio, then the GL context, sounds, console, server, engine and tool windows,
        /// and the timers last. The timer callbacks use the engine and console, so they must exist
        /// before either timer starts.
        /// </summary>
        protected void onLoad(object sender, EventArgs args)
        {
            Warehouse.resourceTypeCount = 2;
            Logger.logMessage(0, "Game is loading...");
           
            Assembly program = Assembly.GetExecutingAssembly();
            AssemblyName name = program.GetName();
            // Keeps only the build number of the assembly version as the game version.
            gameVersion = name.Version.Build;


            this.FormBorderStyle = FormBorderStyle.None;
            // These values feed OpenAL's distance attenuation for all sources.
            OpenALSource.referenceDistance = 300;
            OpenALSource.rolloffFactor = 0.5f;
            OpenALLibrary.alListenerf(OpenALLibrary.AL_GAIN, 1.0f);


            SFXSystem.timeGap = 0;

            // The window starts as an 800 by 600 sizable frame with a control box. FULLSCREEN
            // later reads ControlBox to tell windowed mode from full screen.
            this.Left = 0;
            this.Top = 0;
            this.Width = 800;
            this.Height = 600;
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.ControlBox = true;
            this.StartPosition = FormStartPosition.CenterScreen;
            
            // Uses the outer window size, not the client area. OnResizeEnd replaces it with the
            // client ratio once the first frame has been drawn.
            aspectRatio = (double)Width / Height;

            SetupOpenGL();
  
            OpenGLLibrary.glEnable(OpenGLLibrary.GL_ALPHA_TEST);

            sfxAttack = new OpenALAdvBuffer(global::SpaceTactics35.Properties.Resources.snd_genattack);
            sfxOther = new OpenALAdvBuffer(global::SpaceTactics35.Properties.Resources.snd_geneco);
            sfxMove = new OpenALAdvBuffer(global::SpaceTactics35.Properties.Resources.snd_genmove);
            sfxRallyPoint = new OpenALAdvBuffer(global::SpaceTactics35.Properties.Resources.snd_gensetrallypoint);
            sfxConnect = new OpenALAdvBuffer(global::SpaceTactics35.Properties.Resources.snd_connect);

            // The server gets the console for its messages and the connect sound through this
            // struct.
            St35Server.ServerStruct ss = new St35Server.ServerStruct();
            gameConsole = new GameConsole(this);
            gameConsole.Hide();

            // These startup hints go into the console buffer, so they appear in the last-lines
            // overlay that onDraw prints.
            gameConsole.putString("Tipp: Ctrl+C a konzol, ha érdekelnek a parancsok, írd be oda /help parancsot.");
            gameConsole.putString("Használhatod parancsírásra a gyorscsetablakot is (Enter gomb)");
            gameConsole.putString("A konzol utolsó 10 sorát láthatod itt.");

            ss.connectSound = sfxConnect;
            ss.console = gameConsole;

            server = new St35Server(ss, gameVersion);

            // The client field is still null at this point. CONNECT later gives the engine a
            // client through setClient.
            engine = new RTSEngine(server, client, 10000);
            engine.userUnitData = sprites;

            // With Owner set to null, these tool windows are not owned by the game window.
            // WinForms therefore does not minimize or stack them together with it.
            quickChat = new QuickChat(this);
            quickChat.Owner = null;

            playersForm = new PlayersForm(this, server, engine);
            playersForm.Owner = null;

            gameConsole.Owner = null;

            connectGameDialog = new ConnectGame(this);

            settingsForm = new SettingsForm(this);
            settingsForm.Owner = null;
            settingsForm.Hide();

            // Tag carries the window so the static controlFunc and drawFunc handlers can reach it.
            // The intervals are 40 ms for control and 20 ms for drawing.
            controlTimer = new Timer();
            controlTimer.Tick += new EventHandler(controlFunc);
            controlTimer.Interval = (int)(1000 / FPSCONTROL);
            controlTimer.Tag = this;
            controlTimer.Start();

            drawTimer = new Timer();
            drawTimer.Tick += new EventHandler(drawFunc);
            drawTimer.Interval = (int)(1000 / FPSMAX);
            drawTimer.Tag = this;
            drawTimer.Start();

            // Prototypes built with no owner and no sprite list; the generation commands only read
            // them as templates.
            worldUnits = new List<UnitBase>();
            worldUnits.Add(new W1MineralMeteor(VectorFixed.NULL, Fixed.ZERO, false, null, null));
            worldUnits.Add(new W1OreMeteor(VectorFixed.NULL, Fixed.ZERO, false, null, null));

            playerUnits = new List<UnitBase>();
            playerUnits.Add(new U2ColonyCenter(VectorFixed.NULL, Fixed.ZERO, false, null, null));


        }

        /// <summary>
        /// Latches the modifiers, then picks a selection mode for digit keys. It then handles
        /// single-key actions, then the Ctrl shortcuts that open tool windows, then control-group
        /// digits, then Delete.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Control)
                controlPressed = true;
            if (e.Shift)
                shiftPressed = true;

            // Each mode is a function of src and dst. With Shift+Ctrl it is true only where dst is
            // set and src is not. With Shift alone it is dst OR src. Otherwise it is src alone.
            // Ctrl without Shift falls to the last case here, while the mouse handlers give Ctrl
            // alone the first case.
            PlayerBase.SelectFunc selectMode;
            if (shiftPressed && controlPressed)
                selectMode =
                        delegate(bool src, bool dst)
                        {
                            return (dst && !src);
                        };
            else if (shiftPressed)
                selectMode =
                    delegate(bool src, bool dst)
                    {
                        return dst ? true : src;
                    };

            else
                selectMode =
                    delegate(bool src, bool dst)
                    {
                        return src;
                    };

            // Pause toggles engine.paused, Return opens quick chat, and Escape shows the game menu
            // created on the first frame. Space sets recZoom to the client height: the view then
            // spans 2 × height world units, so one pixel covers two world units.
            if (e.KeyCode == Keys.Pause)
            {
                engine.paused = !engine.paused;
            }
            else if (e.KeyCode == Keys.Return)
            {
                quickChat.Show();
                quickChat.BringToFront();
            }
            else if (e.KeyCode == Keys.Space)
            {
                recZoom = ClientSize.Height;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                gameMenu.Show();
                gameMenu.BringToFront();
            }

            if (controlPressed)
            {
                if (e.KeyCode == Keys.C)
                {
                    gameConsole.Show();
                    gameConsole.BringToFront();
                }
                else if (e.KeyCode == Keys.P)
                {
                    playersForm.Show();
                    playersForm.BringToFront();
                }
                else if (e.KeyCode == Keys.S)
                {
                    settingsForm.Show();
                    settingsForm.BringToFront();
                }
                // The shown window takes the key-up, so OnKeyUp would not clear the flags.
                if (e.KeyCode == Keys.C || e.KeyCode == Keys.P || e.KeyCode == Keys.S)
                    controlPressed = shiftPressed = false;
            }

            // Only top-row digits are mapped. Ctrl without Shift calls associateGroup with the
            // digit. Any other combination calls selectGroup with the mode chosen above.
            if (numberMapping.ContainsKey(e.KeyCode))
            {
                if (controlPressed && !shiftPressed)
                    engine.associateGroup(numberMapping[e.KeyCode]);
                else
                    engine.selectGroup(numberMapping[e.KeyCode],selectMode);
            }
            // Delete asks the engine to remove one selected unit.
            if (e.KeyCode == Keys.Delete)
            {
                engine.deleteOneSelected();
            }

        }

        /// <summary>
        /// Rebuilds both flags from the modifiers still held at the moment of release. For example,
        /// releasing Shift while Ctrl stays down leaves only controlPressed set.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            controlPressed = shiftPressed = false;
            if (e.Shift)
                shiftPressed = true;
            if (e.Control)
                controlPressed = true;
            
        }
        


        /// <summary>
        /// Static, so one delegate serves the timer; the window comes from the Tag set in onLoad.
        /// </summary>
        private static void controlFunc(Object sender, EventArgs e)
        {
            St35Window w=(St35Window)((Timer)sender).Tag;
            w.onControl();
        }

        int pgcntr=0;

        private static void drawFunc(Object sender, EventArgs e)
        {
            St35Window w = (St35Window)((Timer)sender).Tag;
            w.onDraw();
        }

        bool firstRenderDone = false;

        /// <summary>
        /// Counts move events and, on every tenth, offers the pointer to the controls in GUI
        /// coordinates. When a control claims the event, the method returns before the counter
        /// resets. Each following move is then offered until a move goes unclaimed.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            mouseMoveToGlUI++;
            if (mouseMoveToGlUI >= mouseMoveToGlUIFrames)
            {
                foreach (GLUIControl gc in glUiControls)
                {
                    Vector3D v=convertWindowCoordsToGuiCoord(e.X,e.Y);
                    if (gc.transmitMouseMove(v.x,v.y,e))
                        return;
                }

                mouseMoveToGlUI = 0;
            }
        }

        bool doubleClicked = false;

        /// <summary>
        /// WinForms raises the second press's MouseDown before MouseDoubleClick. So when that press
        /// landed on the world, selecting is already true again here. doubleClicked then tells the
        /// following OnMouseUp to skip the box selection.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Only a second press that began a box selection; one on a panel control is a click.
            if (e.Button==MouseButtons.Left && selecting)
            {
                doubleClicked = true;

                // Same mode choice as OnMouseUp: Ctrl gives dst && !src, Shift gives dst || src,
                // and otherwise src alone.
                PlayerBase.SelectFunc selectMode;
                if (controlPressed)
                    selectMode =
                            delegate(bool src, bool dst)
                            {
                                return (dst && !src);
                            };
                else if (shiftPressed)
                    selectMode =
                        delegate(bool src, bool dst)
                        {
                            return dst ? true : src;
                        };

                else
                    selectMode =
                        delegate(bool src, bool dst)
                        {
                            return src;
                        };

                // The search area is the whole visible view. With center (0,0), recZoom 600 and
                // aspectRatio 1.333, the corners are (-800,-600) and (800,600). The clicked world
                // point goes in as the third argument.
                engine.selectSameTypeInArea(new Vector3D(center.x - (recZoom * aspectRatio), center.y - recZoom, 0),
                                        new Vector3D(center.x + (recZoom * aspectRatio), center.y + recZoom, 0),
                                        convertWindowCoordsToWorld(e.X, e.Y),
                                        selectMode);
            }
        }
     
        /// <summary>
        /// Controls see the press first, in GUI coordinates, and the first control to claim it ends
        /// handling. Otherwise, a left press places the ghost building or starts a box. A right
        /// press sets the rally point with Ctrl, cancels a ghost, or issues an order at the point,
        /// in that order of priority.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            clickLevel++;

            foreach (GLUIControl gc in glUiControls)
            {
                Vector3D v = convertWindowCoordsToGuiCoord(e.X, e.Y);
                if (gc.transmitMouseDown(v.x, v.y, e))
                    return;
            }


            Vector3D world = convertWindowCoordsToWorld(e.X, e.Y);
            

            if (e.Button == MouseButtons.Left)
            {
                if (buildingGhost.content!=null)
                {
                    // The placement becomes a pending command carrying the ghost's angle,
                    // position, prototype id and owner id, with no selected units and eventAt 0.
                    // The ghost stays set afterwards, so each further left click queues another
                    // placement until a right click clears it.
                    CommandStruct c = new CommandStruct();
                    c.actionType = UnitBase.Action.PLACE_BUILDING;
                    c.angle = buildingGhost.content.getAngle();
                    c.eventAt = 0;
                    c.selectedUnitIds = null;
                    c.target = buildingGhost.content.getPosition();
                    c.targetUnitId = buildingGhost.content.getPrototypeId();
                    c.relatedPlayerId = buildingGhost.content.getOwner().getId();

                    engine.addToPending(c);
                    return;
                }

                // Both corners start at the press point, so the box starts empty.
                selecting = true;
                corner1 = corner2 = world;
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (controlPressed)
                {
                    // The cast converts the floating-point world point into the engine's
                    // fixed-point vector.
                    engine.setRallyPoint((VectorFixed)world);
                    return;
                }
                if (buildingGhost.content!=null)
                {
                    buildingGhost.content = null;
                    return;
                }
                engine.issueCommand(world);
            }
           
        }

        /// <summary>
        /// Maps a client pixel to world space with the same bounds onDraw passes to glOrtho.
        /// Example: in an 800×600 client, a click at (600,150) normalizes to x = 0.5, y = -0.5.
        /// With recZoom 600, ratio 1.333 and center (0,0), that gives world (400,-300). World y
        /// grows downward, like screen y.
        /// </summary>
        private Vector3D convertWindowCoordsToWorld(int ex,int ey)
        {
            double x = ((double)ex / ClientSize.Width - 0.5) * 2;
            double y = ((double)ey / ClientSize.Height - 0.5) * 2;

            Vector3D world = new Vector3D();
            world.x = center.x + (recZoom * x * aspectRatio);
            world.y = center.y + (recZoom * y);
            return world;
        }

        /// <summary>
        /// Returns normalized coordinates in -1..1 with y down, the space of the HUD projection set
        /// before engine.showUI and the control drawing. In an 800×600 client, (400,300) gives
        /// (0,0) and the top-left corner gives (-1,-1).
        /// </summary>
        private Vector3D convertWindowCoordsToGuiCoord(int ex, int ey)
        {
            double x = ((double)ex / ClientSize.Width - 0.5) * 2;
            double y = ((double)ey / ClientSize.Height - 0.5) * 2;

            Vector3D gui = new Vector3D();
            gui.x = x;
            gui.y = y;
            return gui;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            clickLevel--;

            // The selection for this double click was already made in OnMouseDoubleClick, so this
            // only clears the flags and skips the box.
            if (doubleClicked)
            {
                doubleClicked = false;
                selecting = false;
                return;
            }

            // Every control hears the release, so a press let go elsewhere ends; the release of a
            // box that began outside them still ends the box.
            bool consumed = false;
            // Iterates over a copy made by ToArray, so a control that changes glUiControls while
            // handling the release does not break the enumeration.
            foreach (GLUIControl gc in glUiControls.ToArray())
            {
                Vector3D v = convertWindowCoordsToGuiCoord(e.X, e.Y);
                if (gc.transmitMouseUp(v.x, v.y, e))
                    consumed = true;
            }
            if (consumed && !selecting)
                return;




            if (e.Button == MouseButtons.Left)
            {

                // A box started by OnMouseDown ends here. corner1 is still the press point, and
                // both corners go to engine.selectUnits with a mode chosen from the modifiers at
                // release time.
                if (selecting)
                {
                    selecting = false;
                    PlayerBase.SelectFunc selectMode;
                    if (controlPressed)
                        selectMode =
                            delegate(bool src, bool dst)
                            {
                                return (dst && !src);
                            };
                    else if (shiftPressed)
                        selectMode =
                            delegate(bool src, bool dst)
                            {
                                return dst ? true : src;
                            };
                    else
                        selectMode =
                            delegate(bool src, bool dst)
                            {
                                return src;
                            };

                    engine.selectUnits(corner1, corner2, selectMode);
                }
            }
        }      

        /// <summary>
        /// Without Ctrl, the wheel zooms exponentially: recZoom *= 1.2^(-delta × 0.01). One forward
        /// notch (120) multiplies by about 0.804, taking 600 to about 482; a backward notch
        /// multiplies by about 1.244. With Ctrl, it turns the ghost building by delta × 0.002 (0.24
        /// for one forward notch) and does not zoom.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!controlPressed)
                recZoom *= Math.Pow(ZOOMPACE, -e.Delta * MOUSEWHEELDELTAMULTIPLIER);
            else
            {
                if (buildingGhost.content != null)
                {
                    buildingGhost.content.forcefullyTurn(e.Delta*0.002);
                }

            }
        }

        /// <summary>
        /// Text callback for engine.showUI. It shifts both coordinates by -0.9 before drawing with
        /// the shared font, and ignores the user-data argument.
        /// </summary>
        private static void textDrawFunc(String str, float x, float y, Object ud)
        {
            gameFont.DrawText(x - 0.9f, y - 0.9f, str);
        }

        /// <summary>
        /// Draws one frame in stages. First comes a one-time setup, then the stars in fixed
        /// normalized space. Next, under the camera projection: the map ring, pending commands,
        /// units, ghost, selection box and sprites. Last, under a -1..1 projection: the console
        /// tail, debug line, sorted scoreboard and GL controls, followed by the buffer swap.
        /// </summary>
        private void onDraw()
        {
            if (!firstRenderDone)
            {
                // First pass only. It loads the font from the embedded resource, sized to the
                // window's width-to-height ratio, and shares it with GLUILinkText. Setting
                // firstRenderDone lets OnResizeEnd act from then on. Finally it builds and shows
                // the game menu over the players, settings and connect windows.
                gameFont = new TextureFont(new MemoryStream(global::SpaceTactics35.Properties.Resources.font_verdanab), 30, (float)Width / Height, 0.04f);
                GLUILinkText.currentFont = gameFont;
                firstRenderDone = true;
                OpenGLLibrary.glViewport(0, 0, ClientSize.Width, ClientSize.Height);
                gameMenu = new GameMenu(new Form[] { playersForm, settingsForm, connectGameDialog });
                gameMenu.Show();
            }

            OpenGLLibrary.glClearColor(0f, 0f, 0f, 0f);
            OpenGLLibrary.glClear(OpenGLLibrary.GL_COLOR_BUFFER_BIT);

            // Both matrices go back to identity every frame, so the glOrtho calls below start
            // fresh instead of stacking across frames.
            OpenGLLibrary.glMatrixMode(OpenGLLibrary.GL_MODELVIEW);
            OpenGLLibrary.glLoadIdentity();
            OpenGLLibrary.glMatrixMode(OpenGLLibrary.GL_PROJECTION);
            OpenGLLibrary.glLoadIdentity();

            Texture.BindNone();

            OpenGLLibrary.glPointSize(1);
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_POINTS);
           
            // Stars are drawn before any projection is set, so their positions are in -1..1 clip
            // space and they do not move with the camera.
            stars.drawStars(delegate(Stars.Star s)
            {
                OpenGLLibrary.glColor3f((float)s.brightness
                                    , (float)s.brightness
                                    , (float)s.brightness
                                    );
                OpenGLLibrary.glVertex2f((float)s.pos.x, (float)s.pos.y);
            });

            OpenGLLibrary.glEnd();


            
           
            // World projection. Its bottom is recZoom + center.y and its top is -recZoom +
            // center.y, so world y increases downward, as convertWindowCoordsToWorld assumes.
            OpenGLLibrary.glOrtho(  -recZoom * aspectRatio + center.x, recZoom * aspectRatio + center.x,
                                    recZoom + center.y, -recZoom + center.y,
                                    0.0f, 10000f);

            // The ring radius is engine.mapSize, the same bound ADDPLAYER and CREATEWORLD use for
            // random placement.
            double mapHalf = (double)engine.mapSize;
            // Outer band. Each step puts an opaque vertex on the ring and a transparent one
            // FRAME_THICKNESS further out, and blending turns that into a fade. i runs from 0 to
            // 50 inclusive, giving 51 pairs; the last pair repeats the first and closes the ring.
            // With mapSize 5000, the band fades from 5000 to 5050.
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_QUAD_STRIP);
            {
                for (int i = 0; i <= FRAME_SIDES; i++)
                {
                    double y = Math.Sin(i * FRAME_ANGLE);
                    double x = Math.Cos(i * FRAME_ANGLE);
                    OpenGLLibrary.glColor4f((float)color[0],(float)color[1],(float)color[2] ,1);
                    OpenGLLibrary.glVertex2f((float)(x * (mapHalf)), (float)(y * (mapHalf)));
                    OpenGLLibrary.glColor4f((float)color[0],(float)color[1],(float)color[2] ,0);
                    OpenGLLibrary.glVertex2f((float)(x * (mapHalf + FRAME_THICKNESS)), (float)(y * (mapHalf + FRAME_THICKNESS)));
                }
            }
            OpenGLLibrary.glEnd();

            // Inner band, built the same way but fading inward to mapHalf - FRAME_THICKNESS, which
            // is 4950 in the same example.
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_QUAD_STRIP);
            {
                for (int i = 0; i <= FRAME_SIDES; i++)
                {
                    double y = Math.Sin(i * FRAME_ANGLE);
                    double x = Math.Cos(i * FRAME_ANGLE);
                    OpenGLLibrary.glColor4f((float)color[0],(float)color[1],(float)color[2] ,1);
                    OpenGLLibrary.glVertex2f((float)(x * mapHalf), (float)(y * (mapHalf)));
                    OpenGLLibrary.glColor4f((float)color[0],(float)color[1],(float)color[2] ,0);
                    OpenGLLibrary.glVertex2f((float)(x * (mapHalf - FRAME_THICKNESS)), (float)(y * (mapHalf - FRAME_THICKNESS)));
                }
            }
            OpenGLLibrary.glEnd();


            // These draws all use world coordinates: pending commands, units, the ghost building
            // (shown with false), the selection box and the sprites.
            engine.drawPendingCommands(null);
            engine.showUnits();
            if (buildingGhost.content != null)
            {
                buildingGhost.content.show(false);
            }

            if (selecting)
            {
                OpenGLLibrary.glColor3f(0.0f, 1.0f, 0.0f);
                OpenGLLibrary.glBegin(OpenGLLibrary.GL_LINE_LOOP);
                OpenGLLibrary.glVertex3f((float)corner1.x,(float)corner1.y,0);
                OpenGLLibrary.glVertex3f((float)corner1.x, (float)corner2.y, 0);
                OpenGLLibrary.glVertex3f((float)corner2.x, (float)corner2.y, 0);
                OpenGLLibrary.glVertex3f((float)corner2.x, (float)corner1.y, 0);
                OpenGLLibrary.glEnd();
            }
            foreach (Sprite s in sprites)
                s.show();
    
            // HUD projection: -1..1 with y down, the same space convertWindowCoordsToGuiCoord
            // produces.
            OpenGLLibrary.glMatrixMode(OpenGLLibrary.GL_PROJECTION);
            OpenGLLibrary.glLoadIdentity();
            OpenGLLibrary.glOrtho(-1.0, 1.0, 1.0, -1.0, 0.0, 10000.0);
            engine.showUI(textDrawFunc, this);

            OpenGLLibrary.glColor3f(0.7f, 0.7f, 0.7f);
            // Takes up to the last ten console lines, splits them on CR or LF with empty entries
            // dropped, and draws them 0.03 apart. The first line sits at 1.0 - 0.3 × aspectRatio,
            // which is 0.6 for a ratio of 1.333, and later lines go lower.
            String s1=gameConsole.getLastLines(10);
            String[] lines = s1.Split(lineBreak,StringSplitOptions.RemoveEmptyEntries);
            int j;
            for (j = 0; j < lines.Length; j++)
            {
                gameFont.DrawText(-0.7f, (float)(1.0-0.3*aspectRatio + j * 0.03), lines[j]);
            }
            OpenGLLibrary.glColor3f(0.3f, 0.3f, 0.3f);
            // Debug line showing world time, the two DeterministicRandom state words that SEED and
            // START set, and the engine's command latency.
            gameFont.DrawText(-0.7f, 0.9f,
                String.Format("játékIdő: {0},  RND: [{1},{2}], latency {3} frame", engine.worldTimer, DeterministicRandom.m_w,
                                DeterministicRandom.m_z, engine.commandLatency));


            int counter=0;
            // Sorts a copy by descending score, so the engine's own player order is untouched.
            // Players with equal scores compare as 0 and can come out in either order.
            List<PlayerBase> players = new List<PlayerBase>(engine.players);
            players.Sort(
                delegate(PlayerBase a, PlayerBase b)
                {
                    Fixed aScore = a.getScore(false);
                    Fixed bScore = b.getScore(false);
                    if (aScore < bScore)
                        return +1;
                    else if (aScore > bScore)
                        return -1;
                    else
                        return 0;
                });


            // Each entry is right-aligned by starting at 1 minus its text width, with rows 0.05
            // apart from 0.6 downward. A defeated player gets a line across the row, 0.025 below
            // its text position. The texture is unbound first so the line is drawn untextured.
            foreach (PlayerBase p in players)
            {
                Vector3D col = p.getColor();
                OpenGLLibrary.glColor3f((float)col.x, (float)col.y, (float)col.z);
                String text=String.Format( "{0} {1}",p.getName(),Fixed.round(p.getScore(false)));
                float w=gameFont.TextLength(text);

                if (p.isDefated(false))
                {
                    Texture.BindNone();
                    OpenGLLibrary.glBegin(OpenGLLibrary.GL_LINES);

                    OpenGLLibrary.glVertex2f(1f-w, 0.6f + counter * 0.05f + 0.025f);
                    OpenGLLibrary.glVertex2f(1f, 0.6f + counter * 0.05f + 0.025f);
                    OpenGLLibrary.glEnd();
                }
                
                gameFont.DrawText(1f-w, 0.6f + counter * 0.05f, text);
                counter++;
            }

            foreach (GLUIControl gc in glUiControls)
                gc.draw();

            // Presents the finished frame through GLX, using the X11 display handle and this
            // window's handle.
            OpenGLLibrary.glXSwapBuffers(OpenGL.dpyhandle, this.Handle);    
        }


        /// <summary>
        /// Splits the input into tokens, uppercases the first one and compares it with "/" plus
        /// each command name. For example, "/help addplayer" becomes ["/help","addplayer"], matches
        /// "/HELP", and the handler reads tokens[1]. Fewer arguments than parameterCount print the
        /// full description instead of running the command; extra arguments are ignored.
        /// Whitespace-only input does nothing.
        /// </summary>
        internal void sendCommand(String p)
        {
            String[] args = p.Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries);

            if (args.Length > 0)
            {
                foreach (CommandData cd in commands)
                {
                    if (args[0].ToUpper() == String.Format("/{0}", cd.command))
                    {
                        if (args.Length - 1 < cd.parameterCount)
                        {
                            gameConsole.putString(cd.description);

                        }
                        else
                            cd.function.Invoke(this, args);

                        return;
                    }
                }

                // Any text that matches no command, including an unknown slash word, becomes a
                // chat packet prefixed with the nick and a colon.
                NetworkPacket np = new NetworkPacket();
                np.type = NetworkPacket.PacketType.CHAT;
                np.chatMessage = String.Format("{0}:{1}", nick, p);
                if (server.isNetworkingEnabled())
                {

                    server.sendToAll(np);
                }
                // Without a connection the chat line is only echoed to the local console; with one
                // it goes up to the host, and the local server also broadcasts it when networking
                // is on.
                if (client == null || !client.isConnected())
                    gameConsole.putString(np.chatMessage);
                else
                    client.sendPacketUp(np);
            }
        }

        /// <summary>
        /// Command handler signature. It receives the window as Object because the handlers are
        /// built in a static method, plus the full token array with the command word at index 0.
        /// </summary>
        delegate void CommandInterpreterFunc(Object arg,String[] parameters);

        /// <summary>
        /// One console command: an uppercase name without the slash, the minimum argument count,
        /// the full usage text shown on too few arguments and by HELP, and a one-line summary for
        /// the HELP list.
        /// </summary>
        private class CommandData
        {
            public CommandInterpreterFunc function;
            public String description;
            public String briefDescription;
            public String command;
            public int parameterCount;
        }

        /// <summary>
        /// Static table shared by every window. sendCommand scans it in order, and it is sorted by
        /// name at the end of setupCommands.
        /// </summary>
        private static List<CommandData> commands = new List<CommandData>();

        /// <summary>
        /// Each block below builds and adds one entry. The order they are added in does not matter,
        /// because the list is sorted at the end.
        /// </summary>
        private static void setupCommands()
        {
            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Játékos hozzáadása a rendszerhez.";
                cd.command = "ADDPLAYER";
                cd.description = @"ADDPLAYER

Hozzáad egy játékost a játékhoz.
Használat: /ADDHUMAN <játékosnév> <típus> <csapat> <színR> <színG> <színB>
játékosnév: játékos neve
típus: a következők egyike: human, computer, network, abandoned. A HUMAN típusú játékosokat irányíthatod, a COMPUTER típusú játékosokat a gép irányítja,
   a NETWORK típusú játékosokat hálózaton keresztül lehet irányítani, az ABANDONED játékosokat nem irányítja senki.
csapat: a játékos csapata, különböző csapatú játékosok egymás ellenségei, azonos csapatban lévő szövetségesek és látják egymást. A -1 csapat azonosító 
    a semlegességet jelenti.
színR, színG, színB: A játékos színének 3 összetevője: vörös zöld és kék. 0 és 255 közé eső értékek.

Pl.: /addplayer Zoltan human 1 0 0 255";
                // ADDPLAYER checks the type first, then whether each colour parses, then the
                // colour ranges, then the team. The first failure prints a message and returns
                // before any player is created.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;
                        int idx = 1;
                        String name = tokens[idx++];
                        String type = tokens[idx++];
                        String team = tokens[idx++];
                        String r = tokens[idx++];
                        String g = tokens[idx++];
                        String b = tokens[idx++];

                        // HUMAN, COMPUTER and NETWORK each set one flag, matched
                        // case-insensitively. ABANDONED leaves all three false.
                        bool human = false;
                        bool computer = false;
                        bool network = false;

                        if (type.ToUpper() == "HUMAN")
                        {
                            human = true;

                        }
                        else if (type.ToUpper() == "COMPUTER")
                        {
                            computer = true;
                        }
                        else if (type.ToUpper() == "NETWORK")
                        {
                            network = true;
                        }
                        else if (type.ToUpper() == "ABANDONED")
                        {
                        }
                        else
                        {
                            w.gameConsole.putString("A játékos típusának a következő közül kell lennie: human, computer, network, abandoned");
                            return;
                        }

                        double red;

                        if (!Double.TryParse(r, out red))
                        {
                            w.gameConsole.putString("A piros színösszetevőnek számnak kell lennie.");
                            return;
                        }

                        double green;

                        if (!Double.TryParse(g, out green))
                        {
                            w.gameConsole.putString("A zöld színösszetevőnek számnak kell lennie.");
                            return;
                        }

                        double blue;

                        if (!Double.TryParse(b, out blue))
                        {
                            w.gameConsole.putString("A kék színösszetevőnek számnak kell lennie.");
                            return;
                        }

                        // The range check happens after scaling. 0 to 255 passes; 256 scales to
                        // about 1.0039 and is rejected, and so is any negative value.
                        red *= COLORMULTIPLIER;
                        green *= COLORMULTIPLIER;
                        blue *= COLORMULTIPLIER;

                        if (0 > red || red > 1)
                        {
                            w.gameConsole.putString("A piros összetevőnek 0-255 tartományban kell lennie.");
                            return;
                        }

                        if (0 > green || green > 1)
                        {
                            w.gameConsole.putString("A zöld összetevőnek 0-255 tartományban kell lennie.");
                            return;
                        }

                        if (0 > blue || blue > 1)
                        {
                            w.gameConsole.putString("A kék összetevőnek 0-255 tartományban kell lennie.");
                            return;
                        }

                        int teamID;
                        if (!Int32.TryParse(team, out teamID))
                        {
                            w.gameConsole.putString("A játékos csapatának egész számnak kell lennie.");
                            return;
                        }

                        // The new player gets one colony center, with each coordinate drawn from
                        // ±mapSize and an angle of nextFixed() × PI2 - PI. These draws advance the
                        // shared DeterministicRandom state, so they change what later generation
                        // commands draw.
                        Player player = new Player(name, new Vector3D(red, green, blue),
                            human, computer,network,teamID);
                        w.engine.players.Add(player);

                        UnitBase u = new U2ColonyCenter( new VectorFixed(
                                                                    DeterministicRandom.nextFixed(-(int)(long)w.engine.mapSize, (int)(long)w.engine.mapSize),
                                                                    DeterministicRandom.nextFixed(-(int)(long)w.engine.mapSize, (int)(long)w.engine.mapSize),
                                                                    Fixed.ZERO),
                            DeterministicRandom.nextFixed() * Fixed.PI2 - Fixed.PI, false, player, w.sprites);
                        player.addUnit(u);
                        // The camera moves to the new colony center, and the updated player list
                        // is broadcast.
                        w.center = (Vector3D)u.getPosition();
                        w.gameConsole.putString("Játékos hozzáadva");
                        w.engine.broadcastPlayerInfo();
                    };
                cd.parameterCount = 6;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Kiírja a nyers technikafát";
                cd.command = "AI_DUMPTECHTREE";
                cd.description = @"Kiírja a nyers technikafát. Az utasításnak nincs paramétere.

Használat: AI_DUMPTECHTREE [<játékos_id>]
játékos_id: a játékos id-je, elhagyása esetén a teljes tech-tree-t írja ki.";
                // AI_DUMPTECHTREE has a parameterCount of 0, so the player id is optional. When it
                // is omitted, player stays null and the whole tree is generated. Any exception
                // from getPlayerById is reported as an unknown player.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;

                        int playerId;
                        PlayerBase player = null;

                        if (tokens.Length > 1)
                        {
                            if (!Int32.TryParse(tokens[1], out playerId))
                            {
                                w.gameConsole.putString("Egész számú idet adj meg.");
                                return;
                            }

                            try
                            {
                                player = PlayerBase.getPlayerById(playerId);
                            }
                            catch
                            {
                                w.gameConsole.putString("A megadott iddel nem létezik játékos.");
                                return;
                            }
                        }

                        List<UnitTreeNode> nodes = new List<UnitTreeNode>(AISystem.generateUnitTree(player).Values);
                        String techTree = AISystem.visualizeTechTree(nodes);
                        w.gameConsole.putString(techTree);
                    };

                cd.parameterCount = 0;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Megtervezi, hogy hogyan lehet a leggyorsabban kifejleszteni valamit.";
                cd.command = "AI_PLAN";
                cd.description = @"Megtervezi, hogy hogyan lehet a leggyorsabban kifejleszteni/legyártani egy adott egységtípusból valahány darabot.

Használat:

AI_PLAN <játékos_id> <egységtípus> <szám>

<játékos_id>: 
<egységtípus>: az egység típusának a neve, ehhez ismerni kell, hogy a programban milyen típus nevek vannak.
<szám>: megadja, hogy mennyit akarunk belőle.";
                // AI_PLAN resolves the unit type with Type.GetType and throwOnError false, so an
                // unknown name gives null rather than an exception. Without an assembly name, that
                // lookup needs a namespace-qualified name and searches only the calling assembly
                // and mscorlib.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;
                        String pidt = tokens[1];
                        String unitType = tokens[2];
                        String numUnit = tokens[3];

                        int pid;
                        if (!Int32.TryParse(pidt, out pid))
                        {
                            w.gameConsole.putString("A játékos id egy egász szám, olyat adj meg.");
                            return;
                        }

                        PlayerBase player=null;

                        try
                        {
                            player = PlayerBase.getPlayerById(pid);
                        }
                        catch
                        {
                            w.gameConsole.putString("A megadott id-del nincs játékos.");
                            return;
                        }


                        Type t = Type.GetType(unitType, false);

                        if (t == null)
                        {
                            w.gameConsole.putString("A megadott egységtípus nem létezik.");
                            return;
                        }

                        int num;

                        if (!Int32.TryParse(numUnit, out num))
                        {
                            w.gameConsole.putString("A darabszám egész szám legyen.");
                            return;
                        }

                        String b = AISystem.planText(player, t, num);

                        w.gameConsole.putString(b);

                    };

                cd.parameterCount = 3;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Kiírja a mest int statokat";
                cd.command = "AI_STATS";
                cd.description = @"Kiírja a mest int állapotát

AI_STATS <játékos_id>

játékos_id: a játékos id-je, akinek a statját kérdezed.";
                // AI_STATS parses the id, looks up the player with the same catch-all handling,
                // and prints the AI status text.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;
                        int pid;
                        if (!Int32.TryParse(tokens[1], out pid))
                        {
                            w.gameConsole.putString("Egész számú id-et adj meg.");
                            return;
                        }

                        PlayerBase player=null;

                        try
                        {
                            player = PlayerBase.getPlayerById(pid);
                        }
                        catch
                        {
                            w.gameConsole.putString("A megadott id-del nem létezik játékos.");
                            return;
                        }

                        w.gameConsole.putString(AISystem.aiStatusText(player));
                    };

                cd.parameterCount = 1;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Eltüntet mindent.";
                cd.command = "CLEARALL";
                cd.description = @"CLEARALL

Kitöröl mindent a pályáról.
";
                // CLEARALL empties engine.players only. Camera, map size, world time and random
                // state stay as they are.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;
                        w.engine.players.Clear();
                    };
                cd.parameterCount = 0;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Kapcsolódás egy hoszthoz";
                cd.command = "CONNECT";
                cd.description = @"CONNECT

Kapcsolódik egy játékhosthoz.

Használat: /CONNECT <hosztnév> <port>

<hosztnév>: szerver hosztneve (pl.: google.hu) vagy ip címe (pl.: 127.0.0.1)
<port>: Egy portszám pl.: 12345 (0 és 65535 között)

";
                // CONNECT parses the port with Int32.TryParse, builds the new client and stores it
                // in w.client before attempting the connection.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;

                        int idx = 1;
                        String host = tokens[idx++];
                        String sport = tokens[idx++];
                        int port;
                        if (!Int32.TryParse(sport, out port))
                        {
                            w.gameConsole.putString("Érvénytelen port. A portnak 0 és 65535 közötti egész számnak kell lennie.");
                            return;
                        }

                        St35Client.ClientStruct cs = new St35Client.ClientStruct();
                        cs.gc = w.gameConsole;
                        cs.gameWindow = w;
                        // w.client goes back to the previous one if connect throws;
                        // engine.setClient runs only after a successful connect.
                        RTSClient previous = w.client;
                        w.client = new St35Client(cs, w.engine, w.nick, gameVersion);

                        try
                        {
                            w.client.connect(host, port, gameVersion);
                        }
                        catch (Exception e)
                        {
                            w.client = previous;
                            w.gameConsole.putString(String.Format("A művelet közben híba történt: {0}\r\nRészletek:\r\n{1}", e.Message, e.ToString()));
                            return;
                        }

                        w.gameConsole.putString(String.Format("***** A kapcsolat létrejött a következővel: {0}:{1} ******", host, port));
                        // The old client is disconnected, and the engine switched to the new one,
                        // only after the new connection succeeds.
                        if (previous != null)
                            previous.disconnect();
                        w.engine.setClient(w.client);
                    };

                cd.parameterCount = 2;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Létrehozza a világegyetem játékost.";
                cd.command = "CREATEWORLD";
                cd.description = @"CREATEWORLD

Létrehoz egy világegyetemjátékost, és bepakolja a pályára a vas és ásványmeteorokat.

Használat: /CREATEWORLD <meteorok száma>

meteorok száma: ennyi vas és ásványmeteort rak be a pályára.
";
                // CREATEWORLD adds a neutral player on team -1, coloured white, with no control
                // flags. Each loop pass adds one ore meteor and one mineral meteor, so 10 gives 20
                // units. Zero or a negative count adds no meteors but still adds the player.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;
                        int meteors;
                        int idx = 1;
                        if (!Int32.TryParse(tokens[idx++], out meteors))
                        {
                            w.gameConsole.putString("A meteorok számának egy pozitív egész számnak kell lennie.");
                            return;
                        }

                        Player p = new Player("Világegyetem", new Vector3D(1, 1, 1), false, false,false, -1);
                        for (int i = 0; i < meteors; i++)
                        {
                            p.addUnit(new W1OreMeteor(new VectorFixed(DeterministicRandom.nextFixed(-(int)(long)w.engine.mapSize, (int)(long)w.engine.mapSize),
                                                                 DeterministicRandom.nextFixed(-(int)(long)w.engine.mapSize, (int)(long)w.engine.mapSize),
                                                                 Fixed.ZERO),
                                                                  DeterministicRandom.nextFixed() * Fixed.PI2 - Fixed.PI, false, p, w.sprites));
                            p.addUnit(new W1MineralMeteor(new VectorFixed(DeterministicRandom.nextFixed(-(int)(long)w.engine.mapSize, (int)(long)w.engine.mapSize),
                                                            DeterministicRandom.nextFixed(-(int)(long)w.engine.mapSize, (int)(long)w.engine.mapSize),
                                                            Fixed.ZERO),
                                                            DeterministicRandom.nextFixed() * Fixed.PI2 - Fixed.PI, false, p, w.sprites));


                        }

                        // The player joins the engine only after all its meteors have been
                        // created.
                        w.engine.players.Add(p);
                        w.gameConsole.putString("Világegyetem létrehozva.");
                    };

                cd.parameterCount = 1;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "BATCH fájl betöltése és futtatása";
                cd.command = "FETCH";
                cd.description = @"FETCH

Elindít egy parancsfájlt.

Használat: /FETCH <fájlnév>

fájlnév: A fájl, ami a végrehajtandó parancsokat tartalmazza enterrel elválasztva. A program könyvtárához képest relatív az útvonala.
";
                // FETCH passes each line of the file to sendCommand, so a line can be a command
                // (FETCH included) or chat. StreamReader resolves a relative path against the
                // process's current directory. Any exception, including one thrown by a line's
                // command, stops the remaining lines and is written to the console.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;
                        try
                        {
                            using (StreamReader sr = new StreamReader(tokens[1]))
                            {
                                while (!sr.EndOfStream)
                                {
                                    String cmd = sr.ReadLine();
                                    w.sendCommand(cmd);
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            w.gameConsole.putString(String.Format("A művelete .NET kívételt dobott: {0} {1}", e.ToString(), e.Message));
                        }

                    };

                cd.parameterCount = 1;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Full screenre rakja a játékot. (Debug célból nem full screen)";
                cd.command = "FULLSCREEN";
                cd.description = @"FULLSCREEN

Teljes képernyős módba reszi a játékot.";
                // FULLSCREEN is a toggle that uses ControlBox as its state. setFullScreen sets
                // ControlBox true only in windowed mode.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;
                        if (w.ControlBox)
                            w.setFullScreen(true);
                        else
                            w.setFullScreen(false);

                    };

                cd.parameterCount = 0;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Legenerálja HTML formátumban a teljes technikafát";
                cd.command = "GENERATEHTMLTECHTREE";
                cd.description = @"GENERATEHTMLTECHTREE

A teljes techinkafát az egységek összes adatával együtt legenerálja.
Használat:

/GENERATEHTMLTECHTREE";
                // GENERATEHTMLTECHTREE loads the unit tree nodes for a null player and hands them
                // to the HTML generator. Nothing is printed to the console.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        BijectiveDictionary<Type, UnitTreeNode> nodes = AISystem.loadUnitTreeNodes(null);
                        HTMLTechtreeGenerator htg = new HTMLTechtreeGenerator(nodes);
                        htg.generateHTMLTechTreeInfo();
                    };

                cd.parameterCount = 0;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Szimmetrikus pályát generál";
                cd.command = "GENERATESIMMETRIC";
                cd.description = @"GENERATESIMMETRIC

Legenerál egy játékvilágot.

Használat:

/GENERATESIMMETRIC <metszám/player> <kezdőegységszám>

<metszám/player>: meteorok száma játékosonként.
<kezdőegységszám>: kezdőegységszám.
";
                // GENERATESIMMETRIC parses both counts and generates the world from the onLoad
                // prototype lists. Unlike START, it leaves map size, random seeds and world time
                // as they are.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;

                        if (w.engine.players.Count == 0)
                        {
                            w.gameConsole.putString("Előbb játékosokat adj hozzá a rendszerhez.");
                        }

                        int numMets;
                        if (!Int32.TryParse(tokens[1], out numMets))
                        {
                            w.gameConsole.putString("A meteorok számának pozitív egész számnak kell lennie.");
                            return;
                        }
                        int unitCount;
                        if (!Int32.TryParse(tokens[2], out unitCount))
                        {
                            w.gameConsole.putString("Az egységek számának pozitív egész számnak kell lennie.");
                            return;
                        }

                        w.engine.generateSimmetricWorld(worldUnits.ToArray(), playerUnits.ToArray(),
                            numMets, unitCount);
                    };



                cd.parameterCount = 2;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();

                // GETLATENCY prints the engine's current command latency in frames.
                cd.function =
                    delegate(Object arg, String[] parameters)
                    {
                        St35Window w = (St35Window)arg;
                        w.gameConsole.putString(String.Format("A latency most {0} frame",w.engine.commandLatency));
                    };
                cd.description = @"GETLATENCY

Lekérdezi, hogy mennyi a latency éppen.";
                cd.briefDescription="Lekérdezi a latency-t.";
                cd.command = "GETLATENCY";
                cd.parameterCount = 0;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();

                cd.briefDescription = "Súgót ad a parancsokról";
                cd.command = "HELP";
                cd.description = @"HELP

Paraméter nélkül kilistázza az össszes parancsot, paraméterrel pedig súgást ad a megadott nevű parancsról.

Használat: /HELP [<parancs>]

Ahol a parancs az a parancs, amelyről súgást akarunk kérni.
Pl.: /HELP addplayer";

                // HELP with no argument lists every command in sorted order with its summary. With
                // an argument, it uppercases it and matches it against names without the slash, so
                // "/help connect" finds CONNECT.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;

                        if (tokens.Length == 1)
                        {
                            foreach (CommandData t in commands)
                            {
                                w.gameConsole.putString(String.Format("{0} : {1}", t.command, t.briefDescription));
                            }
                        }
                        else
                        {
                            String parameter = tokens[1].ToUpper();
                            bool found = false;
                            foreach (CommandData t in commands)
                            {
                                if (t.command == parameter)
                                {
                                    w.gameConsole.putString(t.description);
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                                w.gameConsole.putString("A megadott parancs nem létezik");
                        }
                    };
                // A parameterCount of 0 makes HELP's argument optional.
                cd.parameterCount = 0;
                commands.Add(cd);
            }

            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Beállítja, hogy az engine-nek, mikor kell leállnia.";
                cd.command = "PAUSEAT";
                cd.description = @"PAUSEAT

Beállítja, hogy a megadott világidőpillanatban megálljon a játék.

Használat: /PAUSEAT <időpont>

<időpont>: az időpont, amikor meg kell állni.
";
                // PAUSEAT parses a world time and passes it to engine.setPauseAt.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w=(St35Window)arg;
                        int time;
                        if (!Int32.TryParse(tokens[1], out time))
                        {
                            w.gameConsole.putString("Az időpontnak egész számnak kell lennie.");
                            return;
                        }

                        w.engine.setPauseAt(time);
                    };
                cd.parameterCount = 1;
                commands.Add(cd);
            }

            {
                    CommandData cd=new CommandData();
                    cd.briefDescription="Beállítja a véletlenszámgenerátor alapszámát";
                cd.command="SEED";
cd.description =@"SEED

Beállítja a véletlenszámgenerátor alapszámát.

Használat /SEED <seed1> <seed2>

A véletlenszámgenerátornak két alapszáma van. Mindkettőt meg kell adni.
";
                    // SEED parses both values as unsigned 32-bit integers and writes them straight
                    // into the generator's two state words, whereas START goes through setSeed.
                    // Both values must parse before either is written.
                    cd.function =
                        delegate(Object arg, String[] tokens)
                        {
                            St35Window w=(St35Window)arg;
                            int idx=1;
                            String t1=tokens[idx++];
                            String t2=tokens[idx++];
                            uint s1;
                            uint s2;

                            if (!UInt32.TryParse(t1,out s1))
                            {
                                w.gameConsole.putString("Az alapszámnak egésznek kell lennie.");
                                return;
                            }

                             if (!UInt32.TryParse(t2,out s2))
                            {
                                w.gameConsole.putString("Az alapszámnak egésznek kell lennie.");
                                return;
                            }

                            DeterministicRandom.m_w = s1;
                            DeterministicRandom.m_z = s2;
                        };
                    cd.parameterCount = 2;
                    commands.Add(cd);
            }
          
            {
                CommandData cd=new CommandData();
                cd.briefDescription="Beállítja a pálya méretét";
                cd.command="SETMAPSIZE";
cd.description =@"SETMAPSIZE

Beállítja a térkép méretét.

Használat: /SETMAPSIZE <méret>

méret: a térkép mérete.
";
                // SETMAPSIZE parses an integer and stores it as the map size. The ring in onDraw
                // and later random placement both use that value.
                cd.function =
                    delegate(Object arg,String[] tokens)
                    {
                        St35Window w=(St35Window)arg;

                        int idx=1;
                        String s=tokens[idx++];
                        int mapSize;

                        if (!Int32.TryParse(s,out mapSize))
                        {
                            w.gameConsole.putString("A térkép beállítása nem sikerült.");
                            return;
                        }

                        w.gameConsole.putString("A térkép mérete beállítva.");
                        w.engine.mapSize = mapSize;

                    };
                cd.parameterCount = 1;
                commands.Add(cd);
            }

            {
                CommandData cd=new CommandData();
                cd.briefDescription="Beállítja a világidőt";
                cd.command="SETWORLDTIME";
cd.description =@"SETWORLDTIME

Beállítja a világidőt.

Használat: /SETWORLDTIME <újidő>

<újidő>: Az új játékvilágidő.
";
                // SETWORLDTIME parses an integer and writes it directly to engine.worldTimer.
                cd.function =
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;

                        int time;
                        if (!Int32.TryParse(tokens[1], out time))
                        {
                            w.gameConsole.putString("A játékidőnek egy egész számnak kell lennie.");
                            return;
                        }

                        w.engine.worldTimer = time;
                    };

                cd.parameterCount = 1;
                commands.Add(cd);
            }

            {
                CommandData cd=new CommandData();
                cd.command="START";
                cd.briefDescription="Elindítja a multiplayer meccset";
                cd.description=@"START

Elindítja a multiplayer meccset.

Használat:
/START <térképméret> <seed1> <seed2> <meteorszám> <egységszám>

<térképméret>: a pálya mérete, ekkora területre dob objektumokat.
<seed1>,<seed2>: a véletlenszámgenerátor magszámai, lehetőleg ne két 0 értéket adj meg ha lehet.
<meteorszám>: a meteorok száma /fajta/játékos
<egységszám>: a kezdő egységek (kolóniaközpontok száma)
";
                // START needs at least one player and parses all five arguments before changing
                // anything. It then sets the map size, seeds the generator, generates the world
                // from the prototype lists, resets world time to 0, broadcasts the players and the
                // start parameters, and centers the camera. Seeding just before generation means
                // the world's random draws start from the given seeds.
                cd.function = 
                    delegate(Object arg, String[] tokens)
                    {
                        St35Window w = (St35Window)arg;
                        if (w.engine.players.Count == 0)
                        {
                            w.gameConsole.putString("Játékosok nélkül nehéz lesz játékot indítani.");
                            return;
                        }

                        int idx = 1;
                        String t1 = tokens[idx++];
                        String t2 = tokens[idx++];
                        String t3 = tokens[idx++];
                        String t4 = tokens[idx++];
                        String t5 = tokens[idx++];

                        int mapSize;
                        if (!Int32.TryParse(t1, out mapSize))
                        {
                            w.gameConsole.putString("A térkép méretnek egész számnak kell lennie.");
                            return;
                        }

                        uint seed1, seed2;
                        if (!UInt32.TryParse(t2, out seed1))
                        {
                            w.gameConsole.putString("A seedeknek pozitív egész számoknak kell lennie.");
                            return;
                        }

                        if (!UInt32.TryParse(t3, out seed2))
                        {
                            w.gameConsole.putString("A seedeknek pozitív egész számoknak kell lennie.");
                            return;
                        }

                        int numMets;
                        if (!Int32.TryParse(t4, out numMets))
                        {
                            w.gameConsole.putString("A meteorok számának pozitív egész számoknak kell lennie.");
                            return;
                        }

                        int unitCount;
                        if (!Int32.TryParse(t5, out unitCount))
                        {
                            w.gameConsole.putString("Az egységek számának pozitív egész számoknak kell lennie.");
                            return;
                        }



                        w.engine.mapSize=mapSize;
                        DeterministicRandom.setSeed(seed1, seed2);
                        w.engine.generateSimmetricWorld(worldUnits.ToArray(), playerUnits.ToArray(),
                            numMets, unitCount);
                        w.engine.worldTimer = 0;
                        
                        w.engine.broadcastPlayerInfo();
                        // The same five values used for generation here are sent to the server's
                        // start broadcast.
                        w.server.broadcastStartGame(mapSize, seed1, seed2, numMets, unitCount);

                        w.setCenter( (Vector3D) w.engine.getHumanControlledUnitPosition() );

                    };
                cd.parameterCount = 5;
                commands.Add(cd);
            }


            {
                CommandData cd = new CommandData();
                cd.briefDescription = "Kiírja a játék verzióját.";
                cd.command = "VERSION";
cd.description = @"Kiírja a játék verzióját.";
                // VERSION prints the build number read in onLoad.
                cd.function = delegate(Object arg,String[] tokens)
                    {
                        St35Window w=(St35Window)arg;
                        w.gameConsole.putString(String.Format("Játék verzió: {0}",gameVersion));
                    };
                cd.parameterCount = 0;
                commands.Add(cd);
            }
            // Sorts the table with String.CompareTo on the names; this order is the order HELP
            // lists them in.
            Comparison<CommandData> compare = delegate(CommandData A, CommandData B)
            {
                return A.command.CompareTo(B.command);
            };

            commands.Sort(compare);
        }

        /// <summary>
        /// True makes the window borderless, without a control box, at the origin and the size of
        /// the primary screen. False hides the window, restores a centered, sizable 800 by 600
        /// frame with a control box, and shows it again. Both paths change the size, which reaches
        /// OnSizeChanged and so updates the GL viewport.
        /// </summary>
        public void setFullScreen(bool p)
        {
            if (p)
            {
                ControlBox = false;
                FormBorderStyle = FormBorderStyle.None;
                this.Left = 0;
                this.Top = 0;
                this.Width = Screen.PrimaryScreen.Bounds.Width;
                this.Height = Screen.PrimaryScreen.Bounds.Height;
            }
            else
            {
                this.Hide();
                StartPosition = FormStartPosition.CenterScreen;
                this.Width = 800;
                this.Height = 600;
                ControlBox = true;
                this.FormBorderStyle = FormBorderStyle.Sizable;

                Show();
            }
        }

      
        /// <summary>
        /// Line separators for splitting the console tail in onDraw.
        /// </summary>
        private static readonly char[] lineBreak = new char[] {'\r','\n' };

        internal Fixed getMapSize()
        {
            return engine.mapSize;
        }

        /// <summary>
        /// Writes the same field that SETMAPSIZE and START set.
        /// </summary>
        internal void setMapSize(int ms)
        {
            engine.mapSize = ms;
        }

        /// <summary>
        /// Only stores the point; the next onDraw and the next click conversion use it.
        /// </summary>
        internal void setCenter(Vector3D v)
        {
            center = v;
        }

        internal Vector3D getCenter()
        {
            return center;
        }

        internal double getRecZoom()
        {
            return recZoom;
        }

        internal const double MINIMAPSIZE = 0.15;
        internal const double MINIMAPLEFT = -0.85;

        /// <summary>
        /// Standard designer dispose; it releases the designer container when disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region "Windows Form Designer generated code"
		
		/// <summary>
		/// Designer setup: a black, borderless form whose Load event runs onLoad. onLoad then
		/// replaces the size and border set here.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // St35Window
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "St35Window";
            this.Text = "Space Tactics 3.5";
            this.Load += new System.EventHandler(this.onLoad);
            this.ResumeLayout(false);

		}
		#endregion
        
    }
}
