/*
 * Augments a planar embedding with extra edges until it forms an st-graph. R drives the work in
 * order. It classifies faces by their angle sum, saturates every face through a work list that
 * also receives both halves of each split face, and augments the outer face. It then picks a
 * global source and sink and verifies the result. Edge directions are kept as labels, 1 for
 * forward and 2 for reverse. The getters F, V and K only answer once R has set the upward flag.
 */
#region Using directives

using System;
using zaldaNia.jalsaTro.Algorithms;

#endregion

namespace A
{
	internal class RBC
	{

		public const int OUT = 0;
		public const int IN = 1;
		public const int EXTERNAL = 2;

		public const int NORTH = 1;
		public const int SOUTH = 0;
		public const int CENTER = 2;

		private AGS stMu;
		private Graph mGraph;

		private KSE globalSink;
		private KSE globalSource;

		// edges inserted during the augmentation
		private UBE st;

		/// <summary>
		/// Set by R after augmentation and source/sink assignment; F, V and K throw until then.
		/// </summary>
		private bool upward;
		private ABC labeler;

		public RBC( AGS stMu, ABC labeler )
		{
			this.globalSink = null;
			this.globalSource = null;
			this.labeler = labeler;
			this.stMu = stMu;
			this.mGraph = stMu.Q();
			this.st = new UBE();
			this.upward = false;
		}

		/// <summary>
		/// Returns every edge R inserted, whether it came from face saturation or from outer-face
		/// augmentation.
		/// </summary>
		public virtual UBE F()
		{
			if (this.upward)
				return st;
			else
				throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
		}

		public virtual KSE V()
		{
			if (this.upward)
				return this.globalSource;
			else
				throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
		}

		public virtual KSE K()
		{
			if (this.upward)
				return this.globalSink;
			else
				throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
		}

		public virtual void R()
		{

			MBE mNewFaces = new MBE();

			HDC.T((object)this, 0, "STARTING ST-AUGMENTATION");

			// Augmentation proceeds only when PEE.T accepts the graph; otherwise R throws before
			// changing anything.
			if (PEE.T(this.mGraph))
			{

				ClassifyFaces();

				QSC tFace = this.stMu.J();

				// Every face is queued before saturation starts. SaturateFace adds the two faces
				// produced by each split, so the loop ends only when a pass splits nothing more.
				while (tFace.O)
				{

					mNewFaces.M(tFace.FE());
					tFace.G();
				}

				while (!mNewFaces.G)
				{

					SaturateFace(mNewFaces, this.stMu.W());

				}

				AugmentOuterFace();

				AssignGlobalSourceAndSink();

				// upward is set before verification, so the getters also answer when VerifyStGraph
				// throws.
				this.upward = true;

				VerifyStGraph();

			}
			else
			{
				throw new Exception("graph is not connected: cannot handle this yet!");
			}
		}

		private void AugmentOuterFace()
		{

			UBE sourceEdges = new UBE();
			UBE sinkEdges = new UBE();
			UBE reverseEdges = new UBE();

			HDC.T((object)this, 0, "AUGMENTING OUTER FACE");

			IEE nodeTypes;

			// Each pass rebuilds the outer face's switch sequence and inserts at most one edge.
			// The loop ends when the sequence holds no LSL pattern.
			while (true)
			{
				IES switchNodes = new IES();
				IES switchInEdges = new IES();
				String sequence = String.Empty;
				nodeTypes = this.mGraph.XS();

				YBE outerFaceEdges = this.stMu.W().S();
				ABE firstEdge = outerFaceEdges.PE;

				// Each step pairs the edge entering node with the next edge on the face. Equal
				// direction labels mean node is not a switch; differing labels mean it is, and it
				// gets an L or S symbol.
				while (outerFaceEdges.O)
				{
					ABE inEdge = outerFaceEdges.PE;
					KSE node = inEdge.G;
					int inDirection = this.labeler.S(inEdge);
					outerFaceEdges.LE();
					ABE outEdge = outerFaceEdges.PE;
					int outDirection = this.labeler.S(outEdge);

					HDC.T(this, 1, "currentNode: " + node);
					HDC.T(this, 1, "  inedge: " + inEdge + " direction: " + inDirection);
					HDC.T(this, 1, "  outedge: " + outEdge + "  direction: " + outDirection);

					if (inDirection == outDirection)
					{
						HDC.T(this, 0, node + " is an INTERNAL NODE");
					}
					else
					{
						// For a forward entering edge, the angle is large when the leaving edge
						// equals labeler.S of its start node. For a reverse entering edge,
						// labeler.P is compared instead.
						if (inDirection == 1)
						{
							if (outEdge == this.labeler.S(outEdge.O))
							{
								sequence = MAC.L(sequence, "L");
								HDC.T(this, 2, "  1.1 angle is large");
							}
							else
							{
								sequence = MAC.L(sequence, "S");
								HDC.T(this, 2, "  1.2 angle is small");
							}
						}
						else
						{
							if (outEdge == this.labeler.P(outEdge.O))
							{
								sequence = MAC.L(sequence, "L");
								HDC.T(this, 2, "  2.1 angle is large");
							}
							else
							{
								sequence = MAC.L(sequence, "S");
								HDC.T(this, 2, "  2.2 angle is small");
							}
						}

						// The node type comes from the labels on all adjacent edges: only 1s give
						// source (0), only 2s give sink (2), and any mix gives internal (1).
						int outCount = 0, inCount = 0;
						for (YBE nodeEdges = node.JE(); nodeEdges.O; nodeEdges.G())
						{
							int direction = this.labeler.S(nodeEdges.PE);
							if (direction == 1)
								outCount++;
							else if (direction == 2)
								inCount++;
						}

						if (outCount == 0 && inCount > 0)
						{
							HDC.T(this, 0, node + " is SINK");
							nodeTypes.G(node, 2);
						}
						else if (outCount > 0 && inCount == 0)
						{
							HDC.T(this, 0, node + " is SOURCE");
							nodeTypes.G(node, 0);
						}
						else
						{
							HDC.T(this, 0, node + " is INTERNAL NODE");
							nodeTypes.G(node, 1);
						}

						switchNodes.M(node);
						switchInEdges.M(inEdge);
					}

					if (outEdge == firstEdge)
						break;
				}

				// The first two switches are appended again, so a pattern near the end can read
				// startIndex + 2. For example, with four switches and LSL at index 3, nextVertex
				// is switch 1.
				switchNodes.M(switchNodes.NS(0));
				switchInEdges.M(switchInEdges.NS(0));
				switchNodes.M(switchNodes.NS(1));
				switchInEdges.M(switchInEdges.NS(1));
				sequence = MAC.L(sequence, MAC.S(sequence, 0, 2));

				HDC.T((object)this, 0, "*** lSymbolSequence: " + sequence);

				int startIndex = sequence.IndexOf("LSL");
				if (startIndex == -1)
					break;

				HDC.T(this, 0, "startindex: " + startIndex);

				KSE firstVertex = (KSE)switchNodes.NS(startIndex);
				KSE nextVertex = (KSE)switchNodes.NS(startIndex + 2);
				ABE firstInEdge = (ABE)switchInEdges.NS(startIndex);
				ABE nextInEdge = (ABE)switchInEdges.NS(startIndex + 2);

				// A source first vertex gets an edge toward nextVertex and becomes the global
				// source. Otherwise the edge runs from nextVertex into firstVertex, which becomes
				// the global sink. Either way, the face stMu.G gives for the edge leaving the
				// chosen vertex becomes the outer face.
				if (nodeTypes.J(firstVertex) == 0)
				{
					ABE insertedEdge = this.mGraph.ZE(firstVertex, nextVertex);
					this.stMu.V(insertedEdge);
					this.stMu.S(this.stMu.W(), insertedEdge, firstInEdge, nextInEdge);
					this.labeler.S(insertedEdge, 1);
					this.labeler.S(this.stMu.U(insertedEdge), 2);
					this.stMu.T(this.stMu.G(insertedEdge));
					this.labeler.P(firstVertex, insertedEdge);
					this.labeler.S(nextVertex, this.stMu.U(insertedEdge));
					reverseEdges.M(this.stMu.U(insertedEdge));
					this.st.M(insertedEdge);
					sourceEdges.M(insertedEdge);
					this.globalSource = firstVertex;
					HDC.T(this, 0, "connected " + firstVertex + " with " + nextVertex);
					nodeTypes.G(nextVertex, 1);
				}
				else
				{
					ABE insertedEdge = this.mGraph.ZE(nextVertex, firstVertex);
					this.stMu.V(insertedEdge);
					this.stMu.S(this.stMu.W(), insertedEdge, firstInEdge, nextInEdge);
					this.labeler.S(insertedEdge, 1);
					this.labeler.S(this.stMu.U(insertedEdge), 2);
					this.stMu.T(this.stMu.G(this.stMu.U(insertedEdge)));
					this.labeler.P(nextVertex, insertedEdge);
					this.labeler.S(firstVertex, this.stMu.U(insertedEdge));
					reverseEdges.M(this.stMu.U(insertedEdge));
					this.st.M(insertedEdge);
					sinkEdges.M(insertedEdge);
					this.globalSink = firstVertex;
					HDC.T(this, 0, "connected " + nextVertex + " with " + firstVertex);
					nodeTypes.G(firstVertex, 1);
				}
			}

			// After the loop, labels of all inserted edges are set again to forward 1, and their
			// reverses to 2.
			for (YBE edges = sourceEdges.DS(); edges.O; edges.G())
			{
				this.labeler.S(edges.PE, 1);
			}

			for (YBE edges = sinkEdges.DS(); edges.O; edges.G())
			{
				this.labeler.S(edges.PE, 1);
			}

			for (YBE edges = reverseEdges.DS(); edges.O; edges.G())
			{
				this.labeler.S(edges.PE, 2);
			}

			this.stMu.O();
			this.mGraph.EC(nodeTypes);
		}

		/// <summary>
		/// Counts labels on each node's adjacent edges. A node with only forward labels becomes the
		/// global source, and one with only reverse labels the global sink. If several qualify, the
		/// last in node order wins, overwriting the values set in AugmentOuterFace.
		/// </summary>
		private void AssignGlobalSourceAndSink()
		{

			REE nodes = this.mGraph.IS();

			while (nodes.O)
			{

				KSE node = nodes.RE;
				int outgoing = 0, incoming = 0;

				for (YBE adjEdges = node.JE(); adjEdges.O; adjEdges.G())
				{

					int nodeDeg = this.labeler.S(adjEdges.PE);
					if (nodeDeg == 1)
					{
						outgoing++;
					}
					else if (nodeDeg == 2)
					{
						incoming++;
					}
				}

				if (outgoing > 0 && incoming == 0)
				{
					this.globalSource = node;
				}
				else if (outgoing == 0 && incoming > 0)
				{
					this.globalSink = node;
				}

				nodes.G();
			}
		}


		/// <summary>
		/// Counts large and small angles at the switches of each face. Large minus small must be -2
		/// (internal) or 2 (external, made the outer face via stMu.T); any other value throws. For
		/// example, L 1 S 3 gives -2 and passes, while L 2 S 2 gives 0 and throws.
		/// </summary>
		private void ClassifyFaces()
		{

			QSC face = this.stMu.J();
			while (face.O)
			{

				int large = 0, small = 0;
				KSE lastNode = null;

				YBE faceEdges = face.FE().S();
				ABE firstEdge = faceEdges.PE;

				KSE[] nodes = new KSE[faceEdges.CE + 2];
				ABE[] edges = new ABE[faceEdges.CE + 2];
				int[] codes = new int[faceEdges.CE + 2];
				int iPlus = 0;

				string faceSequence = String.Empty;

				while (faceEdges.O)
				{
					ABE edge = faceEdges.PE;
					lastNode = edge.G;
					int inDirection = this.labeler.S(edge);
					faceEdges.LE();
					ABE nextEdge = faceEdges.PE;
					int outDirection = this.labeler.S(nextEdge);

					if (inDirection != outDirection)
					{
						if (inDirection == 1)
						{
							if (nextEdge == this.labeler.S(nextEdge.O))
							{
								faceSequence = MAC.L(faceSequence, "L");
								large++;
							}
							else
							{
								faceSequence = MAC.L(faceSequence, "S");
								small++;
							}
							// Code 2 marks a switch whose entering edge is forward-labelled (a
							// sink on the face); code 0 marks the other kind (a source).
							codes[iPlus] = 2;
						}
						else
						{
							if (nextEdge == this.labeler.P(nextEdge.O))
							{
								faceSequence = MAC.L(faceSequence, "L");
								large++;
							}
							else
							{
								faceSequence = MAC.L(faceSequence, "S");
								small++;
							}
							codes[iPlus] = 0;
						}

						nodes[iPlus] = lastNode;
						edges[iPlus] = edge;
						iPlus++;
					}

					if (nextEdge == firstEdge)
						break;
				}

				int sumAngle = large - small;
				if (sumAngle == -2)
				{
					HDC.T(this, 0, "Face " + face.FE() + " is internal !");
				}
				else if (sumAngle == 2)
				{
					HDC.T(this, 0, "Face " + face.FE() + " is external !");
					this.stMu.T(face.FE());
				}
				else
				{
					throw new Exception("sum of angles (" + sumAngle + ") (L: " + large + " S: " + small +
							") wrong in face: " + face.FE());
				}

				face.G();
			}
		}

		/// <summary>
		/// Takes one face from the work list. Unless the face already has exactly one source and
		/// one sink switch, it inserts one edge across an LSS pattern and queues both resulting
		/// faces. Only the outer face may have a wrong angle sum or no pattern.
		/// </summary>
		private void SaturateFace(MBE faces, ZSC outerFace)
		{
			int sources = 0, sinks = 0;
			int large = 0, small = 0;

			ZSC face = (ZSC)faces.BE();
			KSE node = null;

			YBE faceEdges = face.S();
			ABE firstEdge = faceEdges.PE;

			// Two spare slots beyond the face's edge count hold the wrap-around copies of the
			// first two switches.
			KSE[] nodes = new KSE[faceEdges.CE + 2];
			ABE[] edges = new ABE[faceEdges.CE + 2];
			int[] codes = new int[faceEdges.CE + 2];
			int count = 0;

			string sequence = String.Empty;

			HDC.T((object)this, 0, "\nSATURATE FACE: " + face);

			while (faceEdges.O)
			{
				ABE edge = faceEdges.PE;
				node = edge.G;
				int inDirection = this.labeler.S(edge);
				faceEdges.LE();
				ABE nextEdge = faceEdges.PE;
				int outDirection = this.labeler.S(nextEdge);

				if (inDirection != outDirection)
				{
					if (inDirection == 1)
					{
						if (nextEdge == this.labeler.S(nextEdge.O))
						{
							sequence = MAC.L(sequence, "L");
							large++;
						}
						else
						{
							sequence = MAC.L(sequence, "S");
							small++;
						}
						codes[count] = 2;
						sinks++;
					}
					else
					{
						if (nextEdge == this.labeler.P(nextEdge.O))
						{
							sequence = MAC.L(sequence, "L");
							large++;
						}
						else
						{
							sequence = MAC.L(sequence, "S");
							small++;
						}
						codes[count] = 0;
						sources++;
					}

					nodes[count] = node;
					edges[count] = edge;
					count++;
				}

				if (nextEdge == firstEdge)
					break;
			}

			// The absolute value accepts both 2 and -2, which differ only by sign between internal
			// and external faces.
			int sumAngle = Math.Abs(large - small);
			if (sumAngle != 2 && face != outerFace)
				throw new Exception("sum of angles (" + sumAngle + ") (L: " + large + " S: " + small +
						") wrong in face: " + face);

			if (sources == 1 && sinks == 1)
			{
				HDC.T((object)this, 0, "only one source and one sink -> face saturation not necessary!");
				return;
			}

			// Switches 0 and 1 are copied after the last switch, so endIndex stays in range. For
			// example, four switches with LSS at index 3 end at index 5, the copy of switch 1.
			nodes[count] = nodes[0];
			edges[count] = edges[0];
			codes[count] = codes[0];
			count++;
			nodes[count] = nodes[1];
			edges[count] = edges[1];
			codes[count] = codes[1];
			sequence = MAC.L(sequence, MAC.S(sequence, 0, 2));

			int startIndex = sequence.IndexOf("LSS");
			if (startIndex == -1)
			{
				if (face == outerFace)
					return;
				throw new Exception("LSS not found in " + face + " Sequence is " + sequence);
			}

			int endIndex = startIndex + 2;
			UBE outEdges = new UBE();
			UBE inEdges = new UBE();
			KSE startNode = nodes[startIndex];
			KSE endNode = nodes[endIndex];
			ABE startEdge = edges[startIndex];
			ABE endEdge = edges[endIndex];
			int startCode = codes[startIndex];
			ABE insertedEdge = null;

			// The start switch sets the direction: a code-2 switch sends the new edge to endNode,
			// and a code-0 switch receives it from endNode.
			if (startCode != 0)
				insertedEdge = this.mGraph.ZE(startNode, endNode);
			else
				insertedEdge = this.mGraph.ZE(endNode, startNode);

			this.stMu.V(insertedEdge);
			ZSC[] newFaces = this.stMu.S(face, insertedEdge, startEdge, endEdge);

			// If the split face was the outer face, the outer face moves to the face stMu.G gives
			// for whichever of the edge or its reverse leaves startNode.
			if (startCode != 0)
			{
				this.labeler.P(startNode, insertedEdge);
				if (face == outerFace)
					this.stMu.T(this.stMu.G(insertedEdge));
			}
			else
			{
				this.labeler.S(startNode, this.stMu.U(insertedEdge));
				if (face == outerFace)
					this.stMu.T(this.stMu.G(this.stMu.U(insertedEdge)));
			}

			this.labeler.S(insertedEdge, 1);
			this.labeler.S(this.stMu.U(insertedEdge), 2);
			HDC.T((object)this, 0, "  inserted edge " + insertedEdge + " direction " + this.labeler.S(insertedEdge));
			HDC.T((object)this, 0, "  reverse edge  " + this.stMu.U(insertedEdge) + " direction " +
																this.labeler.S(this.stMu.U(insertedEdge)));

			faces.M(newFaces[0]);
			faces.M(newFaces[1]);
			this.st.M(insertedEdge);
			outEdges.M(insertedEdge);
			inEdges.M(this.stMu.U(insertedEdge));

			for (YBE edgeCursor = outEdges.DS(); edgeCursor.O; edgeCursor.G())
			{
				this.labeler.S(edgeCursor.PE, 1);
			}

			for (YBE edgeCursor = inEdges.DS(); edgeCursor.O; edgeCursor.G())
			{
				this.labeler.S(edgeCursor.PE, 2);
			}
		}

		/// <summary>
		/// Final checks: labeler.P and stMu.U must both hold, and a global source and sink must
		/// exist. Each failure throws with its own message.
		/// </summary>
		private void VerifyStGraph()
		{
			if (!this.labeler.P())
				throw new Exception("No st-graph !");

			if (!this.stMu.U())
				throw new Exception("Not planar !");

			if (this.globalSource == null)
				throw new Exception("No global source defined !");

			if (this.globalSink == null)
				throw new Exception("No global sink defined !");
		}

	}


}
