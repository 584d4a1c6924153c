using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using Sytavia.OAL;
using Sytavia.OGL;
using SpaceTactics35.Properties;

namespace SpaceTactics35
{
    /// <summary>
    /// Self-steering fusion projectile of the colony centre and the fusion ship; the laser bolt and
    /// the plasma globes change only its damage type, looks, sound and name.
    /// </summary>
    class U2FusionMissile : Unit
    {
        static Texture texture = null;
        static OpenALAdvBuffer launch = null;
        static OpenALAdvBuffer exploding = null;
        static Fixed[] cst = { 0, 0 };

        public U2FusionMissile(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites)
            : base(pos, a, fb, o, sprites)
        {
        }

        public U2FusionMissile(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id)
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
            return 0;
        }

        public override Fixed getDamage()
        {
            return 25;
        }

        public override Fixed getSize()
        {
            return 25;
        }

        public override Fixed getMaxHitPoints()
        {
            return 5;
        }

        public override Fixed getAcceleration()
        {
            return 500;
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
            return true;
        }

        public override bool isSelfDestructive()
        {
            return true;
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
            return true;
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

        public override Warehouse getStartingContent()
        {
            return new Warehouse();
        }

        public override Fixed[] getCost()
        {
            return cst;
        }

        public override bool isHarvestable()
        {
            return false;
        }

        public override Fixed getTurnSpeed()
        {
            return 2;
        }

        public override string getName()
        {
            return "Fúziós rakéta";
        }

        public override object getSound()
        {
            if (launch == null) launch = new OpenALAdvBuffer(Resources.snd_u2fusion);
            return launch;
        }

        protected override List<ITrainable> getTrains()
        {
            return null;
        }

        public override Fixed getWorkRate()
        {
            return 1;
        }

        public override Fixed getCapacity()
        {
            return 0;
        }

        public override Fixed getRange()
        {
            return 1;
        }

        public override object getTexture()
        {
            if (texture == null) texture = new Texture(Resources.tex_fusionmissile);
            return texture;
        }

        public override Fixed getTrainingTime()
        {
            return 1;
        }

        public override UnitBase.DamageType getDamageType()
        {
            return DamageType.FUSION;
        }

        public override bool doesAimNeeded()
        {
            return false;
        }

        /// <summary>
        /// Two seconds: at the shooters' launch speed of 1000 it outlives their range.
        /// </summary>
        public override Fixed getLifetime()
        {
            return 2;
        }

        /// <summary>
        /// Plays the fusion blast before the base death handling, while position is the impact
        /// point.
        /// </summary>
        public override void onDeath()
        {
            if (exploding == null) exploding = new OpenALAdvBuffer(Resources.snd_u2fusionexp);
            SFXSystem.SoundEffect(exploding, (Vector3D)position, (float)(0.8 + StaticRandom.rnd.NextDouble() * 0.4));
            base.onDeath();
        }
    }
}
