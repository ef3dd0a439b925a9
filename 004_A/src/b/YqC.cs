/*
 * Wraps an inner Yqn stage as a tL layouter. The constructor copies the stage's B, E and i
 * settings, and the public properties forward spacing, primary mode and the two quality switches
 * to that stage. RG hands the stage the default cell parameters from U and the current E, then
 * runs it; RO simply asks the stage. Label handling goes through a private FPU translator, which
 * the V setter installs as the base C translator whenever either label flag is on.
 */
namespace b
{
	public class YqC:tL
	{
		/// <summary>
		/// Assigning C = 1D runs the ratio setter below, so both quality switches on the stage
		/// start out true. The iU is attached to base.S before its H is cleared.
		/// </summary>
		public YqC()
		{
			stage = new Yqn();
		    labelTranslator = new FPU();
			((tL)this).D = false;
			B = stage.B;
			E = stage.E;
            ((tL)this).i = stage.i;
		    C = 1D;
		    iU orientation = new iU();
		    base.S = orientation;
		    orientation.H = false;
		}

        /// <summary>
        /// Forwards to the stage's primary-mode flag, which the stage turns into router mode 1 when
        /// true and 3 when false.
        /// </summary>
        public virtual bool T
        {
            [System.Runtime.CompilerServices.SpecialName]
            get { return stage.e(); }
            [System.Runtime.CompilerServices.SpecialName]
            set { stage.c(value); }
        }

		protected virtual Yqi yF()
		{
			return new Yqi();
		}

        /// <summary>
        /// Created through yF on first read, so RG never passes null to the stage; override yF to
        /// supply other defaults. The setter rejects null with ArgumentNullException.
        /// </summary>
        public virtual Yqi U
        {
            [System.Runtime.CompilerServices.SpecialName]
            get
            {
                if (defaultCellParameters == null)
                {
                    defaultCellParameters = yF();
                }
                return defaultCellParameters;
            }
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                defaultCellParameters = value;
            }
        }

        /// <summary>
        /// Reads q from the installed translator when it is a Vd. Without one, asking for node
        /// labels that were requested throws; otherwise the result is false.
        /// </summary>
        public virtual bool P
        {
            [System.Runtime.CompilerServices.SpecialName]
            get
            {
                LO translator = ((tL)this).C;
                if (translator is Vd)
                {
                    return ((Vd)translator).q;
                }
                if (considerNodeLabels)
                {
                    throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
                }
                return false;
            }
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                // Re-running the V setter with the current edge flag reconfigures the translator,
                // so the new node flag reaches its q.
                considerNodeLabels = value;
                V = considerEdgeLabels;
            }
        }

        /// <summary>
        /// The setter installs labelTranslator when either flag is set, copies the edge flag into h
        /// and s and the node flag into q, and turns H on. With both flags false, only H is
        /// switched off and the translator stays in place. The getter reports edge labels only when
        /// h and s are both set.
        /// </summary>
        public virtual bool V
        {
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                considerEdgeLabels = value;
                if (considerEdgeLabels || considerNodeLabels)
                {
                    ((tL)this).C = labelTranslator;
                    LO translator = ((tL)this).C;
                    if (translator is Vd)
                    {
                        Vd labeling = (Vd)translator;
                        labeling.h = considerEdgeLabels;
                        labeling.s = considerEdgeLabels;
                        labeling.q = considerNodeLabels;
                    }
                    H = true;
                    return;
                }
                H = false;
            }
            [System.Runtime.CompilerServices.SpecialName]
            get
            {
                LO translator = ((tL)this).C;
                if (translator is Vd)
                {
                    Vd labeling = (Vd)translator;
                    if (labeling.h)
                    {
                        return labeling.s;
                    }
                    return false;
                }
                if (considerEdgeLabels)
                {
                    throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
                }
                return false;
            }
        }

        /// <summary>
        /// The ratio picks the stage switches. At 0.5 or more both are on; from 0.2 up to below 0.5
        /// only stage.a gets true; below 0.2 both get false. For example, 0.3 sends false to
        /// stage.b and true to stage.a.
        /// </summary>
        public virtual double C
        {
            [System.Runtime.CompilerServices.SpecialName]
            get
            {
                return qualityTimeRatio;
            }
            [System.Runtime.CompilerServices.SpecialName]
            set 
            {
                stage.b(!(value < 0.5d));
                stage.a(!(value < 0.2d));
                qualityTimeRatio = value;
            }
        }
        public virtual int D
        {
            [System.Runtime.CompilerServices.SpecialName]
            get { return stage.b(); }
            [System.Runtime.CompilerServices.SpecialName]
            set { stage.b(value); }
        }
        public override LO E
        {
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                base.E = value;
            }
        }
        public override bool RO(RW graph)
        {
            return stage.RO(graph);
        }

        /// <summary>
        /// U and E must reach the stage before its RG runs, because the stage falls back on these
        /// default cell parameters for edges that have none of their own.
        /// </summary>
        public override void RG(RW graph)
        {
            stage.a(U);
            stage.E = E;
            stage.RG(graph);
        }
	    private Yqn stage;
	    private double qualityTimeRatio;
	    private bool considerEdgeLabels;
	    private bool considerNodeLabels;
	    private LO labelTranslator;
	    private Yqi defaultCellParameters;
        /// <summary>
        /// Key under which the stage looks up per-edge cell parameters; the stage swaps in its own
        /// provider for the length of a run.
        /// </summary>
        public static readonly object W = Yqb.bkj;

	    /// <summary>
	    /// After the base Vd work, runs a GG labeling pass when h is set, skipping it when x is
	    /// null. Labels are gathered only from edges whose G is set, and GG receives an empty first
	    /// list.
	    /// </summary>
	    internal sealed class FPU : Vd
	    {
	        public override void bL(RW graph)
	        {
	            base.bL(graph);
	            if (h)
	            {
	                if (x == null)
                    {
                        return;
                    }
	                Yf edgeLabels = new Yf();
	                Rq edges = graph.fp();
	                while (edges.h)
	                {
	                    Yh edge = edges.S;
                        if (edge.G)
	                    {
	                        jG[] labels = graph.ya(edge);
	                        for (int index = 0; index < labels.Length; index++)
	                        {
	                            edgeLabels.Add(labels[index]);
	                        }
	                    }
	                    edges.G();
	                }
	                GG labeling = new GG();
	                labeling.S(graph, new Yf(), edgeLabels);
	            }
	        }
	        public override bool bb(RW graph)
	        {
	            return true;
	        }
	    }
	}
}
