/*
 * Defines two stationary buildings, a fast attack ship, two self-destructing missile units and
 * several research items, all built on the engine's Unit, Research and ResearchBase classes. Each
 * unit class answers the engine's stat queries with constants through overrides. Each unit class
 * with art loads its texture and sound from embedded resources on first request and keeps them in
 * static fields that all its instances share. The two buildings register a template instance in
 * the inherited prototypes collection from their static constructors, and getTrains gives each
 * building its list of research entries. Each research class fills one static Upgrade in its
 * static constructor and files it under typeof(U2Hangar). The fast-ship, bomb and Skylab research
 * put a trainable template in newStuff; the others put an IUpgrader in upgraders.
 */
using System;
using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.MathStuff;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.OAL;
using Sytavia.OGL;

namespace SpaceTactics35
{
    /// <summary>
    /// Stationary building that cannot move, attack, harvest or build, and whose only active role
    /// is the research list returned by getTrains. All stats are constants, so every hangar
    /// instance reports the same values.
    /// </summary>
    class U2Hangar: Unit
    {
        /// <summary>
        /// Both constructors only forward to Unit; the second one also passes an explicit id.
        /// </summary>
        public U2Hangar(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s): base( v,  a,  fb,  o, s)
        {
        }
        public U2Hangar(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s, int id) : base(v, a, fb, o, s, id)
        {
        }
        /// <summary>
        /// One Warehouse shared by the class: getStartingContent hands out this same static field
        /// for every hangar instead of creating a new one per call.
        /// </summary>
        static Warehouse c = new Warehouse();
        /// <summary>
        /// Two-element cost array shared by every hangar and returned as is by getCost.
        /// </summary>
        static Fixed[] cst = { 500, 600 };
        /// <summary>
        /// Filled on the first getSound call and then reused for every hangar.
        /// </summary>
        static OpenALAdvBuffer oalbuf = null;
        /// <summary>
        /// Creating the U2ReseachFastShip here runs that class's static constructor during
        /// U2Hangar's own static setup. That constructor in turn builds a U2Hangar and a U2FastShip
        /// template, which also brings up U2FastShip's homing-missile weapon.
        /// </summary>
        static List<ITrainable> _trains = new List<ITrainable>
            {
                new U2ReseachFastShip()
            };
        /// <summary>
        /// Static field initializers run before this body, so _trains and the cost array are
        /// already set when the template is built. The template has no owner and no sprite list,
        /// and it is filed under key 1002.
        /// </summary>
        static U2Hangar()
        {
            prototypes.Add(1002, new U2Hangar(new VectorFixed(), 0, false, null, null));
        }
        /// <summary>
        /// Zero damage, in line with canAttack returning false and getWeapon returning null.
        /// </summary>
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
            return 4000;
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
            // Cooldown of 1 even though the building never attacks; the value only satisfies the
            // abstract contract.
            return 1;
        }

        public override bool isDepositPlace()
        {
            return false;;
        }

        public override bool isInternalBuilt()
        {
            return false;
        }

        static Texture tex = null;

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
            return 10;
        }

        public override Fixed getOpticalArmor()
        {
            return 10;
        }

        public override Fixed getElectricArmor()
        {
            return 10;
        }

        public override Fixed getNormalArmor()
        {
            return 0;
        }

        /// <summary>
        /// Returns the one static Warehouse, so every caller receives the same field value rather
        /// than a fresh object.
        /// </summary>
        public override Warehouse getStartingContent()
        {
            return c;
        }

        /// <summary>
        /// Returns the shared static array itself, not a copy.
        /// </summary>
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

        /// <summary>
        /// Same training time as U2Skylab (1200), and six times the 200 used by the cheaper
        /// research items below.
        /// </summary>
        public override Fixed getTrainingTime()
        {
            return 1200;
        }

        public override string getName()
        {
            return "U2-es gyár";
        }

        /// <summary>
        /// Lazy load: the first call decodes the embedded sound into an OpenALAdvBuffer, and later
        /// calls from any hangar return that cached buffer.
        /// </summary>
        public override object getSound()
        {
            if (oalbuf == null)
                oalbuf = new OpenALAdvBuffer(Properties.Resources.snd_u2hangar);
            return oalbuf;
        }

        /// <summary>
        /// Every hangar returns the same static list object, which at start holds only the
        /// fast-ship research.
        /// </summary>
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
            return 0;
        }

        public override UnitBase.DamageType getDamageType()
        {
            return DamageType.standard;
        }

        public override bool doesAimNeeded()
        {
            return false;
        }

        /// <summary>
        /// Returns -1, where the missile classes return positive values (1 and 15).
        /// </summary>
        public override Fixed getLifetime()
        {
            return -1;
        }

        public override Fixed getProjectileSpeed()
        {
            return 0;
        }

        public override bool isAutoAttackable()
        {
            return true;
        }

        /// <summary>
        /// Same line of sight as U2Skylab; U2FastShip doubles whatever its base class reports.
        /// </summary>
        public override Fixed getLineOfSight()
        {
            return 2000;
        }

        /// <summary>
        /// The texture is created on first request and then reused by every hangar instance.
        /// </summary>
        public override object getTexture()
        {
            if (tex == null)
                tex = new Texture(Properties.Resources.tex_u2hangar);
            return tex;
        }
    }

    /// <summary>
    /// Attack ship whose numbers are derived from U2Attacker's values by fixed factors rather than
    /// stated outright. Any change to U2Attacker's stats carries through here, scaled.
    /// </summary>
    class U2FastShip:U2Attacker
    {
        /// <summary>
        /// One static homing-missile template shared as the weapon of every fast ship. It is built
        /// with no owner, no sprites and a zero vector.
        /// </summary>
        static Unit weap = new U2HomingMissile(new VectorFixed(), 0, false, null, null);
        public U2FastShip(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s):base(v,a,fb,o,s)
        {
        }
        public U2FastShip(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s, int id) : base(v, a, fb, o, s, id)
        {
        }

        /// <summary>
        /// Doubles the inherited value; a base acceleration of 50 gives 100.
        /// </summary>
        public override Fixed getAcceleration()
        {
            return base.getAcceleration()*2;
        }

        /// <summary>
        /// Doubles the inherited turn speed in the same way.
        /// </summary>
        public override Fixed getTurnSpeed()
        {
            return base.getTurnSpeed()*2;
        }

        /// <summary>
        /// Scales range by 1.5 in Fixed arithmetic; a base range of 400 gives 600.
        /// </summary>
        public override Fixed getRange()
        {
            return base.getRange()*(Fixed)1.5;
        }

        /// <summary>
        /// Multiplies the inherited cooldown by 0.666 after converting that double to Fixed, so the
        /// wait is roughly two thirds. For example, a base cooldown of 3 gives about 1.998, subject
        /// to Fixed rounding.
        /// </summary>
        public override Fixed getCooldownTime()
        {
            return base.getCooldownTime()* (Fixed)0.666;
        }

        /// <summary>
        /// Doubles line of sight; a base of 1000 gives 2000.
        /// </summary>
        public override Fixed getLineOfSight()
        {
            return base.getLineOfSight() * 2;
        }

        /// <summary>
        /// Returns the shared static template, not a new missile per call.
        /// </summary>
        public override UnitBase getWeapon()
        {
            return weap;
        }

        public override string getName()
        {
            return "Gyorshajó";
        }

        /// <summary>
        /// Cost pair {240, 0}, shared by all fast ships; the second entry is zero, unlike the
        /// buildings.
        /// </summary>
        static Fixed[] cst = { 240, 0 };
        public override Fixed[] getCost()
        {
            return cst;
        }

        static OpenALAdvBuffer oalbuf = null;

        /// <summary>
        /// Each derived unit class here keeps its own static buffer and texture fields, so assets
        /// are cached per class.
        /// </summary>
        public override object getSound()
        {
            if (oalbuf == null)
                oalbuf = new OpenALAdvBuffer(Properties.Resources.snd_u2fastship);
            return oalbuf;
        }

        static Texture tex = null;
        public override object getTexture()
        {
            if (tex == null)
                tex = new Texture(Properties.Resources.tex_u2fastship);
            return tex;
        }
    }

    /// <summary>
    /// Common base for the homing projectile. It is an attacking unit that destroys itself, and
    /// isInternalBuilt is true.
    /// </summary>
    class U2MissileBase:Unit
    {
        public U2MissileBase(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s) :
            base(v, a, fb, o, s)
        {
        }
        public U2MissileBase(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s, int id) : base(v, a, fb, o, s, id)
        {
        }
        /// <summary>
        /// Zero cost, shared by the class and every subclass that does not override getCost.
        /// </summary>
        static Fixed[] cst = { 0, 0 };
        /// <summary>
        /// Damage 50 and 5 hit points. U2HomingMissile inherits both unchanged.
        /// </summary>
        public override Fixed getDamage()
        {
            return 50;
        }

        public override Fixed getSize()
        {
            return 15;
        }

        public override Fixed getMaxHitPoints()
        {
            return 5;
        }

        /// <summary>
        /// Base acceleration of 100, while getTurnSpeed stays 0; U2HomingMissile raises both.
        /// </summary>
        public override Fixed getAcceleration()
        {
            return 100;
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

        /// <summary>
        /// Returns true, like U2MegaMissile; the buildings and U2FastShip do not report true.
        /// </summary>
        public override bool isInternalBuilt()
        {
            return true;
        }

        /// <summary>
        /// Self-destructive: this answer, together with canAttack, sets the projectile apart from
        /// the buildings.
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

        /// <summary>
        /// Unlike the buildings, this creates a new empty Warehouse on each call, so no two
        /// missiles share one.
        /// </summary>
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

        /// <summary>
        /// Empty name; U2HomingMissile overrides it with its own string.
        /// </summary>
        public override string getName()
        {
            return "";
        }

        /// <summary>
        /// Null sound and null texture here. Only a subclass that overrides getSound and getTexture
        /// supplies assets.
        /// </summary>
        public override object getSound()
        {
            return null;
        }

        /// <summary>
        /// Null, not an empty list, since projectiles offer nothing to train.
        /// </summary>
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
            return 0;

        }

        /// <summary>
        /// The only class in this file that reports DamageType.homing; every other unit reports
        /// standard.
        /// </summary>
        public override UnitBase.DamageType getDamageType()
        {
            return DamageType.homing;
        }

        public override bool doesAimNeeded()
        {
            return false;
        }

        /// <summary>
        /// Lifetime of 1, compared with 15 for U2MegaMissile.
        /// </summary>
        public override Fixed getLifetime()
        {
            return 1;
        }

        public override Fixed getProjectileSpeed()
        {
            return 0;
        }

        public override bool isAutoAttackable()
        {
            return true;
        }

        public override Fixed getLineOfSight()
        {
            return 0;
        }

        public override object getTexture()
        {
            return null;
        }

        /// <summary>
        /// Training time 1, the same as U2MegaMissile; both are units with isInternalBuilt true.
        /// </summary>
        public override Fixed getTrainingTime()
        {
            return 1;
        }
    }

    /// <summary>
    /// Homing missile.
    /// </summary>
    class U2HomingMissile: U2MissileBase
    {
        /// <summary>
        /// Adds only turning, stronger acceleration, assets and a death sound to U2MissileBase.
        /// Damage, size, hit points and homing damage type come from the base.
        /// </summary>
        public U2HomingMissile(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s) :
            base( v,  a,  fb,  o, s)
        {
        }
        public U2HomingMissile(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s,int id) : base(v, a, fb, o, s, id)
        {
        }

        /// <summary>
        /// Turn speed 3, where the base has 0.
        /// </summary>
        public override Fixed getTurnSpeed()
        {
            return 3;
        }

        /// <summary>
        /// Acceleration 1000, ten times the base class's 100.
        /// </summary>
        public override Fixed getAcceleration()
        {
            return 1000;
        }

        /// <summary>
        /// Separate static cache from other classes, filled on first getTexture call.
        /// </summary>
        static Texture tex;

        public override object getTexture()
        {            
            if (tex == null)
                tex = new Texture(Properties.Resources.tex_u2homingmissile);
            return tex;
        }

        static OpenALAdvBuffer oalbuf;
        public override object getSound()
        {
            if (oalbuf == null)
                oalbuf = new OpenALAdvBuffer(Properties.Resources.snd_u2homingmissile);
            return oalbuf;
        }

        static OpenALAdvBuffer expbuf;
        /// <summary>
        /// Plays the hit sound before handing over to the base death handling. The buffer is
        /// decoded on the first death only and reused for later ones.
        /// </summary>
        public override void onDeath()
        {
            if (expbuf == null)
                expbuf = new OpenALAdvBuffer(Properties.Resources.snd_u2homingmissilehit);
            // The last argument is a random factor in [0.8, 1.2), from NextDouble() * 0.4 + 0.8.
            // Repeated impacts therefore get a slightly different value each time.
            SFXSystem.SoundEffect(expbuf, position, (float)(StaticRandom.rnd.NextDouble()*0.4 + 0.8));
            // base.onDeath() still runs after the sound, so the inherited death handling is kept.
            base.onDeath();
        }
        public override string getName()
        {
            return "Követős rakéta";
        }
    }

    /// <summary>
    /// Research entry whose upgrade adds a U2FastShip template, filed under the U2Hangar type. Both
    /// U2Hangar and U2Skylab list an instance of it in their trains.
    /// </summary>
    class U2ReseachFastShip : Research
    {
        /// <summary>
        /// Training time 200, shared with the plasma, optical, fusion and bomb research items.
        /// </summary>
        public override Fixed getTrainingTime()
        {
            return 200;
        }

        public override string getName()
        {
            return "Gyorshajó kifeljl.";
        }
        /// <summary>
        /// One Upgrade object for the whole class; the static constructor fills it before any
        /// instance uses it.
        /// </summary>
        static Upgrade ug = new Upgrade();
        /// <summary>
        /// Upgrade table shared by every instance and every clone; getUpgrades returns this same
        /// dictionary.
        /// </summary>
        static Dictionary<Type, Upgrade> upgrades = new Dictionary<Type, Upgrade>();
        static Unit u = new U2Hangar(new VectorFixed(), 0, false, null, null);
        /// <summary>
        /// Cost pair {500, 500}, shared and returned without copying.
        /// </summary>
        static Fixed[] cost = { 500, 500 };

        /// <summary>
        /// Puts a new list holding a U2FastShip template into ug.newStuff and files ug under
        /// typeof(U2Hangar). Assigning with the indexer instead of Add replaces any earlier entry
        /// for that key rather than adding a second one.
        /// </summary>
        static U2ReseachFastShip()
        {
            ug.newStuff = new List<ITrainable>();
            ug.newStuff.Add(new U2FastShip(new VectorFixed(), 0, false, null, null));
            upgrades[typeof(U2Hangar)] = ug;
        }
        public override Fixed[] getCost()
        {
            return cost;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy of the instance. Static fields are not part of the
        /// copy, so clones keep using the same upgrade table and cost array.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        public override Dictionary<Type, Upgrade> getUpgrades()
        {
            return upgrades;
        }
    }

    /// <summary>
    /// Derives from ResearchBase rather than Research, like the optical and fusion armor research.
    /// Instead of new units, its upgrade carries a PlasmaWeaponUpgrader.
    /// </summary>
    class U2PlasmaWeaponResearch:ResearchBase
    {
        public override Fixed getTrainingTime()
        {
            return 200;
        }

        public override string getName()
        {
            return "Plazmafegyver kutatás";
        }
        static Upgrade ug = new Upgrade();
        static Dictionary<Type, Upgrade> upgrades = new Dictionary<Type, Upgrade>();
        static Unit u = new U2Hangar(new VectorFixed(), 0, false, null, null);
        static Fixed[] cost = { 500, 500 };
        /// <summary>
        /// Fills ug.upgraders instead of ug.newStuff, so the Upgrade's newStuff field stays at
        /// whatever Upgrade's constructor leaves it.
        /// </summary>
        static U2PlasmaWeaponResearch()
        {
            ug.upgraders = new List<IUpgrader>();
            ug.upgraders.Add(new PlasmaWeaponUpgrader());
            // Keyed by typeof(U2Hangar), even though U2Skylab is the building that lists this
            // research in its trains.
            upgrades[typeof(U2Hangar)] = ug;
        }
        public override Fixed[] getCost()
        {
            return cost;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
        public override Dictionary<Type, Upgrade> getUpgrades()
        {
            return upgrades;
        }
    }

    /// <summary>
    /// Same pattern as the plasma research, with an OpticalArmorUpgrader in its single Upgrade.
    /// </summary>
    class U2OpticalResearch : ResearchBase
    {
        public override Fixed getTrainingTime()
        {
            return 200;
        }

        public override string getName()
        {
            return "Optikai páncl kutatás";
        }
        static Upgrade ug = new Upgrade();
        static Dictionary<Type, Upgrade> upgrades = new Dictionary<Type, Upgrade>();
        static Unit u = new U2Hangar(new VectorFixed(), 0, false, null, null);
        static Fixed[] cost = { 500, 500 };
        /// <summary>
        /// Runs once per class, before first use, and fills the upgrader list with one
        /// OpticalArmorUpgrader.
        /// </summary>
        static U2OpticalResearch()
        {
            ug.upgraders = new List<IUpgrader>();
            ug.upgraders.Add(new OpticalArmorUpgrader());
            upgrades[typeof(U2Hangar)] = ug;
        }
        public override Fixed[] getCost()
        {
            return cost;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
        public override Dictionary<Type, Upgrade> getUpgrades()
        {
            return upgrades;
        }
    }


    /// <summary>
    /// Same pattern again, with a FusionArmorUpgrader in the Upgrade.
    /// </summary>
    class U2FusionArmorResearch : ResearchBase
    {
        public override Fixed getTrainingTime()
        {
            return 200;
        }

        public override string getName()
        {
            return "Fúziós páncl kutatás";
        }
        static Upgrade ug = new Upgrade();
        static Dictionary<Type, Upgrade> upgrades = new Dictionary<Type, Upgrade>();
        static Unit u = new U2Hangar(new VectorFixed(), 0, false, null, null);
        static Fixed[] cost = { 500, 500 };
        /// <summary>
        /// Builds the one-element upgrader list and files the Upgrade under the hangar type, as the
        /// sibling classes do.
        /// </summary>
        static U2FusionArmorResearch()
        {
            ug.upgraders = new List<IUpgrader>();
            ug.upgraders.Add(new FusionArmorUpgrader());
            upgrades[typeof(U2Hangar)] = ug;
        }
        public override Fixed[] getCost()
        {
            return cost;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
        public override Dictionary<Type, Upgrade> getUpgrades()
        {
            return upgrades;
        }
    }

    /// <summary>
    /// Self-destructing bomb that derives from Unit directly rather than from U2MissileBase, so it
    /// repeats the full set of stat overrides.
    /// </summary>
    class U2MegaMissile: Unit
    {
        public U2MegaMissile(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s) : base(v, a, fb, o, s)
        {
        }
        public U2MegaMissile(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s,int id) : base(v, a, fb, o, s,id)
        {
        }

        /// <summary>
        /// Zero cost, shared by every bomb.
        /// </summary>
        static Fixed[] cst = { 0, 0 };
        public override Fixed getDamage()
        {
            return 500;
        }

        public override Fixed getSize()
        {
            return 50;
        }

        public override Fixed getMaxHitPoints()
        {
            return 10;
        }

        public override Fixed getAcceleration()
        {
            return 150;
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

        /// <summary>
        /// isInternalBuilt is true, as for U2MissileBase.
        /// </summary>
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

        /// <summary>
        /// Turn speed 0 while acceleration is 150; the bomb does not override turning as
        /// U2HomingMissile does.
        /// </summary>
        public override Fixed getTurnSpeed()
        {
            return 0;
        }

        public override string getName()
        {
            return "BX-11 bomba";
        }

        static OpenALAdvBuffer oalbuf = null;
        /// <summary>
        /// This sound comes from the launch resource; the hit sound is played separately from
        /// onDeath.
        /// </summary>
        public override object getSound()
        {
            if (oalbuf == null)
                oalbuf = new OpenALAdvBuffer(Properties.Resources.snd_u2megalaunch);
            return oalbuf;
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
            return 0;
        }

        /// <summary>
        /// Standard damage type, unlike the homing type of U2MissileBase.
        /// </summary>
        public override UnitBase.DamageType getDamageType()
        {
            return DamageType.standard;
        }

        /// <summary>
        /// The only class in this file that returns true here; every other unit returns false.
        /// </summary>
        public override bool doesAimNeeded()
        {
            return true;
        }

        /// <summary>
        /// Lifetime 15, compared with 1 for U2MissileBase.
        /// </summary>
        public override Fixed getLifetime()
        {
            return 15;
        }

        public override Fixed getProjectileSpeed()
        {
            return 0;
        }

        public override bool isAutoAttackable()
        {
            return true;
        }

        public override Fixed getLineOfSight()
        {
            return 0;
        }

        static Texture tex = null;
        public override object getTexture()
        {
            if (tex == null)
                tex = new Texture(Properties.Resources.tex_u2megamissile);
            return tex;
        }

        public override Fixed getTrainingTime()
        {
            return 1;
        }

        static OpenALAdvBuffer expsnd = null;

        /// <summary>
        /// Same sequence as U2HomingMissile.onDeath: load the hit buffer once, play it at the
        /// current position with a random factor in [0.8, 1.2), then run the base death handling.
        /// </summary>
        public override void onDeath()
        {
            if (expsnd == null)
                expsnd = new OpenALAdvBuffer(Properties.Resources.snd_u2megamissilehit);
            SFXSystem.SoundEffect(expsnd, position, (float)(StaticRandom.rnd.NextDouble() * 0.4 + 0.8));
            base.onDeath();
        }
    }

    /// <summary>
    /// Research entry whose upgrade adds a U2MegaMissile template, keyed by the hangar type. It
    /// derives from Research, like the fast-ship research.
    /// </summary>
    class U2MegaMissileResearch : Research
    {
        public override Fixed getTrainingTime()
        {
            return 200;
        }

        public override string getName()
        {
            return "BX-11 Bomba kutatás";
        }
        static Upgrade ug = new Upgrade();
        static Dictionary<Type, Upgrade> upgrades = new Dictionary<Type, Upgrade>();
        static Unit u = new U2Hangar(new VectorFixed(), 0, false, null, null);
        static Fixed[] cost = { 500, 500 };

        /// <summary>
        /// Builds the one-element newStuff list holding the bomb template and stores ug under
        /// typeof(U2Hangar), replacing any earlier value for that key.
        /// </summary>
        static U2MegaMissileResearch()
        {
            ug.newStuff = new List<ITrainable>();
            ug.newStuff.Add(new U2MegaMissile(new VectorFixed(), 0, false, null, null));
            upgrades[typeof(U2Hangar)] = ug;
        }
        public override Fixed[] getCost()
        {
            return cost;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        public override Dictionary<Type, Upgrade> getUpgrades()
        {
            return upgrades;
        }
    }

    /// <summary>
    /// Research with training time 600 whose upgrade carries a TurboRegeneratorUpgrader.
    /// </summary>
    class U2TurboRegeneratorResearch : Research
    {
        public override Fixed getTrainingTime()
        {
            return 600;
        }

        public override string getName()
        {
            return "Terbópajezzel való javítás";
        }
        static Upgrade ug = new Upgrade();
        static Dictionary<Type, Upgrade> upgrades = new Dictionary<Type, Upgrade>();
        static Unit u = new U2Hangar(new VectorFixed(), 0, false, null, null);
        static Fixed[] cost = { 500, 500 };

        /// <summary>
        /// Upgrader-style setup, like the plasma and armor research, but on a Research subclass.
        /// </summary>
        static U2TurboRegeneratorResearch()
        {
            ug.upgraders = new List<IUpgrader>();
            ug.upgraders.Add(new TurboRegeneratorUpgrader());
            upgrades[typeof(U2Hangar)] = ug;
        }
        public override Fixed[] getCost()
        {
            return cost;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        public override Dictionary<Type, Upgrade> getUpgrades()
        {
            return upgrades;
        }
    }

    /// <summary>
    /// Research whose Upgrade carries a MuonGunUpgrader. At {2000, 2000} it costs four times the
    /// 500-per-entry items.
    /// </summary>
    class U2MuonGunResearch : Research
    {
        public override Fixed getTrainingTime()
        {
            return 600;
        }

        public override string getName()
        {
            return "Muongun kutatás";
        }
        static Upgrade ug = new Upgrade();
        static Dictionary<Type, Upgrade> upgrades = new Dictionary<Type, Upgrade>();
        static Unit u = new U2Hangar(new VectorFixed(), 0, false, null, null);
        static Fixed[] cost = { 2000, 2000 };

        /// <summary>
        /// Fills the upgrader list with one MuonGunUpgrader and files it under typeof(U2Hangar).
        /// </summary>
        static U2MuonGunResearch()
        {
            ug.upgraders = new List<IUpgrader>();
            ug.upgraders.Add(new MuonGunUpgrader());
            upgrades[typeof(U2Hangar)] = ug;
        }
        public override Fixed[] getCost()
        {
            return cost;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        public override Dictionary<Type, Upgrade> getUpgrades()
        {
            return upgrades;
        }
    }
    /// <summary>
    /// Research whose upgrade adds a U2Skylab template to newStuff under the hangar type. Its cost
    /// {5000, 6000} is the largest in this file.
    /// </summary>
    class U2SkylabResearch : Research
    {
        public override Fixed getTrainingTime()
        {
            return 600;
        }

        public override string getName()
        {
            return "Skylab";
        }
        static Upgrade ug = new Upgrade();
        static Dictionary<Type, Upgrade> upgrades = new Dictionary<Type, Upgrade>();
        static Unit u = new U2Hangar(new VectorFixed(), 0, false, null, null);
        static Fixed[] cost = { 5000, 6000 };

        /// <summary>
        /// Constructing the U2Skylab template here runs U2Skylab's static setup. That setup creates
        /// its four research instances and files a Skylab template under key 1003.
        /// </summary>
        static U2SkylabResearch()
        {
            ug.newStuff = new List<ITrainable>();
            ug.newStuff.Add(new U2Skylab(new VectorFixed(), 0, false, null, null));
            upgrades[typeof(U2Hangar)] = ug;
        }
        public override Fixed[] getCost()
        {
            return cost;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        public override Dictionary<Type, Upgrade> getUpgrades()
        {
            return upgrades;
        }
    }
   
    /// <summary>
    /// Second stationary building. It matches U2Hangar stat for stat except for its larger size
    /// (180 against 100), its own assets and a longer research list.
    /// </summary>
    class U2Skylab : Unit
    {
        public U2Skylab(VectorFixed v, Fixed a, bool fb, Player p, List<Sprite> s):base(v,a,fb,p,s)
        {

        }
        public U2Skylab(VectorFixed v, Fixed a, bool fb, Player p, List<Sprite> s,int id) : base(v, a, fb, p, s,id)
        {

        }
        /// <summary>
        /// Own static Warehouse and cost fields, separate from U2Hangar's even though the values
        /// match ({500, 600}).
        /// </summary>
        static Warehouse c = new Warehouse();
        static Fixed[] cst = { 500, 600 };
        static OpenALAdvBuffer oalbuf = null;
        /// <summary>
        /// Four research entries shared by every Skylab. Each is a separate instance from the one
        /// in U2Hangar's list, but all of them reuse their class's static upgrade tables.
        /// </summary>
        static List<ITrainable> _trains = new List<ITrainable>
            {
                new U2ReseachFastShip(),
                new U2FusionArmorResearch(),
                new U2PlasmaWeaponResearch(),
                new U2OpticalResearch()
            };
        static Texture tex = null;

        /// <summary>
        /// Runs after the static field initializers, so _trains is ready before the template is
        /// filed under key 1003.
        /// </summary>
        static U2Skylab()
        {
            prototypes.Add(1003, new U2Skylab(new VectorFixed(), 0, false, null, null));
        }
        public override Fixed getDamage()
        {
            return 0;
        }

        /// <summary>
        /// Size 180, the only stat besides assets, name and research list that differs from
        /// U2Hangar.
        /// </summary>
        public override Fixed getSize()
        {
            return 180;
        }

        public override Fixed getMaxHitPoints()
        {
            return 4000;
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
            return false; ;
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
            return 10;
        }

        public override Fixed getOpticalArmor()
        {
            return 10;
        }

        public override Fixed getElectricArmor()
        {
            return 10;
        }

        public override Fixed getNormalArmor()
        {
            return 0;
        }

        /// <summary>
        /// Returns the class's single static Warehouse for every Skylab.
        /// </summary>
        public override Warehouse getStartingContent()
        {
            return c;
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
            return "Skylab kutatóállomás";
        }

        /// <summary>
        /// Lazy load of the building's sound, cached for all Skylabs after the first call.
        /// </summary>
        public override object getSound()
        {
            if (oalbuf == null)
                oalbuf = new OpenALAdvBuffer(Properties.Resources.snd_u2skylab);
            return oalbuf;
        }

        /// <summary>
        /// Returns the shared static list of four research entries.
        /// </summary>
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
            return 0;
        }

        public override UnitBase.DamageType getDamageType()
        {
            return DamageType.standard;
        }

        public override bool doesAimNeeded()
        {
            return false;
        }

        public override Fixed getLifetime()
        {
            return -1;
        }

        public override Fixed getProjectileSpeed()
        {
            return 0;
        }

        public override bool isAutoAttackable()
        {
            return true;
        }

        public override Fixed getLineOfSight()
        {
            return 2000;
        }

        /// <summary>
        /// Texture is created on first request and reused by every Skylab afterwards.
        /// </summary>
        public override object getTexture()
        {
            if (tex == null)
                tex = new Texture(Properties.Resources.tex_u2skylab);
            return tex;
        }

        /// <summary>
        /// Same 1200 training time as U2Hangar.
        /// </summary>
        public override Fixed getTrainingTime()
        {
            return 1200; 
        }
    }

}
