using System;
using System.Text;
using Sytavia.CSpaceEngine.FixedArithmetic;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// A store of resources, one amount per resource type: 0 minerals, 1 iron.
    /// </summary>
    public class Warehouse
    {
        /// <summary>
        /// Set before any unit is constructed.
        /// </summary>
        public static int resourceTypeCount;

        internal Fixed[] amounts;

        public Warehouse()
        {
            amounts = new Fixed[resourceTypeCount];
        }

        /// <summary>
        /// Copies the amounts, so the array handed in (often a shared cost table) is never changed.
        /// </summary>
        public Warehouse(Fixed[] amounts)
        {
            this.amounts = (Fixed[])amounts.Clone();
        }

        public Fixed getResource(int index)
        {
            return amounts[index];
        }

        public bool hasEnoughResources(Fixed[] cost)
        {
            for (int i = 0; i < cost.Length; i++)
                if (amounts[i] < cost[i])
                    return false;
            return true;
        }

        public bool empty()
        {
            foreach (Fixed f in amounts)
                if (f != Fixed.ZERO)
                    return false;
            return true;
        }

        internal Fixed total()
        {
            Fixed sum = Fixed.ZERO;
            foreach (Fixed f in amounts)
                sum += f;
            return sum;
        }

        /// <summary>
        /// Adds the amount to the warehouse; resources that come from outside any other store, such
        /// as a refund.
        /// </summary>
        public static void transferFromWorld(Warehouse to, Fixed[] amount)
        {
            for (int i = 0; i < amount.Length; i++)
                to.amounts[i] += amount[i];
        }

        /// <summary>
        /// Takes the amount from this warehouse if it holds enough of every type; false leaves it
        /// unchanged.
        /// </summary>
        internal bool pay(Fixed[] cost)
        {
            if (!hasEnoughResources(cost))
                return false;
            for (int i = 0; i < cost.Length; i++)
                amounts[i] -= cost[i];
            return true;
        }

        /// <summary>
        /// Moves everything this warehouse holds into the other one.
        /// </summary>
        internal void transferAllTo(Warehouse to)
        {
            transferFromWorld(to, amounts);
            amounts = new Fixed[amounts.Length];
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < amounts.Length; i++)
            {
                if (i > 0)
                    sb.Append(",");
                sb.Append(amounts[i].ToString());
            }
            return sb.Append("]").ToString();
        }
    }
}
