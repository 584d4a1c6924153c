/*
 * Defines a self-destructing missile unit by overriding Unit's stat getters with constants: damage
 * 13, size 20, 5 hit points, acceleration 300, lifetime 5, zero cost, sight, turn speed and armor.
 * Its texture and its launch and explosion sounds are static fields, so all instances share one
 * copy of each. Each one is loaded from the resources on first request and reused after that. When
 * the unit dies it plays the explosion at its position and then runs the base death handling.
 */
using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using Sytavia.OAL;
using Sytavia.OGL;
using SpaceTactics35.Properties;

namespace SpaceTactics35
{
    class U2SimpleMissile:Unit
    {
        /// <summary>
        /// Stays null until the first getTexture call creates it.
        /// </summary>
        static Texture texture=null;
        public U2SimpleMissile(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites) :
            base(pos, a, fb, o, sprites)
        {
        }
        /// <summary>
        /// Same as the first constructor but forwards an explicit id to the base.
        /// </summary>
        public U2SimpleMissile(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites,int id) :
            base(pos, a, fb, o, sprites, id)
        {
        }


        /// <summary>
        /// The same two-element zero array is returned on every getCost call, so a caller that
        /// writes into it changes the cost for all missiles.
        /// </summary>
        static Fixed[] cst=new Fixed[]{0,0};
        static OpenALAdvBuffer buffer=null;

        /// <summary>
        /// Stays empty because nothing adds to it, so this unit can train nothing.
        /// </summary>
        static List<ITrainable> _trains = new List<ITrainable> ();

        static OpenALAdvBuffer exploding=null;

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

        public override object Clone()
        {
            return base.Clone();
        }

        public override Fixed getDamage()
        {
            return 13;
        }

        public override Fixed getSize()
        {
            return 20;
        }

        public override Fixed getMaxHitPoints()
        {
            return 5;
        }

        public override Fixed getAcceleration()
        {
            return 300;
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

        /// <summary>
        /// Together with getLifetime, this marks the missile as a unit that is removed after a
        /// limited time.
        /// </summary>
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
            return 0;
        }

        public override string getName()
        {
            return "Egyszerű rakéta";
        }

        public override object getSound()
        {
            // Loads the launch sound once and then hands every caller the same buffer.
            if (buffer == null) buffer = new OpenALAdvBuffer(global::SpaceTactics35.Properties.Resources.snd_u2mlaunch);
            return buffer;
        }

        protected override List<ITrainable> getTrains()
        {
            return _trains;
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
            // Created on the first call and reused by every missile after that.
            if (texture==null) texture=new Texture(SpaceTactics35.Properties.Resources.tex_u2simplemissile);
            return texture;
        }

        public override Fixed getTrainingTime()
        {
            return 1;
        }
        public override void onDeath()
        {
            // Loads the explosion sound on the first death only.
            if (exploding == null) exploding = new OpenALAdvBuffer(SpaceTactics35.Properties.Resources.snd_u2rboom);
            // NextDouble lies in [0, 1), so the last argument ranges over [0.8, 1.2) and varies
            // the sound slightly from one explosion to the next.
            SFXSystem.SoundEffect(exploding, (Vector3D)position, (float)(0.8+StaticRandom.rnd.NextDouble()*0.4));

            // Runs after the sound is queued, so the unit's position is read before the base death
            // handling.
            base.onDeath();
        }


        public override UnitBase.DamageType getDamageType()
        {
            return DamageType.Normal;
        }

        public override bool doesAimNeeded()
        {
            return false;
        }

        public override Fixed getLifetime()
        {
            return 5;
        }
    }
}
