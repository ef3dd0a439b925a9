using System;
using System.Collections;
using KM;

namespace W
{
	public partial class Kpi : iY
	{
		/// <summary>
		/// Additional space added around wrapped lines.
		/// </summary>
		private double O = 10;
   
		/// <summary>
		/// Whether or not overlapping lanes are joined together.
		/// </summary>
		private bool bqw = true;
   
		/// <summary>
		/// The width of the rectangle inscribed in the cuboids representing the
		/// edges.
		/// </summary>
		internal double bra = 5.0;
		private bool bqx = false;
		
		/// <summary>
		/// Gets or sets the width of the rectangle inscribed in the cuboids representing the
		/// edges.
		/// </summary>
		public virtual double d {
			set { bra = value; }
			get { return bra; }
		}
      
		private bool T = false;
      
		/// <summary>
		/// Gets or sets whether or not there are to be independent edges.
		/// If false, the lines in lanes they share are combined into one line that branches out
		/// only at the actual target node.
		/// </summary>
		public virtual bool F {
			set { T = value; }
			get { return T; }
		}
   
		/// <summary>
		/// Gets or sets the additional space between two lines in a lane.
		/// </summary>
		public virtual double f {
			set { O = value; }
			get { return O; }
		}
   
		/// <summary>
		/// Gets or sets whether or not overlapping lanes are to be joined together in
		/// order to save more space.
		/// </summary>
		public virtual bool j {
			set { bqw = value; }
			get { return bqw; }
		}
   
		/// <summary>
		/// Gets or sets whether or not the lanes are allowed to rearrange.
		/// </summary>
		public virtual bool Y {
			set { bqx = value; }
			get { return bqx; }
		}
   
		private double bqy = 1.0;
   
		/// <summary>
		/// Gets or sets the desired aspect ratio for the resulting layout. The default value
		/// is 1.0, indicating a quadratic layout. Valid values are between 0.0 and
		/// positive infinity.
		/// </summary>
		public virtual double C {
			set { bqy = value; }
			get { return bqy; }
		}
   
		private double bqz = 500;
   
		/// <summary>
		/// Gets or sets the maximal drawable width of a lane.
		/// </summary>
		public virtual double X {
			set { bqz = value; }
			get { return bqz; }
		}
		
		public override bool HU(sv graph)
		{
			return ((iY) this).M == null || ((iY) this).M.HU(graph);
		}
		
		private sealed partial class OqL
		{
			public OqL(double position)
			{
				this.W = new KY();
				H = new KY();
				n = new KY();
				l = new OX(0.0, 0.0, - 1.0, - 1.0);
				O = position;
			}
			
			internal double O;
			internal double C;
			internal double S;
			internal int E;
			internal readonly OX l;
		}
		
		private abstract partial class OqR
		{
			protected OqR(double position)
			{
				d = position;
			}
			
			internal double d;
			internal OqL F;
		
			public abstract double ec();
		}
		
		/// <summary>
		/// Comparator for sweep line events.
		/// </summary>
		private sealed class OqM : System.Collections.IComparer
		{
			public int Compare(System.Object o1, System.Object o2)
			{
				OqR e1 = (OqR) o1;
				OqR e2 = (OqR) o2;
				int result = Kd.N(e1.d, e2.d);
				if (result == 0)
				{
					if (e1 is Oqe)
					{
						return e((Oqe) e1, e2);
					}
					else
					{
						if (e1 is OqT)
						{
							return g((OqT) e1, e2);
						}
						else
						{
							if (e1 is OqC)
							{
								return u((OqC) e1, e2);
							}
							else
							{
								throw new System.Exception("unkown event type!");
							}
						}
					}
				}
				else
				{
					return result;
				}
			}
       
			private static int g(OqT current, OqR other)
			{
				if (other is OqT)
				{
					OqT nextEdge = (OqT) other;
					int result = Kd.y(nextEdge.y.l, current.y.l);
					if (result == 0)
					{
						result = Kd.y(nextEdge.F, current.F);
						if (result == 0)
						{
							result = Kd.y(nextEdge.O, current.O);
						}
					}
					return result;
				}
				else
				{
					if (other is OqC)
					{
						if (((OqC) other).k)
						{
							return 1;
						}
						else
						{
							return - 1;
						}
					}
				}
				return - 1;
			}
       
			private static int e(Oqe current, OqR other)
			{
				if (other is Oqe)
				{
					Oqe nextNode = (Oqe) other;

					if (nextNode.d == current.d)
					{
						return Kd.y(nextNode.G.X, current.G.X);
					}
					else
					{
						if (current.d)
						{
							// event a is begin event
							return - 1;
						}
						// event a is end event
						return 1;
					}
				}
				else
				{
					if (other is OqC)
					{
						if (((OqC) other).k)
						{
							return 1;
						}
						else
						{
							return - 1;
						}
					}
				}
				return 1;
			}
       
			private static int u(OqC current, OqR other)
			{
				if (other is OqC)
				{
					if (((OqC) other).k == current.k)
					{
						return 0;
					}
				}
				if (current.k)
				{
					return - 1;
				}
				return 1;
			}

			public OqM()
			{
			}
		}
		
		/// <summary>
		/// Comparator for points with equal y-coordinates.
		/// </summary>
		private sealed class OqK : System.Collections.IComparer
		{
			public OqK()
			{
			}
			
			public int Compare(System.Object o1, System.Object o2)
			{
				OqT a1 = (OqT) o1;
				OqT b1 = (OqT) o2;
				return Kd.N(a1.G, b1.G);
			}
		}
		
		/// <summary>
		/// Sweep line event for a point of an edge.
		/// </summary>
		private sealed partial class OqT : OqR
		{
			internal readonly Kz y;
			internal readonly Ki l;
			internal int F;
			internal readonly sbyte O;
			internal double G;
			internal int j;
			
			public OqT(Kz edge, Ki point, int index, sbyte type) : base(point.L)
			{
				y = edge;
				l = point;
				F = index;
				O = type;
			}
			
			public override void b(KY finished, KY open, OqL line, OqT[][] columns, OqL[] lines)
			{
				base.F = line;
				OX bounds = base.F.l;
				Kf.b(bounds, new OX(l.L, l.t, 1.0, 1.0), bounds);
				if (O == 0 || O == 2)
				{
					for (Kw cell = open.y; cell != null; cell = cell.i())
					{
						OqT other = (OqT) cell.w;
						if ((object) other.y == (object) y && other.F == F)
						{
							open.U(cell);
							line.H.Add(this);
							return;
						}
					}
					open.Add(this);
				}
				else if (O == 1)
				{
					((OqR) columns[y.l][F + 1]).F = line;
					bool foundCurrent = false;
					bool foundNext = false;
					for (Kw cell = open.y; cell != null; cell = cell.i())
					{
						OqT other = (OqT) cell.w;
						if ((object) other.y != (object) y)
						{
							continue;
						}
						if (other.F == F)
						{
							open.U(cell);
							line.H.Add(this);
							foundCurrent = true;
							if (foundNext)
							{
								break;
							}
						}
						else if (other.F == F + 1)
						{
							open.U(cell);
							line.H.Add(other);
							foundNext = true;
							if (foundCurrent)
							{
								break;
							}
						}
					}
					if (!foundCurrent)
					{
						open.Add(this);
					}
					if (!foundNext)
					{
						open.Add(new OqT(y, l, F + 1, 0));
					}
				}
			}
			
			public override string ToString()
			{
				object[] parts = new object[] {
					"EdgeEvent{edge=", y,
					", point=", l,
					", index=", F,
					", type=", O,
					", x=", d,
					'}'
				};
				return nu.Q(parts, '\u000C', 72);
			}
		}
		
		/// <summary>
		/// Sweep line event for the begin or the end of a node.
		/// </summary>
		private sealed partial class Oqe : OqR
		{
			internal readonly sH G;
			internal bool d;
			
			public Oqe(sH node, double position, bool begin) : base(position)
			{
				G = node;
				d = begin;
			}
			
			public override string ToString()
			{
				object[] parts = new object[] {
					"NodeEvent{node=", G,
					", begin=", d,
					", x=", base.d,
					'}'
				};
				return nu.Q(parts, 'ì', 168);
			}
		}
		
		/// <summary>
		/// Sweep line event for the begin or the end of a block.
		/// </summary>
		private sealed class OqC : OqR
		{
			internal bool k;
			internal double d;
			
			protected internal OqC(double position, bool begin) : base(position)
			{
				k = begin;
				d = position;
			}
			
			public override double ec()
			{
				return d;
			}
			
			public override void b(KY finished, KY open, OqL line, OqT[][] columns, OqL[] lines)
			{
			}
			
			public override string ToString()
			{
				object[] parts = new object[] {
					"BlockEvent{x = ", base.d,
					", begin=", k,
					", extent=", d,
					'}'
				};
				return nu.Q(parts, 'ȃ', 583);
			}
		}
       
		public Kpi()
		{
		}

		/// <summary>
		/// Computes the lines for the extent whose layout comes closest to the
		/// desired aspect ratio.
		/// </summary>
		/// <param name="events">
		/// The sorted sweep line events.
		/// </param>
		/// <param name="columns">
		/// The point events of each edge.
		/// </param>
		/// <param name="lines">
		/// The lines handed on to the events.
		/// </param>
		/// <param name="aspectRatio">
		/// The desired aspect ratio.
		/// </param>
		/// <returns>
		/// The lines of the best solution.
		/// </returns>
		private OqL[] I(KY events, OqT[][] columns, OqL[] lines, double aspectRatio)
		{
			// Start from a narrow lane extent. If the desired ratio is already below what this
			// narrowest setting yields, no wider extent is tried.
			double lowerExtent = 50.0;
			OqL[] result = J(events, columns, lines, lowerExtent);
			OX bounds = I(result);
			double lowerRatio = bounds.w / bounds.g;
			if (aspectRatio < lowerRatio)
			{
				return result;
			}

			// Upper bound is the full sweep span (last event position minus first) plus 1000, so
			// one lane is expected to hold the whole drawing.
			double upperExtent = ((OqR) events.a.w).d - ((OqR) events.y.w).d + 1000.0;
			result = J(events, columns, lines, upperExtent);
			bounds = I(result);
			double upperRatio = bounds.w / bounds.g;
			if (aspectRatio > upperRatio)
			{
				return result;
			}

			double bestExtent = upperExtent;
			double bestRatio = upperRatio;
			// Keep whichever bound's ratio is relatively closer to the target; distance is
			// measured on ratio / aspectRatio - 1, so 2.0 against a target of 1.0 counts the same
			// as 0.5 against 2.0... wait, both give magnitude 0.5 to 1.0.
			if (KlY.W(lowerRatio / aspectRatio - 1.0, 560, 606) < KlY.W(bestRatio / aspectRatio - 1.0, 405, 507))
			{
				bestExtent = lowerExtent;
				bestRatio = lowerRatio;
			}

			// bisect ]lowerExtent, upperExtent[
			for (int iterations = 0; iterations < 20; iterations++)
			{
				double extentNow = upperExtent * 0.5 + lowerExtent * 0.5;
				result = J(events, columns, lines, extentNow);
				bounds = I(result);
				double currentRatio = bounds.w / bounds.g;
				if (KlY.W(currentRatio / aspectRatio - 1.0, 516, 618) < KlY.W(bestRatio / aspectRatio - 1.0, 199, 169))
				{
					bestExtent = extentNow;
					bestRatio = currentRatio;
				}
				if (currentRatio > aspectRatio)
				{
					upperExtent = extentNow;
				}
				else
				{
					lowerExtent = extentNow;
				}
				// Stop once the interval is narrower than 10 units, e.g. starting 50..5000 this
				// happens after about nine halvings.
				if (upperExtent - lowerExtent < 10.0)
				{
					// upper and lower bounds have reached the precision limit
					break;
				}
			}

			// finally do the actual sweepline again
			return J(events, columns, lines, bestExtent);
		}
       
		/// <summary>
		/// Measures the overall bounds of a set of lines after placing them with v. The C and S
		/// offsets are reset to zero afterwards so a later placement starts from scratch.
		/// </summary>
		private OX I(OqL[] lines)
		{
			v(lines);
			OX dim = new OX(0.0, 0.0, - 1.0, - 1.0);
			for (int i = 0; i < lines.Length; i++)
			{
				OqL line = lines[i];
				OX lineBounds = (OX) line.l.Clone();
				lineBounds.A += line.C;
				lineBounds.cx += line.S;
				if (line.Q != null)
				{
					if (line.Q.W > 0)
					{
						if (bqw)
						{
							// When lanes are joined, odd lanes are mirrored and their reserved
							// edge space lies on the left, so the box grows to the left as well as
							// in width.
							if ((i & 1) == 1)
							{
								lineBounds.A -= this.bra * line.Q.W + O;
							}
							lineBounds.w += this.bra * line.Q.W + O;
						}
						else
						{
							lineBounds.w += this.bra * line.Q.W + O;
						}
					}
				}
				if (i > 0 && !bqw)
				{
					OqL previous = lines[i - 1];
					if (previous.Q != null)
					{
						if (previous.Q.W > 0)
						{
							if ((i & 1) != 0)
							{
								lineBounds.w += this.bra * previous.Q.W + O;
							}
							else
							{
								lineBounds.A -= this.bra * previous.Q.W + O;
								lineBounds.w += this.bra * previous.Q.W + O;
							}
						}
					}
				}
				Kf.b(dim, lineBounds, dim);
			}
			// Reset offsets; v accumulates into C with +=, so stale values would add up across
			// calls.
			for (int i = 0; i < lines.Length; i++)
			{
				OqL line = lines[i];
				line.C = 0;
				line.S = 0.0;
			}
			return dim;
		}
		
		/// <summary>
		/// Creates the begin and end events of the nodes.
		/// </summary>
		/// <param name="graph">
		/// The graph.
		/// </param>
		/// <returns>
		/// The list of node events.
		/// </returns>
		private KY t(sv graph, OqT[][] columns)
		{
			KY resultList = new KY();
			sc nodes = graph.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				iJ layout = graph.Hl(node);
				resultList.Add(new Oqe(node, layout.d, true));
				resultList.Add(new Oqe(node, layout.d + layout.I, false));
				nodes.V();
			}
			return resultList;
		}
		
		/// <summary>
		/// Creates the point events of the edges.
		/// </summary>
		private void L(sv graph, OqT[][] columns, KY events)
		{
			sK edges = graph.A();
			for (; edges.W; edges.V())
			{
				Kz edge = edges.D;
				Kw cell;
				OqT[] column;
				// One slot per bend plus one each for source and target, so column[0] is the
				// source event and the last slot is the target event.
				column = new OqT[graph.Hl(edge).pp() + 2];
				columns[edge.l] = column;
				events.Add(column[0] = new OqT(edge, graph.tD(edge), 0, (sbyte) 0));
				KY points = graph.u(edge);
				int index = 0;
				cell = points.y;
				while (cell != null)
				{
					Ki point = (Ki) cell.w;
					// Bend k is stored at column[k + 1] with index k; the target event reuses the
					// final index so it pairs with the last bend.
					events.Add(column[index + 1] = new OqT(edge, point, index, (sbyte) 1));
					cell = cell.i();
					index++;
				}
				events.Add(column[index + 1] = new OqT(edge, graph.ti(edge), index, (sbyte) 2));
			}
		}
		
		/// <summary>
		/// Computes the new paths of the edges from the lines their points were
		/// assigned to.
		/// </summary>
		private void q(sv graph, OqT[][] columns, OqL[] lines, OqL[] otherLines)
		{
			sK edgeEnum = graph.A();
			for (; edgeEnum.W; edgeEnum.V())
			{
				Kz edge = edgeEnum.D;
				int i = 1;
				KY points = graph.u(edge);
				KY result = new KY();
				OqT[] column = columns[edge.l];
				// Walk each edge's events in order and add the lane-change bends between
				// consecutive points before adding the point itself.
				OqL line = ((OqR) column[0]).F;
				Ki innerLeft = graph.tD(edge);
				Kw portIt = points.y;
				for (; portIt != null; portIt = portIt.i(), i++)
				{
					Ki currentInner = (Ki) portIt.w;
					OqT currentPort = column[i];
					OqL currentLine = ((OqR) currentPort).F;
					x(currentLine, line, lines, innerLeft, currentInner, result,
						currentPort.j);
					innerLeft = currentInner;
					line = currentLine;
					if (!bqw)
					{
						result.Add(new Ki(currentInner.L + currentLine.C,
							currentInner.t + currentLine.S));
						continue;
					}
					// Odd lanes are drawn mirrored when joining is on, so the point is reflected
					// about the lane's bounds before being offset.
					if ((currentLine.E & 1) != 0)
					{
						double mirroredY = currentLine.S + currentLine.l.cx +
							(currentLine.l.cx + currentLine.l.g - currentInner.t);
						double mirroredX = currentLine.l.A + currentLine.C +
							(currentLine.l.I - currentInner.L);
						result.Add(new Ki(mirroredX, mirroredY));
					}
					else
					{
						result.Add(new Ki(currentInner.L + currentLine.C,
							currentInner.t + currentLine.S));
					}
				}
				Ki lastInner = graph.ti(edge);
				OqT lastPort = column[column.Length - 1];
				OqL lastLine = ((OqR) lastPort).F;
				// The target point itself is not added; only the bends needed to reach its lane,
				// and only when the lane differs from the last bend's.
				if ((object) ((OqR) column[column.Length - 1]).F != (object) line)
				{
					x(lastLine, line, lines, innerLeft, lastInner, result, lastPort.j);
				}
				graph.Q(edge, result);
			}
		}
		
		private void v(OqL[] lines)
		{
			// Stores each lane's index in E and stacks lanes vertically: each lane's top is placed
			// below the previous lane's bottom, with O as the gap.
			for (int i = 1; i < lines.Length; i++)
			{
				OqL previous = lines[i - 1];
				OqL present = lines[i];
				present.E = i;

				if (present.l.w >= 0)
				{
					double xOffset = previous.l.A + previous.C - present.l.A;
					double yOffset;

					if (bqw)
					{
						yOffset = previous.S + previous.l.q - present.l.cx + O;
						present.C = xOffset;
						present.S = yOffset;
						continue;
					}

					// Without joining, the space reserved for the previous lane's crossing edges
					// is added to the gap; count lines of width bra span count * bra - bra.
					int count = previous.Q.W;
					if (count > 0)
					{
						yOffset = previous.S + previous.l.q - present.l.cx +
							count * bra - bra + O * 2;
					}
					else
					{
						yOffset = previous.S + previous.l.q - present.l.cx + O;
					}
					present.C = xOffset;
					present.S = yOffset;
				}
			}
         
			if (bqw)
			{
				for (int i = 1; i < lines.Length; i++)
				{
					// With joining, lanes are paired; lane i's horizontal shift uses the edge
					// count of the odd lane of its pair.
					int reference;
					if ((i & 1) == 1)
					{
						reference = i;
					}
					else
					{
						reference = i - 1;
					}
					OqL result = lines[reference];
					OqL present = lines[i];
					if (result.Q != null)
					{
						if (result.Q.W > 0)
						{
							present.C += result.Q.W * bra - bra + O;
						}
					}
				}
			}
			else
			{
				for (int i = 1; i < lines.Length; i++)
				{
					OqL l1 = lines[i - 1];
					OqL l2 = lines[i];
					if (l1.Q.W > 0)
					{
						l2.C += l1.Q.W * bra - bra + O;
					}
				}
			}
		}
		
		/// <summary>
		/// Sorts the crossings registered at each lane by position and numbers distinct positions,
		/// so equal positions share one slot. Each lane's bounds are widened to cover the crossing
		/// span on both sides of its boundary.
		/// </summary>
		private void z(OqL[] lines)
		{
			for (int i = 0; i < lines.Length; i++)
			{
				OqL line = lines[i];
				line.n.V(new OqK());
				int index = - 1;
				double max = Double.MinValue;
				double min = Double.MaxValue;
				double lastPosition = Double.MaxValue;
				Kw it = line.n.y;
				for (; it != null; it = it.i())
				{
					OqT port = (OqT) it.w;
					// Double.MaxValue is a sentinel, so the first crossing always starts slot 0.
					if (lastPosition != port.G)
					{
						index++;
						lastPosition = port.G;
					}
					port.j = index;
					max = Qf.aI.m(max, port.G, 'Ư', 449);
					min = ni.YK.C(min, port.G, 769, 790);
				}
				if (line.n.W > 0)
				{
					if (i > 0)
					{
						Kf.b(line.l, new OX(lines[i - 1].O, min, 0, max - min), line.l);
						Kf.b(line.l, new OX(line.O, min, 0, max - min), line.l);
					}
					else
					{
						Kf.b(line.l, new OX(line.O, min, 0, max - min), line.l);
					}
					if (i < lines.Length - 1)
					{
						Kf.b(lines[i + 1].l, new OX(line.O, min, 0, max - min), lines[i + 1].l);
					}
				}
			}
		}
		
		/// <summary>
		/// Registers each edge point that changes to another line at the line it
		/// crosses, together with the position of the crossing.
		/// </summary>
		/// <param name="graph">
		/// The graph structure.
		/// </param>
		/// <param name="ports">
		/// The point events of each edge.
		/// </param>
		private void L(sv graph, OqT[][] ports)
		{
			sK edges = graph.A();
			for (; edges.W; edges.V())
			{
				Kz edge = edges.D;
				OqT[] column = ports[edge.l];
				OqT previous = column[0];
				for (int i = 1; i < column.Length; i++)
				{
					OqT port = column[i];
					// Each crossing is registered at the lane on the left of the boundary,
					// whichever direction the edge goes.
					int order = ((OqR) port).F.E - ((OqR) previous).F.E;
					if (order != 0)
					{
						OqL line;
						Ki center1 = previous.l;
						Ki center2 = port.l;
						if (order > 0)
						{
							line = ((OqR) previous).F;
						}
						else
						{
							line = ((OqR) port).F;
						}
						port.G = x(center2, center1, line);
						line.n.Add(port);
					}
					previous = port;
				}
			}
		}
		
		/// <summary>
		/// Inserts additional points into the edges that skip lines, so that
		/// consecutive points lie on adjacent lines.
		/// </summary>
		/// <param name="graph">
		/// The graph structure.
		/// </param>
		/// <param name="columns">
		/// The point events of each edge.
		/// </param>
		/// <param name="lines">
		/// The lines.
		/// </param>
		private void S(sv graph, OqT[][] columns, OqL[] lines)
		{
			sK edgeEnum = graph.A();
			for (; edgeEnum.W; edgeEnum.V())
			{
				Kz edge = edgeEnum.D;
				OqT[] column = columns[edge.l];
				OqT oldRep = column[0];
				for (int i = 1; i < column.Length; i++)
				{
					OqT currentPort = column[i];
					int ordering = ((OqR) currentPort).F.E - ((OqR) oldRep).F.E;
					// The loop runs while an edge jumps more than one lane; it inserts a bend on
					// each boundary that is skipped. The graph path and column indexes are kept in
					// step because later steps look bends up by index.
					while (ordering > 1 || ordering < - 1)
					{
						sl ports = new su((sr) iK.w(column));
						OqL basis;
						Ki current;
						if (ordering > 0)
						{
							basis = lines[((OqR) oldRep).F.E + 1];
							OqL line = ((OqR) oldRep).F;
							double y = x(currentPort.l, oldRep.l, line);
							current = new Ki(line.O, y);
						}
						else
						{
							basis = lines[((OqR) oldRep).F.E - 1];
							double y = x(currentPort.l, oldRep.l, basis);
							current = new Ki(basis.O, y);
						}
						OqT p = oldRep = new OqT(edge, current, i, (sbyte) 1);
						((OqR) p).F = basis;
						ports.n(i, p);
						KY portList = graph.u(edge);
						portList.n(i - 1, current);
						graph.Q(edge, portList);
						for (int listIndex = i + 1; listIndex < ports.W; listIndex++)
						{
							((OqT) ports.s(listIndex)).F = listIndex;
						}
						column = (OqT[]) ((sr) ports).X(new OqT[ports.W]);
						columns[edge.l] = column;
						// Skip over the inserted event so that i still points at currentPort.
						i++;
						if (ordering > 0)
						{
							ordering--;
						}
						else
						{
							ordering++;
						}
					}
					oldRep = column[i];
				}
			}
		}
		
		/// <summary>
		/// Sweeps over the events and distributes them to lines of the given extent.
		/// </summary>
		/// <param name="events">
		/// The sorted sweep line events.
		/// </param>
		/// <param name="columns">
		/// The point events of each edge.
		/// </param>
		/// <param name="lines">
		/// The lines handed on to the events.
		/// </param>
		/// <param name="extent">
		/// The desired extent of a line.
		/// </param>
		/// <returns>
		/// List of lines.
		/// </returns>
		private OqL[] J(KY events, OqT[][] columns, OqL[] lines, double extent)
		{
			su result = new su();
			KY finished = new KY();
			KY open = new KY();
			double tx = Double.MinValue;
			OqR cur = (OqR) events.J;
			double xPos = cur.d;
			double lastWidth = 0.0;
			OqL line = new OqL(Double.MaxValue);
			result.Add(line);
			double prev = xPos;
			Kw eventIt = events.y;
			for (; eventIt != null; eventIt = eventIt.i())
			{
				cur = (OqR) eventIt.w;
				// Events at or behind the last cut position, or not past the furthest extent seen,
				// never start a new lane.
				if (tx < cur.d && cur.d > prev)
				{
					int openCount = open.W;
					double usedWidth = 0.0;
					if (openCount > 0)
					{
						// Each edge still open across the cut takes bra of width; the width left
						// for content is never less than 100.
						usedWidth = openCount * bra - bra + O;
					}
					double xWidth = Math.Max(extent - lastWidth - usedWidth, 100.0);
					// A single event far to the right can close several lanes in a row. Each new
					// lane inherits the still-open edges as a copy.
					while (cur.d >= xPos + xWidth)
					{
						KY lineEdges = open;
						open = new KY((sr) open);
						tx = Qf.aI.m(tx, xPos + xWidth, 'Å', 171);
						lastWidth = usedWidth;
						xPos = tx;
						xWidth = Qf.aI.m(extent - lastWidth - usedWidth, 100.0, 'Ą', 362);
						xWidth = Qf.aI.m(xWidth, cur.ec() - xPos + 1.0, 'Ɔ', 488);
						line.Q = lineEdges;
						line.O = tx;
						line = g(line, result, open, tx);
					}
					if (cur.d > xPos && cur.ec() > xPos + xWidth)
					{
						KY lineEdges = open;
						open = new KY((sr) open);
						tx = cur.d;
						lastWidth = usedWidth;
						xPos = tx;
						// A lane whose bounds are still unset (negative height) is not closed, so
						// no empty lane is emitted for an oversized item.
						if (line.l.g >= 0)
						{
							line.Q = lineEdges;
							line.O = tx;
							line = g(line, result, open, tx);
						}
					}
				}
               
				prev = Qf.aI.m(prev, cur.ec(), 'ʨ', 710);
				tx = cur.d;
              
				cur.b(finished, open, line, columns, lines);
			}
			line.O = tx;
			OqL[] lineArray = (OqL[]) result.X(new OqL[result.Count]);
			return lineArray;
		}
       
		/// <summary>
		/// Closes the current lane at position and opens the next one. The vertical span of the
		/// edges still open is measured where they cross the boundary and is added to both lanes.
		/// </summary>
		private OqL g(OqL line, su lines, KY open, double position)
		{
			OqL basis = line;
			line = new OqL(Double.MaxValue);
			line.E = lines.Count;
			lines.Add(line);
			if (open.W > 0)
			{
				double min = Double.MaxValue;
				double max = Double.MinValue;
				Kw eventsIt = open.y;
				for (; eventsIt != null; eventsIt = eventsIt.i())
				{
					OqT p = (OqT) eventsIt.w;
					Kz edge = p.y;
					sv graph = (sv) edge.y;
					KY path = graph.tV(edge);
					Ki currentInner = p.l;
					object other;
					if (p.O == 0)
					{
						// For a source event the segment runs to the path point after its index; for a
						// bend it runs to the point at its own index.
						other = path.s(p.F + 1);
					}
					else
					{
						other = path.s(p.F);
					}
					Ki basePoint = (Ki) other;
					double basePos = x(currentInner, basePoint, basis);
					min = ni.YK.C(min, basePos, 499, 484);
					max = Qf.aI.m(max, basePos, 'Ǣ', 396);
				}
				OX basisBounds = basis.l;
				Kf.b(basisBounds, new OX(basis.O, min, 1, max - min), basisBounds);
				line.l.W(position, min, 1, max - min);
			}
			return line;
		}
		
		/// <summary>
		/// Linear interpolation giving the y where segment first–second crosses the line's x
		/// position O. A vertical segment yields the midpoint of the two ends, e.g. y=10 and y=30
		/// gives 20.
		/// </summary>
		private double x(Ki first, Ki second, OqL line)
		{
			double result;
			if (first.L == second.L)
			{
				result = (second.t + first.t) * 0.5;
			}
			else
			{
				result = second.t + (first.t - second.t) * (line.O - second.L) / (first.L - second.L);
			}
			return result;
		}
		
		/// <summary>
		/// Adds the bends that lead an edge from one line to another.
		/// </summary>
		private void x(OqL toLine, OqL fromLine, OqL[] lines, Ki fromPoint, Ki toPoint, KY path, int slot)
		{
			int lineDistance = toLine.E - fromLine.E;
			if (lineDistance != 0)
			{
				// slot is the crossing's rank at its lane, so parallel edges are offset by bra
				// each and do not overlap.
				double stripeWidth = slot * bra;
				// Next lane is on the right hand side.
				if (lineDistance > 0)
				{
					// For each boundary crossed, the path leaves at the lane edge, runs down past
					// the lane (or the mirrored side when joining), across the reserved strip, and
					// back in on the next lane.
					for (int i = fromLine.E; i < toLine.E; i++)
					{
						OqL currentBasis = lines[i];
						double baseW = currentBasis.n.W * bra - bra;
						double yPos = x(fromPoint, toPoint, currentBasis);
						OqL nextBasis = lines[i + 1];
						OX bounds = currentBasis.l;
						if (!bqw)
						{
							path.Add(new Ki(currentBasis.O + currentBasis.C, yPos + currentBasis.S));
							double rightX = bounds.I + currentBasis.C + O;
							path.Add(new Ki(rightX + baseW - stripeWidth, yPos + currentBasis.S));
							double borderY = currentBasis.S + bounds.q + O + baseW - stripeWidth;
							path.Add(new Ki(rightX + baseW - stripeWidth, borderY));
							path.Add(new Ki(nextBasis.l.A + nextBasis.C - O - stripeWidth, borderY));
							path.Add(new Ki(nextBasis.l.A + nextBasis.C - O - stripeWidth,
								yPos + nextBasis.S));
							path.Add(new Ki(currentBasis.O + nextBasis.C, yPos + nextBasis.S));
						}
						else if ((toLine.E & 1) != 1)
						{
							double mirroredY = bounds.cx + currentBasis.S + (bounds.cx + bounds.g - yPos);
							path.Add(new Ki(currentBasis.l.A + currentBasis.C +
								(bounds.I - currentBasis.O), mirroredY));
							double leftX = ni.YK.C(currentBasis.l.A + currentBasis.C - O,
								nextBasis.l.A + nextBasis.C - O, 231, 240);
							path.Add(new Ki(leftX - stripeWidth, mirroredY));
							double nextY = yPos + nextBasis.S;
							path.Add(new Ki(leftX - stripeWidth, nextY));
							path.Add(new Ki(currentBasis.O + nextBasis.C, nextY));
						}
						else
						{
							path.Add(new Ki(currentBasis.O + currentBasis.C, yPos + currentBasis.S));
							double rightX = Qf.aI.m(currentBasis.l.I + currentBasis.C + O,
								nextBasis.l.I + nextBasis.C + O, 'ƶ', 472);
							path.Add(new Ki(rightX + baseW - stripeWidth, yPos + currentBasis.S));
							double mirroredY = nextBasis.S + nextBasis.l.cx +
								(nextBasis.l.cx + nextBasis.l.g - yPos);
							path.Add(new Ki(rightX + baseW - stripeWidth, mirroredY));
							path.Add(new Ki(nextBasis.C + nextBasis.l.A +
								(nextBasis.l.I - currentBasis.O), mirroredY));
						}
					}
				}
				else
				{
					// Next lane is on the left hand side.
					for (int j = fromLine.E; j > toLine.E; j--)
					{
						OqL currentBasis = lines[j];
						OqL previousBasis = lines[j - 1];
						double baseW = previousBasis.n.W * bra - bra;
						double yPos = x(toPoint, fromPoint, previousBasis);
						if (!bqw)
						{
							path.Add(new Ki(previousBasis.O + currentBasis.C, yPos + currentBasis.S));
							path.Add(new Ki(currentBasis.l.A + currentBasis.C - O - stripeWidth,
								yPos + currentBasis.S));
							double borderY = previousBasis.S + previousBasis.l.q + O + baseW - stripeWidth;
							path.Add(new Ki(currentBasis.l.A + currentBasis.C - O - stripeWidth, borderY));
							path.Add(new Ki(previousBasis.l.I + previousBasis.C + O + baseW - stripeWidth,
								borderY));
							path.Add(new Ki(previousBasis.l.I + previousBasis.C + O + baseW - stripeWidth,
								yPos + previousBasis.S));
							path.Add(new Ki(previousBasis.O + previousBasis.C, yPos + previousBasis.S));
						}
						else
						{
							OX bounds = previousBasis.l;
							if ((toLine.E & 1) != 1)
							{
								double previousY = yPos + previousBasis.S;
								double mirroredY = currentBasis.S + currentBasis.l.cx +
									(currentBasis.l.cx + currentBasis.l.g - yPos);
								double rightX = Qf.aI.m(currentBasis.l.I + currentBasis.C,
									previousBasis.l.I + previousBasis.C, '\u0314', 890);
								path.Add(new Ki(currentBasis.C + currentBasis.O + currentBasis.l.I -
									currentBasis.O, mirroredY));
								path.Add(new Ki(rightX + O + baseW - stripeWidth, mirroredY));
								path.Add(new Ki(rightX + O + baseW - stripeWidth, previousY));
								path.Add(new Ki(previousBasis.O + previousBasis.C, previousY));
							}
							else
							{
								double mirroredY = bounds.cx + previousBasis.S + (bounds.cx + bounds.g - yPos);
								path.Add(new Ki(previousBasis.O + currentBasis.C, yPos + currentBasis.S));
								double leftX = ni.YK.C(previousBasis.l.A + previousBasis.C,
									currentBasis.l.A + currentBasis.C, 825, 814);
								path.Add(new Ki(leftX - O - stripeWidth, yPos + currentBasis.S));
								path.Add(new Ki(leftX - O - stripeWidth, mirroredY));
								path.Add(new Ki(previousBasis.C + previousBasis.l.A +
									(previousBasis.l.I - previousBasis.O), mirroredY));
							}
						}
					}
				}
			}
		}
	}
}
