/*
 * Holds the settings the labeling front end forwards (precision flags, MIP and secondary limits,
 * solver, default configuration) and answers MD with true for any graph. Per-item configurations
 * come from the graph's provider under LabelingTreeLayouter.ConfigurationKey, with
 * defaultConfiguration as the fallback. InheritConfigurations pushes a parent's configuration down
 * onto its children in order. PrintNodes and PrintFaces write an embedding's nodes, out-edges and
 * faces as text, and RankComparer orders JF items by rank.
 */
using System;
using System.Collections;
using System.IO;

namespace l
{

	internal sealed partial class LabelingTreeLayouterCore : pK
	{
		public bool IsDoubleLabelingPrecision()
		{
			return doubleLabelingPrecision;
		}

		public void SetDoubleLabelingPrecision(bool value)
		{
			doubleLabelingPrecision = value;
		}

		public void SetSolver(FJu value)
		{
			solver = value;
		}

		public zM GetDefaultConfiguration()
		{
			return defaultConfiguration;
		}

		public void SetDefaultConfiguration(zM value)
		{
			defaultConfiguration = value;
		}

		public int GetMipTimeLimit()
		{
			return mipTimeLimit;
		}

		public void SetMipTimeLimit(int value)
		{
			mipTimeLimit = value;
		}

		public int GetSecondaryLimit()
		{
			return secondaryLimit;
		}

		public void SetSecondaryLimit(int value)
		{
			secondaryLimit = value;
		}

		public bool IsMediumPrecision()
		{
			return mediumPrecision;
		}

		public void SetMediumPrecision(bool value)
		{
			mediumPrecision = value;
		}

		public bool IsHighPrecision()
		{
			return highPrecision;
		}

		public void SetHighPrecision(bool value)
		{
			highPrecision = value;
		}

		public override bool MD(uM graph)
		{
			return true;
		}

		private static uh ToList(object[] items)
		{
			uh list = new uh(items.Length);
			for (int i = 0; i < items.Length; i++)
			{
				list.Add(items[i]);
			}
			return list;
		}

		private zM GetConfiguration(Fz item)
		{
			// Returns the item's own zM when the provider yields one. Otherwise, including when no
			// provider is registered, it returns defaultConfiguration, which stays null until
			// SetDefaultConfiguration is called.
			Fs provider = graph.xB(LabelingTreeLayouter.ConfigurationKey);
			if (provider != null)
			{
				if (provider.U(item) != null)
				{
					return (zM)provider.U(item);
				}
			}
			return defaultConfiguration;
		}

		private void InheritConfigurations(Fz parent, uW children, ug configurations)
		{
			zM parentConfiguration = (zM)configurations.U(parent);
			if (parentConfiguration != null)
			{
				int index = 0;
				uF cursor = children.Q();
				while (cursor.l)
				{
					Fz current = cursor.W;
					zM childConfiguration = (zM)configurations.U(current);
					// A child without a configuration gets a copy of the parent's via X(). h is
					// zeroed on every child but the first and Q on every child but the last, so
					// with three children only child 0 keeps h and only child 2 keeps Q, while a
					// single child keeps both.
					if (childConfiguration == null)
					{
						childConfiguration = parentConfiguration.X();
						if (index > 0)
						{
							childConfiguration.h = 0d;
						}
						if (index < children.l - 1)
						{
							childConfiguration.Q = 0d;
						}
						configurations.S(current, childConfiguration);
					}
					else
					{
						// A child that already has a configuration keeps it, but its M is merged
						// with the parent's M through Fxi.K, and its h or Q is merged only when it
						// is the first or last child.
						childConfiguration.M = Fxi.K(childConfiguration.M, parentConfiguration.M, 432, 'Ƽ');
						if (index == 0)
						{
							childConfiguration.h = Fxi.K(childConfiguration.h, parentConfiguration.h, 488, 'Ǥ');
						}
						if (index == children.l - 1)
						{
							childConfiguration.Q = Fxi.K(childConfiguration.Q, parentConfiguration.Q, 409, 'ƕ');
						}
					}
					cursor.D();
					index++;
				}
			}
		}

		protected void PrintNodes(Fuv embedding)
		{
			uY nodes = embedding.k().OF();
			while (nodes.l)
			{
				uA node = nodes.t;
				FeM.X<TextWriter, string>(Fg.D('˫', 679), MY.c<object, object, object>("\nNode [", node, "]: ", 840, '̵'), 'ˣ', 701);
				FeM.X<TextWriter, string>(Fg.D('Χ', 1003), "Outedges: ", '\0', 94);
				uF edges = node.l();
				while (edges.l)
				{
					Console.Out.WriteLine("\t" + edges.W);
					edges.D();
				}
				nodes.D();
			}
		}

		protected void PrintFaces(Fuv embedding)
		{
			FeM.X<TextWriter, string>(Fg.D('ʷ', 763), "\nFaces: \n------", '̆', 856);
			FWl faces = embedding.P();
			while (faces.l)
			{
				Fg.D('Ͷ', 826).WriteLine(faces.hd());
				faces.D();
			}
		}

		private FJu solver;

		private FJF layoutData;

		private uM graph;

		private int mipTimeLimit;

		private int secondaryLimit;

		private bool mediumPrecision;

		private bool highPrecision;

		private zM defaultConfiguration;

		private bool doubleLabelingPrecision;

		internal sealed partial class RankComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				JF first = (JF)x;
				JF second = (JF)y;
				JY firstKey = first.T;
				JY secondKey = second.T;
				// Ranks come from t applied to each item's T key; the lower rank sorts first and
				// equal ranks compare as 0.
				int firstRank = this.t(firstKey);
				int secondRank = this.t(secondKey);
				if (firstRank < secondRank)
				{
					return -1;
				}
				if (firstRank > secondRank)
				{
					return 1;
				}
				return 0;
			}
		}
	}
}
