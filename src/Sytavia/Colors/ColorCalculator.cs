/*
 * Maps a wavelength in nanometres to an RGB triple by piecewise-linear ramps between fixed
 * breakpoints, then scales the triple by an intensity factor.
 */
namespace Sytavia.Colors
{
    public static class ColorCalculator
    {
        /// <summary>
        /// Red, green and blue in 0..1 of visible light of the given wavelength (380..780 nm, dark
        /// outside), dimmed towards both ends of the range.
        /// </summary>
        public static double[] nmToRGB(double nm)
        {
            double r = 0, g = 0, b = 0;
            // Each band ramps one channel up or down while the others sit at 0 or 1; for example
            // 600 nm gives r = 1, g = (645-600)/65 ≈ 0.69, b = 0.
            if (nm >= 380 && nm < 440)
            {
                r = (440 - nm) / 60;
                b = 1;
            }
            else if (nm >= 440 && nm < 490)
            {
                g = (nm - 440) / 50;
                b = 1;
            }
            else if (nm >= 490 && nm < 510)
            {
                g = 1;
                b = (510 - nm) / 20;
            }
            else if (nm >= 510 && nm < 580)
            {
                r = (nm - 510) / 70;
                g = 1;
            }
            else if (nm >= 580 && nm < 645)
            {
                r = 1;
                g = (645 - nm) / 65;
            }
            else if (nm >= 645 && nm <= 780)
                r = 1;

            // At 400 nm the factor is 0.3 + 0.7·20/40 = 0.65, so (0.67, 0, 1) becomes about (0.43,
            // 0, 0.65).
            double factor = 1;
            if (nm >= 380 && nm < 420)
                factor = 0.3 + 0.7 * (nm - 380) / 40;
            else if (nm > 700 && nm <= 780)
                factor = 0.3 + 0.7 * (780 - nm) / 80;
            else if (nm < 380 || nm > 780)
                factor = 0;
            return new double[] { r * factor, g * factor, b * factor };
        }
    }
}
