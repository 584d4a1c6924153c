/*
 * Runs one control tick of the game window. It advances the engine and the sprites, refreshes the
 * human player's on-screen controls every few ticks, and follows the mouse for the selection box,
 * the building ghost and edge scrolling. It then plays a positioned sound for the last order given
 * and moves the audio listener to the view centre.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using Sytavia.OAL;
using Sytavia.OGL;

namespace SpaceTactics35
{
    partial class St35Window
    {
        /// <summary>
        /// One control tick (40 ms): the world, the sprites, the player's panel, the mouse-driven
        /// selection box, building ghost and edge scrolling, and the order sounds.
        /// </summary>
        private void onControl()
        {
            engine.control();

            // The loop runs over a copy, so the sprite list may change while sprites run. Finished
            // sprites are removed only after all of them have run.
            foreach (Sprite s in sprites.ToArray())
                s.control();
            sprites.RemoveAll(delegate(Sprite s) { return s.isFinished(); });

            if (firstRenderDone)
                OpenGL.fitViewport(this);
            // The panel's link texts take the font made on the first frame.
            if (firstRenderDone && ++pgcntr >= PLAYER_GLUI_CONTROL_UPDATE_IN_FRAMES)
            {
                // The counter is reset here and only counts after the first frame, so the panel
                // updates once every PLAYER_GLUI_CONTROL_UPDATE_IN_FRAMES ticks. With no human
                // player the controls are cleared.
                pgcntr = 0;
                PlayerBase human = engine.getHumanPlayer();
                if (human != null)
                {
                    UpdateGUIStruct ugs = new UpdateGUIStruct();
                    ugs.controls = glUiControls;
                    ugs.ghost = buildingGhost;
                    ugs.aspectRatio = aspectRatio;
                    ugs.appWin = this;
                    human.updateGUI(ugs);
                }
                else
                    glUiControls.Clear();
            }

            Point mouse = PointToClient(Control.MousePosition);
            Vector3D world = convertWindowCoordsToWorld(mouse.X, mouse.Y);
            // While a box is being dragged, its second corner follows the mouse in world
            // coordinates, and a building ghost, if there is one, is moved to the same point.
            if (selecting)
                corner2 = world;
            if (buildingGhost.content != null)
                buildingGhost.content.setPosition((VectorFixed)world);

            // Scrolling is reset every tick and set again only while the cursor is inside the
            // client area and within SCROLLTHRESHOLD pixels of an edge. Each axis moves by
            // SCROLLSPEED scaled by recZoom.
            scrollingX = scrollingY = 0;
            if (ClientRectangle.Contains(mouse))
            {
                if (mouse.X < SCROLLTHRESHOLD)
                    scrollingX = -SCROLLSPEED * recZoom;
                else if (mouse.X >= ClientSize.Width - SCROLLTHRESHOLD)
                    scrollingX = SCROLLSPEED * recZoom;
                if (mouse.Y < SCROLLTHRESHOLD)
                    scrollingY = -SCROLLSPEED * recZoom;
                else if (mouse.Y >= ClientSize.Height - SCROLLTHRESHOLD)
                    scrollingY = SCROLLSPEED * recZoom;
            }
            center.x += scrollingX;
            center.y += scrollingY;

            // lastOrder is used up here. One sound plays per order: attack, move and rally point
            // have their own sounds and anything else uses sfxOther. Resetting it to NONE keeps
            // the sound from replaying on the next tick.
            if (engine.lastOrder != UnitBase.Action.NONE)
            {
                OpenALAdvBuffer sound = sfxOther;
                if (engine.lastOrder == UnitBase.Action.Attack)
                    sound = sfxAttack;
                else if (engine.lastOrder == UnitBase.Action.Move)
                    sound = sfxMove;
                else if (engine.lastOrder == UnitBase.Action.SET_RALLY_POINT)
                    sound = sfxRallyPoint;
                SFXSystem.SoundEffect(sound, center);
                engine.lastOrder = UnitBase.Action.NONE;
            }
            // The listener moves to the updated view centre, the same point the order sound was
            // played at.
            OpenALLibrary.alListener3f(OpenALLibrary.AL_POSITION, (float)center.x, (float)center.y, 0);
        }
    }
}
