/*
 * Supplies the common behaviour of game units: drawing with OpenGL immediate mode, selection
 * sounds, the stats text and death effects. show draws the order and rally markers for a selected
 * unit, then a textured square that grows with construction progress, then an outline coloured by
 * health or progress. onDeath refunds an unfinished construction and then adds either one
 * explosion or shards, explosions and fire to the sprite list. That list is read from userData, so
 * userData must hold a List<Sprite> whenever onDeath or fragmentize runs.
 */
using System;
using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.OGL;
using Sytavia.MathStuff;
using Sytavia.OAL;

namespace SpaceTactics35
{
    public abstract class Unit : UnitBase, ICloneable
    {
        /// <summary>
        /// Passes UnitBase.autoId as the id to the full constructor.
        /// </summary>
        protected Unit(VectorFixed position,
                       Fixed a,
                       bool forBuild,
                       PlayerBase o, List<Sprite> sprites)
            : this(position, a, forBuild, o, sprites,
                 UnitBase.autoId)
        {
        }

        /// <summary>
        /// getTexture is cast to Texture here, so it must already return a Texture when the base
        /// constructor finishes.
        /// </summary>
        protected Unit(VectorFixed position,
                       Fixed a,
                       bool forBuild,
                       PlayerBase o,
                       List<Sprite> sprites, int id)
            : base(position, a, forBuild, o, sprites, id)
        {
            // Set the texture filtering to linear.

            ((Texture)getTexture()).SetTexParami(OpenGLLibrary.GL_TEXTURE_MAG_FILTER, OpenGLLibrary.GL_LINEAR);
            ((Texture)getTexture()).SetTexParami(OpenGLLibrary.GL_TEXTURE_MIN_FILTER, OpenGLLibrary.GL_LINEAR);
        }

        public override void show(bool asSelected)
        {
            // Dead units draw nothing, markers included.
            if (dead)
                return;

            // Unbinds the texture so the markers are drawn as plain lines.
            Texture.BindNone();

            if (asSelected)
            {
                // The order marker shows only for a human-controlled owner with an action; an
                // action not in this list keeps whatever colour was set before.
                if (owner.getHumanControlled() && action != Action.NONE)
                {
                    if (action == Action.Attack)
                        OpenGLLibrary.glColor3f(1.0f, 0.0f, 0.0f);
                    else if (action == Action.Build)
                        OpenGLLibrary.glColor3f(1.0f, 1.0f, 0.0f);
                    else if (action == Action.Repair)
                        OpenGLLibrary.glColor3f(1.0f, 1.0f, 1.0f);
                    else if (action == Action.Load)
                        OpenGLLibrary.glColor3f(0.0f, 0.0f, 1.0f);
                    else if (action == Action.Move)
                        OpenGLLibrary.glColor3f(0.0f, 1.0f, 0.0f);

                    // Draws an X from two diagonals: target (100,50) gives (90,40)-(110,60) and
                    // (110,40)-(90,60).
                    OpenGLLibrary.glBegin(OpenGLLibrary.GL_LINES);
                    OpenGLLibrary.glVertex2f((float)((double)target.x - 10), (float)((double)target.y - 10));
                    OpenGLLibrary.glVertex2f((float)((double)target.x + 10), (float)((double)target.y + 10));

                    OpenGLLibrary.glVertex2f((float)((double)target.x + 10), (float)((double)target.y - 10));
                    OpenGLLibrary.glVertex2f((float)((double)target.x - 10), (float)((double)target.y + 10));

                    OpenGLLibrary.glEnd();
                }

                // The rally marker is the same X plus a cross whose arms reach 40 in each
                // direction.
                if (rallyPointSet)
                {
                    OpenGLLibrary.glColor3f(0.5f, 0.0f, 1.0f);
                    OpenGLLibrary.glBegin(OpenGLLibrary.GL_LINES);
                  
                    OpenGLLibrary.glVertex2f((float)((double)rallyPoint.x - 10), (float)((double)rallyPoint.y - 10));
                    OpenGLLibrary.glVertex2f((float)((double)rallyPoint.x + 10), (float)((double)rallyPoint.y + 10));

                    OpenGLLibrary.glVertex2f((float)((double)rallyPoint.x + 10), (float)((double)rallyPoint.y - 10));
                    OpenGLLibrary.glVertex2f((float)((double)rallyPoint.x - 10), (float)((double)rallyPoint.y + 10));

                    OpenGLLibrary.glVertex2f((float)rallyPoint.x, (float)((double)rallyPoint.y-40));
                    OpenGLLibrary.glVertex2f((float)rallyPoint.x, (float)((double)rallyPoint.y+40));

                    OpenGLLibrary.glVertex2f((float)((double)rallyPoint.x + 40), (float)rallyPoint.y);
                    OpenGLLibrary.glVertex2f((float)((double)rallyPoint.x - 40), (float)rallyPoint.y);

                    OpenGLLibrary.glEnd();
                }
            }

            // ad points from the centre to one corner; (0.707·size, −0.707·size) has length about
            // size, so the square's side is about 1.414·size before rotation by angle.
            Vector3D ad = new Vector3D((double)size * 0.707, (double)-size * 0.707, 0);
            ad.Rotate2D(angle);

            ((Texture)getTexture()).Bind();
            Vector3D color;
            if (owner!=null)
            {
                // Tints with the owner colour raised by 0.5 per channel.
                color = owner.getColor();
                OpenGLLibrary.glColor3f((float)(color.x + 0.5), (float)(color.y + 0.5), (float)(color.z + 0.5));
            }
            else
            {
                OpenGLLibrary.glColor3f(1.0f, 1.0f, 1.0f);
            }

            Vector3D v;
            double tmp1;
            // The health ratio also serves as construction progress, because hitPoints rise as the
            // unit is built.
            double constructionToGo = hitPoints / maxHitPoints;
            double s = 1;
            if (beingConstructed)
            {
                s = constructionToGo;
            }
            else
            {
                OpenGLLibrary.glAlphaFunc(OpenGLLibrary.GL_ALWAYS, 0.0f);
            }

            // Each corner is emitted and then ad is turned 90° by (x,y)→(y,−x). o = s/2 shrinks
            // the texture window with the quad: at s = 0.5 the coordinates span 0.25–0.75, so a
            // half-size quad shows the texture's centre and the image is not squeezed.
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_QUADS);

            v = (Vector3D) position + ad * s;
            double o = s*0.5;
            OpenGLLibrary.glTexCoord2f((float)(0.5 - o), (float)(0.5 + o)); OpenGLLibrary.glVertex2f((float)v.x, (float)v.y);
            tmp1 = ad.x;
            ad.x = ad.y;
            ad.y = -tmp1;

            v = (Vector3D) position + ad * s;
            OpenGLLibrary.glTexCoord2f((float)(0.5 - o), (float)(0.5 - o)); OpenGLLibrary.glVertex2f((float)v.x, (float)v.y);
            tmp1 = ad.x;
            ad.x = ad.y;
            ad.y = -tmp1;

            v = (Vector3D) position + ad * s;
            OpenGLLibrary.glTexCoord2f((float)(0.5 + o), (float)(0.5 - o)); OpenGLLibrary.glVertex2f((float)v.x, (float)v.y);
            tmp1 = ad.x;
            ad.x = ad.y;
            ad.y = -tmp1;

            v = (Vector3D) position + ad * s;
            OpenGLLibrary.glTexCoord2f((float)(0.5 + o), (float)(0.5 + o)); OpenGLLibrary.glVertex2f((float)v.x, (float)v.y);
            OpenGLLibrary.glEnd();

            Texture.BindNone();


            // The construction outline is grey and darkens as building proceeds: a ratio of 0.3
            // gives 0.7 grey.
            if (beingConstructed)
            {
                OpenGLLibrary.glColor3f((float)(1.0 - constructionToGo), (float)(1.0 - constructionToGo), (float)(1.0 - constructionToGo));
            }

            if (asSelected)
            {
                // Overrides the colour for a selected unit: red 2−2r, green 2r, so r = 0.5 gives
                // (1,1,0) and r = 0.25 gives (1.5,0.5,0).
                OpenGLLibrary.glColor3f((float)(2 - 2 * (double)(hitPoints / maxHitPoints)), (float)(2 * (double)(hitPoints / maxHitPoints)), 0.0f);
            }

            OpenGLLibrary.glAlphaFunc(OpenGLLibrary.GL_ALWAYS, 0.0f);
            if (asSelected || beingConstructed)
            {
                // ad was turned three times while drawing the quad, so this fourth turn brings it
                // back to the first corner. The outline uses the unscaled ad and keeps full size
                // even during construction.
                OpenGLLibrary.glBegin(OpenGLLibrary.GL_LINE_LOOP);
                tmp1 = ad.x;
                ad.x = ad.y;
                ad.y = -tmp1;
                v = (Vector3D) position + ad;
                OpenGLLibrary.glVertex2f((float)v.x, (float)v.y);
                tmp1 = ad.x;
                ad.x = ad.y;
                ad.y = -tmp1;
                v = (Vector3D) position + ad;
                OpenGLLibrary.glVertex2f((float)v.x, (float)v.y);
                tmp1 = ad.x;
                ad.x = ad.y;
                ad.y = -tmp1;
                v = (Vector3D) position + ad; 
                OpenGLLibrary.glVertex2f((float)v.x, (float)v.y);
                tmp1 = ad.x;
                ad.x = ad.y;
                ad.y = -tmp1;
                v = (Vector3D) position + ad;
                OpenGLLibrary.glVertex2f((float)v.x, (float)v.y);
                OpenGLLibrary.glEnd();

                if (beingConstructed)
                {
                    // While under construction, a line of length 0.707·size runs from the centre
                    // along the rotated x axis.
                    Vector3D ad2 = new Vector3D((double)size * 0.707, 0, 0);
                    ad2.Rotate2D(angle);
                    OpenGLLibrary.glBegin(OpenGLLibrary.GL_LINES);
                    OpenGLLibrary.glVertex2f((float)position.x, (float)position.y);
                    OpenGLLibrary.glVertex2f((float)((double)position.x + ad2.x), (float)((double)position.y + ad2.y));
                    OpenGLLibrary.glEnd();
                }
            }
        }

        /// <summary>
        /// The last argument is drawn uniformly from [0.8, 1.2) on every call.
        /// </summary>
        public override void emitSelectionSound()
        {
            SFXSystem.SoundEffect((OpenALAdvBuffer)getSound(),
                (Vector3D) position, (float)(0.8 + StaticRandom.rnd.NextDouble() * 0.4));
        }

        /// <summary>
        /// Vertical distance between successive stats lines.
        /// </summary>
        private const float TEXTSTEP = 0.05f;
        public override void drawMyStats(PlayerBase.TextDrawFunc td, bool forOwner)
        {
            Vector3D color = owner.getColor();
            OpenGLLibrary.glColor3f((float)(color.x + 0.5), (float)(color.y + 0.5), (float)(color.z + 0.5));
            float yOffset = 0f;
            td("Név: " + unitName + " (#" + uid + ")", 0, yOffset, null);
            yOffset += TEXTSTEP; td("Páncél: " + Fixed.round (hitPoints) + "/" + maxHitPoints, 0, yOffset, null);
            yOffset += TEXTSTEP; td("Optikai páncél: " + opticalArmor, 0, yOffset, null);
            yOffset += TEXTSTEP; td("Fúziós páncél: " + fusionArmor, 0, yOffset, null);
            yOffset += TEXTSTEP; td("Elektromos páncél: " + electricArmor, 0, yOffset, null);
            yOffset += TEXTSTEP; td("Normál páncél: " + normalArmor, 0, yOffset, null);
            yOffset += TEXTSTEP; td("Tartalom: " + content.ToString(), 0, yOffset, null);
            yOffset += TEXTSTEP;

            // Damage is shown for a self-destructive unit, or for a weapon that is a
            // self-destructive Unit; in every other case no damage line appears.
            if (selfDestructive)
            {
                td("Támadóerő: " + damage, 0, yOffset, null);
            }
            else if (weapon != null)
            {

                Unit wpn = (Unit)weapon;
                if (wpn.selfDestructive)
                {
                    td("Támadóerő: " + wpn.damage + " (" + wpn.unitName + ")", 0, yOffset, null);
                }
            }

            // Training appears only in the owner's view; progress 0.375 becomes 37.5 before
            // rounding.
            if (forOwner && training!=null)
            {
                yOffset += TEXTSTEP;
                td("Kiképzés alatt: " + training.getName() + " " + Fixed.round(getTrainingProgress() * 100) + "%", 0, yOffset, null);
            }
        }
        

        public override void onDeath()
        {
            // An unfinished construction is refunded.
            List<Sprite> sprites = (List<Sprite>)userData;
            // Returns getCost to the owner's resources through Warehouse.transferFromWorld.
            if (underConstruction())
            {
                Warehouse.transferFromWorld(owner.getResources(), getCost());
            }

            // The explosion size grows with the square root of damage: damage 16 gives 120.
            if (selfDestructive)
            {
                // Blow up
                sprites.Add(new ExplosionSprite((Vector3D)position, Fixed.sqrt(damage) * 30));
            }
            else
            {

                // x is reused for each sprite, and each offset axis falls in (−size, size].
                Vector3D x = new Vector3D();
                fragmentize();

                // Five explosions of size·10 and ten fire sprites of size are scattered around the
                // wreck.
                for (int c = 0; c < 5; c++)
                {
                    x.x = (0.5 - StaticRandom.rnd.NextDouble()) * 2 * (double)size;
                    x.y = (0.5 - StaticRandom.rnd.NextDouble()) * 2 * (double)size;
                    sprites.Add(new ExplosionSprite((Vector3D)position + x, (double)size * 10));
                }
                for (int c = 0; c < 10; c++)
                {
                    x.x = (0.5 - StaticRandom.rnd.NextDouble()) * 2 * (double)size;
                    x.y = (0.5 - StaticRandom.rnd.NextDouble()) * 2 * (double)size;
                    sprites.Add(new FireSprite((Vector3D)position + x, size));
                }

            }

        }

        /// <summary>
        /// Shatters the square into spinning triangles. Each edge is cut at random points, and each
        /// piece forms a triangle with one shared interior apex. The texture stays mapped as on the
        /// living unit, and the pieces fly outward faster the lower the health ratio.
        /// </summary>
        protected void fragmentize()
        {
            List<Sprite> sprites = (List<Sprite>)userData;
            // normal is the apex's texture coordinate in [0,1)², passed to each sprite beside
            // pos2.
            Vector3D normal = new Vector3D(StaticRandom.rnd.NextDouble(), StaticRandom.rnd.NextDouble(), 0);

            // Maps the texture coordinate onto the square, then swaps x and y so it follows the
            // same mapping as the corners. normal (0.25, 0.75) with size 10 gives (−3.535, 3.535),
            // then after the swap (3.535, −3.535).
            Vector3D pos2 = normal * 2 * ((double)size * 0.707) - new Vector3D((double)size * 0.707, (double)size * 0.707, 0);
            double t = pos2.x;
            pos2.x = pos2.y;
            pos2.y = t;

            Vector3D[] texcoords = new Vector3D[]
            {
                new Vector3D(0,0,0),
                new Vector3D(0,1,0),
                new Vector3D(1,1,0),
                new Vector3D(1,0,0)
            };

            Vector3D[] pos = new Vector3D[4];

            Vector3D p = new Vector3D(-((double)size * 0.707), -((double)size * 0.707), 0);


            // Rotate positional things.
            double cosPhi = Math.Cos(angle);
            // The apex is rotated once here; the corners stay unrotated and only the cut points
            // are rotated inside the loop.
            double sinPhi = Math.Sin(angle);
            t = pos2.x * cosPhi - pos2.y * sinPhi;
            double w = pos2.x * sinPhi + pos2.y * cosPhi;
            pos2.x = t;
            pos2.y = w;
            // Turns p by (x,y)→(−y,x), giving (−a,−a), (a,−a), (a,a), (−a,a) with a = 0.707·size,
            // in step with texcoords (0,0), (0,1), (1,1), (1,0).
            for (int c = 0; c < 4; c++)
            {
                pos[c] = p;
                t = p.x;
                p.x = -p.y;
                p.y = t;
            }


            // Section
            for (int c = 0; c < 4; c++)
            {
                // Edge c runs from corner c to the next corner, wrapping at 4, and its texture
                // edge is matched the same way.
                Vector3D A = pos[c];
                Vector3D B = pos[(c + 1) % 4];
                Vector3D P = B - A;

                Vector3D a = texcoords[c];
                Vector3D b = texcoords[(c + 1) % 4];
                Vector3D p2 = b - a;

                // Tesselate
                double part = 0;
                Vector3D a1,
                         a2,
                         b1,
                         b2,
                         d;
                double prev = 0;

                // At 0 health toGo is 1, so shards fly at full speed.
                double toGo = 1 - (double)(hitPoints / maxHitPoints);
                // Each cut advances by a random amount in [0,1) and is capped at 1, so every edge
                // yields at least one piece: steps 0.4 and 0.7 give [0,0.4] and [0.4,1].
                while (part < 1)
                {
                    prev = part;
                    part += StaticRandom.rnd.NextDouble();
                    if (part > 1) part = 1;

                    a1 = a + p2 * prev;
                    a2 = a + p2 * part;

                    b1 = A + P * prev;
                    b2 = A + P * part;

                    // Rotating points around.
                    t = b1.x * cosPhi - b1.y * sinPhi;
                    w = b1.x * sinPhi + b1.y * cosPhi;
                    b1.x = t;
                    b1.y = w;

                    t = b2.x * cosPhi - b2.y * sinPhi;
                    w = b2.x * sinPhi + b2.y * cosPhi;
                    b2.x = t;
                    b2.y = w;

                    // The drift points from the centre through the piece's midpoint, with
                    // magnitude 20·toGo/√size: size 16 and toGo 1 give 5.
                    d = (b1 + b2) / 2;
                    d.normalize();
                    d *= 20 * toGo / (double)Fixed.sqrt(size);

                    // Spin in [−0.5, 0.5)/√size, so larger units throw slower-spinning shards.
                    double aSpd = (StaticRandom.rnd.NextDouble() - 0.5) / (double)Fixed.sqrt(size);

                    // Positions and texture coordinates are paired in order: b2 with a2, the apex
                    // with normal, and b1 with a1.
                    SpinTriangleSprite s = new SpinTriangleSprite(b2 + (Vector3D)position,
                                           pos2 + (Vector3D)position, b1 + (Vector3D)position,
                                           a2, normal, a1, aSpd, (Texture)getTexture(), 200, d, owner.getColor());

                    sprites.Add(s);
                }
            }

        }

        /// <summary>
        /// Same as emitSelectionSound, but the sound plays at x instead of the unit's position.
        /// </summary>
        public override void emitSelectionSoundAt(Vector3D x)
        {
            SFXSystem.SoundEffect((OpenALAdvBuffer)getSound(),
                x, (float)(0.8 + StaticRandom.rnd.NextDouble() * 0.4));
        }
    }
}
