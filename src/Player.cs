/*
 * Gives a player two resource kinds starting at 1000 each, draws that player's on-screen overlay,
 * and builds the clickable command panel for the current selection. showUI runs during drawing and
 * paints the resource text, the round minimap with unit dots and the camera rectangle, reading the
 * window size from the St35Window passed as userData. updateGUI empties and refills the shared
 * control list from selectedUnits: a minimap navigation button, selection or subgroup buttons,
 * training buttons and a training queue column. Training, repeat and cancel clicks queue a
 * CommandStruct through the engine's addToPending, while selection clicks call base-class
 * selection methods. Attack and defeat sounds are loaded on first use into buffers shared by all
 * players.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sytavia.CSpaceEngine;
using Sytavia.MathStuff;
using Sytavia.OGL;
using Sytavia.OAL;
using SpaceTactics35.Properties;
using Sytavia.CSpaceEngine.FixedArithmetic;
using System.Windows.Forms;

namespace SpaceTactics35
{
    /// <summary>
    /// Concrete player whose selection, unit list, color and resources come from PlayerBase; the
    /// methods here read that state to draw and to build controls.
    /// </summary>
    public class Player : PlayerBase
    {
        /// <summary>
        /// Both constructors replace resources with 1000 of each of the two kinds, slots 0 and 1,
        /// the same amounts startingResources returns.
        /// </summary>
        public Player(string name, Vector3D color , bool hc, bool cc, bool net, int team ) : base( name,  color,  hc,  cc,  net,  team ) {
            resources = new Warehouse(new Fixed[] { 
                1000, // Minerals &
                1000});// Iron &
        }
        public Player(string name, Vector3D color , bool hc, bool cc, bool net, int team, int id) : base( name,  color,  hc,  cc,  net,  team, id ) {
            resources = new Warehouse(new Fixed[] { 
                1000, // Minerals &
                1000});// Iron &
        }
        /// <summary>
        /// Builds a new Warehouse on each call rather than handing out the current store.
        /// </summary>
        protected override Warehouse startingResources() {
            return new Warehouse(new Fixed[] { 1000, 1000 });
        }
        /// <summary>
        /// Expects color components in 0..1. Each one is scaled by 255 and truncated, so 0.5
        /// becomes 127. A component outside that range gives a channel Color.FromArgb rejects with
        /// an exception.
        /// </summary>
        public System.Drawing.Color getFormsColor() {
            return System.Drawing.Color.FromArgb(
                (int)(color.x * 255),
                (int)(color.y * 255),
                (int)(color.z * 255));
        }
        /// <summary>
        /// Tick count at the last blink toggle. The blink state flips each time more than
        /// UI_ATTACKBLINKINTERVAL milliseconds have passed since this value.
        /// </summary>
        private int uiAttackGTC = Environment.TickCount;
        private const int UI_ATTACKBLINKINTERVAL = 250;
        /// <summary>
        /// When true, own units under attack are drawn white on the minimap instead of in the
        /// player color.
        /// </summary>
        private bool attackedIsWhite = false;
        /// <summary>
        /// Panel layout in GUI coordinates. Selection buttons start at CONTROLS_X, the training
        /// queue column at QUEUE_CONTROLS_X, and each added button moves the next one down by
        /// SPACING.
        /// </summary>
        private const double CONTROLS_X = -0.9;
        private const double QUEUE_CONTROLS_X = 0.55;
        private const double CONTROLS_Y = -0.85;
        private const double SPACING = 0.07;
        private const double BUTTON_WIDTH = 0.4;
        private const double BUTTON_HEIGHT = 0.05;
        private const double CANCEL_BUTTON_WIDTH = 0.1;
        private const double CANCEL_BUTTON_X = -0.4;
        private const double CANCEL_BUTTON_Y = -0.35;
        /// <summary>
        /// userData must be the St35Window, because it is cast without a check to read the window
        /// size, the view center and the zoom.
        /// </summary>
        public override void showUI(TextDrawFunc td, object userData){
            // With nothing of its own selected, the stats of externalSelection are shown if there
            // is one. A single selected unit gets its stats drawn with the flag set, and larger
            // selections show no stats here.
            if (selectedUnits.Count == 0) {
                if (externalSelection != null) externalSelection.drawMyStats(td, false);
            }else if (selectedUnits.Count == 1) {
                UnitBase u = selectedUnits[0];
                u.drawMyStats(td, true);
            }

            // Resource readout at x 1.0: a header, then slot 0 and slot 1 rounded to whole
            // numbers, 0.05 apart.
            OpenGLLibrary.glColor3f(1, 1, 1);
            td(
                "Nyersanyagok:",
                1.0f, 0.0f, null);
            td(
                String.Format("Ásványok: {0}", Fixed.round(resources.getResource(0))),
                1.0f, 0.05f, null);
            td(
                String.Format("Vas: {0}", Fixed.round(resources.getResource(1))),
                1.0f, 0.10f, null);

            St35Window win = (St35Window)userData;
            // Width over height. Vertical minimap sizes are multiplied by it so the map keeps its
            // round shape on a wide window.
            double aspectRatio = win.Width * 1.0 / win.Height;

            // Unbinds textures so the backing and the outlines are drawn in flat color.
            Texture.BindNone();
            // Vertical center of the minimap, MINIMAPSIZE*aspect above the bottom edge (GUI y
            // grows downward). With aspect 1.5, bgY is 0.775 and the map reaches up to 0.55.
            double bgY = 1.0 - St35Window.MINIMAPSIZE * aspectRatio;

            // Black backing from the left edge to x -0.7, spanning from the top of the minimap
            // down to the bottom of the screen at y 1.0.
            OpenGLLibrary.glColor3f(0, 0, 0);
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_QUADS);
            OpenGLLibrary.glVertex2f(-0.7f, (float)(bgY - St35Window.MINIMAPSIZE * aspectRatio));
            OpenGLLibrary.glVertex2f(-0.7f, 1.0f);
            OpenGLLibrary.glVertex2f(-1.0f, 1.0f);
            OpenGLLibrary.glVertex2f(-1.0f, (float)(bgY - St35Window.MINIMAPSIZE * aspectRatio));
            OpenGLLibrary.glEnd();
            OpenGLLibrary.glColor3f(1, 1, 1);
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_LINE_LOOP);
            // Traces a 50-segment ellipse around the minimap center.
            for (int i = 0; i < 50; i++) { 
                // One step is 2π/50, so the 50 points close into a full ring at the MINIMAPSIZE
                // radius.
                double angle = i * 2.0 * Math.PI / 50;
                double y = Math.Sin(angle);
                double x = Math.Cos(angle);
                OpenGLLibrary.glVertex2f(
                    (float)(St35Window.MINIMAPLEFT + St35Window.MINIMAPSIZE * x),
                    (float)(bgY - St35Window.MINIMAPSIZE * aspectRatio * y));
            }
            OpenGLLibrary.glEnd();

            // Flips the blink state at most once per call, after 250 ms. If showUI is called less
            // often, the blink slows down accordingly.
            if (Environment.TickCount > uiAttackGTC + UI_ATTACKBLINKINTERVAL) {
                uiAttackGTC = Environment.TickCount;
                attackedIsWhite = !attackedIsWhite;
            }
            OpenGLLibrary.glPointSize(3.0f);
            // Maps world coordinates to minimap units, so a position of ±mapSize lands on the
            // MINIMAPSIZE radius of the map.
            double dotScale = St35Window.MINIMAPSIZE / hoster.mapSize;
            // The y scale also carries the aspect ratio, the same stretch used for the ring.
            double dotScaleAsp = dotScale * aspectRatio;
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_POINTS);
            // Units of other players listed in visibleExternalUnits are dotted in their owner's
            // color.
            foreach (KeyValuePair<UnitBase, bool> up in visibleExternalUnits) {
                UnitBase u = up.Key;
                // Positions are scaled around the map center: x is offset from MINIMAPLEFT and y
                // from bgY.
                Vector3D p = (Vector3D)u.getPosition();
                p.x *= dotScale;
                p.y *= dotScaleAsp;
            
                Vector3D color = u.getOwner().getColor();
                OpenGLLibrary.glColor3f((float)color.x, (float)color.y, (float)color.z);
                OpenGLLibrary.glVertex2f(
                    (float)(St35Window.MINIMAPLEFT + p.x),
                    (float)(bgY + p.y)
                    );
            }
            // Own units use this player's color and show white on the blink's "on" phase while
            // isUnderAttack is true.
            foreach(UnitBase u in units) {
                Vector3D p = (Vector3D)u.getPosition();
                p.x *= dotScale;
                p.y *= dotScaleAsp;
                if (u.isUnderAttack() && attackedIsWhite) {
                    OpenGLLibrary.glColor3f(1, 1, 1);
                } else
                    OpenGLLibrary.glColor3f((float)color.x, (float)color.y, (float)color.z);
                OpenGLLibrary.glVertex2f(
                    (float)(St35Window.MINIMAPLEFT + p.x),
                    (float)(bgY + p.y)
                    );
            }
            OpenGLLibrary.glEnd();

            // Clips the camera rectangle to a window-pixel box at the bottom-left corner,
            // Width*MINIMAPSIZE wide and Height*aspect*MINIMAPSIZE high, so parts of it outside
            // that box are not drawn.
            OpenGLLibrary.glEnable(OpenGLLibrary.GL_SCISSOR_TEST);
            OpenGLLibrary.glScissor(0, 0, (int)(win.Width * St35Window.MINIMAPSIZE), (int)(win.Height * aspectRatio * St35Window.MINIMAPSIZE));

            OpenGLLibrary.glColor3f(1, 1, 1);
            Vector3D center = win.getCenter();
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_LINE_LOOP);
            // The four corners of the visible world area are the center plus or minus getRecZoom
            // times aspect horizontally and getRecZoom vertically. They are projected with the
            // same scales as the unit dots.
            Vector3D vp = new Vector3D(center.x - win.getRecZoom() * aspectRatio, center.y - win.getRecZoom(), 0);
            vp.x *= dotScale;
            vp.y *= dotScaleAsp;
            OpenGLLibrary.glVertex2f(
                (float)(St35Window.MINIMAPLEFT + vp.x),
                (float)(bgY + vp.y));
            vp = new Vector3D(center.x + win.getRecZoom() * aspectRatio, center.y - win.getRecZoom(), 0);
            vp.x *= dotScale;
            vp.y *= dotScaleAsp;
            OpenGLLibrary.glVertex2f(
                (float)(St35Window.MINIMAPLEFT + vp.x),
                (float)(bgY + vp.y));
            vp = new Vector3D(center.x + win.getRecZoom() * aspectRatio, center.y + win.getRecZoom(), 0);
            vp.x *= dotScale;
            vp.y *= dotScaleAsp;
            OpenGLLibrary.glVertex2f(
                (float)(St35Window.MINIMAPLEFT + vp.x),
                (float)(bgY + vp.y));
            vp = new Vector3D(center.x - win.getRecZoom() * aspectRatio, center.y + win.getRecZoom(), 0);
            vp.x *= dotScale;
            vp.y *= dotScaleAsp;
            OpenGLLibrary.glVertex2f(
                (float)(St35Window.MINIMAPLEFT + vp.x),
                (float)(bgY + vp.y));
            OpenGLLibrary.glEnd();
            OpenGLLibrary.glDisable(OpenGLLibrary.GL_SCISSOR_TEST);
        }
        /// <summary>
        /// updateGUIData must be an UpdateGUIStruct. Its controls list is emptied and refilled
        /// here, and ghost is the shared placement slot that build buttons fill.
        /// </summary>
        public override void updateGUI(object updateGUIData) {
            UpdateGUIStruct ugs = (UpdateGUIStruct) updateGUIData;
            List<GLUIControl> controls = ugs.controls;
            ReferenceTo<UnitBase> ghost = ugs.ghost;

            // Skips rebuilding unless the selection changed. A single selection is rebuilt on
            // every call, so its training queue and progress bar stay current.
            if (!selectionChanged && selectedUnits.Count != 1) return;
            foreach (GLUIControl c in controls) {
                // While any control is held down, the old list is kept, because clearing it would
                // drop that control mid-press. selectionChanged stays set, so the rebuild happens
                // on a later call.
                if (c.isPressed()) return;
            }
            controls.Clear();
                        
            selectionChanged = false;


            // Groups the selection by runtime type and sums hit points and counts. The name of
            // each group comes from its first unit.
            Dictionary<Type, UnitGroupInfo> iUnits = new Dictionary<Type, UnitGroupInfo>();

            foreach (UnitBase unit in selectedUnits) {
                Type ut = unit.GetType();
                if (iUnits.ContainsKey(ut)) {
                    iUnits[ut].hp += unit.getHitPoints();
                    iUnits[ut].maxHP += unit.getMaxHitPoints();
                    iUnits[ut].count++;
                } else {
                    iUnits[ut] = new UnitGroupInfo();
                    iUnits[ut].hp = unit.getHitPoints();
                    iUnits[ut].maxHP = unit.getMaxHitPoints();
                    iUnits[ut].name = unit.getName();
                    iUnits[ut].count = 1;
                }
            }

            // An empty selection makes all three flags false, so only the minimap button gets
            // built.
            bool singleSelected = (selectedUnits.Count == 1);
            bool manySelected = (selectedUnits.Count > 1);
            bool homogeneous = (iUnits.Count == 1);

            double posy = 0;
            // A single selection starts its buttons 0.4 lower, with BUTTON_WIDTH used as the
            // offset.
            if (singleSelected) posy = BUTTON_WIDTH;
            
            // Text-less button over the minimap area. Click and drag both call ma, so dragging
            // across the map keeps moving the view center.
            GLUILinkText button = new GLUILinkText(-1, 1 - 0.3 * ugs.aspectRatio, 0.3, 0.3 * ugs.aspectRatio,String.Empty);
            MouseAction ma = delegate(object arg, MouseEventArgs e, double x, double y) {
                    St35Window wnd = ugs.appWin;
                    RTSEngine eng = ugs.appWin.engine;
                    // Converts the click back to world space, the inverse of the minimap scaling:
                    // the offset from the map center divided by the MINIMAPSIZE radius, times
                    // mapSize. A click at the center gives 0.
                    double blackPoint = St35Window.MINIMAPSIZE * ugs.aspectRatio;
                    wnd.setCenter(
                        new Vector3D( 
                            (x - St35Window.MINIMAPSIZE) / St35Window.MINIMAPSIZE * eng.mapSize,
                            (y - blackPoint) / blackPoint * eng.mapSize,
                            0));
            };

            button.setClickAction(ma, ugs);
            button.setDragAction(ma, ugs);

            ugs.controls.Add(button);

            if (manySelected) {
                if (homogeneous) {
                    if (selectedUnits.Count < 10) { // List every unit if the number of selection is small enought.
                        foreach (UnitBase u in selectedUnits) {
                            button = new GLUILinkText(CONTROLS_X, CONTROLS_Y + posy, BUTTON_WIDTH, BUTTON_HEIGHT,
                                String.Format("{0} {1}/{2} {3}",
                                    u.getName(),
                                    u.getHitPoints(),
                                    u.getMaxHitPoints(),
                                    u.getGroupNumber() != 0 ? String.Format("({0})", u.getGroupNumber().ToString()) : String.Empty
                                ));

                            // Each button gets its own holder with the unit it stands for, and the
                            // handler reads it back from arg.
                            SelectionStruct ss = new SelectionStruct();
                            ss.player = this;
                            ss.unit = u;
                            ss.updateGUIStruct = ugs;
                            button.setClickAction(
                                delegate(object arg, MouseEventArgs e, double x, double y) {
                                    // A left click keeps only this unit selected: it is set to
                                    // true and every other entry becomes false. A right click
                                    // deselects this unit and leaves the others as they were,
                                    // since x && !false is x. Other buttons do nothing.
                                    if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right) return;
                                    SelectionStruct ss2 = (SelectionStruct)arg;
                                    // Loops over a copy of the keys while values are written back
                                    // into selectionData.
                                    List<UnitBase> keys = new List<UnitBase>(ss2.player.selectionData.Keys);
                                    bool select = e.Button == MouseButtons.Left;
                                    foreach (UnitBase u2 in keys) {
                                        if (u2 == ss2.unit) {
                                            ss2.player.selectionData[u2] = select;
                                        } else
                                            ss2.player.selectionData[u2] = ss2.player.selectionData[u2] && !select;
                                            
                                    }
                                    // Forces a rebuild so the buttons match the new selection.
                                    ss2.player.updateSelectionList();
                                    ss2.player.forceUpdateGUI(ss2.updateGUIStruct);
                                },
                                ss);
                            ugs.controls.Add(button);
                            posy += SPACING;
                        }
                    } else {
                        // Ten or more units of one type are split into consecutive ranges of
                        // selectedUnits, at most eight, one per divisor from 10 down to 3. Each
                        // range takes the largest power of the current divisor not above the
                        // remaining count. With 25 units this gives 10 (10^1), then 9 of the
                        // remaining 15 (9^1), then six ranges of 1 as the rest drops below each
                        // next divisor, 25 in total.
                        int all = selectedUnits.Count;
                        int divisor = 10;
                        int startIndex = 0;
                        while (all > 0 && divisor > 2) {
                            int power =(int) Math.Floor(Math.Log(all, divisor));
                            int count = 1;
                            for (int i = 0; i < power; i++) count *= divisor;
                            // An exact power of ten is cut to a tenth, so the first button never
                            // covers the whole selection. With 10 units this gives a range of 1,
                            // then 9.
                            if (count == all && divisor == 10) count /= 10;

                            SubGroupSelectStruct ss = new SubGroupSelectStruct();
                            ss.owner = this;
                            ss.start = startIndex;
                            ss.end = startIndex + count;
                            // Clamps the range end to the size of the selection.
                            if (selectedUnits.Count < ss.end) ss.end = selectedUnits.Count;

                            // Totals cover only this range. The name comes from the first selected
                            // unit, which is valid because the selection is all one type.
                            UnitGroupInfo ugi = new UnitGroupInfo();
                            ugi.count = ss.end - ss.start;
                            ugi.hp = 0;
                            ugi.maxHP = 0;
                            ugi.name = selectedUnits[0].getName();

                            for (int i = ss.start; i < ss.end; i++) {
                                ugi.hp += selectedUnits[i].getHitPoints();
                                ugi.maxHP += selectedUnits[i].getMaxHitPoints();
                            }
                
                            button = new GLUILinkText(CONTROLS_X, CONTROLS_Y + posy, BUTTON_WIDTH, BUTTON_HEIGHT,
                                    String.Format("{0} {1}/{2} × {3}",
                                        ugi.name,
                                        ugi.hp,
                                        ugi.maxHP,
                                        ugi.count
                                    ));
                            button.setClickAction(
                                delegate(object arg, MouseEventArgs e, double x, double y) {
                                    SubGroupSelectStruct ss2 = (SubGroupSelectStruct)arg;
                                    Player plr = ss2.owner;
                                
                                    // Passes the same half-open range, end excluded, that was
                                    // summed for the label.
                                    plr.selectRangeFromSelected(ss2.start, ss2.end);
                                },
                                ss);

                            startIndex += count;
                            all -= count;
                            divisor--;
                
                            posy += SPACING;
                            ugs.controls.Add(button);
                        }
                    }
                } else {
                    // Mixed selection: one button per unit type, and clicking it filters the
                    // selection down to that type.
                    foreach (KeyValuePair<Type, UnitGroupInfo> kvp in iUnits) {
                        UnitGroupInfo u = kvp.Value;
                        button = new GLUILinkText(CONTROLS_X, CONTROLS_Y + posy, BUTTON_WIDTH, BUTTON_HEIGHT,
                                    String.Format("{0} {1}/{2} × {3}",
                                        u.name,
                                        u.hp,
                                        u.maxHP,
                                        u.count
                                    ));
                        UnitGroupSelectStruct ugss = new UnitGroupSelectStruct();
                        ugss.owner = this;
                        ugss.type = kvp.Key;
                        button.setClickAction(
                            delegate(object arg, MouseEventArgs e, double x, double y) {
                                UnitGroupSelectStruct ugss2 = (UnitGroupSelectStruct)arg;
                                Player plr = ugss2.owner;
                                plr.filterSelectedByType(ugss2.type);
                            }
                            , ugss);
                        ugs.controls.Add(button);

                        posy += SPACING;
                    }
                }
                // A stop button closes the list for any multi-unit selection.
                button = new GLUILinkText(CONTROLS_X, CONTROLS_Y + posy, BUTTON_WIDTH, BUTTON_HEIGHT, "Egységek megállítása");
                button.setClickAction(
                    delegate(object arg, MouseEventArgs e, double x, double y) {
                        Player plr = (Player)arg;
                        plr.stopSelectedUnits();
                    },
                    this);
                ugs.controls.Add(button);
            }
            // A single selection counts as homogeneous too, so this also builds training buttons
            // for one unit. The first selected unit decides which trainables are offered.
            if (homogeneous) {
                // Leaves a gap of two SPACING steps below the selection buttons.
                posy += 0.14;
                UnitBase homo = selectedUnits[0];
                ReadOnlyCollection<ITrainable> trainerThings = homo.getCurrentTrains();
                if (trainerThings != null) {
                    // The buttons hold a copy of the selection they were made for, so a click
                    // before the panel is rebuilt still acts as the button shows.
                    List<UnitBase> shownTrainers = new List<UnitBase>(selectedUnits);
                    for (int i = 0; i < trainerThings.Count; i++) {
                        ITrainable trainee = trainerThings[i];
                        // cost[0] and cost[1] are the two resource kinds shown in the label.
                        Fixed[] cost = trainee.getCost();

                        button = new GLUILinkText(CONTROLS_X, CONTROLS_Y + posy, BUTTON_WIDTH, BUTTON_HEIGHT,
                            String.Format("{0} ({1}Á, {2}V)", trainee.getName(), cost[0], cost[1])
                         );
                        TrainingStruct ts = new TrainingStruct();
                        // Stores the trainable's index, not the object, and the click resolves it
                        // again.
                        ts.trainee = i; ts.trainer = shownTrainers; ts.plr = this;
                        ts.gluiControls = ugs.controls; ts.ghostUnit = ghost;
                        button.setClickAction(
                            delegate(object arg, MouseEventArgs e, double x, double y) {
                                TrainingStruct certainTs = (TrainingStruct)arg;
                                if (certainTs.trainer.Count < 1) return;
                                // Looks the trainee up again by index at click time, through the
                                // first trainer.
                                ITrainable trainee2 = certainTs.trainer[0].getCurrentTrains()[certainTs.trainee];
                                UnitBase utrainee2 = trainee2 as UnitBase;
                                // Research and internally built units are queued as a TRAINUNIT
                                // command for every stored trainer, with the trainee index in
                                // targetUnitId. Other units start placement instead. If no ghost
                                // is active and the owner can pay the cost, a copy owned by the
                                // trainer's owner becomes the ghost, and the first trainer
                                // attaches its user data to it.
                                if (trainee2 is Research || utrainee2.isInternalBuilt()) {
                                    CommandStruct cs = new CommandStruct();
                                    cs.actionType = UnitBase.Action.TRAINUNIT; cs.angle = Fixed.ZERO; cs.eventAt = 0;
                                    int count = certainTs.trainer.Count;
                                    if (count == 0) return; // Nem hiszem, hogy ez enélkül bárhol máshol megállna. 2009.08.18.
                                    cs.selectedUnitIds = new int[count];
                                    for (int i2 = 0; i2 < certainTs.trainer.Count; i2++) {
                                        cs.selectedUnitIds[i2] = certainTs.trainer[i2].getId();
                                    }
                                    // The first trainer's position serves as the command target.
                                    cs.target = certainTs.trainer[0].getPosition();
                                    cs.targetUnitId = certainTs.trainee;
                                    cs.relatedPlayerId = -1;

                                    certainTs.plr.getEngine().addToPending(cs);
                                } else if (certainTs.ghostUnit.content == null &&
                                        certainTs.trainer[0].getOwner().getResources().hasEnoughResources(trainee2.getCost())
                                    ) {
                                    certainTs.ghostUnit.content = ((UnitBase)trainee2).CloneFor(certainTs.trainer[0].getOwner());
                                    certainTs.trainer[0].setUserDataOn(certainTs.ghostUnit.content);
                                }
                            }
                            , ts);
                        ugs.controls.Add(button);

                        posy += SPACING;
                    }

                    button = new GLUILinkText(CONTROLS_X, CONTROLS_Y + posy, BUTTON_WIDTH, BUTTON_HEIGHT,
                        "--Képzési lista ismétlése--"
                     );
                    button.setClickAction(
                            delegate(object arg, MouseEventArgs e, double x, double y) {
                                // Receives a copy of the selection the button was made for and
                                // queues a repeat toggle for all of its units.
                                List<UnitBase> trainers = (List<UnitBase>)arg;
                                CommandStruct cs = new CommandStruct();
                                cs.actionType = UnitBase.Action.TOGGLE_REPEAT_QUEUE; cs.angle = Fixed.ZERO; cs.eventAt = 0;
                                int count = trainers.Count;
                                if (count == 0) return; // Nem hiszem, hogy ez enélkül bárhol máshol megállna. 2009.08.18.
                                cs.selectedUnitIds = new int[count];
                                for (int i2 = 0; i2 < trainers.Count; i2++) {
                                    cs.selectedUnitIds[i2] = trainers[i2].getId();
                                }
                                cs.target = trainers[0].getPosition();
                                cs.targetUnitId = -1;
                                cs.relatedPlayerId = -1;

                                trainers[0].getOwner().getEngine().addToPending(cs);
                            }
                            , shownTrainers);
                    ugs.controls.Add(button);
                }
            }
            // With one unit selected, a stop button follows the training buttons, and the unit's
            // queue is listed in a separate column starting again at the top.
            if (singleSelected) {
                UnitBase master = selectedUnits[0];
                posy += SPACING;
                button = new GLUILinkText(CONTROLS_X, CONTROLS_Y + posy, BUTTON_WIDTH, BUTTON_HEIGHT, "Egységek megállítása");
                button.setClickAction(
                    delegate(object arg, MouseEventArgs e, double x, double y) {
                        Player plr = (Player)arg;
                        plr.stopSelectedUnits();
                    },
                    this);
                ugs.controls.Add(button);
                posy = 0;
                ReadOnlyCollection<ITrainable> queue = master.getTrainingQueue();
                // Index -1 stands for the item in training, which is drawn with a progress bar; 0
                // and up are waiting queue entries. Null items are skipped, but the others keep
                // their own index for cancelling.
                for (int i = -1; i < queue.Count; i++) {
                    ITrainable being_trained;
                    if (i == -1)
                         being_trained = master.getTrainableBeingTrained();
                    else being_trained = queue[i];
                    if (being_trained == null) continue;

                    if (i != -1)
                        button = new GLUILinkText(QUEUE_CONTROLS_X, CONTROLS_Y + posy, BUTTON_WIDTH, BUTTON_HEIGHT,
                            String.Format("{0}",
                                being_trained.getName()
                                )
                        );
                    else
                        button = new GLUILinkTextWithProgressBar(QUEUE_CONTROLS_X, CONTROLS_Y + posy, BUTTON_WIDTH, BUTTON_HEIGHT,
                            String.Format("{0}",
                                being_trained.getName()
                                ), master.getTrainingProgress()
                        );

                    // Declared inside the loop, so each click action captures its own holder. A
                    // toCancel of -1 targets the item in training, and the command carries it in
                    // targetUnitId.
                    TrainingCancelStruct tcs = new TrainingCancelStruct();
                    tcs.toCancel = i;
                    tcs.unit = master;
                    tcs.plr = this;
                    button.setClickAction(
                        delegate(object arg, MouseEventArgs e, double x, double y) {
                            CommandStruct cs = new CommandStruct();
                            cs.actionType = UnitBase.Action.CANCEL_TRAINING; cs.angle = Fixed.ZERO; cs.eventAt = 0;
                            cs.selectedUnitIds = new int[1];
                            // The cancel command names only the one selected unit.
                            cs.selectedUnitIds[0] = tcs.unit.getId();
                            cs.target = tcs.unit.getPosition();
                            cs.targetUnitId = tcs.toCancel;
                            cs.relatedPlayerId = -1;

                            tcs.plr.getEngine().addToPending(cs);
                        },
                        tcs
                    );
                    ugs.controls.Add(button);
                    posy += SPACING;
                }
                // A label with no click action, shown while the queue repeats.
                if (master.getRepeatQueue()) {
                    button = new GLUILinkText(QUEUE_CONTROLS_X, CONTROLS_Y + posy, BUTTON_WIDTH, BUTTON_HEIGHT,
                        "--A lista ismétlődik--"
                        );
                    ugs.controls.Add(button);
                }
            }
        }

        /// <summary>
        /// Holder classes passed as the arg of click actions. Each carries what its handler needs
        /// at click time.
        /// </summary>
        private class SelectionStruct {
            public Player player;
            public UnitBase unit;
            public UpdateGUIStruct updateGUIStruct;
        }

        private class TrainingStruct {
            public List<UnitBase> trainer;
            public int trainee;
            public Player plr;
            public List<GLUIControl> gluiControls;
            public ReferenceTo<UnitBase> ghostUnit;
        }
        private class TrainingCancelStruct {
            public UnitBase unit;
            public int toCancel;
            public Player plr;
        }
        /// <summary>
        /// Totals for a group of selected units, used in button labels.
        /// </summary>
        private class UnitGroupInfo {
            public string name;
            public Fixed hp;
            public Fixed maxHP;
            public int count;
        }
        private class UnitGroupSelectStruct {
            public Player owner;
            public Type type;
        }

        private class SubGroupSelectStruct {
            public Player owner;
            public int start;
            public int end;
        }

        /// <summary>
        /// Loads the alert sound on first use into a buffer shared by all players. Only a
        /// human-controlled player plays it, at the origin.
        /// </summary>
        protected override void onAttack() {
            if (alert == null) {
                alert = new OpenALAdvBuffer(Resources.snd_underattack);
                
            }
            if (humanControlled)
                SFXSystem.SoundEffect(alert, new Vector3D(0, 0, 0));
        }

        /// <summary>
        /// The defeat sound is loaded on first use like the alert, and plays whether or not the
        /// player is human-controlled.
        /// </summary>
        protected override void onDefate() {
            if (defsound == null) {
                defsound = new OpenALAdvBuffer(Resources.snd_defate);
                
            }
            SFXSystem.SoundEffect(defsound, new Vector3D(0, 0, 0));
        }
        private static OpenALAdvBuffer alert = null;
        private static OpenALAdvBuffer defsound = null;
    }
}
