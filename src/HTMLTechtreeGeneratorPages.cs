using System;
using CSpaceEngine;

namespace SpaceTactics35
{
    partial class HTMLTechtreeGenerator
    {
        public HTMLTechtreeGenerator(BijectiveDictionary<Type, UnitTreeNode> nodes)
        {
            throw new NotImplementedException();
        }

        void createTechTreePages()
        {
            throw new NotImplementedException();
        }
    }
}
