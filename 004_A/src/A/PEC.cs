using System;
using System.Collections;
using A;

namespace A
{
	
	/// <summary>  Creates orthogonal layouts for embedded graphs.
	/// <para>
	/// An internal graph is built from the embedding of the input graph. Every node with a degree
	/// of at most four is represented by a single node. Every node with a higher degree is
	/// represented by a face of the internal graph.
	/// </para>
	/// <para>
	/// <see cref="SE"/> builds the internal graph. <see cref="NE"/> writes the resulting node
	/// positions, node sizes and edge paths back to the input graph. The internal graph can be
	/// accessed through the updater returned by <see cref="CE"/>.
	/// </para>
	/// </summary>
	internal class PEC:MYS
	{
		/// <summary> Constant indicating maximum degree of four.</summary>
		public const short bme = 0;
		/// <summary> Constant indicating general plane graph layout.</summary>
		public const short P = 1;
		
		/// <summary>current graph structure </summary>
		private FZE graph;
        /// <summary>embedding of the current graph structure </summary>
        private EYS embedding;
		/// <summary>internal graph structure </summary>
		private FZE layoutGraph;
		/// <summary>updater of the internal graph structure </summary>
		private AGS graphUpdater;
		/// <summary>internal layout style </summary>
		private short layoutStyle;
		/// <summary>minimal distance between two nodes </summary>
		private int minDistance;
		/// <summary>maps each node to its internal node or face </summary>
		private IEE nodeTargets;
		/// <summary>maps each edge to its internal edge </summary>
		private XBE edgeTargets;
		/// <summary>maps each edge to the internal node at its source </summary>
		private XBE sourceTargets;
		/// <summary>maps each edge to the internal node at its target </summary>
		private XBE targetTargets;
		
		/// <summary> Sets the embedding whose graph is laid out. </summary>
		/// <param name="updater">the embedding of the graph
		/// </param>
        [System.Runtime.CompilerServices.SpecialName()]
		public virtual void  BE(AGS updater)
		{
			graph = (FZE) updater.Q ();
            embedding = updater;
        }
		/// <summary> Sets the internal layout style. </summary>
		/// <param name="style">style for internal processing.
		/// </param>
        [System.Runtime.CompilerServices.SpecialName()]
		public virtual void  S(short style)
		{
			layoutStyle = style;
		}
		/// <summary> Sets the minimal distance between two nodes. </summary>
		/// <param name="dist">minimal distance
		/// </param>
        [System.Runtime.CompilerServices.SpecialName()]
		public virtual void  EE(int dist)
		{
			minDistance = dist;
		}
		/// <summary> Returns the graph updater.</summary>
        [System.Runtime.CompilerServices.SpecialName()]
		public virtual AGS CE()
		{
			return graphUpdater;
		}
		/// <summary> Builds the internal graph that holds the orthogonal representation.</summary>
		public virtual void  SE()
		{
			ZSC outerFace = embedding.W();
			ABE outerEdge = outerFace.S().PE;
			layoutGraph = new VZE ();
			graphUpdater = new AGS (layoutGraph);
			nodeTargets = TJC.S(new object[graph.XE]);
			edgeTargets = TJC.P(new object[graph.ES]);
			
			/*
			* nodes of low degree are represented by a single node
			*/
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (node.VE < 5)
				{
					nodeTargets.H(node, layoutGraph.IE());
				}
				nodes.G();
			}
			
			sourceTargets = TJC.P(new object[graph.ES]);
			targetTargets = TJC.P(new object[graph.ES]);
			AssignEdgeEnds(sourceTargets, targetTargets);
			
			/*
			* connect the ends of consecutive edges and copy the edges
			*/
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				if (node.VE != 0)
				{
					YBE edges = node.JE();
					ABE first = edges.PE;
					KSE previous = (KSE) sourceTargets.Q(first);
					// The cursor is advanced before the loop so that the first edge is handled
					// last, which closes the ring of connecting paths around the node back to the
					// first edge's source.
					edges.LE();
					while (edges.O)
					{
						ABE edge = edges.PE;
						KSE source = (KSE) sourceTargets.Q(edge);
						KSE target = (KSE) targetTargets.Q(edge);
						ABE path = AddPath(previous, source);
						
						if (node.VE > 4)
						{
							// For a high-degree node every path overwrites the previous one; any
							// one of them works because it is only used later to find the face
							// that surrounds the node.
							nodeTargets.H(node, path);
						}
						
						previous = source;
						ABE copy = layoutGraph.ZE(source, target);
						edgeTargets.H(edge, copy);
						
						// Stops after one full cycle around the node, since the cursor appears to
						// wrap around instead of ending.
						if (object.ReferenceEquals(edge, first))
						{
							break;
						}
						edges.LE();
					}
				}
				nodeCursor.G();
			}
			
			/*
			* transfer the embedding to the copied edges
			*/
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				if (embedding.W(edge))
				{
					graphUpdater.H((ABE) edgeTargets.Q(edge));
				}
				else
				{
					graphUpdater.V((ABE) edgeTargets.Q(edge));
				}
				ABE reverse = embedding.U(edge);
				graphUpdater.L((ABE) edgeTargets.Q(edge), (ABE) edgeTargets.Q(reverse));
				edgeCursor.G();
			}
			
			YSC nodeFaces = graphUpdater.G();
			layoutGraph.LC(NGS.S, nodeFaces);
			
			try
			{
				// Faces can only be computed once every internal edge and reverse pair exists, so
				// this step must follow the two loops above.
				graphUpdater.H();
				ABE outerTarget = (ABE) edgeTargets.Q(outerEdge);
				// The face that contains the copy of the original outer edge becomes the outer
				// face, which keeps the drawing's outer boundary the same as in the input
				// embedding.
				graphUpdater.T(graphUpdater.G(outerTarget));
				
				QSC faces = graphUpdater.J();
				while (faces.O)
				{
					// All faces start as ordinary faces; only the faces chosen below are marked as
					// standing in for nodes.
					nodeFaces.SE(faces.FE(), false);
					faces.G();
				}
				
				/*
				* nodes of high degree are represented by a face
				*/
				REE highDegreeNodes = graph.IS();
				while (highDegreeNodes.O)
				{
					KSE node = highDegreeNodes.RE;
					if (node.VE > 4)
					{
						ABE faceEdge = (ABE) nodeTargets.Q(node);
						ZSC face = graphUpdater.G(faceEdge);
						nodeTargets.H(node, face);
						nodeFaces.SE(face, true);
					}
					highDegreeNodes.G();
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Internal Error in Face calculation !");
                MAC.S(e, Console.Error);
			}
			
			// Borders of node faces have their edges and reverses handled through the updater
			// calls below, so the later layout steps treat them differently from ordinary faces.
			JU faceCursor = graphUpdater.J();
			while (faceCursor.O)
			{
				ZSC face = (ZSC) faceCursor.SE;
				if (nodeFaces.M(face))
				{
					YBE faceEdges = face.S();
					while (faceEdges.O)
					{
						ABE faceEdge = faceEdges.PE;
						graphUpdater.H(graphUpdater.U(faceEdge));
						graphUpdater.V(faceEdge);
						faceEdges.G();
					}
				}
				faceCursor.G();
			}
		}
		
		/// <summary>  Connects two nodes by a pair of opposite edges and returns the edge
		/// that leads back to the first node.
		/// </summary>
		private ABE AddPath(KSE s, KSE t)
		{
			// Both ends map to the same internal node when the original node has degree four or
			// less, so no connecting path is needed and null is returned.
			if (s.Equals(t))
			{
				return null;
			}
			
			ABE forward = layoutGraph.ZE(s, t);
			ABE backward;
			
			YBE edges = t.JE();
			if (edges.O)
			{
				// The backward edge is inserted relative to the second edge at t, which fixes its
				// place in the cyclic order at t and so keeps the connecting path on the side of
				// the intended face.
				edges.G();
				ABE reference = edges.PE;
				backward = layoutGraph.ZE(t, reference, s, (ABE) null, EEE.S, EEE.P);
			}
			else
			{
				backward = layoutGraph.ZE(t, s);
			}
			
			// Pairing the two edges as reverses of each other lets the updater treat them as one
			// undirected connection when it builds faces.
			graphUpdater.L(forward, backward);
			return backward;
		}
		
		/// <summary> Determines the internal nodes at both ends of every edge.</summary>
		/// <param name="sources">receives the internal node at the source of each edge
		/// </param>
		/// <param name="targets">receives the internal node at the target of each edge
		/// </param>
		private void  AssignEdgeEnds(XBE sources, XBE targets)
		{
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				YBE edges = node.JE();
				while (edges.O)
				{
					ABE edge = edges.PE;
					KSE end = GetEdgeEnd(edge);
					sources.H(edge, end);
					edges.G();
				}
				nodes.G();
			}
			
			YBE allEdges = graph.ZS();
			while (allEdges.O)
			{
				ABE edge = allEdges.PE;
				ABE reverse = embedding.U(edge);
				// The end at the target of an edge is the end at the source of its reverse, so
				// both directions are filled from the map of source ends.
				targets.H(edge, sources.Q(reverse));
				targets.H(reverse, sources.Q(edge));
				allEdges.G();
			}
		}
		
		/// <summary> Returns the internal node at the source of the given edge; a new node
		/// is created for sources of high degree.</summary>
		private KSE GetEdgeEnd(ABE edge)
		{
			if (edge.O.VE < 5)
			{
				return (KSE) nodeTargets.Q(edge.O);
			}
			// Every edge leaving a high-degree node gets its own new internal node; these nodes
			// become the corners of the face that stands in for the original node.
			return layoutGraph.IE();
		}
		
		/// <summary> Writes the node positions, node sizes and edge paths of the internal graph
		/// back to the graph.</summary>
		public virtual void  NE()
		{
			IEE points = graph.XS();
			
			/*
			* collect the internal points of each node
			*/
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				MBE list = new MBE();
				
				// A node of degree four or less contributes one point, its internal node; a larger
				// node contributes every corner of its face, so its bounds cover the whole face.
				if (node.VE <= 4)
				{
					KSE target = (KSE) nodeTargets.Q(node);
					list.M(layoutGraph.WC(target));
				}
				else
				{
					ZSC face = (ZSC) nodeTargets.Q(node);
					YBE faceEdges = face.S();
					while (faceEdges.O)
					{
						ABE faceEdge = faceEdges.PE;
						list.M(layoutGraph.WC(faceEdge.O));
						faceEdges.G();
					}
				}
				
				points.H(node, list);
				nodes.G();
			}
			
			/*
			* calculate the bounds of each node
			*/
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				// Starting from the extreme int values means any first point replaces them; a node
				// with no points would keep these extremes.
				int minx = int.MaxValue;
				int maxx = int.MinValue;
				int miny = int.MaxValue;
				int maxy = int.MinValue;
				
				MBE list = (MBE) points.Q(node);
				JU pointCursor = list.JE();
				while (pointCursor.O)
				{
					RY p = (RY) pointCursor.SE;
					if (p.T < minx)
					{
						minx = MAC.S(p.T);
					}
					if (p.R < miny)
					{
						miny = MAC.S(p.R);
					}
					if (p.T > maxx)
					{
						maxx = MAC.S(p.T);
					}
					if (p.R > maxy)
					{
						maxy = MAC.S(p.R);
					}
					pointCursor.G();
				}
				
				if (layoutStyle == P)
				{
					// In this style every node gets a fixed size of half the minimal distance and
					// is centered between the face corners. In the other style the node is
					// stretched over the whole face box.
					graph.TN(node, minDistance * 0.5, minDistance * 0.5);
					
					VSE topXs = new VSE();
					VSE bottomXs = new VSE();
					VSE leftYs = new VSE();
					VSE rightYs = new VSE();
					
					if (node.VE <= 4)
					{
						graph.LN(node, minx, miny);
					}
					else
					{
						/*
						* classify the points on the border of the node face
						*/
						ZSC face = (ZSC) nodeTargets.Q(node);
						YBE faceEdges = face.S();
						while (faceEdges.O)
						{
							ABE faceEdge = faceEdges.PE;
							RY p = layoutGraph.WC(faceEdge.O);
							
							// Only points strictly inside an edge of the box count, so corner
							// points are never used for the median. For example, with minx 0 and
							// maxx 10, x values 3 and 7 on the top line are used while 0 and 10
							// are not.
							if (p.T > minx && p.T < maxx)
							{
								if (p.R == miny)
								{
									topXs.M((object) MAC.S(p.T));
								}
								if (p.R == maxy)
								{
									bottomXs.M((object) MAC.S(p.T));
								}
							}
							
							if (p.R > miny && p.R < maxy)
							{
								if (p.T == minx)
								{
									leftYs.M((object) MAC.S(p.R));
								}
								if (p.T == maxx)
								{
									rightYs.M((object) MAC.S(p.R));
								}
							}
							
							faceEdges.G();
						}
						
						int x = Median((MBE) topXs, (MBE) bottomXs, minx, maxx);
						int y = Median((MBE) leftYs, (MBE) rightYs, miny, maxy);
						graph.LN(node, x, y);
					}
				}
				
				if (layoutStyle == bme)
				{
					// The box grows by half the minimal distance and shifts by a quarter of it, so
					// it extends a quarter on each side. For example, corners from 0 to 20 with
					// distance 8 give size 24 at position -2.
					graph.TN(node, maxx - minx + minDistance * 0.5, maxy - miny + minDistance * 0.5);
					graph.RN(node, minx - minDistance * 0.25, miny - minDistance * 0.25);
				}
				
				nodeCursor.G();
			}
			
			graphUpdater.V();
			
			if (layoutStyle == P)
			{
				/*
				* edge paths run between the centers of the nodes
				*/
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					DBE bends = layoutGraph.FN((ABE) edgeTargets.Q(edge)).V();
					
					// Paths of the internal edge start and end at the extra corner nodes of a node
					// face, so for high-degree ends those corner points are added to reach the
					// node itself.
					if (edge.O.VE > 4)
					{
						bends.M(0, layoutGraph.WC((KSE) sourceTargets.Q(edge)));
					}
					if (edge.G.VE > 4)
					{
						bends.M(layoutGraph.WC((KSE) targetTargets.Q(edge)));
					}
					
					graph.QN(edge, new VY(bends));
					graph.HN(edge, new RY(0d, 0d));
					graph.UN(edge, new RY(0d, 0d));
					edges.G();
				}
			}
			
			if (layoutStyle == bme)
			{
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					graph.GN(edge, layoutGraph.WC((KSE) sourceTargets.Q(edge)));
					graph.WN(edge, layoutGraph.WC((KSE) targetTargets.Q(edge)));
					graph.QN(edge, layoutGraph.FN((ABE) edgeTargets.Q(edge)));
					edges.G();
				}
			}
			
			graph.EC(points);
		}
		
		/// <summary> Calculates the median of the positions in both lists, or the middle
		/// between the given bounds if both lists are empty.
		/// </summary>
		private int Median(MBE first, MBE second, int low, int high)
		{
			MBE positions = new MBE();
			if (first.Count == 0)
			{
				if (second.Count == 0)
				{
					// With no border points the center of the range is used, for example low 2 and
					// high 9 gives 5 through integer division.
					return (high + low) / 2;
				}
				else
				{
					return this.Median(second);
				}
			}
			else if (second.Count == 0)
			{
				return this.Median(first);
			}
			
			
			{
				
				JU it_0 = first.JE();
				while (it_0.O)
				{
					
					System.Nullable<int> pos = (System.Nullable<int>) it_0.SE;
					positions.M((object) pos);
					it_0.G();
				}
			}
			
			{
				JU it_0 = second.JE();
				while (it_0.O)
				{
					System.Nullable<int> pos = (System.Nullable<int>) it_0.SE;
					positions.M((object) pos);
					it_0.G();
				}
			}
			
			return this.Median(positions);
		}
		
		/// <summary> Returns the median of the given list.
		/// 
		/// </summary>
		private int Median(MBE values)
		{
			values.XE(new PEC.IntegerComparer());
			JU it = values.JE();
			int i = 0;
			// Stops at index Count/2, which gives the upper middle value for even counts; for
			// example, values 1, 4, 6, 9 give 6. An empty list is never passed here, since the
			// caller checks for it.
			while (i < values.Count / 2)
			{
				it.G();
				i++;
			}
			return MAC.P((System.IConvertible) (System.Nullable<int>) it.SE);
		}
		
		/// <summary> A comparer used to sort Integer objects </summary>
		private sealed class IntegerComparer : System.Collections.IComparer
		{
			public int Compare(object o1, object o2)
			{
				System.Nullable<int> s1 = (System.Nullable<int>) o1;
				System.Nullable<int> s2 = (System.Nullable<int>) o2;
				return TLE.I(MAC.P((System.IConvertible) s1), MAC.P((System.IConvertible) s2));
			}
		}
	}
}
