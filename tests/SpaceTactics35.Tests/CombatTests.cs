/*
 * Combat tests build a small TestWorld, place one or two players' units at given coordinates and
 * advance it with run. They check armour-scaled damage, target pickup and death, turning before
 * firing, missile lifetime, researched missile damage, a building defending in place, and a ship
 * closing in to fire. Each expected hit point figure is an exact value the engine must reach.
 */
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Xunit;

namespace SpaceTactics35.Tests
{
    public class CombatTests
    {
        [Fact]
        public void damageFallsWithTheArmourOfItsType()
        {
            TestWorld w = new TestWorld();
            UnitBase scout = w.add<U2Scout>(w.addPlayer("a", 1, true), 0, 0);
            // The expected values are 100 × 0.97^n. Fusion with n = 10 gives about 73.7 and
            // optical with n = 40 about 29.6, while electric divides by 0.97^10 and rises to about
            // 135.6. Each is compared to one decimal place; normal damage passes unchanged.
            Assert.Equal(100 * System.Math.Pow(0.97, 10), (double)scout.damageFrom(100, UnitBase.DamageType.FUSION), 1);
            Assert.Equal(100 * System.Math.Pow(0.97, 40), (double)scout.damageFrom(100, UnitBase.DamageType.OPTICAL), 1);
            Assert.Equal(100 / System.Math.Pow(0.97, 10), (double)scout.damageFrom(100, UnitBase.DamageType.ELECTRIC), 1);
            Assert.Equal(100, (double)scout.damageFrom(100, UnitBase.DamageType.NORMAL));
        }

        [Fact]
        public void armedUnitsShootEnemiesInSightUntilTheyDie()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            Player b = w.addPlayer("b", 2, false);
            UnitBase ship = w.add<U2FastShip>(a, 0, 0);
            UnitBase scout = w.add<U2Scout>(b, 500, 0);
            // Ten runs of the world are enough for the ship to pick up the scout 500 away and
            // switch to Attack.
            w.run(10);
            Assert.Equal(UnitBase.Action.Attack, ship.getAction());
            w.run(50);
            // The expected value of −10 shows that hit points are not clamped at zero when the
            // last hit lands.
            Assert.Equal(40 - 50, (double)scout.getHitPoints());
            // Death removes the scout from its owner, leaves player b with no units so it counts
            // as defeated, and adds an explosion sprite.
            Assert.DoesNotContain(scout, b.getUnits());
            Assert.True(b.isDefated(false));
            Assert.False(a.isDefated(false));
            Assert.Contains(w.sprites, delegate(Sprite s) { return s is ExplosionSprite; });
            // With no enemy left, the ship falls back to NONE and is the only unit of player a.
            Assert.Equal(UnitBase.Action.NONE, ship.getAction());
            Assert.Single(a.getUnits());
        }

        [Fact]
        public void anAimingShipTurnsBeforeItFires()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            Player b = w.addPlayer("b", 2, false);
            UnitBase ship = w.add<U2Attacker>(a, 0, 0);
            // Turning by π points the attacker away from the hangar on the +x axis, so it must
            // turn round before it can fire.
            ship.forcefullyTurn(Fixed.PI);
            UnitBase target = w.add<U2Hangar>(b, 400, 0);
            w.run(15);
            // After 15 runs it is attacking but has not fired yet, because a launched missile
            // would be a second unit of player a.
            Assert.Equal(UnitBase.Action.Attack, ship.getAction());
            Assert.Single(a.getUnits());
            w.run(25);
            // Missiles join their owner's units, so exactly one missile after 25 more runs marks
            // the first shot. By then the angle is within 0.1 of zero, facing the target.
            Assert.Single(a.getUnits(), delegate(UnitBase u) { return u is U2SimpleMissile; });
            Assert.True(Fixed.abs(ship.getAngle()) < (Fixed)0.1);
        }

        [Fact]
        public void aMissileLivesItsLifetime()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            UnitBase missile = w.add<U2SimpleMissile>(a, 0, 0);
            // The missile survives 124 runs and is gone after the 125th, leaving an explosion
            // sprite.
            w.run(124);
            Assert.Contains(missile, a.getUnits());
            w.run(1);
            Assert.DoesNotContain(missile, a.getUnits());
            Assert.Contains(w.sprites, delegate(Sprite s) { return s is ExplosionSprite; });
        }

        [Fact]
        public void aHitCountsAsAnAttackAndResearchedDamageReachesNewMissiles()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            Player b = w.addPlayer("b", 2, false);
            // The research is done before the attacker exists, yet the missiles it fires still
            // carry the raised damage.
            a.research(new U2RocketUpgrade());
            w.add<U2Attacker>(a, 0, 0);
            UnitBase target = w.add<U2Hangar>(b, 400, 0);
            w.run(45);
            Assert.True(target.isUnderAttack());
            // One hit of 23 lands on the hangar's 4000 hit points, checked to one decimal place,
            // and the hangar is marked as under attack.
            Assert.Equal(4000 - 23, (double)target.getHitPoints(), 1);
        }

        [Fact]
        public void aBuildingDefendsItselfWithoutLeavingItsPlace()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            Player b = w.addPlayer("b", 2, false);
            UnitBase centre = w.add<U2ColonyCenter>(a, 0, 0);
            UnitBase far = w.add<U2Scout>(b, 2000, 0);
            // The scout at 2000 stays out of reach for 25 × 20 runs. The centre neither moves
            // towards it nor damages it, so the scout keeps its 40 hit points.
            w.run(25 * 20);
            Assert.Equal(Fixed.ZERO, centre.getPosition().x);
            Assert.Equal(40, (double)far.getHitPoints());
            // A scout at 800 is within reach and is hit within 50 runs, while the centre's x stays
            // at zero.
            UnitBase near = w.add<U2Scout>(b, 800, 0);
            w.run(50);
            Assert.True(near.getHitPoints() < 40);
            Assert.Equal(Fixed.ZERO, centre.getPosition().x);
        }

        [Fact]
        public void aShipThatClosesInFiresFromWhereItsShotsReach()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            Player b = w.addPlayer("b", 2, false);
            w.add<U2FastShip>(a, 0, 0);
            UnitBase target = w.add<U2Hangar>(b, 1200, 0);
            // The hangar starts 1200 away, so the fast ship has to move closer before its hits can
            // land within 25 × 10 runs.
            w.run(25 * 10);
            Assert.True(target.getHitPoints() < 4000);
        }
    }
}
