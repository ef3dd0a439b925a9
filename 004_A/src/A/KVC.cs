/*
 * Adds edges to a directed planar embedding until it has a single source and a single sink. O
 * rejects a disconnected graph and checks each face's angle sum with ClassifyFaces. It then pops
 * faces from a work list and splits each one with SaturateFace, pushing both halves back, until no
 * face is left. AugmentOuterFace then closes the LSL patterns on the outer face,
 * AssignSourceAndSink picks the global source and sink, and Validate checks the result. The graph,
 * its embedding and the shared XVC direction store are all changed in place, and S, T and F can be
 * read only after O has finished.
 */
namespace A
{
	using System;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;


	internal class KVC
	{
        /// <summary>
        /// Small shared integers. bkp, bkr and bks are passed as the level argument of TBZ.U. bks
        /// (1) and bku (2) are the edge direction values stored in XVC. bkp (0), the literal 1 and
        /// bku (2) are the node types source, internal and sink. bku also serves as the literal 2
        /// for index offsets and the angle check.
        /// </summary>
        public const int bkp = 0;
        public const int bkq = 1;
        public const int bkr = 2;
        public const int bks = 1;
        public const int bkt = 0;
        public const int bku = 2;

        XPC embedding;
        Graph graph;
        /// <summary>
        /// Every edge added during O, in insertion order; exposed through S.
        /// </summary>
        SV augmentationEdges;
        /// <summary>
        /// Set only at the end of O, just before Validate; the S, T and F getters throw until then.
        /// </summary>
        bool upwardAssigned;
        /// <summary>
        /// Direction store shared with the caller: O reads edge directions and each node's stored
        /// first incoming and first outgoing edges from it, and writes the new edges into it.
        /// </summary>
        XVC directions;
        /// <summary>
        /// Global source and sink: AugmentOuterFace may set them, and AssignSourceAndSink then
        /// replaces them with any node it finds that has only outgoing or only incoming edges.
        /// </summary>
        QR source;
        QR sink;
        /// <summary>
        /// The graph is taken from the embedding through K.D(); no work happens until O is called.
        /// </summary>
        public KVC(XPC K, XVC Z)
        {
            source = null;
            sink = null;
            directions = Z;
            embedding = K;
            graph = K.D();
            augmentationEdges = new SV();
            upwardAssigned = false;
        }
        /// <summary>
        /// Edges added by O; throws if O has not completed.
        /// </summary>
        public virtual SV S
        {
            get
            {
                if (upwardAssigned)
                {
                    return augmentationEdges;
                }
                else
                {
                    throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
                }
            }

        }
        /// <summary>
        /// The global source; throws if O has not completed.
        /// </summary>
        public virtual QR T
        {
            get
            {
                if (upwardAssigned)
                {
                    return source;
                }
                else
                {
                    throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
                }
            }

        }
        /// <summary>
        /// The global sink; throws if O has not completed.
        /// </summary>
        public virtual QR F
        {
            get
            {
                if (upwardAssigned)
                {
                    return sink;
                }
                else
                {
                    throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
                }
            }

        }
        /// <summary>
        /// Steps run in a fixed order: ClassifyFaces may pass a face to embedding.U before
        /// embedding.Q() is read as the outer face, and AssignSourceAndSink must count directions
        /// only after every edge has been added.
        /// </summary>
        public virtual void O()
        {
            XV pendingFaces = new XV();
            TBZ.U(this, bkp, "STARTING ST-AUGMENTATION");
            // Only a connected graph is handled; if VV.U returns false, O aborts before anything
            // is changed.
            if (!VV.U(this.graph))
            {
                throw new Exception("graph is not connected: cannot handle this yet!");
            }
            this.ClassifyFaces();
            // All faces are copied into the work list first, so the walk over embedding.V() ends
            // before any face is split.
            FJC faces = this.embedding.V();
            while (faces.M)
            {
                pendingFaces.P(faces.BK());
                faces.G();
            }
            // Each call pops one face and may push two new ones; embedding.Q() is read again on
            // every call, after any embedding.U made by the previous split.
            while (!pendingFaces.G)
            {
                this.SaturateFace(pendingFaces, this.embedding.Q());
            }
            this.AugmentOuterFace();
            this.AssignSourceAndSink();
            this.upwardAssigned = true;
            this.Validate();
        }
        /// <summary>
        /// Walks the outer face again and again, writing one letter per switch, that is, per node
        /// where the incoming and outgoing face edges differ in direction: L for a large angle, S
        /// for a small one. On each pass it closes the first LSL with a new edge between the nodes
        /// of the two L switches, and it stops when no LSL remains. Each switch node is typed from
        /// the direction counts of all its edges, in a node-type map built fresh on each pass.
        /// </summary>
        void AugmentOuterFace()
        {
            SV sourceEdges = new SV();
            SV sinkEdges = new SV();
            SV reverseEdges = new SV();
            TBZ.U(this, bkp, "AUGMENTING OUTER FACE");
            ZR nodeTypes;
            while (true)
            {
                ZRK nodes = new ZRK();
                ZRK edges = new ZRK();
                string symbols = string.Empty;
                nodeTypes = this.graph.CZ();
                // The walk starts at the outer face's first edge and pairs each edge with the next
                // one, so the corner at their shared node is examined; the pair that ends on
                // firstEdge closes the cycle.
                TV cursor = this.embedding.Q().K();
                KV firstEdge = cursor.XK;
                while (cursor.M)
                {
                    KV inEdge = cursor.XK;
                    QR node = inEdge.G;
                    int inDirection = directions.K(inEdge);
                    cursor.UK();
                    KV outEdge = cursor.XK;
                    int outDirection = directions.K(outEdge);
                    TBZ.U(this, bks, "currentNode: " + node);
                    TBZ.U(this, bks, "  inedge: " + inEdge + " direction: " + inDirection);
                    TBZ.U(this, bks, "  outedge: " + outEdge + "  direction: " + outDirection);
                    if (inDirection == outDirection)
                    {
                        TBZ.U(this, bkp, node + " is an INTERNAL NODE");
                    }
                    else
                    {
                        // When direction 1 is followed by direction 2, the angle is large if
                        // outEdge is the node's stored first incoming edge (directions.K); in the
                        // mirrored case it is compared with the stored first outgoing edge
                        // (directions.Z).
                        if (inDirection == bks)
                        {
                            if (outEdge == directions.K(outEdge.M))
                            {
                                symbols = SUZ.I(symbols, "L");
                                TBZ.U(this, bkr, "  1.1 angle is large");
                            }
                            else
                            {
                                symbols = SUZ.I(symbols, "S");
                                TBZ.U(this, bkr, "  1.2 angle is small");
                            }
                        }
                        else
                        {
                            if (outEdge == directions.Z(outEdge.M))
                            {
                                symbols = SUZ.I(symbols, "L");
                                TBZ.U(this, bkr, "  2.1 angle is large");
                            }
                            else
                            {
                                symbols = SUZ.I(symbols, "S");
                                TBZ.U(this, bkr, "  2.2 angle is small");
                            }
                        }
                        // The type uses all of the node's edges, not only the two face edges: only
                        // direction-1 edges make a source (bkp), only direction-2 edges make a
                        // sink (bku), and anything else, including no such edges, makes it
                        // internal.
                        int outgoingCount = 0;
                        int incomingCount = 0;
                        TV adjacent = node.WK();
                        while (adjacent.M)
                        {
                            int direction = directions.K(adjacent.XK);
                            if (direction == bks)
                            {
                                outgoingCount++;
                            }
                            else if (direction == bku)
                            {
                                incomingCount++;
                            }
                            adjacent.G();
                        }
                        if (outgoingCount == 0 && incomingCount > 0)
                        {
                            TBZ.U(this, bkp, node + " is SINK");
                            nodeTypes.G(node, bku);
                        }
                        else if (outgoingCount > 0 && incomingCount == 0)
                        {
                            TBZ.U(this, bkp, node + " is SOURCE");
                            nodeTypes.G(node, bkp);
                        }
                        else
                        {
                            TBZ.U(this, bkp, node + " is INTERNAL NODE");
                            nodeTypes.G(node, 1);
                        }
                        // Only switches are recorded, so nodes, edges and symbols stay
                        // index-aligned.
                        nodes.P(node);
                        edges.P(inEdge);
                    }
                    if (outEdge == firstEdge)
                    {
                        break;
                    }
                }
                // The first two switches are appended again, and symbols gets its first two
                // letters appended, so an LSL that wraps around the cycle is still found. Example:
                // LSSSLS becomes LSSSLSLS, IndexOf("LSL") is 4, and index 6 is the copy of switch
                // 0.
                nodes.P(nodes.UC(0));
                edges.P(edges.UC(0));
                nodes.P(nodes.UC(1));
                edges.P(edges.UC(1));
                symbols = SUZ.I(symbols, SUZ.K(symbols, 0, 2));
                TBZ.U(this, bkp, "*** lSymbolSequence: " + symbols);
                // No LSL means the outer face needs no more edges; this is the only way out of the
                // loop.
                int startIndex = symbols.IndexOf("LSL");
                if (startIndex == -1)
                {
                    break;
                }
                TBZ.U(this, bkp, "startindex: " + startIndex);
                QR startNode = (QR)nodes.UC(startIndex);
                QR endNode = (QR)nodes.UC(startIndex + 2);
                KV startEdge = (KV)edges.UC(startIndex);
                KV endEdge = (KV)edges.UC(startIndex + 2);
                // A start node that is not a source gets an edge from endNode into it and becomes
                // the sink; otherwise a new edge runs from startNode, the source, to endNode.
                // Either way the edge is inserted into the outer face between startEdge and
                // endEdge, gets direction 1 while its reverse (embedding.J) gets 2, and the stored
                // first edges of both ends are updated.
                if (nodeTypes.V(startNode) != 0)
                {
                    KV edge = graph.AK(endNode, startNode);
                    embedding.T(edge);
                    embedding.K(embedding.Q(), edge, startEdge, endEdge);
                    directions.K(edge, bks);
                    directions.K(embedding.J(edge), bku);
                    embedding.U(embedding.G(embedding.J(edge)));
                    directions.Z(endNode, edge);
                    directions.K(startNode, embedding.J(edge));
                    reverseEdges.P(embedding.J(edge));
                    augmentationEdges.P(edge);
                    sinkEdges.P(edge);
                    sink = startNode;
                    TBZ.U(this, bkp, "connected " + endNode + " with " + startNode);
                    nodeTypes.G(startNode, 1);
                }
                else
                {
                    KV edge = graph.AK(startNode, endNode);
                    embedding.T(edge);
                    embedding.K(embedding.Q(), edge, startEdge, endEdge);
                    directions.K(edge, bks);
                    directions.K(embedding.J(edge), bku);
                    embedding.U(embedding.G(edge));
                    directions.Z(startNode, edge);
                    directions.K(endNode, embedding.J(edge));
                    reverseEdges.P(embedding.J(edge));
                    augmentationEdges.P(edge);
                    sourceEdges.P(edge);
                    source = startNode;
                    TBZ.U(this, bkp, "connected " + startNode + " with " + endNode);
                    nodeTypes.G(endNode, 1);
                }
            }
            TV sourceCursor = sourceEdges.WC();
            while (sourceCursor.M)
            {
                directions.K(sourceCursor.XK, bks);
                sourceCursor.G();
            }
            TV sinkCursor = sinkEdges.WC();
            while (sinkCursor.M)
            {
                directions.K(sinkCursor.XK, bks);
                sinkCursor.G();
            }
            TV reverseCursor = reverseEdges.WC();
            while (reverseCursor.M)
            {
                directions.K(reverseCursor.XK, bku);
                reverseCursor.G();
            }
            embedding.M();
            graph.IZ(nodeTypes);
        }
        /// <summary>
        /// Counts each node's direction-1 and direction-2 edges: a node with only the first kind
        /// becomes source, one with only the second becomes sink. If several qualify, the last in
        /// node order wins, and Validate then fails through directions.Z(). If none qualifies, the
        /// value left by AugmentOuterFace stays.
        /// </summary>
        void AssignSourceAndSink()
        {
            MV nodes = graph.AC();
            while (nodes.M)
            {
                int outgoingCount = 0;
                int incomingCount = 0;
                QR node = nodes.SK;
                TV edges = node.WK();
                while (edges.M)
                {
                    int direction = directions.K(edges.XK);
                    if (direction == bks)
                    {
                        outgoingCount++;
                    }
                    else if (direction == bku)
                    {
                        incomingCount++;
                    }
                    edges.G();
                }
                if (outgoingCount == 0 && incomingCount > 0)
                {
                    sink = node;
                }
                else if (outgoingCount > 0 && incomingCount == 0)
                {
                    source = node;
                }
                nodes.G();
            }
        }
        /// <summary>
        /// Checks each face's angle balance: every large angle at a switch counts +1 and every
        /// small one -1. A sum of -2 marks an internal face, +2 marks the external face, which is
        /// passed to embedding.U, and any other sum throws. Example: a face with one source switch
        /// and one sink switch, both small, gives 0 - 2 = -2.
        /// </summary>
        void ClassifyFaces()
        {
            FJC faces = this.embedding.V();
            while (faces.M)
            {
                int largeCount = 0;
                int smallCount = 0;
                TV cursor = faces.BK().K();
                KV firstEdge = cursor.XK;
                while (cursor.M)
                {
                    KV inEdge = cursor.XK;
                    int inDirection = directions.K(inEdge);
                    cursor.UK();
                    KV outEdge = cursor.XK;
                    int outDirection = directions.K(outEdge);
                    if (inDirection != outDirection)
                    {
                        if (inDirection == bks)
                        {
                            if (outEdge == directions.K(outEdge.M))
                            {
                                largeCount++;
                            }
                            else
                            {
                                smallCount++;
                            }
                        }
                        else
                        {
                            if (outEdge == directions.Z(outEdge.M))
                            {
                                largeCount++;
                            }
                            else
                            {
                                smallCount++;
                            }
                        }
                    }
                    // Stops after the pair that ends on firstEdge, so each corner is counted once.
                    if (outEdge == firstEdge)
                    {
                        break;
                    }
                }
                int angleSum = largeCount - smallCount;
                if (angleSum == -2)
                {
                    TBZ.U(this, bkp, "Face " + faces.BK() + " is internal !");
                }
                else if (angleSum == 2)
                {
                    TBZ.U(this, bkp, "Face " + faces.BK() + " is external !");
                    this.embedding.U(faces.BK());
                }
                else
                {
                    throw new Exception("sum of angles (" + angleSum + ") (L: " + largeCount + " S: " + smallCount + ") wrong in face: " + faces.BK());
                }
                faces.G();
            }
        }
        /// <summary>
        /// Pops one face and records each switch with its L or S letter, its type and the edge
        /// entering it. The type is bku, a sink switch, when direction 1 turns to 2, and bkp
        /// otherwise. A face with exactly one source switch and one sink switch is left as is.
        /// Otherwise the first LSS is closed by an edge between its first and third switches,
        /// embedding.K splits the face, and both halves go back on pendingFaces.
        /// </summary>
        void SaturateFace(XV pendingFaces, OJC outerFace)
        {
            int sourceCount = 0;
            int sinkCount = 0;
            int largeCount = 0;
            int smallCount = 0;
            OJC face = (OJC)pendingFaces.YK();
            TV cursor = face.K();
            KV firstEdge = cursor.XK;
            // Room for every edge of the face plus the two wrap-around copies of the first
            // switches.
            QR[] nodes = new QR[cursor.ZK + 2];
            KV[] edges = new KV[cursor.ZK + 2];
            int[] types = new int[cursor.ZK + 2];
            int count = 0;
            string symbols = string.Empty;
            TBZ.U(this, bkp, "\nSATURATE FACE: " + face);
            while (cursor.M)
            {
                KV inEdge = cursor.XK;
                QR node = inEdge.G;
                int inDirection = directions.K(inEdge);
                cursor.UK();
                KV outEdge = cursor.XK;
                int outDirection = directions.K(outEdge);
                if (inDirection != outDirection)
                {
                    if (inDirection == bks)
                    {
                        if (outEdge == directions.K(outEdge.M))
                        {
                            symbols = SUZ.I(symbols, "L");
                            largeCount++;
                        }
                        else
                        {
                            symbols = SUZ.I(symbols, "S");
                            smallCount++;
                        }
                        types[count] = bku;
                        sinkCount++;
                    }
                    else
                    {
                        if (outEdge == directions.Z(outEdge.M))
                        {
                            symbols = SUZ.I(symbols, "L");
                            largeCount++;
                        }
                        else
                        {
                            symbols = SUZ.I(symbols, "S");
                            smallCount++;
                        }
                        types[count] = bkp;
                        sourceCount++;
                    }
                    nodes[count] = node;
                    edges[count] = inEdge;
                    count++;
                }
                if (outEdge == firstEdge)
                {
                    break;
                }
            }
            // Only the magnitude is checked, and the outer face is exempt: an inner face must have
            // |L - S| equal to 2 (bku).
            int angleSum = System.Math.Abs(largeCount - smallCount);
            if (angleSum != bku && face != outerFace)
            {
                throw new Exception("sum of angles (" + angleSum + ") (L: " + largeCount + " S: " + smallCount + ") wrong in face: " + face);
            }
            if (sourceCount == 1 && sinkCount == 1)
            {
                TBZ.U(this, bkp, "only one source and one sink -> face saturation not necessary!");
                return;
            }
            // Copies of switches 0 and 1 follow the last one, and symbols is extended to match, so
            // an LSS that wraps around is found. Example: SSLS becomes SSLSSS, IndexOf("LSS") is
            // 2, and endIndex 4 is the copy of switch 0.
            nodes[count] = nodes[0];
            edges[count] = edges[0];
            types[count] = types[0];
            count++;
            nodes[count] = nodes[1];
            edges[count] = edges[1];
            types[count] = types[1];
            symbols = SUZ.I(symbols, SUZ.K(symbols, 0, 2));
            int startIndex = symbols.IndexOf("LSS");
            // An outer face without LSS is left unsplit; for an inner face this is an error.
            if (startIndex == -1)
            {
                if (face == outerFace)
                {
                    return;
                }
                throw new Exception("LSS not found in " + face + " Sequence is " + symbols);
            }
            int endIndex = startIndex + bku;
            SV forwardEdges = new SV();
            SV backwardEdges = new SV();
            QR startNode = nodes[startIndex];
            QR endNode = nodes[endIndex];
            KV startEdge = edges[startIndex];
            KV endEdge = edges[endIndex];
            int startType = types[startIndex];
            KV edge = null;
            // A sink-type start switch gets an edge running from it to endNode, and its stored
            // first outgoing slot (directions.Z) is set to that edge. A source-type start switch
            // gets an edge from endNode into it, and its first incoming slot (directions.K) is set
            // to the edge's reverse.
            if (startType != bkp)
            {
                edge = graph.AK(startNode, endNode);
            }
            else
            {
                edge = graph.AK(endNode, startNode);
            }
            embedding.T(edge);
            OJC[] newFaces = embedding.K(face, edge, startEdge, endEdge);
            if (startType != bkp)
            {
                directions.Z(startNode, edge);
                // When the outer face is split, the face that embedding.G returns for the new edge
                // on that side is passed to embedding.U.
                if (face == outerFace)
                {
                    embedding.U(embedding.G(edge));
                }
            }
            else
            {
                directions.K(startNode, embedding.J(edge));
                if (face == outerFace)
                {
                    embedding.U(embedding.G(embedding.J(edge)));
                }
            }
            directions.K(edge, bks);
            directions.K(embedding.J(edge), bku);
            TBZ.U(this, bkp, "  inserted edge " + edge + " direction " + directions.K(edge));
            TBZ.U(this, bkp, "  reverse edge  " + embedding.J(edge) + " direction " + directions.K(embedding.J(edge)));
            // Both halves are queued and checked again, and each is split further if it still has
            // more than one source switch or sink switch.
            pendingFaces.P(newFaces[0]);
            pendingFaces.P(newFaces[1]);
            augmentationEdges.P(edge);
            forwardEdges.P(edge);
            backwardEdges.P(embedding.J(edge));
            TV forwardCursor = forwardEdges.WC();
            while (forwardCursor.M)
            {
                directions.K(forwardCursor.XK, bks);
                forwardCursor.G();
            }
            TV backwardCursor = backwardEdges.WC();
            while (backwardCursor.M)
            {
                directions.K(backwardCursor.XK, bku);
                backwardCursor.G();
            }
        }
        /// <summary>
        /// Throws unless directions has exactly one source and one sink, embedding.J() returns
        /// true, and both source and sink are set.
        /// </summary>
        void Validate()
        {
            if (!directions.Z())
            {
                throw new Exception("No st-graph !");
            }
            if (!embedding.J())
            {
                throw new Exception("Not planar !");
            }
            if (source == null)
            {
                throw new Exception("No global source defined !");
            }
            if (sink == null)
            {
                throw new Exception("No global sink defined !");
            }
        }

	}
}
