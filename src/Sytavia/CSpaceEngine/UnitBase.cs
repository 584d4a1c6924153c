/*
 * Runs one simulation unit in fixed-point arithmetic, one tick at a time: the engine calls
 * control, which ages the unit, advances its training queue and then runs the handler for its
 * current order (attack, harvest, build or repair, move, or idle). The handlers share the target,
 * targetUnit, speed and angle fields, and every motion goes through moveTowards, turnTowards,
 * steer and advance. Trained units and fired shots are clones of prototype units that are placed
 * with enterWorld and handed to engine.spawn. The constructor reads each per-type value from the
 * abstract getters once and stores it in a field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// A unit of the simulation. The per-type values come from the getters a unit type overrides;
    /// the per-unit values live in the fields, which upgrades change.
    /// </summary>
    public abstract class UnitBase : ITrainable, ICloneable
    {
        /// <summary>
        /// Orders a unit can be given. In control only Attack, Load, Build, Repair and Move have
        /// their own handler; NONE and every other value take the idle branch.
        /// </summary>
        public enum Action
        {
            NONE,
            Attack,
            Build,
            Repair,
            Load,
            Move,
            TRAINUNIT,
            TOGGLE_REPEAT_QUEUE,
            CANCEL_TRAINING,
            PLACE_BUILDING,
            SET_RALLY_POINT,
            DELETE_UNIT
        }

        /// <summary>
        /// Each type is countered by the armour of the same name; the normal spellings are one value.
        /// </summary>
        public enum DamageType
        {
            NORMAL,
            Normal = NORMAL,
            standard = NORMAL,
            homing = NORMAL,
            /// <summary>
            /// The aliases above all share the value 0, so FUSION is 1, OPTICAL 2 and ELECTRIC 3;
            /// damageFrom sends NORMAL and any unlisted value to normal armour.
            /// </summary>
            FUSION,
            OPTICAL,
            ELECTRIC
        }

        /// <summary>
        /// Id of a unit not yet in the world; the owner gives it a real id when the unit is added.
        /// </summary>
        public const int autoId = -1;

        /// <summary>
        /// Templates of the buildings that can be placed, by the id PLACE_BUILDING carries.
        /// </summary>
        public static Dictionary<int, UnitBase> prototypes = new Dictionary<int, UnitBase>();

        /// <summary>
        /// Set by takeHit, kill, an expired lifetime, a self-destructing hit or a projectile losing
        /// its target; control does nothing while it is set, and enterWorld clears it.
        /// </summary>
        protected bool dead;
        protected PlayerBase owner;
        protected Action action = Action.NONE;
        /// <summary>
        /// The point the current order heads for; attack, harvest and build refresh it every tick
        /// from their unit's position.
        /// </summary>
        protected VectorFixed target;
        protected bool rallyPointSet;
        protected VectorFixed rallyPoint;
        /// <summary>
        /// Used as a radius: contact and reach checks add the two units' sizes to the distance
        /// between their centres.
        /// </summary>
        protected Fixed size;
        protected Fixed angle;
        protected Fixed hitPoints;
        protected Fixed maxHitPoints;
        protected bool beingConstructed;
        protected VectorFixed position;
        protected string unitName;
        protected int uid;
        protected Fixed opticalArmor;
        protected Fixed fusionArmor;
        protected Fixed electricArmor;
        protected Fixed normalArmor;
        /// <summary>
        /// Each unit gets its own Warehouse, so harvesting from it or into it changes this unit
        /// only.
        /// </summary>
        protected Warehouse content;
        protected bool selfDestructive;
        protected Fixed damage;
        /// <summary>
        /// A prototype unit that controlAttack clones for each shot.
        /// </summary>
        protected UnitBase weapon;
        /// <summary>
        /// The item in progress; controlTraining takes it from the head of trainingQueue.
        /// </summary>
        protected ITrainable training;
        protected object userData;

        /// <summary>
        /// Stays null until getCurrentTrains or applyUpgrade fills it.
        /// </summary>
        private List<ITrainable> currentTrains;
        /// <summary>
        /// Items already paid for; cancelTraining refunds them.
        /// </summary>
        private List<ITrainable> trainingQueue = new List<ITrainable>();
        /// <summary>
        /// Ticks spent on the current item, compared against RTSEngine.toTicks of its training
        /// time.
        /// </summary>
        private int trainingTicks;
        private bool repeatQueue;
        /// <summary>
        /// -1 means no group.
        /// </summary>
        private int groupNumber = -1;
        /// <summary>
        /// Speed per second; advance moves the unit speed / TICKS_PER_SECOND along its angle each
        /// tick.
        /// </summary>
        private Fixed speed;
        private UnitBase targetUnit;
        /// <summary>
        /// The target was picked by the unit itself, not ordered: a ship follows it only while it
        /// sees it, a building (not built inside a trainer) does not leave its place for it.
        /// </summary>
        private bool autoTarget;
        /// <summary>
        /// True while a harvester is taking its load to a deposit rather than gathering.
        /// </summary>
        private bool returning;
        private int cooldownTicks;
        /// <summary>
        /// Ticks lived; it drives the lifetime check and the idle enemy scan every fifth tick.
        /// </summary>
        private int age;
        /// <summary>
        /// Reset to three seconds of ticks on every hit and counted down in control.
        /// </summary>
        private int underAttackTicks;
        /// <summary>
        /// A fired weapon: it is never selected and dies when its target is gone.
        /// </summary>
        internal bool projectile;
        /// <summary>
        /// Leaves the world without onDeath, as an emptied meteor does.
        /// </summary>
        internal bool vanished;

        private const int UNDER_ATTACK_SECONDS = 3;

        /// <summary>
        /// The abstract getters are called here, before any derived constructor body runs, so an
        /// override must not depend on fields the derived constructor sets. Target starts at the
        /// position, so a new unit sits still.
        /// </summary>
        protected UnitBase(VectorFixed position, Fixed angle, bool forBuild, PlayerBase owner, object userData, int id)
        {
            this.position = position;
            this.target = position;
            this.angle = angle;
            this.owner = owner;
            this.userData = userData;
            uid = id;
            beingConstructed = forBuild;
            size = getSize();
            maxHitPoints = getMaxHitPoints();
            hitPoints = maxHitPoints;
            opticalArmor = getOpticalArmor();
            fusionArmor = getFusionArmor();
            electricArmor = getElectricArmor();
            normalArmor = getNormalArmor();
            damage = getDamage();
            weapon = getWeapon();
            selfDestructive = isSelfDestructive();
            Warehouse startingContent = getStartingContent();
            // Null starting content gives an empty warehouse.
            content = startingContent == null ? new Warehouse() : new Warehouse(startingContent.amounts);
            unitName = getName();
        }

        public abstract bool isAutoAttackable();
        public abstract Fixed getProjectileSpeed();
        public abstract Fixed getSize();
        public abstract Fixed getMaxHitPoints();
        public abstract Fixed getAcceleration();
        public abstract UnitBase getWeapon();
        public abstract Fixed getCooldownTime();
        public abstract bool isDepositPlace();
        public abstract bool isInternalBuilt();
        public abstract bool isSelfDestructive();
        public abstract bool canHarvest();
        public abstract bool canBuild();
        public abstract bool canAttack();
        public abstract Fixed getFusionArmor();
        public abstract Fixed getOpticalArmor();
        public abstract Fixed getElectricArmor();
        public abstract Fixed getNormalArmor();
        public abstract Warehouse getStartingContent();
        public abstract Fixed[] getCost();
        public abstract bool isHarvestable();
        public abstract Fixed getTurnSpeed();
        public abstract string getName();
        public abstract object getSound();
        /// <summary>
        /// Read only through getCurrentTrains, which keeps its own list so upgrades can add to it.
        /// </summary>
        protected abstract List<ITrainable> getTrains();
        /// <summary>
        /// Used both as the amount harvested per second and as the build-rate multiplier in
        /// controlBuild.
        /// </summary>
        public abstract Fixed getWorkRate();
        public abstract Fixed getCapacity();
        public abstract Fixed getRange();
        /// <summary>
        /// Also serves as a building's construction time in controlBuild.
        /// </summary>
        public abstract Fixed getTrainingTime();
        public abstract Fixed getDamage();
        public abstract DamageType getDamageType();
        public abstract bool doesAimNeeded();
        /// <summary>
        /// Seconds the unit lives; zero or less is forever.
        /// </summary>
        public abstract Fixed getLifetime();
        public abstract Fixed getLineOfSight();
        public abstract object getTexture();

        public abstract void show(bool asSelected);
        public abstract void emitSelectionSound();
        public abstract void emitSelectionSoundAt(Vector3D x);
        public abstract void drawMyStats(PlayerBase.TextDrawFunc td, bool forOwner);
        public abstract void onDeath();

        /// <summary>
        /// A copy with its own content, trains list and queue.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone shares reference fields such as weapon, targetUnit, owner and
            // training; content and both lists are rebuilt, so the copy's queue and cargo change
            // apart from the original's.
            UnitBase u = (UnitBase)MemberwiseClone();
            u.content = new Warehouse(content.amounts);
            if (currentTrains != null)
                u.currentTrains = new List<ITrainable>(currentTrains);
            u.trainingQueue = new List<ITrainable>(trainingQueue);
            return u;
        }

        /// <summary>
        /// A copy owned by newOwner, not yet in the world.
        /// </summary>
        public UnitBase CloneFor(PlayerBase newOwner)
        {
            // With the id set to autoId, the copy is handled as a unit not yet in the world.
            UnitBase u = (UnitBase)Clone();
            u.owner = newOwner;
            u.uid = autoId;
            return u;
        }

        public void setUserDataOn(UnitBase other)
        {
            other.userData = userData;
        }

        public VectorFixed getPosition()
        {
            return position;
        }

        internal void setPosition(VectorFixed p)
        {
            position = p;
        }

        public Fixed getAngle()
        {
            return angle;
        }

        public PlayerBase getOwner()
        {
            return owner;
        }

        public int getId()
        {
            return uid;
        }

        public Fixed getHitPoints()
        {
            return hitPoints;
        }

        public bool isUnderAttack()
        {
            return underAttackTicks > 0;
        }

        /// <summary>
        /// 0 when the unit is in no group.
        /// </summary>
        public int getGroupNumber()
        {
            return groupNumber < 0 ? 0 : groupNumber;
        }

        internal bool isInGroup(int n)
        {
            return groupNumber == n;
        }

        internal void setGroupNumber(int n)
        {
            groupNumber = n;
        }

        public bool underConstruction()
        {
            return beingConstructed;
        }

        /// <summary>
        /// Turns the unit, as a placement ghost is turned, outside the simulation.
        /// </summary>
        public void forcefullyTurn(Fixed delta)
        {
            angle += delta;
        }

        /// <summary>
        /// The key the unit's type is registered under in prototypes, -1 if it is not.
        /// </summary>
        public int getPrototypeId()
        {
            // Compares exact runtime types, so a subclass of a registered type gets -1. If one
            // type is registered under several keys, the dictionary's enumeration order decides
            // which key comes back.
            foreach (KeyValuePair<int, UnitBase> kv in prototypes)
                if (kv.Value.GetType() == GetType())
                    return kv.Key;
            return -1;
        }

        /// <summary>
        /// What the unit can train now: its type's list changed by its upgrades; null if it trains
        /// nothing. The list is read on first use, after the type's static setup is complete.
        /// </summary>
        public ReadOnlyCollection<ITrainable> getCurrentTrains()
        {
            // Once currentTrains is set it is kept, so later changes from applyUpgrade are not
            // overwritten by the type's list.
            if (currentTrains == null && getTrains() != null)
                currentTrains = new List<ITrainable>(getTrains());
            return currentTrains == null ? null : currentTrains.AsReadOnly();
        }

        public ReadOnlyCollection<ITrainable> getTrainingQueue()
        {
            return trainingQueue.AsReadOnly();
        }

        public ITrainable getTrainableBeingTrained()
        {
            return training;
        }

        /// <summary>
        /// The trained item's done fraction, 0..1.
        /// </summary>
        public Fixed getTrainingProgress()
        {
            if (training == null)
                return Fixed.ZERO;
            // If the item's time converts to 40 ticks and 10 have passed, this gives 10 / 40 =
            // 0.25. A zero-tick item counts as already done.
            int total = RTSEngine.toTicks(training.getTrainingTime());
            if (total <= 0)
                return Fixed.ONE;
            return (Fixed)trainingTicks / total;
        }

        public bool getRepeatQueue()
        {
            return repeatQueue;
        }

        internal bool isDead()
        {
            return dead;
        }

        internal Warehouse getContent()
        {
            return content;
        }

        internal Action getAction()
        {
            return action;
        }

        internal UnitBase getTargetUnit()
        {
            return targetUnit;
        }

        internal bool attacks()
        {
            // A unit that can attack still needs a weapon to fire or must damage by ramming.
            return canAttack() && (weapon != null || selfDestructive);
        }

        internal bool depositPlace()
        {
            return isDepositPlace() && !beingConstructed;
        }

        /// <summary>
        /// Puts the armour and damage bonuses, weapon and new trainables of the upgrade on this
        /// unit and runs its upgraders.
        /// </summary>
        public void applyUpgrade(Upgrade up)
        {
            // Only optical and fusion armour and damage take bonuses here; normal and electric
            // armour stay as they are unless an upgrader changes them.
            opticalArmor += up.opticalArmorBonus;
            fusionArmor += up.fusionArmorBonus;
            damage += up.damageBonus;
            if (up.weaponReplace != null)
                weapon = up.weaponReplace;
            if (up.newStuff != null)
            {
                // Loads the type's list first, so the new items are added to it rather than
                // replacing it.
                getCurrentTrains();
                if (currentTrains == null)
                    currentTrains = new List<ITrainable>();
                // An item is skipped when the list already holds one of the same runtime type, so
                // applying an upgrade twice adds nothing new.
                foreach (ITrainable t in up.newStuff)
                    if (!currentTrains.Exists(delegate(ITrainable c) { return c.GetType() == t.GetType(); }))
                        currentTrains.Add(t);
            }
            if (up.upgraders != null)
                foreach (IUpgrader u in up.upgraders)
                    u.upgrade(this);
        }

        /// <summary>
        /// Adds hit points up to the maximum; a finished construction is no longer under
        /// construction.
        /// </summary>
        public void repair(Fixed amount)
        {
            // With 95 of 100 hit points, repairing 10 gives 105, which is capped to 100 and ends
            // construction; a construction site therefore finishes exactly when it reaches full
            // health.
            hitPoints += amount;
            if (hitPoints >= maxHitPoints)
            {
                hitPoints = maxHitPoints;
                beingConstructed = false;
            }
        }

        /// <summary>
        /// The unit starts its life in the world: a placed building as a bare construction site, a
        /// trained or generated unit finished.
        /// </summary>
        internal void enterWorld(VectorFixed p, Fixed a, object data, bool construction)
        {
            position = p;
            target = p;
            angle = a;
            userData = data;
            beingConstructed = construction;
            // A construction site starts with one hit point and grows through repair until it
            // reaches the maximum.
            hitPoints = construction ? Fixed.ONE : maxHitPoints;
            dead = false;
        }

        internal void setId(int id)
        {
            uid = id;
        }

        /// <summary>
        /// Damage taken is damage × 0.97^armour, with the armour of the damage type.
        /// </summary>
        internal Fixed damageFrom(Fixed amount, DamageType type)
        {
            // Armour is rounded to a whole count of 0.97 factors. With armour 2 the factor is
            // 0.9409, so 50 damage becomes about 47.05. Negative armour divides instead: with -1
            // the factor is about 1.031. Zero armour skips the loop and the full damage is taken.
            Fixed armour;
            switch (type)
            {
                case DamageType.FUSION: armour = fusionArmor; break;
                case DamageType.OPTICAL: armour = opticalArmor; break;
                case DamageType.ELECTRIC: armour = electricArmor; break;
                default: armour = normalArmor; break;
            }
            Fixed factor = Fixed.ONE;
            Fixed step = (Fixed)0.97;
            long n = Fixed.round(armour);
            for (long i = 0; i < System.Math.Abs(n); i++)
                factor = n > 0 ? factor * step : factor / step;
            return amount * factor;
        }

        /// <summary>
        /// Takes the damage; the owner hears of the attack when the unit was not already under
        /// attack.
        /// </summary>
        internal void takeHit(Fixed amount, DamageType type)
        {
            // Because each hit resets underAttackTicks, the owner is notified again only after
            // three seconds without a hit.
            hitPoints -= damageFrom(amount, type);
            if (underAttackTicks <= 0 && owner != null)
                owner.attacked();
            underAttackTicks = RTSEngine.toTicks(UNDER_ATTACK_SECONDS);
            // Zero or fewer hit points marks the unit dead; control then stops running it.
            if (hitPoints <= Fixed.ZERO)
                dead = true;
        }

        internal void kill()
        {
            dead = true;
        }

        /// <summary>
        /// Carries out an order on this unit.
        /// </summary>
        internal void order(Action a, VectorFixed point, UnitBase targetU)
        {
            // autoTarget is cleared here; the idle scan sets it again right after it issues its
            // own attack order.
            action = a;
            target = targetU != null ? targetU.position : point;
            targetUnit = targetU;
            autoTarget = false;
            // A Load order given to a full harvester starts with the trip to a deposit.
            returning = a == Action.Load && content.total() >= getCapacity();
        }

        internal void setRallyPoint(VectorFixed p)
        {
            rallyPointSet = true;
            rallyPoint = p;
        }

        internal void toggleRepeatQueue()
        {
            repeatQueue = !repeatQueue;
        }

        /// <summary>
        /// Queues the item if the owner can pay for it, and pays.
        /// </summary>
        internal void queueTraining(ITrainable t)
        {
            // When the owner cannot pay, nothing is queued and nothing is signalled.
            if (owner.getResources().pay(t.getCost()))
                trainingQueue.Add(t);
        }

        /// <summary>
        /// Cancels a queued item, or the one in training for -1, and refunds it.
        /// </summary>
        internal void cancelTraining(int index)
        {
            ITrainable t;
            // -1 cancels the item in progress and resets its ticks; any other out-of-range index
            // is ignored and nothing is refunded.
            if (index == -1)
            {
                t = training;
                training = null;
                trainingTicks = 0;
            }
            else if (index >= 0 && index < trainingQueue.Count)
            {
                t = trainingQueue[index];
                trainingQueue.RemoveAt(index);
            }
            else
                return;
            // Cancelling -1 with nothing in training finds t null and refunds nothing.
            if (t != null)
                Warehouse.transferFromWorld(owner.getResources(), t.getCost());
        }

        /// <summary>
        /// One tick of the unit's life.
        /// </summary>
        internal void control(RTSEngine engine)
        {
            // The order of steps matters. Counters and the lifetime check run even during
            // construction, but a unit under construction does not train, move or fight. Training
            // runs before the order handler, and a lost target is dealt with before the handler
            // reads it.
            if (dead)
                return;
            age++;
            if (underAttackTicks > 0)
                underAttackTicks--;
            if (cooldownTicks > 0)
                cooldownTicks--;
            // The lifetime is given in seconds and compared in ticks. Because age is raised before
            // this check, a unit whose lifetime is 11 ticks runs its order on ticks 1 to 10 and
            // dies on tick 11.
            if (getLifetime() > Fixed.ZERO && age >= RTSEngine.toTicks(getLifetime()))
            {
                dead = true;
                return;
            }
            if (beingConstructed)
                return;
            controlTraining(engine);
            // A projectile with a lifetime drops its target and flies straight on until its
            // lifetime ends; one without a lifetime dies. Other units go idle. Harvesters are left
            // out because controlHarvest looks for a new resource by itself.
            if (targetUnit != null && (targetUnit.dead || targetUnit.vanished) && action != Action.Load)
            {
                if (projectile)
                {
                    if (getLifetime() <= Fixed.ZERO)
                        dead = true;
                    targetUnit = null;
                }
                else
                    order(Action.NONE, position, null);
            }
            switch (action)
            {
                case Action.Attack:
                    controlAttack(engine);
                    break;
                case Action.Load:
                    controlHarvest(engine);
                    break;
                case Action.Build:
                case Action.Repair:
                    controlBuild();
                    break;
                case Action.Move:
                    // moveTowards returns true once the unit has stopped at the point; the unit
                    // then goes idle.
                    if (moveTowards(target, Fixed.ZERO))
                        order(Action.NONE, position, null);
                    break;
                default:
                    // An idle unit brakes to a stop where it stands.
                    moveTowards(position, Fixed.ZERO);
                    // Projectiles and weaponless rammers never pick targets on their own. The scan
                    // runs only on every fifth tick of age, and an enemy out of reach is ignored
                    // unless the unit is built inside a trainer.
                    if (attacks() && weapon != null && !projectile && age % 5 == 0)
                    {
                        UnitBase enemy = engine.findEnemyInSight(this);
                        if (enemy != null && (isInternalBuilt() || inReach(enemy)))
                        {
                            order(Action.Attack, enemy.position, enemy);
                            autoTarget = true;
                        }
                    }
                    break;
            }
        }

        private void controlTraining(RTSEngine engine)
        {
            // A new item starts in the same tick as the check; after an item finishes, the next
            // one starts on the following tick.
            if (training == null && trainingQueue.Count > 0)
            {
                training = trainingQueue[0];
                trainingQueue.RemoveAt(0);
                trainingTicks = 0;
            }
            if (training == null)
                return;
            trainingTicks++;
            // An item finishes when its tick count reaches its time in ticks, so a zero-time item
            // finishes on its first tick.
            if (trainingTicks < RTSEngine.toTicks(training.getTrainingTime()))
                return;
            ITrainable done = training;
            training = null;
            trainingTicks = 0;
            Research research = done as Research;
            if (research != null)
                owner.research(research);
            else
            {
                // A trained unit is a fresh copy of the queued prototype, owned by this unit's
                // owner.
                UnitBase u = ((UnitBase)done).CloneFor(owner);
                // The new unit is placed ahead of the trainer along its facing, at the sum of the
                // two sizes, so the two do not overlap.
                VectorFixed offset = new VectorFixed(Fixed.cos(angle), Fixed.sin(angle), Fixed.ZERO) * (size + u.size);
                u.enterWorld(position + offset, angle, userData, false);
                if (rallyPointSet)
                    u.order(Action.Move, rallyPoint, null);
                engine.spawn(u);
            }
            // Repeating re-queues the item through queueTraining, which charges again; if the
            // owner cannot pay, the repeat is dropped.
            if (repeatQueue)
                queueTraining(done);
        }

        private void controlAttack(RTSEngine engine)
        {
            if (targetUnit == null)
            {
                // A projectile with no target keeps speeding up along its current angle.
                if (projectile)
                {
                    speed += getAcceleration() / RTSEngine.TICKS_PER_SECOND;
                    advance();
                }
                else
                    order(Action.NONE, position, null);
                return;
            }
            target = targetUnit.position;
            Fixed distance = (target - position).length();
            // A rammer hits when the distance between centres is at most the sum of the sizes; it
            // deals its damage once and dies in the same tick.
            if (selfDestructive)
            {
                if (distance <= size + targetUnit.size)
                {
                    targetUnit.takeHit(damage, getDamageType());
                    dead = true;
                    return;
                }
                // A projectile homes with steer, while a rammer that is not a projectile moves to
                // the point with moveTowards.
                steer(target, projectile);
                return;
            }
            Fixed reach = reachTo(targetUnit);
            // An automatically picked target is dropped once it leaves the line of sight, and also
            // once it is out of reach unless the unit is built inside a trainer, so such a unit
            // never chases.
            if (autoTarget && (distance > getLineOfSight() + targetUnit.size || (!isInternalBuilt() && distance > reach)))
            {
                order(Action.NONE, position, null);
                return;
            }
            if (distance > reach)
            {
                // The unit stops where its edge is at the reach distance from the target's centre.
                moveTowards(target, reach - size);
                return;
            }
            moveTowards(position, Fixed.ZERO);
            Fixed toTarget = Fixed.atan2(target.y - position.y, target.x - position.x);
            if (doesAimNeeded())
            {
                turnTowards(toTarget);
                // The unit fires only once it faces within 0.1 radian of the target; until then it
                // keeps turning.
                if (Fixed.abs(Fixed.normalizeAngle(toTarget - angle)) > (Fixed)0.1)
                    return;
            }
            if (cooldownTicks > 0)
                return;
            // A shot resets the cooldown; the counter goes down by one each tick in control.
            cooldownTicks = RTSEngine.toTicks(getCooldownTime());
            UnitBase shot = weapon.CloneFor(owner);
            // A unit that needs no aim fires straight along the line to the target, whatever way
            // it faces.
            Fixed shotAngle = doesAimNeeded() ? angle : toTarget;
            // The shot starts at the shooter's edge and has its own starting speed, and it carries
            // the same target, so its homing and contact are handled by controlAttack in the shot
            // itself.
            VectorFixed offset = new VectorFixed(Fixed.cos(shotAngle), Fixed.sin(shotAngle), Fixed.ZERO) * size;
            shot.enterWorld(position + offset, shotAngle, userData, false);
            shot.projectile = true;
            shot.speed = getProjectileSpeed();
            shot.order(Action.Attack, target, targetUnit);
            engine.spawn(shot);
            shot.emitSelectionSound();
        }

        private bool inReach(UnitBase other)
        {
            return (other.position - position).length() <= reachTo(other);
        }

        /// <summary>
        /// The centre distance it fires at the other from: its range, but no further than its shot
        /// flies in its lifetime.
        /// </summary>
        private Fixed reachTo(UnitBase other)
        {
            // A shot's speed rises by dv = acceleration / TICKS_PER_SECOND before each move, so
            // over n moves it travels (v·n + dv·n(n+1)/2) / TICKS_PER_SECOND. Here n is one less
            // than its lifetime in ticks. If TICKS_PER_SECOND were 10, with 11 lifetime ticks,
            // speed 20 and no acceleration, the flight is 20. The spawn offset and the contact
            // sizes are added to that.
            Fixed reach = getRange() + other.size;
            if (weapon == null || weapon.getLifetime() <= Fixed.ZERO)
                return reach;
            int n = RTSEngine.toTicks(weapon.getLifetime()) - 1;
            Fixed flight = (getProjectileSpeed() * n + weapon.getAcceleration() / RTSEngine.TICKS_PER_SECOND * n * (n + 1) / 2) / RTSEngine.TICKS_PER_SECOND;
            Fixed shotReach = flight + size + weapon.size + other.size;
            return shotReach < reach ? shotReach : reach;
        }

        private void controlHarvest(RTSEngine engine)
        {
            // Gathering: find a non-empty resource if needed, move into contact, then take up to
            // workRate / TICKS_PER_SECOND per tick. The harvester turns for home when it is full
            // or the source is used up.
            if (!returning)
            {
                if (targetUnit == null || targetUnit.dead || targetUnit.vanished || targetUnit.content.empty())
                    targetUnit = engine.findNearest(this, delegate(UnitBase u) { return u.isHarvestable() && !u.content.empty(); });
                if (targetUnit == null)
                {
                    if (content.empty())
                        order(Action.NONE, position, null);
                    else
                        returning = true;
                    return;
                }
                target = targetUnit.position;
                if (!moveTowards(target, size + targetUnit.size))
                    return;
                Fixed room = getCapacity() - content.total();
                Fixed amount = getWorkRate() / RTSEngine.TICKS_PER_SECOND;
                // The per-tick amount is one budget shared across resource kinds in index order.
                // With a budget of 2, room for 5 and a source holding [1, 4], it takes 1 of kind 0
                // and then 1 of kind 1.
                for (int i = 0; i < content.amounts.Length && room > Fixed.ZERO; i++)
                {
                    Fixed take = amount < room ? amount : room;
                    if (take > targetUnit.content.amounts[i])
                        take = targetUnit.content.amounts[i];
                    targetUnit.content.amounts[i] -= take;
                    content.amounts[i] += take;
                    room -= take;
                    amount -= take;
                }
                if (targetUnit.content.empty())
                    targetUnit.vanished = true;
                // A partly filled harvester also goes home when its source is used up, and looks
                // for a new source after unloading.
                if (room <= Fixed.ZERO || targetUnit.vanished)
                    returning = true;
                return;
            }
            // Returning: the nearest finished deposit of the same owner. With none, the harvester
            // waits in place and keeps checking each tick.
            UnitBase deposit = engine.findNearest(this, delegate(UnitBase u) { return u.owner == owner && u.depositPlace(); });
            if (deposit == null)
            {
                moveTowards(position, Fixed.ZERO);
                return;
            }
            target = deposit.position;
            if (!moveTowards(target, size + deposit.size))
                return;
            // The whole load goes to the owner's resources, and then gathering starts again.
            content.transferAllTo(owner.getResources());
            returning = false;
        }

        private void controlBuild()
        {
            target = targetUnit.position;
            // Build ends when construction ends; Repair ends when hit points are full.
            bool done = action == Action.Build ? !targetUnit.beingConstructed : targetUnit.hitPoints >= targetUnit.maxHitPoints;
            if (done)
            {
                order(Action.NONE, position, null);
                return;
            }
            if (!moveTowards(target, size + targetUnit.size))
                return;
            int ticks = RTSEngine.toTicks(targetUnit.getTrainingTime());
            // Each tick adds maxHitPoints × workRate / ticks. With 200 maximum hit points, 100
            // ticks of training time and a work rate of 1, that is 2 per tick, so a site starting
            // at 1 hit point is done in 100 ticks. A zero-tick time finishes the site in one tick.
            targetUnit.repair(ticks <= 0 ? targetUnit.maxHitPoints : targetUnit.maxHitPoints * getWorkRate() / ticks);
        }

        /// <summary>
        /// Turns by at most the turn speed towards the heading.
        /// </summary>
        private void turnTowards(Fixed heading)
        {
            // Normalising the difference makes the unit turn the shorter way. With a step of 0.05
            // and a difference of 0.03, it snaps straight to the heading.
            Fixed diff = Fixed.normalizeAngle(heading - angle);
            Fixed step = getTurnSpeed() / RTSEngine.TICKS_PER_SECOND;
            if (Fixed.abs(diff) <= step)
                angle = heading;
            else
                angle = Fixed.normalizeAngle(angle + (diff > Fixed.ZERO ? step : -step));
        }

        /// <summary>
        /// Flies as a missile does: turning after the point if it can and always speeding up.
        /// </summary>
        private void steer(VectorFixed point, bool keepGoing)
        {
            // Without keepGoing the unit moves to the point and stops there; with it, the unit
            // homes and never brakes.
            if (!keepGoing)
            {
                moveTowards(point, Fixed.ZERO);
                return;
            }
            turnTowards(Fixed.atan2(point.y - position.y, point.x - position.x));
            speed += getAcceleration() / RTSEngine.TICKS_PER_SECOND;
            advance();
        }

        private void advance()
        {
            position += new VectorFixed(Fixed.cos(angle), Fixed.sin(angle), Fixed.ZERO) * (speed / RTSEngine.TICKS_PER_SECOND);
        }

        /// <summary>
        /// Turns towards the point and speeds up by the acceleration while facing it, no faster
        /// than lets it stop stopDistance short of it; true once it has stopped there.
        /// </summary>
        private bool moveTowards(VectorFixed point, Fixed stopDistance)
        {
            // sqrt(2 · acceleration · distance) is the highest speed from which braking at that
            // acceleration still stops within distance. For example, an acceleration of 4 and a
            // distance of 8 give a limit of 8.
            Fixed accel = getAcceleration();
            Fixed dv = accel / RTSEngine.TICKS_PER_SECOND;
            VectorFixed delta = point - position;
            Fixed distance = delta.length() - stopDistance;
            // Once at the stop distance, or when the unit cannot accelerate, it only brakes, and
            // it reports arrival only when its speed is zero.
            if (distance <= Fixed.ZERO || accel <= Fixed.ZERO)
            {
                speed = speed > dv ? speed - dv : Fixed.ZERO;
                if (speed > Fixed.ZERO)
                    advance();
                return speed == Fixed.ZERO;
            }
            Fixed heading = Fixed.atan2(delta.y, delta.x);
            turnTowards(heading);
            Fixed limit = Fixed.sqrt(accel * distance * 2);
            // The unit speeds up only while it faces within 45 degrees of the point; otherwise it
            // brakes while it turns.
            if (Fixed.abs(Fixed.normalizeAngle(heading - angle)) < Fixed.PI / 4)
                speed = speed + dv < limit ? speed + dv : limit;
            else
                speed = speed > dv ? speed - dv : Fixed.ZERO;
            Fixed stepLength = speed / RTSEngine.TICKS_PER_SECOND;
            if (stepLength >= distance)
            {
                // A step that would reach or pass the stop point puts the unit exactly
                // stopDistance short of it on the line back towards its old position, and stops it
                // there.
                position = point - delta * (stopDistance / delta.length());
                speed = Fixed.ZERO;
                return true;
            }
            advance();
            return false;
        }
    }
}
