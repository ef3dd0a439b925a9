using System;
using zaldaNia.Algorithms.Util;
using zaldaNia.Base;
using zaldaNia.Collections;
using zaldaNia.Geometry;

namespace zaldaNia.Algorithms.Overdraw
{
	/// <summary>
	/// Base class that records size, step and position changes for nodes and
	/// weights for edges, and applies them to the layout output of a graph.
	/// </summary>
	internal abstract class AYu : AYI
	{

		/// <summary>
		/// The pending nodes. Also guards all recorded changes. </summary>
		private readonly jI nodes;

		/// <summary>
		/// The stage whose graph the recorded changes belong to. </summary>
		protected AAu U;

		/// <summary>
		/// The widths of the nodes. </summary>
		private hF widths;
		/// <summary>
		/// The weights of the edges. </summary>
		private hF edgeWeights;
		/// <summary>
		/// The heights of the nodes. </summary>
		private hF heights;
		/// <summary>
		/// The width steps of the nodes. </summary>
		private hF widthSteps;
		/// <summary>
		/// The maximum x-positions of the nodes. </summary>
		private hF maximumXs;
		/// <summary>
		/// The minimum x-positions of the nodes. </summary>
		private hF minimumXs;
		/// <summary>
		/// The nodes that have been passed. </summary>
		private jI passedNodes;

		/// <summary>
		/// The height steps of the nodes. </summary>
		private hF heightSteps;
		/// <summary>
		/// The x and y coordinates of the nodes, set through bY. </summary>
		private hF moveSteps;
		/// <summary>
		/// The new positions of the nodes. </summary>
		private hF newPositions;

		/// <summary>
		/// Returns the layout of the specified edge in the specified output.
		/// </summary>
		/// <param name="graph"> the output to which the changes are applied. </param>
		/// <param name="edge"> the edge whose layout is asked for. </param>
		public abstract AAF.SAk gO(AAF graph, object edge);

		/// <summary>
		/// Returns the layout of the specified node in the specified output.
		/// </summary>
		/// <param name="graph"> the output to which the changes are applied. </param>
		/// <param name="node"> the node whose layout is asked for. </param>
		public abstract AAF.SAl gi(AAF graph, object node);


		/// <summary>
		/// Adds the specified node to the pending nodes. </summary>
		/// <param name="node"> the node to be added to the pending nodes. </param>
		public virtual void vY(AYM node)
		{
			// Every recorded change in this class is guarded by this same lock, so readers and
			// writers of any map never interleave.
			lock (nodes)
			{
				nodes.Add(node);
			}
		}

		/// <summary>
		/// Processes and removes all pending nodes and then updates the output of
		/// the specified graph. Does nothing if there are no pending nodes. </summary>
		/// <param name="graph"> the processed graph. </param>
		public virtual void vu(AAh graph)
		{
			// Holding the lock makes adding nodes wait until the whole pending set has been
			// drained.
			lock (nodes)
			{
				jM it;
				AYM node;

				if (nodes.O)
				{
					return;
				}

				// The nodes are iterated in the order the collection yields them.
				it = ((jE)nodes).M();
				while (it.P)
				{
					try
					{
						node = (AYM)it.g();
						// The node is removed before it is processed, so a node whose processing
						// throws is not retried on the next call.
						it.R();
						node.gN();
					}
					catch (Exception e)
					{
						// Any failure is rethrown as a plain Exception that wraps the original
						// one.
						throw new Exception(Mh.Gn.r<Exception>(e, 'á', '\u009C'));
					}
				}
			}
			// The output is updated outside the lock, and only when there was at least one pending
			// node.
			graph.s().U();
		}

		/// <summary>
		/// Sets the weight of the specified edge. </summary>
		/// <param name="edge"> the edge whose weight is to be set. </param>
		/// <param name="weight"> the weight of the specified edge. </param>
		public virtual void gf(Az edge, double weight)
		{
			lock (nodes)
			{
				// The null check sits inside the lock, and the same holds for every setter below.
				if (edge == null)
				{
					throw new System.ArgumentNullException("Edge must not be null");
				}
				// A second weight for the same edge replaces the first, so only the last value set
				// before vH is applied.
				edgeWeights.u(edge, weight);
			}
		}

		/// <summary>
		/// Sets the width of the specified node. </summary>
		/// <param name="node"> the node whose width is to be set. </param>
		/// <param name="width"> the width of the specified node. </param>
		public virtual void gS(YG node, double width)
		{
			lock (nodes)
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				widths.u(node, width);
			}
		}

		/// <summary>
		/// Sets the width-step of the specified node. </summary>
		/// <param name="node"> the node whose width-step is to be set. </param>
		/// <param name="step"> the width-step of the specified node. </param>
		public virtual void ga(YG node, double step)
		{
			lock (nodes)
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				this.widthSteps.u(node, step);
			}
		}

		/// <summary>
		/// Sets the minimum for the x-position of the specified node. </summary>
		/// <param name="node"> the node whose minimum for the x-position is to
		/// be set. </param>
		/// <param name="minimumX"> the minimum for the x-position of the specified node. </param>
		public virtual void gk(YG node, double minimumX)
		{
			lock (nodes)
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				minimumXs.u(node, minimumX);
			}
		}

		/// <summary>
		/// Sets the height of the specified node. </summary>
		/// <param name="node"> the node whose height is to be set. </param>
		/// <param name="height"> the height of the specified node. </param>
		public virtual void gp(YG node, double height)
		{
			lock (nodes)
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				heights.u(node, height);
			}
		}

		/// <summary>
		/// Sets the height-step of the specified node. </summary>
		/// <param name="node"> the node whose height-step is to be set. </param>
		/// <param name="step"> the height-step of the specified node. </param>
		public virtual void gv(YG node, double step)
		{
			lock (nodes)
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				this.heightSteps.u(node, step);
			}
		}

		/// <summary>
		/// Sets the maximum for the x-position of the specified node. </summary>
		/// <param name="node"> the node whose maximum for the x-position is to
		/// be set. </param>
		/// <param name="maximumX"> the maximum for the x-position of the specified node. </param>
		public virtual void gq(YG node, double maximumX)
		{
			lock (nodes)
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				maximumXs.u(node, maximumX);
			}
		}

		/// <summary>
		/// Marks the specified node as passed. </summary>
		/// <param name="node"> the node to be passed. </param>
		public virtual void vE(YG node)
		{
			lock (nodes)
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				passedNodes.Add((object)node);
			}
		}

		/// <summary>
		/// Set the new position of the specified node. </summary>
		/// <param name="node"> the node whose position is to be set. </param>
		/// <param name="newPosition"> the new position of the specified node. </param>
		public virtual void gx(YG node, AAo newPosition)
		{
			lock (nodes)
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				newPositions.u(node, newPosition);
			}
		}

		/// <summary>
		/// Sets the x and y coordinates of the specified node; vH hands them to the layout's x
		/// setter g and y setter f. </summary>
		/// <param name="node"> the node whose coordinates are to be set. </param>
		/// <param name="verticalStep"> the x coordinate of the node. </param>
		/// <param name="horizontalStep"> the y coordinate of the node. </param>
		public virtual void bY(YG node, double verticalStep, double horizontalStep)
		{
			lock (nodes)
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				moveSteps.u(node, new jB.FB(verticalStep, horizontalStep));
			}
		}

		/// <summary>
		/// Returns whether there are pending nodes.
		/// </summary>
		/// <returns> whether there is at least one pending node. </returns>
		public virtual bool gT()
		{
			lock (nodes)
			{
				// This counts only the pending nodes, not the recorded changes; use gi() to ask
				// about those.
				bool result = nodes.m > 0;
				return result;
			}
		}

		/// <summary>
		/// Returns whether there are recorded changes that vH would apply. </summary>
		/// <returns> whether there is at least one recorded change. </returns>
		public virtual bool gi()
		{
			lock (nodes)
			{
				// The move steps are tested through their empty flag and the other maps through
				// their count; either way, any non-empty collection counts as a change.
				bool result = ((heightSteps.MO() > 0) || (!moveSteps.a) || (newPositions.MO() > 0) || (widths.MO() > 0) || (heights.MO() > 0) || (widthSteps.MO() > 0) || (minimumXs.MO() > 0) || (maximumXs.MO() > 0) || (passedNodes.m > 0) || (edgeWeights.MO() > 0));
				return result;
			}
		}

		/// <summary>
		/// Applies all recorded changes to the output of the specified graph and
		/// clears them. </summary>
		/// <param name="graph"> the graph whose output is updated. </param>
		public virtual void vH(AAh graph)
		{
			// All changes are applied and cleared under one lock, so a setter called during this
			// call lands in the next batch.
			lock (nodes)
			{
				AAF output = graph.s();

				// The blocks below run in a fixed order, and later calls on the same layout
				// override earlier ones. For example, a move step writes through g and f after a
				// minimum x and before a height.
				if (!widths.a)
				{
					jM cursor = ((jE)widths.Mu()).M();
					while (cursor.P)
					{
						pp entry = (pp)cursor.g();
						AAF.SAl layout = gi(output, (YG)entry.S);
						// Entries whose node has no layout in this output are skipped without
						// notice, but they are still cleared.
						if (layout != null)
						{
							layout.e(jA.D((IConvertible)entry.A));
						}
					}
					// The map is cleared only after all of its entries have been applied. An
					// exception thrown mid-loop leaves the map intact.
					widths.MT();
				}

				if (!widthSteps.a)
				{
					jM cursor = ((jE)widthSteps.Mu()).M();
					while (cursor.P)
					{
						pp entry = (pp)cursor.g();
						AAF.SAl layout = gi(output, (YG)entry.S);
						if (layout != null)
						{
							layout.d(jA.D((IConvertible)entry.A));
						}
					}
					widthSteps.MT();
				}

				if (!minimumXs.a)
				{
					jM cursor = ((jE)minimumXs.Mu()).M();
					while (cursor.P)
					{
						pp entry = (pp)cursor.g();
						AAF.SAl layout = gi(output, (YG)entry.S);
						if (layout != null)
						{
							layout.g(jA.D((IConvertible)entry.A));
						}
					}
					minimumXs.MT();
				}

				if (!moveSteps.a)
				{
					jM cursor = ((jE)moveSteps.Mu()).M();
					while (cursor.P)
					{
						pp entry = (pp)cursor.g();
						AAF.SAl layout = gi(output, (YG)entry.S);
						if (layout != null)
						{
							// Each pair holds the coordinates: J is passed to the x setter g and O
							// to the y setter f.
							jB.FB step = (jB.FB)entry.A;
							layout.g(step.J);
							layout.f(step.O);
						}
					}
					moveSteps.MT();
				}

				if (!heights.a)
				{
					jM cursor = ((jE)heights.Mu()).M();
					while (cursor.P)
					{
						pp entry = (pp)cursor.g();
						AAF.SAl layout = gi(output, (YG)entry.S);
						if (layout != null)
						{
							layout.f(jA.D((IConvertible)entry.A));
						}
					}
					heights.MT();
				}

				if (!heightSteps.a)
				{
					jM cursor = ((jE)heightSteps.Mu()).M();
					while (cursor.P)
					{
						pp entry = (pp)cursor.g();
						AAF.SAl layout = gi(output, (YG)entry.S);
						if (layout != null)
						{
							layout.b(jA.D((IConvertible)entry.A));
						}
					}
					heightSteps.MT();
				}

				if (!maximumXs.a)
				{
					jM cursor = ((jE)maximumXs.Mu()).M();
					while (cursor.P)
					{
						pp entry = (pp)cursor.g();
						AAF.SAl layout = gi(output, (YG)entry.S);
						if (layout != null)
						{
							layout.a(jA.D((IConvertible)entry.A));
						}
					}
					maximumXs.MT();
				}

				if (!newPositions.a)
				{
					jM cursor = ((jE)newPositions.Mu()).M();
					while (cursor.P)
					{
						pp entry = (pp)cursor.g();
						AAF.SAl layout = gi(output, (YG)entry.S);
						if (layout != null)
						{
							layout.c((AAo)entry.A);
						}
					}
					newPositions.MT();
				}

				if (!edgeWeights.a)
				{
					jM cursor = ((jE)edgeWeights.Mu()).M();
					while (cursor.P)
					{
						pp entry = (pp)cursor.g();
						Az edge = (Az)entry.S;
						// Edges go through gO, which can map an edge from another graph onto the
						// stage graph first.
						AAF.SAk edgeLayout = gO(output, edge);
						if (edgeLayout != null)
						{
							edgeLayout.a(jA.D((IConvertible)entry.A));
						}
					}
					edgeWeights.MT();
				}

				if (!passedNodes.O)
				{
					jM cursor = ((jE)passedNodes).M();
					while (cursor.P)
					{
						YG node = (YG)cursor.g();
						AAF.SAl layout = gi(output, node);
						if (layout != null)
						{
							layout.t();
						}
					}
					// A passed node is applied once per vH call. Marking it twice before that call
					// adds it twice to the collection.
					passedNodes.Clear();
				}
			}
		}

		/// <summary>
		/// Every collection is created here, so the lock object in nodes is never null.
		/// </summary>
		public AYu()
		{
			nodes = new jQ();
			widths = new hM();
			edgeWeights = new hM();
			heights = new hM();
			widthSteps = new hM();
			minimumXs = new hM();
			maximumXs = new hM();
			passedNodes = new jQ();
			heightSteps = new hM();
			moveSteps = new hM();
			newPositions = new hM();
		}
	}
}
