/*
 * Holds the working state for a force-directed node placement on an Sk graph; the class summary
 * calls the method multi-level. Initialize stores the graph and picks a random source, seeded with
 * 42 when Q is set. It derives the force constants from P and ForceScale, builds a pch through D,
 * and fills the per-level counts through dP. It then allocates the per-node arrays and seeds cda
 * and U with each node's current coordinates. L(int) can later overwrite one node's entry in cda
 * and U with a centroid, and dB drops the graph-sized buffers afterwards.
 */
using System;
using System.Runtime;

using zaldaNia.jalsaTro.Algorithms;

namespace E
{
    /// <summary>
    /// Places nodes with a multi-level force-directed method.
    /// </summary>
    public partial class HPC : rq
    {
        /// <summary> The number of nodes in the graph.</summary>
        private int ccw;

        private double[] F;

        private double[] ccx;

        private double[] ccy;

        private double[] X;

        private double[] S;

        private double[] T;

        private double[] ccz;

        private double[] A;

        private double[] cda;

        private double[] U;

        /// <summary>
        /// Square of cdb. It is recomputed in the constructor and again in Initialize, so a value
        /// assigned through P before a run is picked up.
        /// </summary>
        private double cdc;

        private int cdg;

        private int[] W;

        private SN[] cdh;

        private HPC.pch cdi;

        private int[] cdj;

        private SN[] Y;

        private int[] cdk;

        /// <summary>Graph for which the layout is computed.</summary>
        private Sk cdl;

        private SN[] cdm;

        private double cdn;

        private int[] cdo;

        private HPC.pcB[][] cdp;

        private WI cdq;

        private double N;

        private double cds;

        private int[] cdt;

        private int[] cdu;

        private double[][] cdv;

        private int[] O;

        private double[] cdw, cdx;

        private GX V;

        private int H;

        private bool cdz;

        private bool cea;

        /// <summary>
        /// Default 40, exposed through P. Initialize squares it into cdc and also uses it to derive
        /// N and cds.
        /// </summary>
        private int cdb = 40;

        /// <summary>
        /// Default 15, exposed through u. Initialize sets every entry of F to this value.
        /// </summary>
        private int cdd = 15;

        /// <summary>
        /// Default 3. Initialize replaces it with NI.AG.q(ccw, cde, ...) and then passes it to D,
        /// so each later Initialize starts from the value the previous run stored.
        /// </summary>
        private int cde = 3;

        private int C = 10;

        private int cdf = 25;

        /// <summary>
        /// Exposed as ForceScale. Example with cdb = 40 and cdr = 2: cdc = 1600, N = 1600 * 40 / 4
        /// = 16000, and cds = 1 / (2 * 2 * 40) = 0.00625.
        /// </summary>
        private double cdr = 2d;

        /// <summary>
        /// Default true, exposed through J.
        /// </summary>
        private bool cdy = true;

        public HPC ()
        {
            // Gives cdc a value that matches the default cdb before Initialize runs.
            cdc = cdb * cdb;

            // Receives the three indices of the triple that L(int) chooses.
            O = new int[3];

            // x and y coordinates of the six candidate points read by L(int); all six entries must
            // be filled before each call.
            cdw = new double[6];
            cdx = new double[6];

            // Reusable 6×6 scratch matrix for L(int). Only the entries off the diagonal are
            // written and read.
            cdv = new double[][]{
                          new double[6],
                          new double[6],
                          new double[6],
                          new double[6],
                          new double[6],
                          new double[6]};
        }

        /// <summary>
        /// Any non-null graph is accepted.
        /// </summary>
        public override bool Fy (Sk a)
        {
            return a != null;
        }

        public virtual int M
        {
            get
            {
                return C;
            }

            set
            {
                C = value;
            }

        }

        public virtual int E
        {
            get
            {
                return cdf;
            }

            set
            {
                cdf = value;
            }

        }

        public virtual int P
        {
            get
            {
                return cdb;
            }

            set
            {
                cdb = value;
            }
        }

        public virtual int u
        {
            get
            {
                return cdd;
            }

            set
            {
                cdd = value;
            }
        }

        /// <summary> Clean up computation data structures.</summary>
        private void dB()
        {
            // Only the graph-sized buffers are released. The small scratch arrays O, cdw, cdx and
            // cdv, the settings, and cdl, cdq and cdi keep their values.
            cdm = null;
            V = null;
            cdt = null;
            cdu = null;

            X = null;
            S = null;
            F = null;
            ccx = null;
            ccy = null;
            T = null;
            ccz = null;
            A = null;
            cda = null;
            U = null;

            cdo = null;
            cdp = null;
            Y = null;
            cdk = null;
            W = null;
            cdh = null;
            cdj = null;
        }

        /// <summary>
        /// Places the given node at the center of the closest triple of the six candidate points.
        /// </summary>
        private void L(int a)
        {
            // Fills the symmetric matrix with HHM.n applied to the squared distance of every pair
            // of candidate points. The diagonal is never read.
            for (int b = 0; b < 6; b++)
            {
                for (int d = b + 1; d < 6; d++)
                {
                    cdv[b][d] = cdv[d][b] = HHM.n((cdw[b] - cdw[d]) * (cdw[b] - cdw[d]) + (cdx[b] - cdx[d]) * (cdx[b] - cdx[d]), 143, 254);
                }
            }

            // Tries all 20 triples i < k < n. Because the test is a strict <, the first triple in
            // this order wins when two sums are equal.
            double f = double.MaxValue;
            for (int i = 0; i < 6; i++)
            {
                for (int k = i + 1; k < 6; k++)
                {
                    for (int n = k + 1; n < 6; n++)
                    {
                        double o = cdv[i][k] + cdv[i][n] + cdv[k][n];

                        if (o < f)
                        {
                            f = o;
                            O[0] = i;
                            O[1] = k;
                            O[2] = n;
                        }
                    }
                }
            }

            // Writes the centroid of the chosen triple into cda and U. For example, points (0,0),
            // (3,0) and (0,3) give (1,1).
            cda[a] = (cdw[O[0]] + cdw[O[1]] + cdw[O[2]]) / 3d;
            U[a] = (cdx[O[0]] + cdx[O[1]] + cdx[O[2]]) / 3d;
        }

        public virtual bool J
        {
            get
            {
                return cdy;
            }

            set
            {
                cdy = value;
            }

        }

        /// <summary> Sets up the data structures for the given graph.</summary>
        private void Initialize(Sk a)
        {
            // Stored here because dP reads cdl.x.
            cdl = a;
            // With Q set, the fixed seed 42 makes repeated runs on the same input produce the same
            // random sequence.
            if (cdz)
            {
                cdq = new WI(42L);
            }
            else
            {
                cdq = new WI();
            }

            aG.j(a, true);
            ccw = a.T;
            H = 0;

            // Sized with one slot more than the node count.
            V = new GX(ccw + 1);
            cdt = new int[ccw];
            cdu = new int[ccw];
            Y = new SN[3];
            cdk = new int[3];

            // The derived constants are recomputed here because P and ForceScale may change
            // between runs.
            cdc = cdb * cdb;
            N = cdc * cdb / (2d * cdr);
            cds = 1d / (2d * cdr * cdb);

            cde = NI.AG.q(ccw, cde, 959, 'ϑ');
            // The pch returned by D supplies cdg, which is the length dP loops over for W and the
            // second size given for cdp.
            cdi = D(a, cde);
            cdg = cdi.F;

            W = cdi.q;
            cdh = cdi.L;
            cdj = cdi.V;

            F = new double[ccw];
            ccx = new double[ccw];
            ccy = new double[ccw];
            X = new double[ccw];
            S = new double[ccw];
            T = new double[ccw];
            ccz = new double[ccw];
            A = new double[ccw];
            cda = new double[ccw];
            U = new double[ccw];

            // dP needs cdl, cdg, W and cde, all of which are set above.
            this.dP();

            // Jagged array of pcB built by SC.t from ccw and cdg.
            cdp = (HPC.pcB[][])SC.t(typeof(HPC.pcB), ccw, cdg);

            // Reads cdm, which must already hold at least ccw nodes. Each node starts with F = cdd
            // and A = 1, T, ccz, X and S at zero, and cda and U at the node's coordinates as
            // reported by a.w and a.D.
            for (int b = 0; b < ccw; b++)
            {
                F[b] = cdd;
                A[b] = 1d;
                T[b] = 0d;
                ccz[b] = 0d;
                X[b] = 0d;
                S[b] = 0d;
                cda[b] = a.w(cdm[b]);
                U[b] = a.D(cdm[b]);
            }
        }

        /// <summary> Computes the number of interior nodes per level of the tree.</summary>
        private void dP ()
        {
            // sum is twice cdl.x, raised to at least 10000.
            double testValue = 10000d;
            int count = 0;
            double sum = cdl.x * 2;
            if (sum < testValue)
            {
                sum = testValue;
            }

            // count becomes the first level whose W value squared is at most 10000, that is W ≤
            // 100. For W = [500, 120, 80], count = 2. If no level qualifies, count stays 0 and
            // every level takes the second branch.
            for (int i = 0; i < cdg; i++)
            {
                if ((double)W[i] * (double)W[i] - testValue <= 0d)
                {
                    count = i;
                    break;
                }
            }

            cdo = new int[cdg];
            for (int j = 0; j < cdg; j++)
            {
                if (j < count)
                {
                    // For levels before count, the factor y(j, 0, 2, 10000, 1) is 2 at j = 0 and
                    // 1.9999 at j = 1. It is multiplied by sum / W[j].
                    cdo[j] = Hor.pOp.H(cde - 1, NI.AG.q(SC.Eb(y(j, 0, 2, 10000, 1) * sum / W[j]), W[j] - 1, 440, 'ǖ'), 'þ', 147);
                }
                else
                {
                    cdo[j] = Hor.pOp.H(W[j] - 1, cde - 1, 'ų', 286);
                }
            }

            // Level 0's value is doubled but capped at ccw - 1.
            cdo[0] = System.Math.Min(2 * cdo[0], ccw - 1);
        }

        /// <summary>
        /// Interpolates linearly between two values, clamped at both ends.
        /// </summary>
        private static double y(int value, int lower, int lowerResult, int upper, int upperResult)
        {
            // Values at or below lower return lowerResult, and values above upper return
            // upperResult. value == upper falls through to the formula, which also yields
            // upperResult. Example: y(5000, 0, 2, 10000, 1) = 1.5.
            if (value <= lower)
                return lowerResult;

            if (value > upper)
                return upperResult;

            return (double)(upperResult - lowerResult) / (double)(upper - lower) * (value - lower) + lowerResult;
        }

        public virtual bool Q
        {
            get
            {
                return cdz;
            }

            set
            {
                cdz = value;
            }

        }

        public virtual double ForceScale
        {
            get
            {
                return cdr;
            }

            set
            {
                cdr = value;
            }

        }

        public virtual bool b
        {
            get
            {
                return cea;
            }

            set
            {
                cea = value;
            }

        }

        /// <summary> Swaps two elements.</summary>
        private static void L(SN[] a, int c, int d)
        {
            SN f = a[c];
            a[c] = a[d];
            a[d] = f;
        }

        /// <summary> Data structure representing an internal tree node.</summary>
        internal sealed class pcB
        {
            internal SN[] q;
            internal int[] s;

            public pcB ()
            {

            }
        }

        /// <summary>
        /// Result of D. Initialize copies its fields: F into cdg, q into W, L into cdh, and V into
        /// cdj.
        /// </summary>
        internal sealed class pch
        {
            internal int F;
            internal int[] q;
            internal SN[] L;
            internal int[] V;

            public pch ()
            {

            }
        }
    }
}
