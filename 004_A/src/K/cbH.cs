/*
 * Wraps a cbx core as a layouter. Its properties forward settings to the core, and CI hands the
 * core the default descriptor and the current stage before delegating the layout to it. The node
 * and edge labeling flags control whether the stored label translator is installed on the base as
 * a Gr and how it is configured. vj prepares an OO inner stage from the u value and the labeling
 * flags before running the base.
 */
using System;
namespace k
{
	public class cbH : Oj
	{
		private cbx core;
		private double qualityRatio;
		private bool nodeLabelingEnabled;
		private bool edgeLabelingEnabled;
		private Pw labelTranslator;
		private cbT defaultDescriptor;
		public virtual bool W
		{
			get
			{
				return this.core.e();
			}
			set
			{
				this.core.c(value);
			}
		}
		protected virtual cbT V()
		{
			return new cbT();
		}
		/// <summary>
		/// Created lazily through the overridable V() and never null afterwards; assigning null
		/// throws ArgumentNullException.
		/// </summary>
		public virtual cbT j
		{
			get
			{
				if (this.defaultDescriptor == null)
				{
					this.defaultDescriptor = this.V();
				}
				return this.defaultDescriptor;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				this.defaultDescriptor = value;
			}
		}
		public virtual bool g
		{
			get
			{
				Pw a = base.Q;
				if (a is Gr)
				{
					return ((Gr)a).r;
				}
				if (!this.edgeLabelingEnabled)
				{
					return false;
				}
				throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
			}
			set
			{
				this.edgeLabelingEnabled = value;
				// Re-running the Q setter pushes the new edge flag into the translator and updates
				// Y.
				this.Q = this.nodeLabelingEnabled;
			}
		}
		public virtual bool Q
		{
			get
			{
				// With a Gr translator this reports H only when e is also set. Without one it
				// returns false if node labeling is off, and otherwise throws
				// InvalidOperationException.
				Pw a = base.Q;
				if (a is Gr)
				{
					if (!((Gr)a).e)
					{
						return false;
					}
					return ((Gr)a).H;
				}
				if (!this.nodeLabelingEnabled)
				{
					return false;
				}
				throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
			}
			set
			{
				this.nodeLabelingEnabled = value;
				if (this.nodeLabelingEnabled || this.edgeLabelingEnabled)
				{
					base.Q = this.labelTranslator;
					Pw a = base.Q;
					if (a is Gr)
					{
						((Gr)a).e = this.nodeLabelingEnabled;
						((Gr)a).H = this.nodeLabelingEnabled;
						((Gr)a).r = this.edgeLabelingEnabled;
					}
					this.Y = true;
				}
				else
				{
					this.Y = false;
				}
			}
		}
		public virtual double A
		{
			get
			{
				return this.qualityRatio;
			}
			set
			{
				// Example: 0.3 gives core.b(false) and core.a(true); 0.5 and above gives true to
				// both, and below 0.2 gives false to both.
				this.core.b((value < 0.5 ? 0 : 1) != 0);
				this.core.a((value < 0.2 ? 0 : 1) != 0);
				this.qualityRatio = value;
			}
		}
		public virtual int u
		{
			get
			{
				return this.core.b();
			}
			set
			{
				this.core.b(value);
			}
		}
		public override Pw c
		{
			set
			{
				base.c = value;
			}
		}
		public override bool CL(Ty a)
		{
			return this.core.CL(a);
		}
		public override void CI(Ty a)
		{
			this.core.a(this.j);
			this.core.c = this.c;
			this.core.CI(a);
		}
		public override void vj(Ty a)
		{
			if (this.c is OO)
			{
				OO innerStage = (OO)this.c;
				innerStage.W = (double)this.u;
				innerStage.g = (double)this.u;
				innerStage.K = (this.g || this.Q);
			}
			base.vj(a);
		}
		/// <summary>
		/// The same key cbD reads per-edge descriptors from.
		/// </summary>
		public static readonly object bjh = cbq.F;
		internal sealed class EdgeLabelPlacingTranslator : Gr
		{
			public override void vj(Ty a)
			{
				base.vj(a);
				// Placement only happens when r is true, after the base translator has run.
				if (!this.r)
				{
					return;
				}
				// Gathers the labels of every edge whose R is set and passes them to fD.j, with an
				// empty Mc as the second argument.
				if (this.Y != null)
				{
					Mc labels = new Mc();
					Mw edges = a.Rl();
					while (edges.o)
					{
						MU edge = edges.j;
						if (edge.R)
						{
							Sf[] edgeLabels = a.nx(edge);
							for (int i = 0; i < edgeLabels.Length; i++)
							{
								labels.Add(edgeLabels[i]);
							}
						}
						edges.s();
					}
					fD placer = new fD();
					placer.j(a, new Mc(), labels);
				}
			}
			public override bool vA(Ty a)
			{
				return true;
			}
		}
	}
}
