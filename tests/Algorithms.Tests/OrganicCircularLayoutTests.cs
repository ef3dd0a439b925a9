using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Tree;
using LayoutGraphAdapter = zaldaNia.Layout.LayoutGraphAdapter;

namespace Algorithms.Tests
{
	/// <summary>
	/// Issues 8 and 9: the balloon, circular, radial and organic layouts run on an IGraph of the
	/// project's graph class through LayoutGraphAdapter.ApplyLayout, behind the licence check.
	/// </summary>
	[Collection("Licence")]
	public partial class OrganicCircularLayoutTests
	{
		private static void License()
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
		}

		private static double Distance(INode a, INode b)
		{
			PointD ca = a.Layout.GetCenter(), cb = b.Layout.GetCenter();
			return Math.Sqrt((ca.X - cb.X) * (ca.X - cb.X) + (ca.Y - cb.Y) * (ca.Y - cb.Y));
		}

		private static void AssertNoOverlaps(IGraph graph)
		{
			INode[] nodes = graph.Nodes.ToArray();
			for (int i = 0; i < nodes.Length; i++)
			{
				for (int j = i + 1; j < nodes.Length; j++)
				{
					RectD a = nodes[i].Layout.ToRectD(), b = nodes[j].Layout.ToRectD();
					bool overlap = a.X < b.X + b.Width && b.X < a.X + a.Width && a.Y < b.Y + b.Height && b.Y < a.Y + a.Height;
					Assert.False(overlap, "nodes " + i + " and " + j + " overlap");
				}
			}
		}

		[Fact]
		public void BalloonLayoutPutsTheChildrenOfANodeAroundIt()
		{
			License();
			try
			{
				var graph = new DefaultGraph();
				INode root = graph.CreateNode(new RectD(0, 0, 30, 30));
				var children = new List<INode>();
				for (int i = 0; i < 4; i++)
				{
					INode child = graph.CreateNode(new RectD(0, 0, 30, 30));
					graph.CreateEdge(root, child);
					children.Add(child);
					for (int j = 0; j < 2; j++)
					{
						graph.CreateEdge(child, graph.CreateNode(new RectD(0, 0, 30, 30)));
					}
				}
				var data = new BalloonLayoutData();
				data.TreeRoot.Item = root;

				LayoutGraphAdapter.ApplyLayout(graph, new BalloonLayout(), data);

				AssertNoOverlaps(graph);
				// the root's children stand on one circle around it, at four different angles
				double radius = Distance(root, children[0]);
				Assert.True(radius > 30);
				Assert.All(children, c => Assert.Equal(radius, Distance(root, c), 1));
				Assert.Equal(4, children.Select(c => Math.Round(Math.Atan2(c.Layout.GetCenter().Y - root.Layout.GetCenter().Y, c.Layout.GetCenter().X - root.Layout.GetCenter().X), 2)).Distinct().Count());
			}
			finally
			{
				LicenseChecker.Result = null;
			}
		}

		private static INode[] Cycle(DefaultGraph graph, int count, double x)
		{
			INode[] nodes = new INode[count];
			for (int i = 0; i < count; i++)
			{
				nodes[i] = graph.CreateNode(new RectD(x + 7 * i, 3 * i, 30, 30));
				if (i > 0)
				{
					graph.CreateEdge(nodes[i - 1], nodes[i]);
				}
			}
			graph.CreateEdge(nodes[count - 1], nodes[0]);
			return nodes;
		}

		[Fact]
		public void BalloonLayoutRejectsAGraphWithACycle()
		{
			License();
			try
			{
				var graph = new DefaultGraph();
				Cycle(graph, 3, 0);

				Assert.Throws<InvalidGraphStructureException>(() => LayoutGraphAdapter.ApplyLayout(graph, new BalloonLayout(), new BalloonLayoutData()));
			}
			finally
			{
				LicenseChecker.Result = null;
			}
		}
	}
}
