/*
 * Builds the generator's own copy of a unit tree, wrapping each node in an ExtendedUnitTreeNode
 * under the same type key, and then makes one page for each wrapped node.
 */
using System;
using CSpaceEngine;

namespace SpaceTactics35
{
    partial class HTMLTechtreeGenerator
    {
        public HTMLTechtreeGenerator(BijectiveDictionary<Type, UnitTreeNode> nodes)
        {
            original = nodes;
            tree = new BijectiveDictionary<Type, UnitTreeNode>();
            foreach (Type t in nodes.Keys)
            {
                UnitTreeNode node;
                // The key comes from the same dictionary's Keys, so the lookup finds its node; the
                // given dictionary stays in original and the wrapped copy in tree.
                nodes.TryGetValue(t, out node);
                tree.Add(t, new ExtendedUnitTreeNode(node));
            }
        }

        /// <summary>
        /// The pages of tree's nodes, which generateUnitTree filled.
        /// </summary>
        void createTechTreePages()
        {
            foreach (UnitTreeNode node in tree.Values)
                createTechTreePage(node);
        }
    }
}
