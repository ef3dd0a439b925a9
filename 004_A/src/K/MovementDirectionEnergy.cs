/*
 * Adjusts a node's energy by how its h7 vector turns between successive calls. Each node gets a
 * DirectionState kept in a Tr map, which is created on first use. ComputeAdjustment pushes the
 * node's current vector into that state and reads the new and previous cosines. It then picks one
 * of four factors by whether the two cosines share a sign and whether the new cosine is positive.
 * Co adds the adjustment to the node's h6 value, combines the sum with 1 through cjA.V and never
 * returns less than 0; nodes with h9 exactly 1 get 0.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
    /// <summary>
    /// Energy term that is adjusted by the cosine between the current and the previous vector of a node.
    /// </summary>
    internal sealed class MovementDirectionEnergy : cMw
    {
        internal double sameSignPositiveFactor;

        internal double signChangePositiveFactor;

        internal double sameSignNegativeFactor;

        internal double signChangeNegativeFactor;

        private Tr states;

        /// <summary>
        /// Arguments follow the constructor's order: sign change positive 0.009, same sign positive
        /// 0.039, sign change negative 0.01 and same sign negative 0.04.
        /// </summary>
        internal MovementDirectionEnergy() : this(0.009000000000000001, 0.039, 0.01, 0.04)
        {
        }

        internal MovementDirectionEnergy(double signChangePositive, double sameSignPositive, double signChangeNegative, double sameSignNegative)
        {
            states = new Ti();
            signChangeNegativeFactor = signChangeNegative;
            sameSignPositiveFactor = sameSignPositive;
            signChangePositiveFactor = signChangePositive;
            sameSignNegativeFactor = sameSignNegative;
        }

        public double Co(cNl node, cND context)
        {
            if (node.h9() == 1d)
            {
                return 0d;
            }
            // For nodes past the h9 check, ComputeAdjustment changes the stored state, so each
            // call of Co advances that node's history by one vector.
            double adjustment = ComputeAdjustment(node);
            double value = node.h6() + adjustment;
            return System.Math.Max(0d, cjA.V(value, 1d, 129, 175));
        }

        internal double ComputeAdjustment(cNl node)
        {
            MovementDirectionEnergy.DirectionState state = GetState(node);
            state.SetCurrent(node.h7());
            double cosine = state.GetCosine();
            double previousCosine = state.GetPreviousCosine();
            // A product of zero counts as the same sign. With the defaults, previous 0.5 and
            // current 0.8 give 0.039 * 0.8 = 0.0312, and previous 0.5 and current -0.2 give 0.01 *
            // -0.2 = -0.002. A cosine of 0 gives 0.
            if (previousCosine * cosine >= 0d)
            {
                if (cosine > 0d)
                {
                    return sameSignPositiveFactor * cosine;
                }
                return sameSignNegativeFactor * cosine;
            }
            else
            {
                if (cosine > 0d)
                {
                    return signChangePositiveFactor * cosine;
                }
            }
            return signChangeNegativeFactor * cosine;
        }

        internal MovementDirectionEnergy.DirectionState GetState(cNl node)
        {
            MovementDirectionEnergy.DirectionState state = (MovementDirectionEnergy.DirectionState)states.vn(node);
            if (state == null)
            {
                state = new MovementDirectionEnergy.DirectionState();
                states.s(node, state);
            }
            return state;
        }

        internal sealed class DirectionState
        {
            private cNA current;

            private cNA previous;

            private double cosine;

            private double previousCosine;

            public DirectionState()
            {
                current = new cMc();
                previous = new cMc();
            }

            public double GetLastCosine()
            {
                return previousCosine;
            }

            public cNf GetPrevious()
            {
                return previous;
            }

            public cNf GetCurrent()
            {
                return current;
            }

            public void SetCurrent(cNf vector)
            {
                // The old current is copied into previous before current is overwritten; on the
                // first call, previous receives the freshly constructed vector.
                previous.ey(current.ex());
                previous.e0(current.ez());
                previous.e2(current.e1());
                current.ey(vector.ex());
                current.e0(vector.ez());
                current.e2(vector.e1());
                UpdateCosine();
            }

            private void UpdateCosine()
            {
                // The old cosine moves into previousCosine before the new one is computed, even
                // when the new one ends up as 0.
                previousCosine = cosine;
                double currentLength = current.CT();
                double previousLength = previous.CT();
                // When either vector has a CT value of 0, cosine becomes 0 instead of dividing by
                // zero.
                if (currentLength == 0d || previousLength == 0d)
                {
                    cosine = 0d;
                    return;
                }
                // The dot product of the two vectors divided by the product of their CT values.
                cosine = (current.ex() * previous.ex() + current.ez() * previous.ez() + current.e1() * previous.e1()) / (currentLength * previousLength);
            }

            public double GetCosine()
            {
                return cosine;
            }

            public double GetPreviousCosine()
            {
                return previousCosine;
            }
        }
    }
}
