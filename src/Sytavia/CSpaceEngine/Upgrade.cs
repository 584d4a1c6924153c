using System;
using System.Collections.Generic;
using Sytavia.CSpaceEngine.FixedArithmetic;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// Something a unit can train: a unit or a research.
    /// </summary>
    public interface ITrainable
    {
        string getName();
        Fixed[] getCost();
        Fixed getTrainingTime();
    }

    /// <summary>
    /// Runs on every unit a finished research upgrades, for effects the Upgrade fields cannot say.
    /// </summary>
    public interface IUpgrader
    {
        void upgrade(UnitBase unit);
    }

    public abstract class Research : ITrainable, ICloneable
    {
        public abstract Fixed getTrainingTime();
        public abstract string getName();
        public abstract Fixed[] getCost();
        public abstract object Clone();

        /// <summary>
        /// The upgrade each unit type of the researching player gets when the research finishes.
        /// </summary>
        public abstract Dictionary<Type, Upgrade> getUpgrades();
    }

    /// <summary>
    /// A research that only adds upgraders; it is a Research like every other.
    /// </summary>
    public abstract class ResearchBase : Research
    {
    }

    /// <summary>
    /// Changes to a unit type. UnitBase.applyUpgrade applies the fields the game's upgrades set;
    /// HTMLTechtreeGenerator shows them all.
    /// </summary>
    public class Upgrade
    {
        public List<ITrainable> newStuff;
        public List<ITrainable> removedStuff;
        public List<IUpgrader> upgraders;

        public Fixed accelerationBonus;
        public Fixed capacityBonus;
        public Fixed cooldownBonus;
        public Fixed damageBonus;
        public Fixed electricArmorBonus;
        public Fixed fusionArmorBonus;
        public Fixed hpBonus;
        public Fixed lifeTimeModification;
        public Fixed lineOfSightBonus;
        public Fixed normalArmorBonus;
        public Fixed opticalArmorBonus;
        public Fixed projectileSpeedBonus;
        public Fixed rangeBonus;
        public Fixed sizeBonus;
        public Fixed trainingTimeBonus;
        public Fixed turnSpeedBonus;
        public Fixed workRateBonus;

        public bool? aimNeededModification;
        public bool? canAttack;
        public bool? canBuild;
        public bool? canHarvest;
        public bool? madeDepositPlace;
        public bool? madeHarvestable;
        public bool? madeInternallyBuilt;
        public bool? madeSelfDestructive;

        public Fixed[] costModification;
        public Warehouse startingContentModification;
        public UnitBase.DamageType? damageTypeModification;
        public string newName;
        public object newSound;
        public object newTexture;
        public UnitBase weaponReplace;
    }

    public class CommandStruct
    {
        public UnitBase.Action actionType;
        public Fixed angle;
        /// <summary>
        /// World time the command is carried out at; addToPending sets it.
        /// </summary>
        public int eventAt;
        public int[] selectedUnitIds;
        public VectorFixed target;
        /// <summary>
        /// The target unit's id; for TRAINUNIT the index into the trainer's list, for
        /// CANCEL_TRAINING the queue index (-1 the item in training), for PLACE_BUILDING the
        /// prototype id.
        /// </summary>
        public int targetUnitId;
        public int relatedPlayerId;

        /// <summary>
        /// The issuing peer's player id and its running count of commands: with eventAt they order
        /// the commands of one tick alike on every peer.
        /// </summary>
        internal int issuerId;
        internal int sequence;
    }
}
