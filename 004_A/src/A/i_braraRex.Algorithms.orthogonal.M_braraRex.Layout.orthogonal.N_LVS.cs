/*
 * Provides two static helpers. One picks from a collection the element whose VS.BS point lies
 * closest to a given point, preferring elements whose VS contains that point. The other copies a
 * TY's HE and UE into a new TY and positions it with ES at the source's BS coordinates.
 */
namespace A
{
    internal class LVS
    {
        public LVS()
        {
        }

        /// <summary>
        /// Walks the collection once. An element whose VS passes TY.TE with P and 0 beats any
        /// closer element that does not, and on equal distances the first one found is kept. An
        /// empty collection yields null.
        /// </summary>
        public static DQE S(MBE S, RY P)
        {
            DQE nearest = null;
            DQE nearestContaining = null;
            double nearestDistance = double.MaxValue;
            double containingDistance = double.MaxValue;
            for (JU i = S.JE(); i.O; i.G())
            {
                DQE sE = (DQE) i.SE;
                double distance = RY.F(P, sE.VS.BS);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = sE;
                }
                if (distance < containingDistance && TY.TE(sE.VS, P, 0))
                {
                    containingDistance = distance;
                    nearestContaining = sE;
                }
            }
            if (nearestContaining != null)
            {
                return nearestContaining;
            }
            return nearest;
        }

        public static TY S(TY S)
        {
            RY bS = S.BS;
            TY tY = new TY(0, 0, S.HE, S.UE);
            tY.ES(bS.S, bS.P);
            return tY;
        }
    }
}
