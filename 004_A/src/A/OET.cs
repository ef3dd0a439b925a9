	/*
	 * Writes agent positions back onto node layout boxes, using a layouter that maps nodes to
	 * agents and a graph that the constructor rejects when null. EET moves each box a bounded step
	 * toward its agent and returns the largest step taken. JET puts each box centre directly on
	 * its agent.
	 */
	using System;
	namespace A
	{
		internal abstract class OET
		{
			protected NET ars;
			protected HHX T;
			protected OET(NET layouter, HHX graph)
			{
				if (graph == null)
					throw new ArgumentException("LayoutGraph must not be null");
				if (layouter == null)
					throw new ArgumentException("Layouter must not be null");
				ars = layouter;
				this.T = graph;
			}
			public class EET:OET
			{
				public EET(NET layouter, HHX graph):base(layouter, graph)
				{
				}
				public virtual double Z(double maxDistance, double factor)
				{
					UL nodes;
					PHX layoutGraph;
					ZZX copiedGraph;
					// For this graph kind, nodes are enumerated from FR, while layouts are read
					// and written through BR.
					if (this.T is IEX)
					{
						copiedGraph = ((IEX) this.T).FR;
						layoutGraph = ((IEX) this.T).BR;
						nodes = copiedGraph.VX();
					}
					else
					{
						nodes = this.T.VX();
						layoutGraph = this.T;
					}
					double maxMove = 0d;
					while (nodes.P)
					{
						object node = nodes.H();
						WPT agent = ars.Z(node);
						if (agent == null)
							continue;
						HEX layout = layoutGraph.DQ(node);
						double centerX = layout.R + layout.F / 2d;
						double centerY = layout.I + layout.D / 2d;
						double targetX = agent.YX();
						double targetY = agent.IX();
						double dx = targetX - centerX;
						double dy = targetY - centerY;
						double distance = System.Math.Sqrt(dx * dx + dy * dy);
						// Nodes within 1.5 units of their target stay in place. The step is
						// distance*factor capped at maxDistance, so distance 10, factor 0.5 and
						// maxDistance 3 give a step of 3.
						if (distance > 1.5)
						{
							double move = System.Math.Min(maxDistance, distance * factor);
							maxMove = System.Math.Max(maxMove, move);
							double x = centerX + move * dx / distance - layout.F / 2d;
							double y = centerY + move * dy / distance - layout.D / 2d;
							layout.P(x, y);
						}
					}
					// Zero means that no node moved.
					return maxMove;
				}
			}
			public class JET:OET
			{
				public JET(NET layouter, HHX graph):base(layouter, graph)
				{
				}
				public virtual void Z()
				{
					UL nodes;
					PHX layoutGraph;
					if (T is IEX)
					{
						ZZX copiedGraph = ((IEX) T).FR;
						layoutGraph = ((IEX) T).BR;
						nodes = copiedGraph.VX();
					}
					else
					{
						nodes = T.VX();
						layoutGraph = T;
					}
					while (nodes.P)
					{
						object node = nodes.H();
						WPT agent = ars.Z(node);
						if (agent == null)
							continue;
						HEX layout = layoutGraph.DQ(node);
						double height = layout.D;
						double width = layout.F;
						layout.P(agent.YX() - width / 2, agent.IX() - height / 2);
					}
				}
			}
		}
	}
