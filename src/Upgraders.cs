using Sytavia.CSpaceEngine;

namespace SpaceTactics35
{
    /// <summary>
    /// The unit's weapon becomes the plasma globe.
    /// </summary>
    class PlasmaWeaponUpgrader : IUpgrader
    {
        static UnitBase plasma = null;

        public void upgrade(UnitBase unit)
        {
            if (plasma == null) plasma = new U2PlasmaGlobe(Sytavia.CSpaceEngine.FixedArithmetic.VectorFixed.Null, 0, false, null, null);
            Upgrade up = new Upgrade();
            up.weaponReplace = plasma;
            unit.applyUpgrade(up);
        }
    }

    /// <summary>
    /// 20 more optical armour.
    /// </summary>
    class OpticalArmorUpgrader : IUpgrader
    {
        public void upgrade(UnitBase unit)
        {
            Upgrade up = new Upgrade();
            up.opticalArmorBonus = 20;
            unit.applyUpgrade(up);
        }
    }

    /// <summary>
    /// 20 more fusion armour.
    /// </summary>
    class FusionArmorUpgrader : IUpgrader
    {
        public void upgrade(UnitBase unit)
        {
            Upgrade up = new Upgrade();
            up.fusionArmorBonus = 20;
            unit.applyUpgrade(up);
        }
    }

    /// <summary>
    /// The turbo shield repairs the unit to full hit points.
    /// </summary>
    class TurboRegeneratorUpgrader : IUpgrader
    {
        public void upgrade(UnitBase unit)
        {
            unit.repair(unit.getMaxHitPoints());
        }
    }

    /// <summary>
    /// The muon gun adds 50 damage.
    /// </summary>
    class MuonGunUpgrader : IUpgrader
    {
        public void upgrade(UnitBase unit)
        {
            Upgrade up = new Upgrade();
            up.damageBonus = 50;
            unit.applyUpgrade(up);
        }
    }
}
