/*
 * These tests check the fixed-point Fixed type against double: arithmetic and comparison
 * operators, large products, square root, rounding, formatting and trigonometry. They then test
 * the seeded DeterministicRandom generator and the Warehouse resource store. DeterministicRandom
 * keeps its state in public static fields and Warehouse its type count in a static field, so these
 * tests set them before use.
 */
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Xunit;

namespace SpaceTactics35.Tests
{
    public class FixedTests
    {
        [Fact]
        public void operatorsStayInFixed()
        {
            Fixed a = 7;
            Fixed b = (Fixed)2.5;
            Assert.Equal(9.5, (double)(a + b));
            Assert.Equal(4.5, (double)(a - b));
            Assert.Equal(17.5, (double)(a * b));
            // The quotient 7 / 2.5 = 2.8 is compared to four decimal places rather than exactly.
            Assert.Equal(2.8, (double)(a / b), 4);
            Assert.Equal(-7.0, (double)(-a));
            Assert.True(b < a && a > b && a != b && a == new Fixed(7));
            Assert.Equal(-2.5, (double)(-b * 1), 4);
            // Fixed.ToString of a quotient that double would print with more digits.
            Assert.Equal((-1.0 / 3).ToString("0.###"), ((Fixed)(-1) / 3).ToString());
        }

        [Fact]
        public void largeProductsDoNotOverflow()
        {
            // 40000² = 1.6 × 10⁹, and its square root must come back to exactly 40000.
            Fixed side = 40000;
            Assert.Equal(1600000000.0, (double)(side * side));
            Assert.Equal(40000.0, (double)Fixed.sqrt(side * side));
        }

        [Fact]
        public void sqrtAndRound()
        {
            Assert.Equal(1.5, (double)Fixed.sqrt((Fixed)2.25), 4);
            // A negative argument gives zero rather than an error.
            Assert.Equal(Fixed.ZERO, Fixed.sqrt(-4));
            // Halves round towards positive infinity: 2.5 becomes 3, but −2.5 becomes −2.
            Assert.Equal(3L, Fixed.round((Fixed)2.5));
            Assert.Equal(2L, Fixed.round((Fixed)2.49));
            Assert.Equal(-2L, Fixed.round((Fixed)(-2.5)));
        }

        [Fact]
        public void signFormatting()
        {
            // The three-section custom format is honoured, and the zero section is used for
            // Fixed.ZERO.
            Assert.Equal("+10", string.Format("{0:+#;-#;0}", (Fixed)10));
            Assert.Equal("-3", string.Format("{0:+#;-#;0}", (Fixed)(-3)));
            Assert.Equal("0", string.Format("{0:+#;-#;0}", Fixed.ZERO));
            // The invariant culture makes the decimal separator a point.
            Assert.Equal("0.707", ((Fixed)0.707).ToString(null, System.Globalization.CultureInfo.InvariantCulture));
        }

        [Fact]
        public void trigonometryMatchesDouble()
        {
            // This gives 17 angles from −3 to 2.92 in steps of 0.37. Each lies within (−π, π), so
            // atan2 of its sine and cosine is the angle itself, checked to three decimals.
            for (double a = -3; a <= 3; a += 0.37)
            {
                Assert.Equal(System.Math.Sin(a), (double)Fixed.sin(a), 3);
                Assert.Equal(System.Math.Cos(a), (double)Fixed.cos(a), 3);
                Assert.Equal(System.Math.Atan2(System.Math.Sin(a), System.Math.Cos(a)), (double)Fixed.atan2(System.Math.Sin(a), System.Math.Cos(a)), 3);
            }
        }
    }

    public class DeterministicRandomTests
    {
        [Fact]
        public void sameSeedsGiveTheSameSequence()
        {
            // Calling setSeed(3, 7) and assigning 3 and 7 to m_w and m_z directly must give the
            // same three draws.
            DeterministicRandom.setSeed(3, 7);
            Fixed[] first = { DeterministicRandom.nextFixed(), DeterministicRandom.nextFixed(-100, 100), DeterministicRandom.nextFixed() };
            DeterministicRandom.m_w = 3;
            DeterministicRandom.m_z = 7;
            Fixed[] second = { DeterministicRandom.nextFixed(), DeterministicRandom.nextFixed(-100, 100), DeterministicRandom.nextFixed() };
            Assert.Equal(first, second);
            // Changing only one seed changes the first draw.
            DeterministicRandom.setSeed(3, 8);
            Assert.NotEqual(first[0], DeterministicRandom.nextFixed());
        }

        [Fact]
        public void drawsStayInTheirRange()
        {
            DeterministicRandom.setSeed(12345, 678);
            for (int i = 0; i < 1000; i++)
            {
                Fixed f = DeterministicRandom.nextFixed();
                // Over 1000 draws each, nextFixed() stays in [0, 1) and nextFixed(−10, 20) stays
                // in [−10, 20).
                Assert.True(f >= Fixed.ZERO && f < Fixed.ONE);
                Fixed g = DeterministicRandom.nextFixed(-10, 20);
                Assert.True(g >= -10 && g < 20);
            }
        }
    }

    public class WarehouseTests
    {
        public WarehouseTests()
        {
            // xUnit builds a new instance for each test, so this static count is set to 2 before
            // every test here.
            Warehouse.resourceTypeCount = 2;
        }

        [Fact]
        public void enoughNotEnoughAndTransfer()
        {
            Fixed[] cost = { 100, 300 };
            Warehouse w = new Warehouse(new Fixed[] { 150, 200 });
            // The second type lacks 100 of the 300 needed. After adding 100 there, the store holds
            // 150 and 300.
            Assert.False(w.hasEnoughResources(cost));
            Warehouse.transferFromWorld(w, new Fixed[] { 0, 100 });
            Assert.True(w.hasEnoughResources(cost));
            // Paying leaves [50,0]. A second payment fails, and the cost array is left unchanged.
            Assert.True(w.pay(cost));
            Assert.Equal("[50,0]", w.ToString());
            Assert.False(w.pay(cost));
            Assert.Equal(100, (double)cost[0]);
        }

        [Fact]
        public void emptyAndToString()
        {
            Warehouse w = new Warehouse();
            // A default warehouse holds zero of each type, and even half a unit makes it
            // non-empty.
            Assert.True(w.empty());
            Assert.Equal("[0,0]", w.ToString());
            Warehouse.transferFromWorld(w, new Fixed[] { (Fixed)0.5, 0 });
            Assert.False(w.empty());
            Assert.Equal("[0.5,0]", w.ToString());
        }
    }
}
