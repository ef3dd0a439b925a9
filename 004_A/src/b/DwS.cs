namespace B
{
	#region Using directives

	using System;
	using System.Text;

	using zaldaNia.jalsaTro.Algorithms;
	#endregion
	
	/// <summary>
	/// Stores the orthogonal shape of a graph: node kinds, edge directions,
	/// angles, widths and lengths.
	/// </summary>
	internal partial class DwS
	{
		/// <summary>
		/// Node kind: not classified
		/// </summary>
		private const int NODE_NOT_CLASSIFIED = 0;

		/// <summary>
		/// Node kind: vertex
		/// </summary>
		private const int NODE_VERTEX = 1;

		/// <summary>
		/// Node kind: bend
		/// </summary>
		private const int NODE_BEND = 2;

		/// <summary>
		/// The graph wrapper
		/// </summary>
		private zx m_grapWrapper;

		/// <summary>
		/// The graph wrapper if it is a DVq, otherwise null.
		/// </summary>
		private DVq m_msl;

		/// <summary>
		/// Edge storage
		/// </summary>
		private wM m_eValueHolder;

		/// <summary>
		/// Node storage
		/// </summary>
		private wV m_nValueHolder;

		/// <summary>
		/// Indicates whether the graph wrapper was created by this instance
		/// </summary>
		private bool m_rep_was_generated = false;

		/// <summary>
		/// Epsilon
		/// </summary>
		private static double eps = 0.001;
		
		/// <summary>
		/// Initializes a new instance with a newly created wrapper of the given graph.
		/// </summary>
		/// <param name="g"></param>
		public DwS(Graph g) : this(new zx(g))
		{
			// Set after the chained constructor has run, so that dispose releases only a wrapper
			// this instance built.
			m_rep_was_generated = true;
		}
		
		/// <summary>
		/// Initializes a new instance based on the given graph wrapper.
		/// </summary>
		/// <param name="grap"></param>
		public DwS(zx grap)
		{
			m_grapWrapper = grap;

			// When the wrapper is a DVq, node kinds are read and written through it instead of the
			// local map.
			if (m_grapWrapper is DVq)
			{
				m_msl = (DVq) m_grapWrapper;
			} 
			else
			{
				m_msl = null;
				// Only a non-DVq wrapper needs a node map here; a DVq stores node kinds itself.
				// dispose frees this map only in that case.
				m_nValueHolder = Graph.OQ();
			}

			bxk = new Dx();
			m_eValueHolder = Graph.OE();
		}
		
		/// <summary>
		/// Initializes a new instance based on the given representation.
		/// </summary>
		/// <param name="msl"></param>
		public DwS(DVq msl) : this((zx) msl)
		{
		}
		
		#region Graph functions
		
		/// <summary>
		/// Gets the graph.
		/// </summary>
		public virtual Graph Graph
		{
			get
			{
				return m_grapWrapper.k();
			}
		}
		
		/// <summary>
		/// Gets the graph wrapper.
		/// </summary>
		public virtual zx GraphWrapper
		{
			get
			{
				return m_grapWrapper;
			}
		}
		
		/// <summary>
		/// Returns the reverse edge of the specified edge.
		/// </summary>
		/// <param name="edge"></param>
		/// <returns></returns>
		public virtual Dz getReverseEdge(Dz edge)
		{
			return m_grapWrapper.U(edge);
		}

		/// <summary>
		/// Sets the reverse edge of the specified edge.
		/// </summary>
		/// <param name="edge"></param>
		/// <param name="reverseEdge"></param>
		public virtual void setReverseEdge(Dz edge, Dz reverseEdge)
		{
			m_grapWrapper.A(edge, reverseEdge);
		}

		/// <summary>
		/// Returns a cursor over all faces.
		/// </summary>
		public virtual DUi getFaces()
		{
			return m_grapWrapper.Y();
		}

		/// <summary>
		/// Gets or sets the outer face.
		/// </summary>
		public virtual DUK OuterFace
		{
			get
			{
				return m_grapWrapper.s();
			}
			set
			{
				m_grapWrapper.d(value);
			}
		}

		/// <summary>
		/// Returns the number of faces.
		/// </summary>
		public virtual int getFaceCount()
		{
			return m_grapWrapper.X();
		}

		/// <summary>
		/// Returns the face of the specified edge.
		/// </summary>
		public virtual DUK getFace(Dz edge)
		{
			return m_grapWrapper.Gx(edge);
		}

		public virtual void refresh()
		{
			m_grapWrapper.h();
		}

		public virtual void update()
		{
			m_grapWrapper.f();
		}
		
		/// <summary>
		/// Creates a map that stores an index for each face.
		/// </summary>
		public virtual DUq createFaceIndexMap()
		{
			return m_grapWrapper.E();
		}

		/// <summary>
		/// Disposes a map created by createFaceIndexMap.
		/// </summary>
		public virtual void disposeFaceIndexMap(DUq map)
		{
			m_grapWrapper.a(map);
		}

		/// <summary>
		/// Gets whether the graph is planar.
		/// </summary>
		public virtual bool IsPlanar
		{
			get
			{
				return m_grapWrapper.p();
			}
		}
		
		public virtual void markEdge(Dz edge)
		{
			m_grapWrapper.Gd(edge);
		}
		
		/// <summary>
		/// Returns whether the specified edge is an inserted edge.
		/// </summary>
		public virtual bool isInsertedEdge(Dz edge)
		{
			return m_grapWrapper.Gj(edge);
		}
		#endregion
		
		#region storage
		/// <summary>
		/// Sets the kind of the specified node.
		/// </summary>
		/// <param name="n"></param>
		/// <param name="u"></param>
		protected virtual void setNodeVpaValue(wG n, int u)
		{
			if (m_msl == null)
			{
				NodeStorage val = getNodeVpa(n);
				val.setVpaValue(u);
			}
			else
			{
				m_msl.WT(n, u);
			}

		}
		/// <summary>
		/// Returns the kind of the specified node.
		/// </summary>
		/// <param name="n"></param>
		/// <returns></returns>
		protected virtual int getNodeVpaValue(wG n)
		{
			if (m_msl == null)
			{
				return getNodeVpa(n).getVpaValue();
			}
			else
			{
				return m_msl.d(n);
			}
		}
		#endregion

		#region topological classification
		/// <summary>
		/// Classifies all nodes according to the representation.
		/// </summary>
		public virtual void classifyNodes()
		{
			if (!(m_grapWrapper is DVq))
			{
				return;
			}

			DVq dsw = (DVq) m_grapWrapper; 
			wU nc = Graph.OT();
			while (nc.C)
			{
				wG n = nc.f;
				if (dsw.@as(n))
				{
					setNotClassified(n);
				}

				if (dsw.aJ(n))
				{
					setVertex(n);
				}

				if (dsw.av(n))
				{
					setBend(n);
				}

				nc.T();
			}
		}
		
		public virtual bool isVertex(wG n)
		{
			return getNodeVpaValue(n) == NODE_VERTEX;
		}

		public virtual void setVertex(wG n)
		{
			setNodeVpaValue(n, NODE_VERTEX);
		}

		public virtual bool isNotClassified(wG n)
		{
			return getNodeVpaValue(n) == NODE_NOT_CLASSIFIED;
		}

		public virtual void setNotClassified(wG n)
		{
			setNodeVpaValue(n, NODE_NOT_CLASSIFIED);
		}

		public virtual int countVertices()
		{
			int count = 0;

			wU nc = Graph.OT();
			while (nc.C)
			{
				if (isVertex(nc.f))
					count++;

				nc.T();
			}

			return count;
		}
		
		public virtual void setBend(wG n)
		{
			setNodeVpaValue(n, NODE_BEND);
		}

		public virtual bool isBend(wG n)
		{
			return getNodeVpaValue(n) == NODE_BEND;
		}

		public virtual bool isVertexOrBend(wG n)
		{
			return isBend(n) || isVertex(n);
		}

		public virtual void setEdgeIntValue(Dz e, int x)
		{
			getEdgeStorage(e).IntValue = x;
		}

		public virtual void setEdgeIntValue(Dz e, double x)
		{
			getEdgeStorage(e).IntValue = wF.Lu(Ux.Ch.Ci.s(x + eps, 'ƨ', 507));
		}

		public virtual int getEdgeIntValue(Dz e)
		{
			return getEdgeStorage(e).IntValue;
		}

		public virtual String getEdgeStrValue(Dz e)
		{
			return getEdgeStorage(e).StrValue;
		}

		public virtual void setEdgeStrValue(Dz e, String x)
		{
			getEdgeStorage(e).StrValue = x;
		}

		public virtual void setEdgeStrValue(Dz e, char x)
		{
			char[] ch;
			char[] temp_char_array = new char[1];
			temp_char_array[0] = x;
			ch = temp_char_array;
			getEdgeStorage(e).StrValue = new String(ch);
		}

		public virtual void setEdgeStrValue(Dz e, DUF x)
		{
			getEdgeStorage(e).StrValue = x.ToString();
		}

		/// <summary>
		/// Sets the reversed shape of the specified edge at its reverse edge.
		/// </summary>
		/// <param name="e"></param>
		public virtual void revertEdgeStrValue(Dz e)
		{
			Dz r_e = getReverseEdge(e);
			String t = getEdgeStrValue(e);
			if (t == null)
			{
				setEdgeStrValue(r_e, (String) null);
			}
			else
			{
				setEdgeStrValue(r_e, reverseStrValue(t));
			}
		}

		public static String reverseStrValue(String value)
		{
			StringBuilder reverseStr = new StringBuilder();

			for (int i = value.Length - 1; i >= 0; i--)
			{
				DUF type = DUF.E(value[i]);
				type = type.d();

				reverseStr.Append(type.ToString());
			}

			return reverseStr.ToString();
		}
		
		/// <summary>
		/// Assigns shapes to all edges, face by face, starting at the given edge
		/// with the given direction and following the given patterns.
		/// </summary>
		public virtual void assignEdgeShapes(wM patternMap, Dz edge, DUF side)
		{
			DUK face;
			// Both arrays are indexed by the position of each face in the face cursor, which the
			// index map records below.
			bool[] faceDone = new bool[getFaceCount()];
			Dz[] startEdges = new Dz[getFaceCount()];
			DUq faceIndex = createFaceIndexMap();
			int counter = 0;

			DUi fc = getFaces();
			while (fc.C)
			{
				DUK f = fc.hd();
				faceIndex.sB(f, counter);
				startEdges[counter] = null;
				faceDone[counter] = false;
				counter++;
				fc.T();
			}

			DUi faces = getFaces();
			// The walk begins in the face of the reverse edge. The given edge gets the start
			// direction, so that the first face can derive its incoming direction from it.
			Dz startEdge = getReverseEdge(edge);
			DUK startFace = getFace(startEdge);
			setEdgeStrValue(getReverseEdge(startEdge), side.ToString());
			startEdges[faceIndex.q(startFace)] = startEdge;
			int doneCount = 0;
			face = startFace;

			// Each face is processed once, and only after one of its edges has been given as a
			// start edge by a neighbouring face. This relies on every face being reachable through
			// reverse edges; otherwise doneCount never reaches the face count.
			while (doneCount < getFaceCount())
			{
				int index = faceIndex.q(face);
				// The face cursor is reused cyclically. When it runs out it is recreated, so
				// skipped faces are visited again later.
				if (faceDone[index] || startEdges[index] == null)
				{
					faces.T();
					if (!faces.C)
					{
						faces = getFaces();
					}
					face = faces.hd();
					continue;
				}

				Dz current = startEdges[index];
				// The incoming direction is the first segment of the reverse edge, flipped to
				// point along the current edge.
				DUF direction = DUF.E(getEdgeStrValue(getReverseEdge(current))[0]);
				direction = direction.d();

				wD ec = face.h();
				while (ec.b != current)
				{
					ec.T();
				}

				Dz first = current;
				do
				{
					ec.Bo();
					current = ec.b;

					DUF type = direction;
					type = type.d();
					// The turn at the start of the edge is applied by its angle value.
					type = type.xL(getEdgeIntValue(current));

					String pattern = (String) patternMap.m(current);
					String shape = null;
					if (pattern.Length <= 0)
					{
						shape = type.ToString();
					}
					else
					{
						StringBuilder buf = new StringBuilder(type.ToString());
						// Each '<' or '>' turns once more before appending a segment. For example,
						// a pattern of "<>" yields a three-segment shape.
						for (int i = 0; i < pattern.Length; i++)
						{
							if (pattern[i] == '<')
							{
								type = type.h();
							}

							if (pattern[i] == '>')
							{
								type = type.c();
							}

							buf.Append(type.ToString());
						}
						shape = buf.ToString();
					}

					setEdgeStrValue(current, shape);
					// The reverse edge becomes the start edge of the adjacent face. A later edge
					// may overwrite it before that face is processed.
					startEdges[faceIndex.q(getFace(getReverseEdge(current)))] = getReverseEdge(current);
					// The direction of the last segment becomes the incoming direction for the
					// next edge of the face.
					direction = DUF.E(shape[shape.Length - 1]);
				}
				while (current != first);

				faceDone[index] = true;
				doneCount++;
			}

			disposeFaceIndexMap(faceIndex);
		}
		
		/// <summary>
		/// Counts the edges at the specified node by the direction of their first segment.
		/// </summary>
		public virtual int[] countEdgeTypes(wG n)
		{
			int[] r = new int[4];
			wD ec = n.rY();
			while (ec.C)
			{
				Dz edge = ec.b;
				DUF type = DUF.E(getEdgeStrValue(edge)[0]);
				// The result is indexed by l(), so l() must lie in 0..3.
				r[type.l()]++;
				ec.T();
			}

			return r;
		}

		public virtual int[][] kandinsky2(wG n)
		{
			int[] r1 = new int[3];
			int[] r2 = new int[3];
			int[] r3 = new int[3];
			int[] r4 = new int[3];
			int[][] r = new int[][] { r1, r2, r3, r4};

			wD ec = n.rY();

			while (ec.C)
			{
				Dz edge = ec.b;
				DUF type = DUF.E(getEdgeStrValue(edge)[0]);

				// Column 1 counts edges ending at vertices or unclassified nodes. Column 0 counts
				// edges whose far end has angle 1, and column 2 those whose far end has angle 3.
				if (isNotClassified(edge.H) || isVertex(edge.H))
				{
					r[type.l()][1]++;
				}
				else if (getEdgeIntValue(getReverseEdge(edge)) == 1)
				{
					r[type.l()][0]++;
				}
				else if (getEdgeIntValue(getReverseEdge(edge)) == 3)
				{
					r[type.l()][2]++;
				}
				else
				{
					wx.f("Cannot classify edge : " + edge);
				}

				ec.T();
			}
			return r;
		}

		public virtual int getEdgeTypeIndex(Dz e)
		{
			DUF type = DUF.E(getEdgeStrValue(e)[0]);
			return type.l();
		}

		public virtual DUF getEdgeType(Dz e)
		{
			return DUF.E(getEdgeStrValue(e)[0]);
		}

		/// <summary>
		/// Gets the width value of the specified edge.
		/// </summary>
		public virtual int getEdgeWith(Dz e)
		{
			EdgeStorage es = getEdgeStorage(e);
			return es.Width;
		}

		/// <summary>
		/// Checks whether the width value of the specified edge has been set.
		/// </summary>
		public virtual bool isEdgeWithSet(Dz e)
		{
			EdgeStorage es = getEdgeStorage(e);
			// int.MinValue marks a width that has never been set.
			return !(es.Width == int.MinValue);
		}

		/// <summary>
		/// Sets the width value of the specified edge.
		/// </summary>
		public virtual void setEdgeWith(Dz e, int i)
		{
			EdgeStorage es = getEdgeStorage(e);
			es.Width = i;
		}

		/// <summary>
		/// Gets the length of the specified edge.
		/// </summary>
		public virtual double getEdgeLength(Dz e)
		{
			EdgeStorage es = getEdgeStorage(e);
			return es.Length;
		}

		/// <summary>
		/// Sets the length of the specified edge.
		/// </summary>
		public virtual void setEdgeLength(Dz e, double i)
		{
			EdgeStorage es = getEdgeStorage(e);
			es.Length = i;
		}

		public virtual void setSourceY(Dz e, int i)
		{
			getEdgeStorage(e).Y = i;
		}

		public virtual void setTargetY(Dz e, int i)
		{
			getEdgeStorage(e).X = i;
		}

		public virtual int getSourceY(Dz e)
		{
			return getEdgeStorage(e).Y;
		}

		public virtual int getTargetY(Dz e)
		{
			return getEdgeStorage(e).X;
		}

		public virtual void addEntry(DUb entry)
		{
			bxk.Add(entry);
		}

		public virtual Dq Entries
		{
			get
			{
				return bxk.Y();
			}
		}

		/// <summary>
		/// Splits an edge with a simple shape into a path and copies
		/// directions and angles to the path edges.
		/// </summary>
		public virtual wL splitEdge(Dz edge, int count)
		{
			DVq dsw = (DVq) GraphWrapper;
			// Only one-segment shapes can be copied unchanged onto every path edge.
			if (getEdgeStrValue(edge).Length != 1)
			{
				throw new Exception("Shape not simple: " + getEdgeStrValue(edge));
			}

			DUF type = getEdgeType(edge);
			DUF reverseType = type.d();
			int sourceAngle = getEdgeIntValue(edge);
			int targetAngle = getEdgeIntValue(getReverseEdge(edge));

			wL path = dsw.WT(edge, count);
			wD ec = path.h();
			while (ec.C)
			{
				Dz pathEdge = ec.b;
				setEdgeStrValue(pathEdge, type);
				setEdgeStrValue(getReverseEdge(pathEdge), reverseType);

				// Only the path edge that reaches the old target keeps the target angle. Inner
				// path nodes get angle 2, a straight continuation.
				if (pathEdge.H == edge.H)
				{
					setEdgeIntValue(getReverseEdge(pathEdge), targetAngle);
				}
				else
				{
					setEdgeIntValue(getReverseEdge(pathEdge), 2);
				}

				if (pathEdge.M == edge.M)
				{
					setEdgeIntValue(pathEdge, sourceAngle);
				}
				else
				{
					setEdgeIntValue(pathEdge, 2);
				}

				// New inner path nodes stay unclassified rather than becoming bends.
				if (pathEdge.H != edge.H)
				{
					setNotClassified(pathEdge.H);
				}

				ec.T();
			}
			return path;
		}

		/// <summary>
		/// Replaces an edge whose shape has more than one segment by a path
		/// with bend nodes.
		/// </summary>
		public virtual void insertBends(Dz edge)
		{
			if (m_grapWrapper.Gj(edge))
			{
				throw new ArgumentException("Edge: " + edge + " is inserted !");
			}

			String shape = getEdgeStrValue(edge);
			if (shape.Length == 1)
			{
				return;
			}

			Dz reverse = getReverseEdge(edge);
			String reverseShape = getEdgeStrValue(reverse);
			DVq dsw = (DVq) GraphWrapper;
			// A shape of k segments needs k-1 new nodes and k path edges, one per segment.
			wL path = dsw.WT(edge, shape.Length - 1);
			int counter = 0;
			wD ec = path.h();
			while (ec.C)
			{
				Dz pathEdge = ec.b;
				Dz pathReverse = getReverseEdge(pathEdge);
				wG target = pathEdge.H;

				if (counter == 0)
				{
					setEdgeIntValue(pathEdge, getEdgeIntValue(edge));
				}
				else
				{
					// The angle at a bend is derived from the difference of the two consecutive
					// segment directions.
					int prev = DUF.E(shape[counter - 1]).l();
					int cur = DUF.E(shape[counter]).l();
					setEdgeIntValue(pathEdge, DUF.U(prev - cur).l());
				}

				if (counter != shape.Length - 1)
				{
					// The reverse shape runs backwards. Path edge number counter matches reverse
					// index length-counter-1, and its predecessor is at length-counter-2.
					int prevReverse = DUF.E(reverseShape[reverseShape.Length - counter - 2]).l();
					int curReverse = DUF.E(reverseShape[reverseShape.Length - counter - 1]).l();
					setEdgeIntValue(pathReverse, DUF.U(prevReverse - curReverse).l());
					setBend(target);
					dsw.aW(target);
				}
				else
				{
					setEdgeIntValue(pathReverse, getEdgeIntValue(reverse));
				}

				// A '+' segment leaves the stored shape of that path edge as it was.
				if (shape[counter] != '+')
				{
					setEdgeStrValue(pathEdge, shape[counter]);
				}

				if (reverseShape[reverseShape.Length - counter - 1] != '+')
				{
					setEdgeStrValue(pathReverse, reverseShape[reverseShape.Length - counter - 1]);
				}

				counter++;
				ec.T();
			}
		}
	
		/// <summary>
		/// Removes bend nodes whose two edges continue in the same direction.
		/// </summary>
		public virtual void removeStraightBends()
		{
			Graph g = Graph;
			DVq dsw = (DVq) GraphWrapper;

			wU nc = g.OT();
			while (nc.C)
			{
				wG node = nc.f;
				if (isBend(node))
				{
					wD ec = node.rY();
					Dz first = ec.b;
					ec.T();
					Dz second = ec.b;

					// The bend is straight when the flipped direction of the first edge equals the
					// direction of the second.
					if (getEdgeType(first).d().xL(getEdgeType(second)))
					{
						Dz firstReverse = ((zx) dsw).U(first);
						Dz secondReverse = ((zx) dsw).U(second);
						String shape = getEdgeStrValue(firstReverse);
						shape = shape + wF.E(getEdgeStrValue(second), 1);
						double firstAngle = getEdgeIntValue(firstReverse);
						double secondAngle = getEdgeIntValue(secondReverse);
						// Outer-face membership is captured before aL replaces the node, because
						// the faces change afterwards.
						bool firstInOuterFace = dsw.Gx(first) == dsw.s();
						bool reverseInOuterFace = dsw.Gx(firstReverse) == dsw.s();

						Dz newEdge = dsw.aL(node);
						Dz newReverse = ((zx) dsw).U(newEdge);

						// Which of the two new edges runs from the first neighbour to the second
						// decides where the merged shape and angles are stored.
						if (newEdge.M == firstReverse.M && newEdge.H == second.H)
						{
							setEdgeStrValue(newEdge, shape);
							revertEdgeStrValue(newEdge);
							setEdgeIntValue(newEdge, firstAngle);
							setEdgeIntValue(newReverse, secondAngle);

							if (reverseInOuterFace)
							{
								dsw.d(dsw.Gx(newEdge));
							}

							if (firstInOuterFace)
							{
								dsw.d(dsw.Gx(newReverse));
							}

							// Coordinates are copied only when the graph carries layout data.
							if (g is wa)
							{
								wa layout = (wa) g;
								layout.S(newEdge, layout.on(firstReverse));
								layout.b(newEdge, layout.od(second));
								layout.D(newEdge, wE.k);
							}
						}
						else if (newEdge.M == secondReverse.M && newEdge.H == first.H)
						{
							setEdgeStrValue(newReverse, shape);
							revertEdgeStrValue(newReverse);
							setEdgeIntValue(newEdge, secondAngle);
							setEdgeIntValue(newReverse, firstAngle);

							if (firstInOuterFace)
							{
								dsw.d(dsw.Gx(newEdge));
							}

							if (reverseInOuterFace)
							{
								dsw.d(dsw.Gx(newReverse));
							}

							if (g is wa)
							{
								wa layout = (wa) g;
								layout.S(newEdge, layout.on(secondReverse));
								layout.b(newEdge, layout.od(first));
								layout.D(newEdge, wE.k);
							}
						}
						else
						{
							throw new Exception("Error in remove 180 degree bends");
						}
					}
				}

				nc.T();
			}

			// The wrapper is refreshed once, after all merges.
			dsw.h();
		}

		/// <summary>
		/// Removes all bend nodes and stores them as bend points of the merged edges.
		/// </summary>
		public virtual void removeBends()
		{
			wa g = (wa) Graph;
			DVq dsw = (DVq) GraphWrapper;

			wU nc = g.OT();
			while (nc.C)
			{
				wG node = nc.f;
				if (isBend(node))
				{
					wD ec = node.rY();
					Dz first = ec.b;
					ec.T();
					Dz second = ec.b;

					Dz firstReverse = ((zx) dsw).U(first);
					Dz secondReverse = ((zx) dsw).U(second);

					DV sourcePoint = g.on(firstReverse);
					DV targetPoint = g.od(second);
					DV bendPoint = g.d(node);
					// Bend points are kept in path order: those of the first edge, the removed
					// node, then those of the second edge.
					Dx bends = g.ov(firstReverse);
					bends.Add(bendPoint);
					bends.ak(g.ov(second));

					Dz newEdge = dsw.aL(node);
					Dz newReverse = ((zx) dsw).U(newEdge);

					if (newEdge.M == firstReverse.M && newEdge.H == second.H)
					{
						g.S(newEdge, sourcePoint);
						g.b(newEdge, targetPoint);
						g.D(newEdge, bends);

						Vj.d(g, newReverse, newEdge);
					}
					else if (newEdge.M == secondReverse.M && newEdge.H == first.H)
					{
						g.S(newReverse, sourcePoint);
						g.b(newReverse, targetPoint);
						g.D(newReverse, bends);

						Vj.d(g, newEdge, newReverse);
					}
					else
					{
						throw new Exception("Error in remove bend");
					}
				}

				nc.T();
			}

			dsw.h();
		}

		/// <summary>
		/// Checks the shape for consistency.
		/// </summary>
		public virtual void checkShape()
		{
			wx.l(this, "Check if all necessary data is set..");
			wD dataCursor = Graph.OI();
			while (dataCursor.C)
			{
				Dz e = dataCursor.b;
				if (getEdgeStrValue(e) == null)
				{
					throw new Exception("Null shape !");
				}

				if (getEdgeStrValue(e).Length == 0)
				{
					throw new Exception("Empty shape !");
				}

				// Angles are counted in quarter turns, so only 0..4 are allowed.
				if (getEdgeIntValue(e) < 0 || getEdgeIntValue(e) > 4)
				{
					throw new Exception("Angle out of bounds !");
				}

				dataCursor.T();
			}

			wx.M(this, 0, "Check if reverse directions are compatible..");
			wD reverseCursor = Graph.OI();
			while (reverseCursor.C)
			{
				Dz e = reverseCursor.b;
				String shape = getEdgeStrValue(e);
				String reverse = reverseStrValue(shape);
				if (reverse != getEdgeStrValue(getReverseEdge(e)))
				{
					throw new Exception("Shapes are not compatible for " + e + " !");
				}

				reverseCursor.T();
			}

			wx.M(this, 0, "Check if sum of angles around a node is four..");
			wU sumCursor = Graph.OT();
			while (sumCursor.C)
			{
				wG n = sumCursor.f;
				int angleSum = 0;
				// Nodes with an H of 0 start at 4, so they pass without any edges.
				if (n.H == 0)
				{
					angleSum = 4;
				}

				wD ec = n.rY();
				while (ec.C)
				{
					angleSum += getEdgeIntValue(ec.b);
					ec.T();
				}

				if (angleSum != 4)
				{
					throw new Exception("Node [" + n + "] has anglesum != 4 (" + angleSum + ") !");
				}

				sumCursor.T();
			}

			wx.M(this, 0, "Check if angles are compatible with shape..");
			wU angleCursor = Graph.OT();
			while (angleCursor.C)
			{
				wD ec = angleCursor.f.rY();
				while (ec.C)
				{
					Dz e = ec.b;
					Dz next = m_grapWrapper.Hu(e);
					int type = getEdgeTypeIndex(e);
					int nextType = getEdgeTypeIndex(next);
					int angle = getEdgeIntValue(next);
					// In C#, % can be negative, so 4 is added. For example, types 3 and 0 give -3,
					// which becomes 1.
					int diff = (nextType - type) % 4;
					if (diff < 0)
					{
						diff += 4;
					}

					// An angle of 4 compares as 0, matching two edges with the same direction.
					if (diff != angle % 4)
					{
						throw new Exception("Angle <-> shape inconsistency ( " + e + "[" + getEdgeStrValue(e) + "],  "
							+ next + "[" + getEdgeStrValue(next) + "], angle field " + angle + ", shape: " + diff + " ) !");
					}

					ec.T();
				}

				angleCursor.T();
			}

			wx.M(this, 0, "Check if outer face is set correctly..");
			if (OuterFace == null)
			{
				throw new Exception("No outer face defined !");
			}

			DUK of = OuterFace;
			bool physicAssert = false;

			DUi f_iterator = getFaces();
			while (f_iterator.C)
			{
				DUK f = f_iterator.hd();
				if (of == f)
				{
					physicAssert = true;
				}

				f_iterator.T();
			}

			if (!physicAssert)
			{
				throw new Exception("Non existing face set to outer face : " + of);
			}
		}

		/// <summary>
		/// Writes the edges around each node with their shapes.
		/// </summary>
		public virtual void printNodes()
		{
			wU nc = Graph.OT();
			while (nc.C)
			{
				wG n = nc.f;
				wx.f("node: " + n + " index: " + n.e);

				String text = String.Empty;
				wD ec = n.rY();
				for (int i = 0; i < ec.u; i++)
				{
					Dz e = ec.b;
					text += getEdgeStrValue(e);
					wG opposite = e.U(n);
					if (isBend(opposite))
					{
						wD oc = opposite.rY();
						if (oc.b == getReverseEdge(e))
						{
							oc.Bo();
						}
						text += getEdgeStrValue(oc.b);
					}

					text += " , ";
					ec.Bo();
				}

				wx.f("\t" + text);
				nc.T();
			}
		}

		/// <summary>
		/// Checks that every edge has a shape with exactly one segment.
		/// </summary>
		public virtual void checkIfSimple()
		{
			wD ec = Graph.OI();
			while (ec.C)
			{
				Dz e = ec.b;
				if (getEdgeStrValue(e) == null)
				{
					throw new Exception("Null shape !");
				}
			
				if (getEdgeStrValue(e).Length != 1)
				{
					throw new Exception("non-simple shape !");
				}

				ec.T();
			}
		}

		/// <summary>
		/// Checks the angle sum of every face.
		/// </summary>
		public virtual void checkFaceAngles()
		{
			// The face sums assume one segment per edge.
			checkIfSimple();
			DUi fc = getFaces();
			while (fc.C)
			{
				DUK face = fc.hd();
				int angleSum = 0;
				int edgeCount = 0;

				wD ec = face.h();
				while (ec.C)
				{
					angleSum += getEdgeIntValue(ec.b);
					edgeCount++;
					ec.T();
				}

				if (OuterFace == face)
				{
					// In quarter turns, the outer face must sum to 2m+4 and an inner face to 2m-4
					// for m edges. For example, a square inner face has 4 edges of angle 1, giving
					// 4 = 2*4-4.
					if (angleSum != 2 * edgeCount + 4)
					{
						throw new Exception("Outer Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount + 4) + " ) !");
					}
				}
				else if (angleSum != 2 * edgeCount - 4)
				{
					throw new Exception("Inner Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount - 4) + " ) !");
				}

				fc.T();
			}
		}

		public virtual void checkPlanarity()
		{
			if (!IsPlanar)
			{
				throw new Exception("Graph is not planar !");
			}
		}
			
		protected virtual bool isConvex(Dz e)
		{
			Dz next = m_grapWrapper.Hu(m_grapWrapper.U(e));
			int angle = getEdgeIntValue(next);
			// Only convex (1) and reflex (3) angles are defined here; any other angle throws.
			switch (angle)
			{
				case 1:
					return true;
				case 3:
					return false;
			}

			throw new Exception("Undefined Angle: " + angle);
		}

		protected virtual bool isZigZag(Dz e)
		{
			Dz prev = m_grapWrapper.GG(e);

			if (!isNotClassified(e.M))
			{
				return false;
			}

			if (!isBend(e.H))
			{
				return false;
			}

			if (!isBend(prev.H))
			{
				return false;
			}

			if (getEdgeIntValue(e) != 0)
			{
				return false;
			}

			if (!isConvex(prev))
			{
				return false;
			}

			return !isConvex(e);
		}

		/// <summary>
		/// Marks the edges that belong to zero degree angles at bends.
		/// </summary>
		public virtual bool[] findZeroAngleEdges()
		{
			bool[] marked = new bool[Graph.V];

			wU nc = Graph.OT();
			while (nc.C)
			{
				wG n = nc.f;
				if (isNotClassified(n))
				{
					wD ec = n.rY();
					while (ec.C)
					{
						Dz e = ec.b;
						if (isBend(e.H))
						{
							Dz next = m_grapWrapper.Hu(e);
							Dz prev = m_grapWrapper.GG(e);

							if (getEdgeIntValue(next) == 0)
							{
								if (!isBend(next.H))
								{
									marked[e.G] = true;
								}
								else if (isConvex(next) && isConvex(e))
								{
									marked[e.G] = true;
								}
							}

							if (getEdgeIntValue(e) == 0)
							{
								if (!isBend(prev.H))
								{
									marked[e.G] = true;
								}
								else if (!isConvex(prev) && !isConvex(e))
								{
									marked[e.G] = true;
								}
							}
						}

						ec.T();
					}
				}

				nc.T();
			}

			DUi fc = m_grapWrapper.Y();
			while (fc.C)
			{
				DUK face = fc.hd();
				Dz start = null;
				wD ec = face.h();
				while (ec.C)
				{
					start = ec.b;
					if (isNotClassified(start.M))
					{
						if (!isZigZag(start))
						{
							break;
						}
					}
					else if (!isNotClassified(start.H))
					{
						break;
					}

					ec.T();
				}

				// When no start edge was found, the cursor is reset; otherwise it is stepped back
				// so that the walk begins at start.
				if (!ec.C)
				{
					ec.R();
				}
				else
				{
					ec.Bo();
				}

				while (ec.b != start)
				{
					Dz e = ec.b;
					Dz prev = m_grapWrapper.GG(e);
					if (isZigZag(e))
					{
						Dz opposite = m_grapWrapper.U(m_grapWrapper.Hu(m_grapWrapper.U(prev)));
						if (!marked[opposite.G])
						{
							marked[prev.G] = true;
						}
						else
						{
							marked[e.G] = true;
						}
					}

					ec.Bo();
				}

				fc.T();
			}

			return marked;
		}

		/// <summary>
		/// Checks that the shape satisfies the Kandinsky conditions.
		/// </summary>
		public virtual void checkKandinsky()
		{
			bool[] zeroAngleEdges = findZeroAngleEdges();
			wK[] lists = new wK[4];
			for (int i = 0; i < 4; i++)
			{
				lists[i] = new wK();
			}

			wU nc = Graph.OT();
			while (nc.C)
			{
				wG node = nc.f;
				for (int i = 0; i < 4; i++)
				{
					lists[i].Clear();
				}

				wD ec = node.rY();
				Dz start = null;
				while (ec.C)
				{
					// The walk around the node begins at an edge with a positive angle.
					if (getEdgeIntValue(ec.b) > 0)
					{
						start = ec.b;
						break;
					}

					ec.T();
				}

				if (start == null)
				{
					nc.T();
					continue;
				}
				Dz current = start;
				do
				{
					current = m_grapWrapper.Hu(current);
					lists[getEdgeType(current).X()].Add(current);
				}
				while (current != start);

				for (int i = 0; i < 4; i++)
				{
					int count = 0;
					for (int j = 0; j < lists[i].Count; j++)
					{
						Dz edge = (Dz) lists[i].k(j);
						if (!zeroAngleEdges[edge.G])
						{
							// For each direction, at most one edge around a node may be left out
							// of the zero-angle set.
							if (count > 0)
							{
								throw new Exception("More than one non Kandinsky edge !");
							}

							count++;
						}
					}
				}

				nc.T();
			}

			wU bendCursor = Graph.OT();
			while (bendCursor.C)
			{
				wG bend = bendCursor.f;
				if (isBend(bend))
				{
					int count = 0;
					wD ec = bend.rO();
					while (ec.C)
					{
						if (zeroAngleEdges[ec.b.G])
						{
							count++;
						}

						ec.T();
					}

					// A bend may carry at most one zero-degree angle.
					if (count > 1)
					{
						throw new Exception("Bend: " + bend + " is assigned to two zero-degree angles !");
					}
				}

				bendCursor.T();
			}
		}

		/// <summary>
		/// Releases the maps and, if it was created here, the graph wrapper.
		/// </summary>
		public virtual void dispose()
		{
			Graph.Tm(m_eValueHolder);
			if (m_msl == null)
			{
				Graph.TG(m_nValueHolder);
			}

			if (m_rep_was_generated)
			{
				m_grapWrapper.vu();
			}
		}

		/// <summary>
		/// Gets the total number of bends.
		/// </summary>
		public virtual int BendCount
		{
			get
			{
				int count = 0;
				wD ec = Graph.OI();
				while (ec.C)
				{
					Dz e = ec.b;
					count += getEdgeStrValue(e).Length - 1;
					ec.T();
				}

				// Each bend is counted on both an edge and its reverse, hence the halving. For
				// example, two-segment shapes on both directions give 2, which is one bend.
				return count / 2;
			}
		}

		/// <summary>
		/// Gets a text listing the shape of each edge around each node.
		/// </summary>
		public virtual String ShapeDescription
		{
			get
			{
				StringBuilder buf = new StringBuilder();
				wU nc = Graph.OT();
				while (nc.C)
				{
					wD ec = nc.f.rY();
					while (ec.C)
					{
						Dz e = ec.b;
						buf.Append(e + ": " + getEdgeStrValue(e) + "\n");
						ec.T();
					}
					nc.T();
				}

				return buf.ToString();
			}
		}

		/// <summary>
		/// Gets a text listing the angle of each edge.
		/// </summary>
		public virtual String AngleDescription
		{
			get
			{
				StringBuilder buf = new StringBuilder();
				wD ec = Graph.OI();
				while (ec.C)
				{
					Dz e = ec.b;
					buf.Append(e + ": " + getEdgeIntValue(e) + "\n");
					ec.T();
				}

				return buf.ToString();
			}
		}

		protected virtual NodeStorage getNodeVpa(wG n)
		{
			// Node storage is created on first access, so an unset node reads as not classified
			// (0).
			NodeStorage val = (NodeStorage) m_nValueHolder.m(n);
			if (val == null)
			{
				val = initializeNodeVpa();
				m_nValueHolder.m(n, val);
			}
			return val;
		}

		protected virtual NodeStorage initializeNodeVpa()
		{
			return new NodeStorage();
		}

		protected virtual EdgeStorage getEdgeStorage(Dz n)
		{
			EdgeStorage val;
			val = (EdgeStorage) m_eValueHolder.m(n);
			// Edge storage is created on first access with width unset and length 1.
			if (val == null)
			{
				val = initializeEdgeStorage();
				m_eValueHolder.m(n, val);
			}
			return val;
		}

		protected virtual EdgeStorage initializeEdgeStorage()
		{
			return new EdgeStorage(this);
		}
		#endregion

		#region storage classes
		/// <summary>
		/// Represents a node storage.
		/// </summary>
		public sealed class NodeStorage 
		{
			/// <summary>
			/// The node kind
			/// </summary>
			private int i;

			internal int getVpaValue()
			{
				return i;
			}

			internal void setVpaValue(int c)
			{
				i = c;
			}

			public NodeStorage()
			{
			}
		}

		/// <summary>
		/// Represents an edge storage.
		/// </summary>
		public class EdgeStorage : DVq.VUk
		{
			/// <summary>
			/// The edge int value
			/// </summary>
			private int m_edgeInt;

			/// <summary>
			/// The edge value
			/// </summary>
			private String m_edgeValue;

			internal int Y;
			internal int X;
			private readonly DwS outer;

			public virtual int IntValue
			{
				get
				{
					return m_edgeInt;
				}
				set
				{
					m_edgeInt = value;
				}
			}

			public virtual String StrValue
			{
				get
				{
					return m_edgeValue;
				}
				set
				{
					m_edgeValue = value;
				}
			}

			public virtual int Width
			{
				get
				{
					return m_edgeWith;
				}
				set
				{
					m_edgeWith = value;
				}
			}

			public virtual double Length
			{
				get
				{
					return m_length;
				}
				set
				{
					m_length = value;
				}
			}

			/// <summary>
			/// The edge width
			/// </summary>
			private int m_edgeWith = int.MinValue;

			/// <summary>
			/// The edge length value
			/// </summary>
			private double m_length = 1;

			/// <summary>
			/// Initializes a new edge storage.
			/// </summary>
			internal EdgeStorage(DwS outer)
			{
				this.outer = outer;
			}
		}
		#endregion
	}
}
