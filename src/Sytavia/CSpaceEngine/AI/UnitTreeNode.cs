using System.Collections.Generic;
using Sytavia.CSpaceEngine;

namespace CSpaceEngine
{
    /// <summary>
    /// How a node of the tech tree comes about from its parent.
    /// </summary>
    public enum CreationInfo
    {
        /// <summary>
        /// The parent trains or builds it from its own list.
        /// </summary>
        NEWLY_CREATED,
        /// <summary>
        /// A research adds it to the parent's list.
        /// </summary>
        UPGRADED,
        /// <summary>
        /// Nothing the tree knows makes it; a starting or world unit.
        /// </summary>
        STARTING
    }

    /// <summary>
    /// A unit or research type in the tech tree.
    /// </summary>
    public class UnitTreeNode
    {
        public ITrainable unit;
        public List<UnitTreeNode> childNodes = new List<UnitTreeNode>();
        public CreationInfo wayOfCreation = CreationInfo.STARTING;
        /// <summary>
        /// The researches that must be finished before it can be made.
        /// </summary>
        public List<Research> prerequisitments = new List<Research>();
        /// <summary>
        /// The researches that take it off the lists.
        /// </summary>
        public List<Research> deprecatedBy = new List<Research>();

        public UnitTreeNode(ITrainable unit)
        {
            this.unit = unit;
        }

        protected UnitTreeNode(UnitTreeNode other)
        {
            unit = other.unit;
            childNodes = new List<UnitTreeNode>(other.childNodes);
            wayOfCreation = other.wayOfCreation;
            prerequisitments = new List<Research>(other.prerequisitments);
            deprecatedBy = new List<Research>(other.deprecatedBy);
        }

        public override string ToString()
        {
            return unit.getName();
        }
    }
}
