/*
 * Records ordering constraints between objects and reports the range of layers a node spans. PAP
 * builds a constraint map at construction and registers it on the graph under DEI.R, and V
 * unregisters it and drops both references. Each Q, S, D, O or L call builds a CAP with a fixed
 * direction code and adds it to the subject's MRI in that map. H maps a subject to null, dropping
 * its list. VAP.R derives a node's minimum and maximum layer index from per-node layer
 * information.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal static class RAP
	{
		public static readonly object R = "y.layout.hierarchic.incremental.SequenceConstraintFactory.SEQUENCE_CONSTRAINTS_MEMENTO_DPKEY";
	}

	internal class IAP : MRI
	{
		internal double R;

		public IAP() : base()
		{
		}
	}

	internal class PAP : SEI
	{
		private Graph graph;
		private III constraintMap;

		public PAP(Graph graph) : base()
		{
			this.graph = graph;
			constraintMap = YTV.D();
			if (graph != null)
			{
				// The map is wrapped by LNV.P before it is stored, while P returns the unwrapped
				// map.
				graph.SV(DEI.R, LNV.P(constraintMap));
			}
		}

		// returns the sequence constraints memento carrier
		public virtual object P
		{
			get
			{
				return constraintMap;
			}
		}

		public virtual void V()
		{
			if (graph != null)
			{
				graph.DV(DEI.R);
				graph = null;
			}
			constraintMap = null;
		}

		public virtual QEI Q(object reference, object subject)
		{
			// Code 1 with a default first value of 1; the overloads below pass first, and second,
			// explicitly.
			CAP cap = new CAP(unchecked((sbyte)1), reference, 1);
			this.R(subject, cap);
			return cap;
		}

		public virtual QEI Q(object reference, object subject, int first)
		{
			CAP cap = new CAP(unchecked((sbyte)1), reference, first);
			this.R(subject, cap);
			return cap;
		}

		public virtual QEI Q(object reference, object subject, int first, int second)
		{
			CAP cap = new CAP(unchecked((sbyte)1), reference, first, second);
			this.R(subject, cap);
			return cap;
		}

		public virtual QEI S(object reference, object subject)
		{
			// Same pattern as Q but with code -1.
			CAP cap = new CAP(unchecked((sbyte)- 1), reference, 1);
			this.R(subject, cap);
			return cap;
		}

		public virtual QEI S(object reference, object subject, int first)
		{
			CAP cap = new CAP(unchecked((sbyte)- 1), reference, first);
			this.R(subject, cap);
			return cap;
		}

		public virtual QEI S(object reference, object subject, int first, int second)
		{
			CAP cap = new CAP(unchecked((sbyte)- 1), reference, first, second);
			this.R(subject, cap);
			return cap;
		}

		public virtual QEI D(object reference, object subject)
		{
			// Code 0 with a fixed value of 0.
			CAP cap = new CAP(unchecked((sbyte)0), reference, 0);
			this.R(subject, cap);
			return cap;
		}

		public virtual QEI O(object subject)
		{
			// O and L take no reference object; they differ only in code, 2 here and -2 in L.
			CAP cap = new CAP(unchecked((sbyte)2), null, 0);
			this.R(subject, cap);
			return cap;
		}

		public virtual QEI L(object subject)
		{
			CAP cap = new CAP(unchecked((sbyte)- 2), null, 0);
			this.R(subject, cap);
			return cap;
		}

		public virtual void H(object subject)
		{
			constraintMap.M(subject, null);
		}

		private void R(object key, CAP constraint)
		{
			// The subject's MRI is created on first use, so further constraints on one subject go
			// to the same list.
			MRI mri = (MRI)constraintMap.Z(key);
			if (mri == null)
			{
				mri = new MRI();
				constraintMap.M(key, mri);
			}
			mri.W(constraint);
		}
	}

	// represents a range within a layering expressed by two layer indices
	internal class VAP
	{
		private readonly int minLayer;
		private readonly int maxLayer;

		internal VAP(int min, int max)
		{
			minLayer = min;
			maxLayer = max;
		}

		public virtual int I()
		{
			return maxLayer;
		}

		public virtual int R()
		{
			return minLayer;
		}

		// calculates the minimum and maximum values for the LayerIndex data provider 
		// which are associated with the nodes in podn.
		public static VAP R(EPI node, HZI graph)
		{
			ZVI layers = ZVI.VI(graph);
			if (layers == null)
			{
				// Without layering information both bounds are 0.
				return new VAP(0, 0);
			}
			GRI provider = graph.YI(ZVI.I);
			XVI info = (XVI)provider.Z(node);
			if (info == null || info.P.K)
			{
				// Full span from the first layer to the last; for example, 5 layers give 0 to 4.
				return new VAP(0, layers.F.Count - 1);
			}
			// Starting at the int extremes lets each entry narrow the bounds; entries at layers 3
			// and 1 give min 1, max 3.
			int min = int.MaxValue;
			int max = int.MinValue;
			BK cursor = info.P.MI();
			while (cursor.L)
			{
				XVI.LVI entry = (XVI.LVI)cursor.H();
				int layerIndex = entry.P.W;
				min = Math.Min(min, layerIndex);
				max = Math.Max(max, layerIndex);
			}
			return new VAP(min, max);
		}
	}
}
