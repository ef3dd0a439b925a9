/*
 * Attaches shape data to an embedded graph. Each half-edge gets an angle, a shape string of
 * direction characters and a few spare values, and each node gets a mark of 0, 1 or 2. J derives
 * every shape face by face from bend patterns, N and WU split an edge into single-direction parts,
 * and kk and kQ merge away mark-2 nodes. kD, ke, kb and kn check the result and throw on a
 * violation. Edge data sits in a graph map filled lazily by ii; node marks go to the extended
 * embedding when there is one, otherwise to a node map, and ks releases both.
 */
using System;
using System.Text;

namespace W
{
	internal partial class Kwp
	{
		/// <summary>
		/// Added to a double angle in YU(Kz, double) before it is converted, so a value that lands
		/// just below a whole step still converts as intended.
		/// </summary>
		private static double AngleEpsilon = 0.001;

		private KcX embedding;

		/// <summary>
		/// The same object as embedding when that is a KYu, else null; node marks then live in it
		/// and nodeData stays unset.
		/// </summary>
		private KYu extendedEmbedding;

		private sp edgeData;

		/// <summary>
		/// Used only when extendedEmbedding is null; it is filled lazily by ia(sH).
		/// </summary>
		private si nodeData;

		/// <summary>
		/// Set only by the constructor that builds its own KcX, so ks tears the embedding down only
		/// in that case.
		/// </summary>
		private bool ownsEmbedding;

		/// <summary>
		/// This accessor and every member down to A(Kz) forward straight to the embedding and hold
		/// no state of their own.
		/// </summary>
		public virtual zaldaNia.jalsaTro.Algorithms.Graph p()
		{
			return embedding.k();
		}

		public virtual KcX o()
		{
			return embedding;
		}

		public virtual Kz ij(Kz edge)
		{
			return embedding.v(edge);
		}

		public virtual void YD(Kz edge, Kz twin)
		{
			embedding.J(edge, twin);
		}

		public virtual KwT F()
		{
			return embedding.L();
		}

		public virtual Kwo y()
		{
			return embedding.s();
		}

		public virtual void a(Kwo face)
		{
			embedding.d(face);
		}

		public virtual int I()
		{
			return embedding.h();
		}

		public virtual Kwo I(Kz edge)
		{
			return embedding.S(edge);
		}

		public virtual void P()
		{
			embedding.I();
		}

		public virtual void L()
		{
			embedding.N();
		}

		public virtual Kwu J()
		{
			return embedding.A();
		}

		public virtual void a(Kwu faceIndex)
		{
			embedding.a(faceIndex);
		}

		public virtual bool c()
		{
			return embedding.p();
		}

		public virtual void @is(Kz edge)
		{
			embedding.mY(edge);
		}

		public virtual bool A(Kz edge)
		{
			return embedding.mm(edge);
		}

		/// <summary>
		/// Routes a node mark to the extended embedding when there is one, else to the lazily
		/// created OgV in nodeData; il(sH) reads from the same place.
		/// </summary>
		protected virtual void YD(sH node, int mark)
		{
			if (extendedEmbedding == null)
			{
				ia(node).w(mark);
				return;
			}
			extendedEmbedding.XD(node, mark);
		}

		protected virtual int il(sH node)
		{
			if (extendedEmbedding == null)
			{
				return ia(node).r();
			}
			return extendedEmbedding.d(node);
		}

		/// <summary>
		/// Has effect only on an extended embedding. Its predicates are tested in order kO, kT, kG,
		/// so a node that passes more than one keeps the last mark set: 0, then 1, then 2.
		/// </summary>
		public virtual void M()
		{
			if (!(embedding is KYu))
			{
				return;
			}
			KYu extended = (KYu)embedding;
			sc nodes = p().S();
			while (nodes.W)
			{
				sH node = nodes.I;
				if (extended.kO(node))
				{
					iV(node);
				}
				if (extended.kT(node))
				{
					iE(node);
				}
				if (extended.kG(node))
				{
					ij(node);
				}
				nodes.V();
			}
		}

		public virtual bool @is(sH node)
		{
			return il(node) == 1;
		}

		public virtual void iE(sH node)
		{
			YD(node, 1);
		}

		public virtual bool ib(sH node)
		{
			return il(node) == 0;
		}

		public virtual void iV(sH node)
		{
			YD(node, 0);
		}

		/// <summary>
		/// Counts the nodes marked 1 over one pass of the graph's node cursor.
		/// </summary>
		public virtual int kF()
		{
			int count = 0;
			sc nodes = p().S();
			while (nodes.W)
			{
				if (@is(nodes.I))
				{
					count++;
				}
				nodes.V();
			}
			return count;
		}

		public virtual void ij(sH node)
		{
			YD(node, 2);
		}

		public virtual bool ii(sH node)
		{
			return il(node) == 2;
		}

		/// <summary>
		/// True for mark 2 or mark 1; mark 0 and any other value give false.
		/// </summary>
		public virtual bool ik(sH node)
		{
			if (ii(node))
			{
				return true;
			}
			return @is(node);
		}

		public virtual void YU(Kz edge, int angle)
		{
			ii(edge).b(angle);
		}

		/// <summary>
		/// The double is shifted by AngleEpsilon, then converted with Kwe.Oge.F and sf.Ce before it
		/// is stored as the int angle.
		/// </summary>
		public virtual void YU(Kz edge, double angle)
		{
			ii(edge).b(sf.Ce(Kwe.Oge.F(angle + AngleEpsilon, 136, 238)));
		}

		public virtual int iE(Kz edge)
		{
			return ii(edge).d();
		}

		public virtual string iT(Kz edge)
		{
			return ii(edge).b();
		}

		public virtual void YD(Kz edge, string shape)
		{
			ii(edge).a(shape);
		}

		/// <summary>
		/// Wraps the single direction character as a one-letter shape string.
		/// </summary>
		public virtual void YD(Kz edge, char shape)
		{
			string name = new string(new char[1]
			{
				shape
			});
			ii(edge).a(name);
		}

		public virtual void YD(Kz edge, KwM direction)
		{
			ii(edge).a(direction.ToString());
		}

		/// <summary>
		/// Keeps the twin consistent with this edge: a null shape is copied as null, and anything
		/// else is reversed by M.
		/// </summary>
		public virtual void ib(Kz edge)
		{
			Kz twin = ij(edge);
			string text = iT(edge);
			if (text == null)
			{
				YD(twin, (string)null);
			}
			else
			{
				YD(twin, M(text));
			}
		}

		/// <summary>
		/// Reads the shape from last to first and maps each character through d(), the same call
		/// used elsewhere to get the opposite direction. A two-letter shape "ab" becomes d(b) then
		/// d(a). Each character must be one KwM.L accepts.
		/// </summary>
		public static string M(string shape)
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int index = shape.Length - 1; index >= 0; index--)
			{
				KwM direction = KwM.L(shape[index]);
				direction = direction.d();
				stringBuilder.Append(direction.ToString());
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Fills the shape of every half-edge from bendPatterns. Faces are numbered through a
		/// temporary face index, released at the end. A face is processed only once a half-edge on
		/// it has been recorded in firstEdges, and each processed face records the twin of every
		/// edge it touches, so shapes spread outward from startEdge. The loop cycles the face
		/// cursor until I() faces are done.
		/// </summary>
		public virtual void J(sp bendPatterns, Kz startEdge, KwM startDirection)
		{
			bool[] visited = new bool[I()];
			Kz[] firstEdges = new Kz[I()];
			Kwu faceIndex = J();
			int index = 0;
			KwT faceCursor = F();
			while (faceCursor.W)
			{
				Kwo face = faceCursor.hd();
				faceIndex.jW(face, index);
				firstEdges[index] = null;
				visited[index] = false;
				index++;
				faceCursor.V();
			}
			KwT faces = F();
			Kz startTwin = ij(startEdge);
			Kwo current = I(startTwin);
			// ij(startTwin) is startEdge, so the walk opens with startEdge fixed to startDirection
			// and its twin as the first edge of its face.
			YD(ij(startTwin), startDirection.ToString());
			firstEdges[faceIndex.U(current)] = startTwin;
			int processed = 0;
			while (processed < I())
			{
				int currentIndex = faceIndex.U(current);
				if (!visited[currentIndex] && firstEdges[currentIndex] != null)
				{
					Kz first = firstEdges[currentIndex];
					// The walk starts from the reverse of the first direction on the twin of the
					// recorded edge, the direction that arrives along it.
					KwM direction = KwM.L(iT(ij(first))[0]);
					direction = direction.d();
					sK edges = current.A();
					// Moves the cyclic cursor onto the recorded edge; HE() then steps to the next
					// edge, and the do loop stops after reassigning the recorded edge itself.
					while (edges.D != first)
					{
						edges.V();
					}
					Kz edge;
					do
					{
						edges.HE();
						edge = edges.D;
						// The reverse of the previous direction is turned by the stored angle of
						// this edge to get its starting direction.
						KwM next = direction.d();
						next = next.im(iE(edge));
						string pattern = (string)bendPatterns.D(edge);
						string shape;
						if (pattern.Length <= 0)
						{
							shape = next.ToString();
						}
						else
						{
							StringBuilder stringBuilder = new StringBuilder(next.ToString());
							for (int i = 0; i < pattern.Length; i++)
							{
								// '<' turns with h(), '>' turns with c(), and any other character
								// appends the current direction unchanged. Pattern "<>" yields
								// three letters: start, turned, turned back.
								if (pattern[i] == '<')
								{
									next = next.h();
								}
								else if (pattern[i] == '>')
								{
									next = next.c();
								}
								stringBuilder.Append(next.ToString());
							}
							shape = stringBuilder.ToString();
						}
						YD(edge, shape);
						firstEdges[faceIndex.U(I(ij(edge)))] = ij(edge);
						// The last letter of this shape becomes the direction carried into the
						// next edge of the face.
						direction = KwM.L(shape[shape.Length - 1]);
					}
					while (edge != first);
					visited[currentIndex] = true;
					processed++;
				}
				else
				{
					// The current face is not ready, so the cursor advances and wraps to a new
					// cursor at the end.
					faces.V();
					if (!faces.W)
					{
						faces = F();
					}
					current = faces.hd();
				}
			}
			a(faceIndex);
		}

		/// <summary>
		/// Counts, for each of the four direction indexes from F(), the edges from JJ() whose shape
		/// starts in that direction.
		/// </summary>
		public virtual int[] iR(sH node)
		{
			int[] counts = new int[4];
			for (sK edges = node.JJ(); edges.W; edges.V())
			{
				Kz edge = edges.D;
				KwM direction = KwM.L(iT(edge)[0]);
				counts[direction.F()]++;
			}
			return counts;
		}

		/// <summary>
		/// Per direction index, buckets each edge from JJ(). Bucket 1 takes edges whose target is
		/// marked 0 or 1. Otherwise bucket 0 takes edges whose twin has angle 1, and bucket 2 takes
		/// twin angle 3. Any other edge is only logged and left uncounted.
		/// </summary>
		public virtual int[][] iT(sH node)
		{
			int[][] counts = new int[4][]
			{
				new int[3],
				new int[3],
				new int[3],
				new int[3]
			};
			for (sK edges = node.JJ(); edges.W; edges.V())
			{
				Kz edge = edges.D;
				KwM direction = KwM.L(iT(edge)[0]);
				if (ib(edge.j) || @is(edge.j))
				{
					counts[direction.F()][1]++;
					continue;
				}
				if (iE(ij(edge)) == 1)
				{
					counts[direction.F()][0]++;
					continue;
				}
				if (iE(ij(edge)) == 3)
				{
					counts[direction.F()][2]++;
					continue;
				}
				sY.y("Cannot classify edge : " + edge);
			}
			return counts;
		}

		public virtual int B(Kz edge)
		{
			KwM direction = KwM.L(iT(edge)[0]);
			return direction.F();
		}

		public virtual KwM S(Kz edge)
		{
			return KwM.L(iT(edge)[0]);
		}

		/// <summary>
		/// intValue starts at int.MinValue, which iR reads as unset.
		/// </summary>
		public virtual int ik(Kz edge)
		{
			Kwp.OgX data = ii(edge);
			return data.e();
		}

		public virtual bool iR(Kz edge)
		{
			Kwp.OgX data = ii(edge);
			return data.e() != int.MinValue;
		}

		public virtual void YD(Kz edge, int value)
		{
			Kwp.OgX data = ii(edge);
			data.a(value);
		}

		public virtual double ia(Kz edge)
		{
			Kwp.OgX data = ii(edge);
			return data.c();
		}

		public virtual void YD(Kz edge, double value)
		{
			Kwp.OgX data = ii(edge);
			data.a(value);
		}

		public virtual void I(Kz edge, int value)
		{
			ii(edge).T = value;
		}

		public virtual void F(Kz edge, int value)
		{
			ii(edge).u = value;
		}

		public virtual int Wn(Kz edge)
		{
			return ii(edge).T;
		}

		public virtual int WW(Kz edge)
		{
			return ii(edge).u;
		}

		/// <summary>
		/// Items go into the list l, which the constructors create empty; i() reads it through h().
		/// </summary>
		public virtual void a(Kwl item)
		{
			l.Add(item);
		}

		public virtual KB i()
		{
			return l.h();
		}

		/// <summary>
		/// Needs a one-letter shape. Each part from XD keeps the edge's direction, and its twin
		/// gets the reverse. Only the part starting at the old source keeps the old angle, and only
		/// the part ending at the old target gives its twin the old twin angle; every other end
		/// gets angle 2. Each new inner node is marked 0.
		/// </summary>
		public virtual se N(Kz edge, int count)
		{
			KYu extended = (KYu)o();
			if (iT(edge).Length != 1)
			{
				throw new Exception("Shape not simple: " + iT(edge));
			}
			KwM direction = S(edge);
			KwM reverse = direction.d();
			int angle = iE(edge);
			int twinAngle = iE(ij(edge));
			se inserted = extended.XD(edge, count);
			sK edges = inserted.d();
			while (edges.W)
			{
				Kz part = edges.D;
				YD(part, direction);
				YD(ij(part), reverse);
				if (part.j == edge.j)
				{
					YU(ij(part), twinAngle);
				}
				else
				{
					YU(ij(part), 2);
				}
				if (part.F == edge.F)
				{
					YU(part, angle);
				}
				else
				{
					YU(part, 2);
				}
				if (part.j != edge.j)
				{
					iV(part.j);
				}
				edges.V();
			}
			return inserted;
		}

		/// <summary>
		/// Splits an edge with a shape of n letters into n parts by inserting n-1 nodes, one per
		/// letter, with the twin read from the end of its own shape. Inner angles come from KwM.u
		/// of the difference between neighbouring direction indexes. The first part keeps the
		/// edge's angle and the last twin keeps the twin's angle. A one-letter shape is left as it
		/// is.
		/// </summary>
		public virtual void WU(Kz edge)
		{
			if (embedding.mm(edge))
			{
				throw new ArgumentException("Edge: " + edge + " is inserted !");
			}
			string text = iT(edge);
			if (text.Length == 1)
			{
				return;
			}
			Kz twin = ij(edge);
			string twinText = iT(twin);
			KYu extended = (KYu)o();
			se inserted = extended.XD(edge, text.Length - 1);
			int index = 0;
			for (sK edges = inserted.d(); edges.W; edges.V())
			{
				Kz part = edges.D;
				Kz partTwin = ij(part);
				sH target = part.j;
				if (index == 0)
				{
					YU(part, iE(edge));
				}
				else
				{
					int previous = KwM.L(text[index - 1]).F();
					int next = KwM.L(text[index]).F();
					YU(part, KwM.u(previous - next).F());
				}
				if (index != text.Length - 1)
				{
					// For part index k the twin side reads twinText at length-k-2 and length-k-1.
					// With a three-letter twin shape, part 0 uses letters 1 and 2 and part 1 uses
					// letters 0 and 1.
					int previousTwin = KwM.L(twinText[twinText.Length - index - 2]).F();
					int nextTwin = KwM.L(twinText[twinText.Length - index - 1]).F();
					YU(partTwin, KwM.u(previousTwin - nextTwin).F());
					// Marks the inserted node with 2, then hands it to the extended embedding's
					// ka.
					ij(target);
					extended.ka(target);
				}
				else
				{
					YU(partTwin, iE(twin));
				}
				// A '+' letter leaves the part's shape as XD left it.
				if (text[index] != '+')
				{
					YD(part, text[index]);
				}
				if (twinText[twinText.Length - index - 1] != '+')
				{
					YD(partTwin, twinText[twinText.Length - index - 1]);
				}
				index++;
			}
		}

		/// <summary>
		/// Merges each mark-2 node whose two edges pass the im check on the reversed first
		/// direction against the second. The merged shape is the first twin's shape plus sf.S of
		/// the second's shape, and the old angles pass through the double overload of YU.
		/// Orientation is chosen by matching the merged edge's ends to the old ones. The outer face
		/// is reset when either old edge bordered it, and a layout graph gets end points and sn.fn
		/// as its point list. The embedding is refreshed with I() once at the end.
		/// </summary>
		public virtual void kk()
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = p();
			KYu extended = (KYu)o();
			sc nodes = graph.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				if (ii(node))
				{
					sK edges = node.JJ();
					Kz first = edges.D;
					edges.V();
					Kz second = edges.D;
					if (S(first).d().im(S(second)))
					{
						Kz firstTwin = extended.v(first);
						Kz secondTwin = extended.v(second);
						string text = iT(firstTwin);
						text = text + sf.S(iT(second), 1);
						double firstAngle = iE(firstTwin);
						double secondAngle = iE(secondTwin);
						bool firstOuter = extended.S(first) == extended.s();
						bool secondOuter = extended.S(firstTwin) == extended.s();
						Kz merged = extended.km(node);
						Kz mergedTwin = extended.v(merged);
						if (merged.F == firstTwin.F && merged.j == second.j)
						{
							YD(merged, text);
							ib(merged);
							YU(merged, firstAngle);
							YU(mergedTwin, secondAngle);
							if (secondOuter)
							{
								extended.d(extended.S(merged));
							}
							if (firstOuter)
							{
								extended.d(extended.S(mergedTwin));
							}
							if (graph is sv)
							{
								sv layoutGraph = (sv)graph;
								layoutGraph.B(merged, layoutGraph.tD(firstTwin));
								layoutGraph.N(merged, layoutGraph.ti(second));
								layoutGraph.Q(merged, sn.fn);
							}
						}
						else if (merged.F == secondTwin.F && merged.j == first.j)
						{
							YD(mergedTwin, text);
							ib(mergedTwin);
							YU(merged, secondAngle);
							YU(mergedTwin, firstAngle);
							if (firstOuter)
							{
								extended.d(extended.S(merged));
							}
							if (secondOuter)
							{
								extended.d(extended.S(mergedTwin));
							}
							if (graph is sv)
							{
								sv layoutGraph = (sv)graph;
								layoutGraph.B(merged, layoutGraph.tD(secondTwin));
								layoutGraph.N(merged, layoutGraph.ti(first));
								layoutGraph.Q(merged, sn.fn);
							}
						}
						else
						{
							throw new Exception("Error in remove 180 degree bends");
						}
					}
				}
				nodes.V();
			}
			((KcX)extended).I();
		}

		/// <summary>
		/// Needs a layout graph sv. For each mark-2 node it builds one point list: the first twin's
		/// points, the node's own point, then the second edge's points. It then merges the node
		/// with km and gives the list to whichever merged half-edge runs from the first twin's
		/// source to the second's target, passing both halves to HM.L. A merge matching neither
		/// orientation throws.
		/// </summary>
		public virtual void kQ()
		{
			sv graph = (sv)p();
			KYu extended = (KYu)o();
			sc nodes = graph.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				if (ii(node))
				{
					sK edges = node.JJ();
					Kz first = edges.D;
					edges.V();
					Kz second = edges.D;
					Kz firstTwin = extended.v(first);
					Kz secondTwin = extended.v(second);
					Ki sourcePoint = graph.tD(firstTwin);
					Ki targetPoint = graph.ti(second);
					Ki bendPoint = graph.L(node);
					KY points = graph.u(firstTwin);
					points.Add(bendPoint);
					points.P(graph.u(second));
					Kz merged = extended.km(node);
					Kz mergedTwin = extended.v(merged);
					if (merged.F == firstTwin.F && merged.j == second.j)
					{
						graph.B(merged, sourcePoint);
						graph.N(merged, targetPoint);
						graph.Q(merged, points);
						HM.L(graph, mergedTwin, merged);
					}
					else if (merged.F == secondTwin.F && merged.j == first.j)
					{
						graph.B(mergedTwin, sourcePoint);
						graph.N(mergedTwin, targetPoint);
						graph.Q(mergedTwin, points);
						HM.L(graph, merged, mergedTwin);
					}
					else
					{
						throw new Exception("Error in remove bend");
					}
				}
				nodes.V();
			}
			((KcX)extended).I();
		}

		/// <summary>
		/// Debug dump through sY.y. For each node it walks the cyclic edge order exactly edges.c
		/// times. When the far end is marked 2, it adds the shape of that node's other edge,
		/// skipping the one back to this node.
		/// </summary>
		public virtual void kP()
		{
			sc nodes = p().S();
			while (nodes.W)
			{
				sH node = nodes.I;
				sY.y("node: " + node + " index: " + node.X);
				string text = string.Empty;
				sK edges = node.JJ();
				int count = 0;
				while (count < edges.c)
				{
					Kz edge = edges.D;
					text = text + iT(edge);
					sH opposite = edge.g(node);
					if (ii(opposite))
					{
						sK oppositeEdges = opposite.JJ();
						if (oppositeEdges.D == ij(edge))
						{
							oppositeEdges.HE();
						}
						text = text + iT(oppositeEdges.D);
					}
					text = text + " , ";
					edges.HE();
					count++;
				}
				sY.y("\t" + text);
				nodes.V();
			}
		}

		public virtual void kD()
		{
			sK edges = p().A();
			while (edges.W)
			{
				Kz edge = edges.D;
				if (iT(edge) == null)
				{
					throw new Exception("Null shape !");
				}
				if (iT(edge).Length != 1)
				{
					throw new Exception("non-simple shape !");
				}
				edges.V();
			}
		}

		/// <summary>
		/// Angles count in steps where 2 is straight, so a face with n edges must sum to 2n-4
		/// inside and 2n+4 on the outer face. A rectangle with four angles of 1 sums to 4 = 2*4-4.
		/// kD runs first, so every shape is a single letter.
		/// </summary>
		public virtual void ke()
		{
			kD();
			KwT faces = F();
			while (faces.W)
			{
				Kwo face = faces.hd();
				int angleSum = 0;
				int edgeCount = 0;
				for (sK edges = face.A(); edges.W; edges.V())
				{
					angleSum += iE(edges.D);
					edgeCount++;
				}
				if (face == y())
				{
					if (angleSum != 2 * edgeCount + 4)
					{
						throw new Exception("Outer Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount + 4) + " ) !");
					}
				}
				else if (angleSum != 2 * edgeCount - 4)
				{
					throw new Exception("Inner Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount - 4) + " ) !");
				}
				faces.V();
			}
		}

		public virtual void kn()
		{
			if (!c())
			{
				throw new Exception("Graph is not planar !");
			}
		}

		/// <summary>
		/// Looks at the edge after this edge's twin in bp order: angle 1 gives true, 3 gives false,
		/// and any other value throws.
		/// </summary>
		protected virtual bool il(Kz edge)
		{
			Kz next = embedding.bp(embedding.v(edge));
			int angle = iE(next);
			if (angle == 1)
			{
				return true;
			}
			if (angle == 3)
			{
				return false;
			}
			throw new Exception("Undefined Angle: " + angle);
		}

		/// <summary>
		/// True only when the source is marked 0, the target and the target of the next edge from u
		/// are marked 2, the edge's angle is 0, il(next) holds, and il(edge) does not.
		/// </summary>
		protected virtual bool iV(Kz edge)
		{
			Kz next = embedding.u(edge);
			if (!ib(edge.F))
			{
				return false;
			}
			if (!ii(edge.j))
			{
				return false;
			}
			if (!ii(next.j))
			{
				return false;
			}
			if (iE(edge) != 0)
			{
				return false;
			}
			if (!il(next))
			{
				return false;
			}
			return !il(edge);
		}

		/// <summary>
		/// Validation: at each node, at most one edge per direction may be outside the set from
		/// kL(). Each mark-2 node may have at most one such edge among its Jl() edges. A node with
		/// no edge of positive angle is skipped.
		/// </summary>
		public virtual void kb()
		{
			bool[] kandinskyEdges = kL();
			su[] byDirection = new su[4];
			for (int i = 0; i < 4; i++)
			{
				byDirection[i] = new su();
			}
			sc nodes = p().S();
			while (nodes.W)
			{
				sH node = nodes.I;
				for (int i = 0; i < 4; i++)
				{
					byDirection[i].Clear();
				}
				sK edges = node.JJ();
				Kz start = null;
				while (edges.W)
				{
					if (iE(edges.D) > 0)
					{
						start = edges.D;
						break;
					}
					edges.V();
				}
				if (start == null)
				{
					nodes.V();
					continue;
				}
				// From the first edge with a positive angle, bp is followed around the node until
				// it returns, grouping edges by the direction index from P().
				Kz edge = start;
				do
				{
					edge = embedding.bp(edge);
					byDirection[S(edge).P()].Add(edge);
				}
				while (edge != start);
				for (int direction = 0; direction < 4; direction++)
				{
					int nonKandinsky = 0;
					for (int index = 0; index < byDirection[direction].Count; index++)
					{
						Kz listed = (Kz)byDirection[direction].s(index);
						if (kandinskyEdges[listed.l])
						{
							continue;
						}
						if (nonKandinsky > 0)
						{
							throw new Exception("More than one non Kandinsky edge !");
						}
						nonKandinsky++;
					}
				}
				nodes.V();
			}
			nodes = p().S();
			while (nodes.W)
			{
				sH node = nodes.I;
				if (ii(node))
				{
					int count = 0;
					for (sK incoming = node.Jl(); incoming.W; incoming.V())
					{
						Kz edge = incoming.D;
						if (kandinskyEdges[edge.l])
						{
							count++;
						}
					}
					if (count > 1)
					{
						throw new Exception("Bend: " + node + " is assigned to two zero-degree angles !");
					}
				}
				nodes.V();
			}
		}

		/// <summary>
		/// The maps go back to the graph through Of and OJ, matching Jq and Jh in the constructor;
		/// the node map exists only without an extended embedding.
		/// </summary>
		public virtual void ks()
		{
			p().Of(edgeData);
			if (extendedEmbedding == null)
			{
				p().OJ(nodeData);
			}
			if (ownsEmbedding)
			{
				embedding.YH();
			}
		}

		/// <summary>
		/// Sums one less than each shape length over the graph's edges and halves it. If an edge
		/// and its twin are both listed with three-letter shapes, that gives 2 + 2, halved to 2.
		/// </summary>
		public virtual int q()
		{
			int count = 0;
			sK edges = p().A();
			while (edges.W)
			{
				Kz edge = edges.D;
				count += iT(edge).Length - 1;
				edges.V();
			}
			return count / 2;
		}

		public virtual string u()
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (sc nodes = p().S(); nodes.W; nodes.V())
			{
				for (sK edges = nodes.I.JJ(); edges.W; edges.V())
				{
					Kz edge = edges.D;
					stringBuilder.Append(edge + ": " + iT(edge) + "\n");
				}
			}
			return stringBuilder.ToString();
		}

		public virtual string n()
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (sK edges = p().A(); edges.W; edges.V())
			{
				Kz edge = edges.D;
				stringBuilder.Append(edge + ": " + iE(edge) + "\n");
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Creates the node's record on first access through the overridable kJ and stores it, so
		/// later calls return the same OgV.
		/// </summary>
		protected virtual Kwp.OgV ia(sH node)
		{
			Kwp.OgV data = (Kwp.OgV)nodeData.D(node);
			if (data == null)
			{
				data = kJ();
				nodeData.V(node, data);
			}
			return data;
		}

		protected virtual Kwp.OgV kJ()
		{
			return new Kwp.OgV();
		}

		/// <summary>
		/// Creates the edge's record on first access through the overridable YQ and stores it in
		/// edgeData; it starts with angle 0 and a null shape.
		/// </summary>
		protected virtual Kwp.OgX ii(Kz edge)
		{
			Kwp.OgX data = (Kwp.OgX)edgeData.D(edge);
			if (data == null)
			{
				data = YQ();
				edgeData.V(edge, data);
			}
			return data;
		}

		protected virtual Kwp.OgX YQ()
		{
			return new Kwp.OgX(this);
		}

		/// <summary>
		/// Builds its own embedding over the graph and so becomes responsible for tearing it down
		/// in ks.
		/// </summary>
		public Kwp(zaldaNia.jalsaTro.Algorithms.Graph graph)
			: this(new KcX(graph))
		{
			ownsEmbedding = true;
		}

		/// <summary>
		/// Works on an embedding owned by the caller. A KYu also serves as store for node marks, so
		/// nodeData is created only otherwise. The edge map is always taken from the graph.
		/// </summary>
		public Kwp(KcX halfEmbedding)
		{
			embedding = halfEmbedding;
			if (embedding is KYu)
			{
				extendedEmbedding = (KYu)embedding;
			}
			else
			{
				extendedEmbedding = null;
				nodeData = p().Jh();
			}
			l = new KY();
			edgeData = p().Jq();
		}

		public Kwp(KYu halfEmbedding)
			: this((KcX)halfEmbedding)
		{
		}

		public sealed class OgV
		{
			private int mark;

			internal int r()
			{
				return mark;
			}

			internal void w(int value)
			{
				mark = value;
			}

			public OgV()
			{
			}
		}

		public class OgX : KYu.Ohw
		{
			private int angle;

			private string shape;

			internal int T;

			internal int u;

			private readonly Kwp owner;

			/// <summary>
			/// int.MinValue means no value has been set; iR(Kz) tests exactly that.
			/// </summary>
			private int intValue = int.MinValue;

			/// <summary>
			/// Starts at 1 until set through YD(Kz, double).
			/// </summary>
			private double doubleValue = 1d;

			public virtual int d()
			{
				return angle;
			}

			public virtual void b(int value)
			{
				angle = value;
			}

			public virtual string b()
			{
				return shape;
			}

			public virtual void a(string value)
			{
				shape = value;
			}

			public virtual int e()
			{
				return intValue;
			}

			public virtual void a(int value)
			{
				intValue = value;
			}

			public virtual double c()
			{
				return doubleValue;
			}

			public virtual void a(double value)
			{
				doubleValue = value;
			}

			internal OgX(Kwp owner)
			{
				this.owner = owner;
			}
		}
	}
}
