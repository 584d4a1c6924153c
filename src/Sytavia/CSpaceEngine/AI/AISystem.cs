using System;
using System.Collections.Generic;
using Sytavia.CSpaceEngine;

namespace CSpaceEngine
{
    /// <summary>
    /// The tech tree, plans on it, and the computer players.
    /// </summary>
    public static class AISystem
    {
        public static BijectiveDictionary<Type, UnitTreeNode> loadUnitTreeNodes(PlayerBase p)
        {
            throw new NotImplementedException();
        }

        public static BijectiveDictionary<Type, UnitTreeNode> generateUnitTree(PlayerBase p, BijectiveDictionary<Type, UnitTreeNode> nodes = null)
        {
            throw new NotImplementedException();
        }

        public static string visualizeTechTree(List<UnitTreeNode> nodes)
        {
            throw new NotImplementedException();
        }

        public static string planText(PlayerBase p, Type unitType, int count)
        {
            throw new NotImplementedException();
        }

        public static string aiStatusText(PlayerBase p)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// One tick of a computer player.
        /// </summary>
        internal static void control(PlayerBase p, RTSEngine engine)
        {
            throw new NotImplementedException();
        }
    }
}
