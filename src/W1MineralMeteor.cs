/*
 * Defines an inert resource unit. It has no acceleration, turn speed or damage, zero line of
 * sight, zero armour and no sound, and every capability flag is false except isHarvestable. Its
 * warehouse starts with 1000 in slot 0 and 0 in slot 1, and its cost is zero in both slots.
 * W1OreMeteor derives from it and overrides only the content, name and texture, so every other
 * value here applies to ore meteors as well.
 */
using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.OGL;
using SpaceTactics35.Properties;

namespace SpaceTactics35
{
    /// <summary>
    /// A meteor of minerals for gatherers to harvest; it disappears when it is empty. It belongs to
    /// the neutral universe player and does nothing itself.
    /// </summary>
    class W1MineralMeteor : Unit
    {
        /// <summary>
        /// Private static, so W1OreMeteor keeps its own field and the two meteor types cache
        /// separate textures.
        /// </summary>
        static Texture texture = null;
        /// <summary>
        /// The zero cost array is shared by every meteor and returned by reference.
        /// </summary>
        static Fixed[] cst = { 0, 0 };

        public W1MineralMeteor(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites)
            : base(pos, a, fb, o, sprites)
        {
        }

        public W1MineralMeteor(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id)
            : base(pos, a, fb, o, sprites, id)
        {
        }

        public override bool isAutoAttackable()
        {
            return false;
        }

        public override Fixed getProjectileSpeed()
        {
            return 0;
        }

        public override Fixed getLineOfSight()
        {
            // With a line of sight of zero, it reveals nothing around itself.
            return 0;
        }

        public override Fixed getDamage()
        {
            return 0;
        }

        public override Fixed getSize()
        {
            return 100;
        }

        public override Fixed getMaxHitPoints()
        {
            // 5000 hit points with zero armour against each of the four damage types.
            return 5000;
        }

        public override Fixed getAcceleration()
        {
            return 0;
        }

        public override UnitBase getWeapon()
        {
            return null;
        }

        public override Fixed getCooldownTime()
        {
            return 1;
        }

        public override bool isDepositPlace()
        {
            return false;
        }

        public override bool isInternalBuilt()
        {
            return false;
        }

        public override bool isSelfDestructive()
        {
            return false;
        }

        public override bool canHarvest()
        {
            return false;
        }

        public override bool canBuild()
        {
            return false;
        }

        public override bool canAttack()
        {
            return false;
        }

        public override Fixed getFusionArmor()
        {
            return 0;
        }

        public override Fixed getOpticalArmor()
        {
            return 0;
        }

        public override Fixed getElectricArmor()
        {
            return 0;
        }

        public override Fixed getNormalArmor()
        {
            return 0;
        }

        /// <summary>
        /// Minerals, slot 0.
        /// </summary>
        public override Warehouse getStartingContent()
        {
            // Each call builds a fresh array, so no two meteors share the same content object.
            return new Warehouse(new Fixed[] { 1000, 0 });
        }

        public override Fixed[] getCost()
        {
            return cst;
        }

        public override bool isHarvestable()
        {
            return true;
        }

        public override Fixed getTurnSpeed()
        {
            return 0;
        }

        public override string getName()
        {
            return "Ásványmeteor";
        }

        public override object getSound()
        {
            return null;
        }

        protected override List<ITrainable> getTrains()
        {
            return null;
        }

        public override Fixed getWorkRate()
        {
            // A work rate of zero goes with canBuild and canHarvest being false.
            return 0;
        }

        public override Fixed getCapacity()
        {
            return 0;
        }

        public override Fixed getRange()
        {
            return 0;
        }

        public override object getTexture()
        {
            // The texture is loaded the first time drawing asks for it, with a GL context current.
            if (texture == null) texture = new Texture(Resources.tex_MineralMeteor);
            return texture;
        }

        public override Fixed getTrainingTime()
        {
            return 0;
        }

        public override UnitBase.DamageType getDamageType()
        {
            return DamageType.NORMAL;
        }

        public override bool doesAimNeeded()
        {
            return false;
        }

        /// <summary>
        /// Same -1 lifetime as the deposit place.
        /// </summary>
        public override Fixed getLifetime()
        {
            return -1;
        }
    }
}
