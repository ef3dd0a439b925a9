/*
 * Configures a labeling layout by forwarding precision and MIP time-limit settings to a
 * LabelingTreeLayouterCore and running that core in MS. The two intersection flags are kept in
 * fields. Once either flag is set, the translator is installed as H with the flags copied onto it,
 * so the CheckPath getters read the flags back from H. The lazily created Configuration is pushed
 * to the core as its default right before each run.
 */
using System;

namespace l
{
	public class LabelingTreeLayouter : pK
	{
		private LabelingTreeLayouterCore core;
		private double precision;
		private bool checkNodeIntersections;
		private bool checkIntersections;
		private Yz translator;
		private zM configuration;

		public virtual bool DoubleLabelingPrecision
		{
			get
			{
				return core.IsDoubleLabelingPrecision();
			}
			set
			{
				core.SetDoubleLabelingPrecision(value);
			}
		}

		protected virtual zM CreateConfiguration()
		{
			return new zM();
		}

		public virtual zM Configuration
		{
			get
			{
				if (configuration == null)
				{
					configuration = CreateConfiguration();
				}
				return configuration;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				configuration = value;
			}
		}

		public virtual bool CheckPathIntersections
		{
			get
			{
				Yz t = H;
				if (t is dM)
				{
					return ((dM)t).U;
				}
				// When H holds no dM translator, asking about a flag that was set throws instead
				// of returning false.
				if (checkIntersections)
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			set
			{
				checkIntersections = value;
				// Re-runs the node setter with its current value so that the translator setup
				// reflects both flags.
				CheckPathNodeIntersections = checkNodeIntersections;
			}
		}

		public virtual bool CheckPathNodeIntersections
		{
			get
			{
				Yz t = H;
				if (t is dM)
				{
					if (!((dM)t).a)
					{
						return false;
					}
					return ((dM)t).G;
				}
				if (checkNodeIntersections)
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			set
			{
				checkNodeIntersections = value;
				// H changes only when a flag is on; turning both flags off just clears U and
				// leaves H as it was.
				if (checkNodeIntersections || checkIntersections)
				{
					H = translator;
					Yz t = H;
					if (t is dM)
					{
						((dM)t).a = checkNodeIntersections;
						((dM)t).G = checkNodeIntersections;
						((dM)t).U = checkIntersections;
					}
					U = true;
				}
				else
				{
					U = false;
				}
			}
		}

		public virtual double doubleEdgeLabelingPrecision
		{
			get
			{
				return precision;
			}
			set
			{
				// A value of 0.5 or more turns on high and medium precision, 0.2 up to 0.5 turns
				// on medium only, and below 0.2 turns on neither; for example 0.3 gives medium
				// only.
				core.SetHighPrecision(!(value < 0.5));
				core.SetMediumPrecision(!(value < 0.2));
				precision = value;
			}
		}

		public virtual int MipSolvingTimeLimit
		{
			get
			{
				return core.GetMipTimeLimit();
			}
			set
			{
				core.SetMipTimeLimit(value);
			}
		}

		public override Yz J
		{
			set
			{
				base.J = value;
			}
		}

		public override bool MD(uM graph)
		{
			return core.MD(graph);
		}

		public override void MS(uM graph)
		{
			// Both the configuration and J must reach the core before core.MS runs.
			core.SetDefaultConfiguration(Configuration);
			core.J = J;
			core.MS(graph);
		}

		public static readonly object ConfigurationKey = zq.F;

		internal sealed class LabelTranslator : dM
		{
			public override void xn(uM graph)
			{
				base.xn(graph);
				// The extra placement step runs only when flag U is set and o is non-null. It
				// collects the xG results of every edge whose j flag is set.
				if (U && o != null)
				{
					Ft items = new Ft();
					uF cursor = graph.Oi();
					while (cursor.l)
					{
						Fz current = cursor.W;
						if (current.j)
						{
							xu[] array = graph.xG(current);
							int index = 0;
							while (index < array.Length)
							{
								items.Add(array[index]);
								index++;
							}
						}
						cursor.D();
					}
					xq placer = new xq();
					placer.f(graph, new Ft(), items);
				}
			}

			public override bool xV(uM graph)
			{
				return true;
			}

			public LabelTranslator()
			{
			}
		}

	}
}
