/*
 * Creates 200 stars with random positions and brightness once, at construction, then passes each
 * to a caller-supplied draw delegate; nothing changes them afterwards.
 */
using Sytavia.MathStuff;

namespace SpaceTactics35
{
    class Stars
    {
        public delegate void StarDrawFunc(Star s);
        public class Star {
            public Vector3D pos;
            public double brightness;
        }
        private const int STARS = 200;
        private Star[] stars = new Star[STARS];

        public Stars() {
            for (int i = 0; i < STARS; i++) {
                stars[i] = new Star();
                // Next() % 2000 lies in 0..1999, so each coordinate runs from -1.0 up to 0.999,
                // and brightness runs from 0 to 0.999.
                stars[i].pos.x = ((StaticRandom.rnd.Next() % 2000) - 1000)/1000.0;
                stars[i].pos.y = ((StaticRandom.rnd.Next() % 2000) - 1000)/1000.0;
                stars[i].brightness = (StaticRandom.rnd.Next() % 1000) / 1000.0;
            }
        }

        public void drawStars(StarDrawFunc drawFunc) {
            foreach (Star s in stars) {
                drawFunc(s);
            }
        }
    }
}
