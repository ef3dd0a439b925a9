/*
 * Wires a fixed set of stage objects into the OJE base and keeps them in step with two settings:
 * AG, an integer, and EBE, a double. Each setter stores its value and then pushes it into AV, SX
 * and CX, but only into those whose current type matches.
 */
using System;

namespace A
{

    public class BUE : OJE
    {
        internal double S;
        internal int P;
        internal int L;
        internal int T;

        /// <summary>
        /// The stages are assigned before EBE and AG because both setters only reach objects
        /// already held in AV, SX and CX. Setting AG first would leave the strategy and placer
        /// unconfigured.
        /// </summary>
        public BUE() : base()
        {
            OJE.UJE edgeStage = new OJE.UJE();
            EX = edgeStage;
            LUE strategy = new LUE();
            strategy.CBE = true;
            strategy.AQ = CUE.R;
            AV = strategy;
            OJE.YJE placer = new OJE.YJE();
            this.SX = placer;
            this.CX = new OJE.DJE();
            EBE = 1d;
            AG = 20;
        }

        public virtual int AG
        {
            get { return P; }
            set
            {
                P = value;
                if (AV is LUE)
                {
                    LUE strategy = (LUE)AV;
                    strategy.OF = value;
                }
                if (this.SX is OJE.YJE)
                {
                    OJE.YJE placer = (OJE.YJE)this.SX;
                    // With the constructor's value of 20, the placer gets IG 40 and AG 20.
                    placer.L.IG = 2 * value;
                    placer.L.AG = value;
                }
                if (this.CX is OJE.JJE)
                {
                    OJE.JJE stage = (OJE.JJE)this.CX;
                    stage.H.OF = new GG(0d, 0d, value);
                }
                if (this.CX is OJE.HJE)
                {
                    OJE.HJE stage = (OJE.HJE)this.CX;
                    // This is half the value, capped at 20: 20 gives 10 and 50 gives 20.
                    stage.U.ISE = Math.Min(20, value / 2);
                }
                if (this.CX is OJE.DJE)
                {
                    ((OJE.DJE)this.CX).D = 0.125;
                }
            }
        }

        public virtual double EBE
        {
            get { return S; }
            set
            {
                S = value;
                if (this.SX is OJE.YJE)
                {
                    OJE.YJE placer = (OJE.YJE)this.SX;
                    placer.L.NG(value, 1d);
                }
                if (this.CX is OJE.DJE)
                {
                    ((OJE.DJE)this.CX).D = 0.125;
                }
            }
        }
    }

}
