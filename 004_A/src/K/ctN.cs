using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace k
{

	public partial class ctN : gl
	{

		/// <summary>
		/// Kept within 0 to 5 by the N setter; only 5 can allow the direct path, and only while
		/// optionP is true.
		/// </summary>
		private sbyte policy = 5;

		private System.Collections.IComparer comparer;

		/// <summary>
		/// Default true; the constructor and the H setter keep base.a equal to its negation.
		/// </summary>
		private bool optionH = true;

		private int styleT;

		private int styleH;

		private bool optionP = true;

		/// <summary>
		/// Passed to cjN through its double overload of a; default 20.
		/// </summary>
		private double distanceJ = 20.0;

		/// <summary>
		/// Passed to cjN through its double overload of b; default 40.
		/// </summary>
		private double distanceI = 40.0;

		private bool optionV;

		private bool optionA;

		/// <summary>
		/// Forces the general path only when styleH is 1 and this differs from 0.3; the comparison
		/// is exact.
		/// </summary>
		private double ratioO = 0.3;

		/// <summary>
		/// Forces the general path whenever it differs from 0.5, by exact comparison.
		/// </summary>
		private double ratioW = 0.5;

		private cjK.DCC mode;

		/// <summary>
		/// rV helper that changes node handling while optionA is on; factor 2.0 is passed to cjS.Y.
		/// </summary>
		private sealed class DLy : rV
		{
			private readonly ctN owner;

			/// <summary>
			/// With optionA on, the base result is handed to a cjS built for this node before it is
			/// returned.
			/// </summary>
			protected internal override rV.sV IM(Hg node)
			{
				rV.sV info = base.IM(node);
				if (this.owner.optionA)
				{
					cjS labeler = new cjS(node, this.X);
					labeler.Y(info, 0, this.factor, this.Y());
				}
				return info;
			}

			/// <summary>
			/// With optionA on, base.A is set false for the base call and set to true afterwards.
			/// </summary>
			protected override rV.sV IF(Hg node)
			{
				if (this.owner.optionA)
				{
					base.A = false;
					rV.sV info = base.IF(node);
					base.A = true;
					return info;
				}
				return base.IF(node);
			}

			private double factor = 2.0;

			internal DLy(ctN owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Holds two sbyte values given at construction and adds nothing to ry.
		/// </summary>
		private sealed class DLz : ry
		{

			private readonly sbyte first;

			private readonly sbyte second;

			internal DLz(sbyte first, sbyte second)
			{
				this.first = first;
				this.second = second;
			}
		}

		public ctN()
		{
			this.comparer = new cje();
			this.mode = cjK.DCC.H;
			// The base flag is set here as well, because the field initializer does not go through
			// the H setter.
			base.a = !this.optionH;
			Fy placer = this.e;
			if (placer is Uc)
			{
				((Uc) placer).D = false;
			}
			yH layouter = new yH();
			layouter.I = false;
			base.q = layouter;
		}

		/// <summary>
		/// Tree check delegated to rV.R, using the current H value.
		/// </summary>
		public override bool XG(Xa graph)
		{
			return rV.R(graph, this.H);
		}

		public virtual bool P
		{
			get
			{
				return this.optionP;
			}
			set
			{
				this.optionP = value;
			}
		}


		/// <summary>
		/// Values outside 0 to 5 are rejected with ArgumentException, and the stored policy stays
		/// unchanged.
		/// </summary>
		public virtual cta N
		{
			get
			{
				return (cta)this.policy;
			}
			set
			{
				switch ((int)value)
				{
					case 0:
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
						this.policy = (sbyte) value;
						break;
					default:
					    throw new System.ArgumentException(cXX.h<object, object>("Invalid policy: ", (sbyte)value, '\u035C', 893));
				}
			}
		}

		private sbyte GetOrientation()
		{
			if ((int)this.h == 0)
			{
				return 3;
			}
			return 1;
		}

		public virtual bool H
		{
			get
			{
				return this.optionH;
			}
			set
			{
				// Stores the value and sets the base flag a to its negation in the same step.
				this.optionH = value;
				base.a = !value;
			}
		}


		/// <exception cref="zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException"/>
		public override void XD(Xa graph)
		{
			// Graphs that XG rejects fail before either layout path is chosen.
			if (!this.XG(graph))
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			if (this.RequiresFullLayout(graph))
			{
				this.i(graph);
				return;
			}
			this.LayoutDirectly(graph);
			// Fg.Nw runs only after the direct path; the general path returns before reaching it.
			new Fg().Nw(graph);
		}

		/// <summary>
		/// True means the general path. Example: the defaults (policy 5, optionP true, ratioW 0.5,
		/// ratioO 0.3, optionV and optionA false) give false unless CheckStructure is true, while
		/// policy 4 alone gives true. Any mode other than H gives true.
		/// </summary>
		private bool RequiresFullLayout(Xa graph)
		{
			if (this.mode == (object) cjK.DCC.H)
			{
				if (this.optionV)
				{
					return true;
				}
				if (this.optionA)
				{
					return true;
				}
				if (this.CheckStructure(graph))
				{
					return true;
				}
				if (this.ratioW != 0.5)
				{
					return true;
				}
				if (this.styleH == 1 && this.ratioO != 0.3)
				{
					return true;
				}
				if (this.policy == 3 || this.policy == 1 || this.policy == 2 || this.policy == 0)
				{
					return true;
				}
				if (this.policy == 5 && !this.optionP)
				{
					return true;
				}
				return this.policy == 4;
			}
			return true;
		}

		/// <summary>
		/// True only when H is set, ya.C accepts the graph and ya.Z does not.
		/// </summary>
		private bool CheckStructure(Xa graph)
		{
			if (this.H && ya.C(graph))
			{
				return !ya.Z(graph);
			}
			return false;
		}

		/// <summary>
		/// The a and b overloads tell the comparer, style h, distance I, distance j and style T
		/// apart only by argument type, so swapping two values of the same type would still
		/// compile.
		/// </summary>
		private void LayoutDirectly(Xa graph)
		{
			cjN layouter = new cjN();
			layouter.a(this.u);
			layouter.b((int)this.h);
			layouter.b(this.I);
			layouter.a(this.j);
			layouter.a((int)this.T);
			layouter.XD(graph);
		}

		private bool HasLabels(Hd edge, zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			HV provider = graph.Nc(yd.h);
			if (!this.a)
			{
				return false;
			}
			if (provider != null)
			{
				yV[] labels = (yV[]) provider.F(edge);
				if (labels != null)
				{
					return labels.Length > 0;
				}
			}
			return false;
		}

		public virtual System.Collections.IComparer u
		{
			get
			{
				return this.comparer;
			}
			set
			{
				this.comparer = value;
			}
		}


		public virtual ctl T
		{
			get
			{
				return (ctl)this.styleT;
			}
			set
			{
				this.styleT = (int) value;
			}
		}


		public virtual cty h
		{
			get
			{
				return (cty)this.styleH;
			}
			set
			{
				this.styleH = (int) value;
			}
		}


		public virtual double j
		{
			get
			{
				return this.distanceJ;
			}
			set
			{
				this.distanceJ = value;
			}
		}


		public virtual double I
		{
			get
			{
				return this.distanceI;
			}
			set
			{
				this.distanceI = value;
			}
		}


		/// <summary>
		/// Stores the value, then calls rr; while mode is H, true forces the general path.
		/// </summary>
		public virtual bool v
		{
			get
			{
				return this.optionV;
			}
			set
			{
				this.optionV = value;
				this.rr();
			}
		}


		/// <summary>
		/// Stores the value, then calls rr; while mode is H, true forces the general path and
		/// switches on DLy's extra handling.
		/// </summary>
		public virtual bool a
		{
			get
			{
				return this.optionA;
			}
			set
			{
				this.optionA = value;
				this.rr();
			}
		}


		public virtual double o
		{
			get
			{
				return this.ratioO;
			}
			set
			{
				this.ratioO = value;
			}
		}


		public virtual double w
		{
			get
			{
				return this.ratioW;
			}
			set
			{
				this.ratioW = value;
			}
		}


		/// <summary>
		/// The direct path is possible only while this equals cjK.DCC.H.
		/// </summary>
		public virtual cjK.DCC Q
		{
			get
			{
				return this.mode;
			}
			set
			{
				this.mode = value;
			}
		}
	}

}
