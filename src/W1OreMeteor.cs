/*
 * Keeps every W1MineralMeteor value and changes only its starting content, name and texture. Its
 * own static texture field hides the parent's, so each type caches its own Texture.
 */
using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.OGL;
using SpaceTactics35.Properties;

namespace SpaceTactics35
{
    /// <summary>
    /// The mineral meteor's iron counterpart: only its content, name and looks differ.
    /// </summary>
    class W1OreMeteor : W1MineralMeteor
    {
        static Texture texture = null;

        public W1OreMeteor(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites)
            : base(pos, a, fb, o, sprites)
        {
        }

        public W1OreMeteor(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id)
            : base(pos, a, fb, o, sprites, id)
        {
        }

        /// <summary>
        /// Iron, slot 1.
        /// </summary>
        public override Warehouse getStartingContent()
        {
            // 1000 in slot 1 instead of slot 0, with slot 0 left empty.
            return new Warehouse(new Fixed[] { 0, 1000 });
        }

        public override string getName()
        {
            return "Vasércmeteor";
        }

        public override object getTexture()
        {
            // Lazy creation on first draw, separate from the mineral meteor's cache.
            if (texture == null) texture = new Texture(Resources.tex_OreMeteor);
            return texture;
        }
    }
}
