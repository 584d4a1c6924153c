using System.Windows.Forms;

using Sytavia;
using Sytavia.MathStuff;
using Sytavia.OGL;

namespace SpaceTactics35
{
    /// <summary>
    /// 3D object on OpenGL projection drawn by Projection.
    /// </summary>
    public abstract class Sprite
    {
        /// <summary>
        /// Set by subclasses once the sprite should be removed; read through isFinished.
        /// </summary>
        protected bool finished;
        protected Vector3D position;

        public abstract void show();
        public abstract void control();
        protected Sprite(Vector3D pos) { position = pos; }
        internal bool isFinished() { return finished; }
    }
}
