/*
 * A textured triangle that spins about its centroid, drifts by a fixed impulse and fades out over
 * a set number of control calls. The constructor precomputes the sine and cosine of the per-step
 * spin. control rotates and moves the three vertices and counts life down, and show draws them
 * with alpha life/lifeTime.
 */
using System;
using Sytavia.MathStuff;
using Sytavia.OGL;

namespace SpaceTactics35
{
    class SpinTriangleSprite : Sprite
    {
        const double COLOR_MULTIPLIER = 1/256.0;
        /// <summary>
        /// p, q and r are the vertex positions, and t, u and v are their matching texture
        /// coordinates.
        /// </summary>
        protected Vector3D p, q, r,t,u,v;
        protected double s;
        protected Texture texture;
        protected int life;
        private readonly double cx;
        private readonly double sx;
        private readonly double recMaxLife;
        private readonly Vector3D impulse;
        private readonly Vector3D color;

        public SpinTriangleSprite(Vector3D p1, Vector3D p2, Vector3D p3, Vector3D t1, Vector3D t2, Vector3D t3, double spin, Texture tx,int lifeTime,Vector3D impulse, Vector3D itsColor)
            :base((p1+p2+p3)/3)
        {
            p = p1;
            q = p2;
            r = p3;
            t = t1;
            u = t2;
            v = t3;
            s = spin;
            // Spin is an angle in radians per control call; its sine and cosine are cached once
            // here instead of on every step.
            sx = Math.Sin(s);
            cx = Math.Cos(s);
            texture = tx;
            recMaxLife = 1d / lifeTime;
            life = lifeTime;
            this.impulse = impulse;
            // Each channel is raised by 0.5, so a black colour draws as mid grey.
            color = itsColor + new Vector3D(0.5,0.5,0.5 );
        }

        public override void show()
        {
            texture.Bind();
            OpenGLLibrary.glColor4f((float)color.x, (float)color.y, (float)color.z, (float)(life * recMaxLife));
            
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_TRIANGLES);
            OpenGLLibrary.glTexCoord2f((float)t.x, (float)t.y);
            OpenGLLibrary.glVertex2f((float)p.x, (float)p.y);
            OpenGLLibrary.glTexCoord2f((float)u.x, (float)u.y);
            OpenGLLibrary.glVertex2f((float)q.x, (float)q.y);
            OpenGLLibrary.glTexCoord2f((float)v.x, (float)v.y);
            OpenGLLibrary.glVertex2f((float)r.x, (float)r.y);
            OpenGLLibrary.glEnd();
            
        }
        public override void control()
        {
            position = (p + q + r) / 3;
            Vector3D n;
            n = new Vector3D();
            // The vertices are shifted so the centroid is the origin, rotated by x' = cx·x − sx·y
            // and y' = sx·x + cx·y, then placed back around the centroid after it moves by
            // impulse.
            p -= position;
            q -= position;
            r -= position;
            n.x = cx * p.x - sx * p.y;
            n.y = sx * p.x + cx * p.y;
            p = n;
            n.x = cx * q.x - sx * q.y;
            n.y = sx * q.x + cx * q.y;
            q = n;
            n.x = cx * r.x - sx * r.y;
            n.y = sx * r.x + cx * r.y;
            r = n;
            position += impulse;
            p += position;
            q += position;
            r += position;
            // With lifeTime 60 the alpha falls by 1/60 per call, and the sprite finishes on the
            // 60th call.
            life--;
            if (life <= 0)
                finished = true;
        }
    }
}
