/*
 * Holds an integer pair with component-wise addition and subtraction, equality on both components
 * and a compact text form, marked serializable so Unity can store its public fields.
 */
using System;
using UnityEngine;


namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab
{
    [Serializable]
    public struct InVector2
    {
        public int x;
        public int y;

        /// <summary>
        /// Builds a new (0,0) on each read.
        /// </summary>
        public static InVector2 zero 
        {
            get
            {
                return new InVector2(0, 0);
            }
        }

        public InVector2(int _x, int _y)
        {
            this.x = _x;
            this.y = _y;
        }
        public InVector2(InVector2 _iv2)
        {
            this.x = _iv2.x;
            this.y = _iv2.y;
        }

        /// <summary>
        /// Works component by component: (3,1) + (2,4) gives (5,5), and subtraction likewise turns
        /// (3,1) - (2,4) into (1,-3).
        /// </summary>
        public static InVector2 operator +(InVector2 a, InVector2 b)
        {
            return new InVector2(a.x + b.x, a.y + b.y);
        }
        public static InVector2 operator -(InVector2 a, InVector2 b)
        {
            return new InVector2(a.x - b.x, a.y - b.y);
        }

        public static bool operator ==(InVector2 a, InVector2 b)
        {
            return a.x == b.x && a.y == b.y;
        }
        public static bool operator !=(InVector2 a, InVector2 b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Defers to ValueType's field-by-field comparison, which agrees with == since x and y are
        /// the only fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override string ToString()
        {
            // Produces "(x,y)" with no space, for example "(5,-3)".
            return "(" + this.x + "," + this.y + ")";
        }
    }

}
