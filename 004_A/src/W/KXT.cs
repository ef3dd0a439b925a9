/*
 * Builds a planar embedding in which most edges carry a direction, using the settings and edge and
 * node maps given through the setters before XV is called. XV links the direction store to the
 * planar data, splits the edges into directed and undirected sets, and lets a reroute algorithm
 * pick fixed edges and start and end nodes. It then inserts the directed edges, fixes each node's
 * first incoming and first outgoing edge, and inserts the undirected edges by cost, optionally
 * rerouting them. Last, it puts the fixed edges back. The time of each of the three phases and the
 * two edge counts can be read afterwards.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
    internal sealed class KXT : KXv
    {
        /// <summary>
        /// Required: XV throws at once if this was never set through e4.
        /// </summary>
        private KYu planarInfo;
        /// <summary>
        /// Must be set through hb before XV, which calls into it without a null check.
        /// </summary>
        private KXu directions;
        /// <summary>
        /// Passed to KXa and KXd.
        /// </summary>
        private sp edgeMarksA;
        /// <summary>
        /// Shared by KMp, KMc, KXd and KMK, so all of them see the same marks.
        /// </summary>
        private sp edgeMarksB;
        private sp edgeMarksC;
        private sp edgeMarksD;
        private si nodeMarks;
        private sp edgeMarksE;
        private bool randomizationAllowed;
        private bool reroutingEnabled;
        /// <summary>
        /// -1 means no bound; LogSettings reports it that way.
        /// </summary>
        private int rerouteIterations = -1;
        /// <summary>
        /// Handed to KMc through its Kfi interface before the run.
        /// </summary>
        private int attemptLimit = 50;
        /// <summary>
        /// Each phase calls u() to restart the timer and reads c() at its end.
        /// </summary>
        private Ko timer;
        private int phaseOneTime;
        private int phaseTwoTime;
        private int phaseThreeTime;
        /// <summary>
        /// Size of the directed set, taken before the insertion loop empties it.
        /// </summary>
        private int directedEdgeCount;
        /// <summary>
        /// Size of the undirected set passed to KMs.
        /// </summary>
        private int undirectedEdgeCount;
        /// <summary>
        /// Nothing in this class sets it, so CheckPreconditions returns at once unless it becomes
        /// true.
        /// </summary>
        private bool checksEnabled;

        public KXT()
        {
            directions = null;
            edgeMarksA = null;
            edgeMarksB = null;
            edgeMarksC = null;
            edgeMarksD = null;
            nodeMarks = null;
            edgeMarksE = null;
            // Only the timer is created here; every map and collaborator comes from a setter.
            timer = new Ko();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void e4(KYu b)
		{
			planarInfo = b;
		}
        /// <summary>
        ///    Sets whether edge rerouting is enabled.
        /// </summary>
		[System.Runtime.CompilerServices.SpecialName]
        public void a(bool b)
		{
			reroutingEnabled = b;
		}

        [System.Runtime.CompilerServices.SpecialName]
        public int m()
		{
			return rerouteIterations;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public void b(int b)
		{
			rerouteIterations = b;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public bool i()
		{
			return randomizationAllowed;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public void b(bool b)
		{
			randomizationAllowed = b;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public int k()
		{
			return attemptLimit;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public void a(int b)
		{
			attemptLimit = b;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public void hb(KXu b)
		{
			directions = b;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public void b(sp b)
		{
			edgeMarksB = b;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public void a(si b)
		{
			nodeMarks = b;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public void e(sp b)
		{
			edgeMarksA = b;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public void c(sp b)
		{
			edgeMarksD = b;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public void d(sp b)
		{
			edgeMarksC = b;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public void a(sp b)
		{
			edgeMarksE = b;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public int e()
		{
			return phaseOneTime;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public int f()
		{
			return phaseTwoTime;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public int l()
		{
			return phaseThreeTime;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public int d()
		{
			return directedEdgeCount;
		}
		[System.Runtime.CompilerServices.SpecialName]
        public int g()
		{
			return undirectedEdgeCount;
		}

		/// <summary>
		/// Runs the whole embedding; the collaborators and maps must be set first, and every
		/// listener added to planarInfo here is removed again before return, except on the early
		/// empty-graph exit.
		/// </summary>
		public void XV()
		{
			LogSettings();
			// planarInfo is checked, but directions is not, so a missing direction store fails on
			// the next line.
			if(planarInfo == null)
			{
				throw new Exception("Forgot to set PlanarInformation!");
			}
			// KXu.a registers the direction store as a listener on planarInfo, so later edge
			// splits and joins keep the directions in step.
			directions.a(planarInfo);
			// Edge map that marks fixed edges as true; it is released through Of at the end of the
			// method.
			sp precomputedCommonOrder = planarInfo.k().Jq();
			// Live view of the direction store: U on it returns the current direction, not a copy.
			Kg spqrEnum = directions.e();
			// S() here is paired with q() either on the empty-graph exit or after the directed
			// insertion.
			KXz crossHRefl = new KXz(planarInfo);
            crossHRefl.S();
			// Edges without a direction before anything changes; they are the candidate set for
			// the optional rerouting at the end.
			se postSplitEdges = new se();
			sK preAllEdge = planarInfo.k().A();
			while(preAllEdge.W)
			{
                Kz e = preAllEdge.D;
			    if(directions.a(e) == 0)
			    {
                    postSplitEdges.Add(e);
			    }
                preAllEdge.V();
            }
			// With no edges there is nothing to insert, so KXz is closed, the first face from L()
			// is passed to planarInfo.d, and no timings are recorded.
			if(planarInfo.k().M == 0)
			{
				crossHRefl.q();
				planarInfo.d(planarInfo.L().hd());
				return;
			}
			KMp peRRef = new KMp(planarInfo.k(), spqrEnum, edgeMarksB);
			peRRef.c();
			// Phase one covers only the setup and run of the reroute algorithm KMc.
			timer.u();
			KMc rerAlgo = new KMc();
			rerAlgo.c(randomizationAllowed);
			((Kfi) rerAlgo).a(attemptLimit);
			rerAlgo.d6(directions);
			rerAlgo.d7(edgeMarksB);
			rerAlgo.kf(planarInfo);
			phaseOneTime = (int) timer.c();
			// Every edge must now have a direction and the graph must pass the st test (only when
			// checks are on).
			CheckPreconditions(true, true);
			se mapEmbedded = new se();
			se invEdges = new se();
			// Edges with direction 0 go to mapEmbedded for the cost-based insertion by KMs; all
			// others go to invEdges for KMK.
			sK mapComp = rerAlgo.g().d();
			while(mapComp.W)
			{
				Kz edge = mapComp.D;
				if(spqrEnum.U(edge) == 0)
				{
					mapEmbedded.Add(edge);
				} else
				{
					invEdges.Add(edge);
				}
				mapComp.V();
			}
			peRRef.L(planarInfo, mapEmbedded, invEdges);
			peRRef.I();
			// KXa works on planarInfo now (J) and again after the directed edges are in (N).
			KXa pcnp = new KXa(nodeMarks, directions, edgeMarksA);
			pcnp.J(planarInfo);
			// Each fixed edge and its reverse are marked, so J skips them as first edges and
			// MarkedEdgeCosts gives them cost 1.
			se fixedEdges = rerAlgo.d2();
			sK entryPoints = fixedEdges.d();
            while(entryPoints.W)
			{
				precomputedCommonOrder.i(entryPoints.D, true);
				precomputedCommonOrder.i(planarInfo.v(entryPoints.D), true);
				entryPoints.V();
			}
			// KXd stays attached as a listener until the last line of XV, where planarInfo.a
			// removes it.
			Kfp kServer = new KXd(planarInfo, edgeMarksB, edgeMarksD, precomputedCommonOrder, edgeMarksA, edgeMarksE);
			planarInfo.b(kServer);
			// The end and start nodes from KMc are the two nodes that J leaves untouched.
			sH endNode = rerAlgo.d4();
			sH startNode = rerAlgo.d3();
			timer.u();
			KMK mrr = new KMK(planarInfo, directions, startNode, endNode);
            mrr.a(edgeMarksB);
			mrr.b(edgeMarksC);
			// Phase two starts with the timer restart above and ends after KMs has inserted the
			// undirected edges.
			directedEdgeCount = invEdges.W;
			// Each pass takes one edge with m() and hands the whole set to F, so the loop ends
			// only when m() and F have emptied it.
			while(!((KY) invEdges).h)
			{
				Kz edge = (Kz) invEdges.m();
				mrr.F(edge, invEdges, fixedEdges);
				CheckPreconditions(true, true);
			}
			// The same direction store is passed as cfr and is also the field J uses, so both
			// halves of J update one object.
			J(directions, precomputedCommonOrder, startNode, endNode);
			crossHRefl.q();
			// Directions of the edges from d5() and of their related edges are cleared before the
			// undirected insertion.
			ClearDirections(rerAlgo.d5());
			pcnp.N(planarInfo);
			KMs ikE = new KMs(planarInfo);
			// Marked (fixed) edges get cost 1 and all others 10 for KMs.
			sp edgeCosts = new MarkedEdgeCosts(precomputedCommonOrder);
			ikE.a(edgeCosts);
			ikE.w(mapEmbedded);
            // Undirected edges are now present, so only planarity and the outer face are checked,
            // not directions or the st property.
            CheckPreconditions(false, false);
			undirectedEdgeCount = mapEmbedded.W;
			phaseTwoTime = (int) timer.c();
			timer.u();
			// Phase three is timed even when rerouting is off, so phaseThreeTime is then near
			// zero.
			if(reroutingEnabled)
			{
                ikE.u(rerouteIterations, postSplitEdges);
			}
			phaseThreeTime = (int) timer.c();
            ((KcX) planarInfo).I();
			// Fixed edges are put back after the other edges, and their marks are cleared.
			ReinsertEdges(fixedEdges, precomputedCommonOrder);
			// The marking map is released only after ReinsertEdges has finished with it.
			planarInfo.k().Of(precomputedCommonOrder);
			planarInfo.a(kServer);
		}

		/// <summary>
		/// For every node other than np and ent, sets the first incoming and first outgoing edge
		/// from the circular order, then moves each slot past marked edges and finally drops the
		/// direction of all marked edges.
		/// </summary>
		public void J(KXu cfr, sp testOrder, sH np, sH ent)
		{
			zaldaNia.jalsaTro.Algorithms.Graph tStruct = planarInfo.k();
            sc nodesAll = tStruct.S();
			while(nodesAll.W)
            {
                sH allNode = nodesAll.I;
                // np and ent are skipped, since an end node has edges of one direction only.
                if(!Ke.v<object, object>(np, allNode, 685, 642) && !Ke.v<object, object>(ent, allNode, 351, 368))
                {
                    // Skips undirected edges; the first directed edge sets mainDirection, and the
                    // other direction is 2 unless main is 2. Example: order 1,2,1 gives main 1 and
                    // other 2, so the edge at position 1 becomes first incoming and the one at
                    // position 2 first outgoing.
                    sK currentEdge = allNode.JJ();
                    while(currentEdge.W && cfr.a(currentEdge.D) == 0)
                    {
                        currentEdge.HE();
                    }
                    // Direction 2 marks an incoming edge and fills the first-incoming slot; any
                    // other value fills the first-outgoing slot.
                    int mainDirection = cfr.a(currentEdge.D);
                    int otherDirection;
                    if(mainDirection != 2)
                    {
                        otherDirection = 2;
                    } else
                    {
                        otherDirection = 1;
                    }
                    // The edge of the other direction is recorded first, then the search goes on
                    // from there for the next edge of mainDirection.
                    while(currentEdge.W && cfr.a(currentEdge.D) != otherDirection)
                    {
                        currentEdge.HE();
                    }
                    if(cfr.a(currentEdge.D) == 2)
                    {
                        cfr.ja(allNode, currentEdge.D);
                    } else
                    {
                        cfr.S(allNode, currentEdge.D);
                    }
                    while(currentEdge.W && cfr.a(currentEdge.D) != mainDirection)
                    {
                        currentEdge.HE();
                    }
                    if(cfr.a(currentEdge.D) == 2)
                    {
                        cfr.ja(allNode, currentEdge.D);
                    } else
                    {
                        cfr.S(allNode, currentEdge.D);
                    }
                }
                // Starting at the current first outgoing edge, the slot moves to the next outgoing
                // edge that is not marked; it stays null if the run of outgoing edges ends or the
                // walk comes back to the start.
                Kz outgoing = directions.L(allNode);
                if(outgoing != null)
                {
                    directions.S(allNode, null);
                    // t(outgoing) starts the cursor at that edge, so a full circle is detected
                    // when D is outgoing again.
                    sK outCursor = allNode.t(outgoing);
                    while(true)
                    {
                        Kz outE = outCursor.D;
                        if(directions.a(outE) != 1)
                        {
                            break;
                        }
                        if(!testOrder.C(outE))
                        {
                            directions.S(allNode, outE);
                            break;
                        }
                        outCursor.HE();
                        if(outCursor.D == outgoing)
                        {
                            break;
                        }
                    }
                }
                // Same walk for the first incoming edge, over edges of direction 2.
                Kz incoming = directions.a(allNode);
                if(incoming != null)
                {
                    directions.ja(allNode, (Kz) null);
                    sK inCursor = allNode.t(incoming);
                    while(true)
                    {
                        Kz inE = inCursor.D;
                        if(directions.a(inE) != 2)
                        {
                            break;
                        }
                        if(!testOrder.C(inE))
                        {
                            directions.ja(allNode, inE);
                            break;
                        }
                        inCursor.HE();
                        if(inCursor.D == incoming)
                        {
                            break;
                        }
                    }
                }
                nodesAll.V();
            }
            // Runs after every node is handled, so the walks above still saw the marked edges'
            // directions.
            sK allEdges = tStruct.A();
            while(allEdges.W)
            {
                Kz edge = allEdges.D;
                if(testOrder.C(edge))
                {
                    directions.ja(edge, 0);
                }
                allEdges.V();
            }
		}
		/// <summary>
		/// Does nothing for an empty set; otherwise reinserts the edges, clears the mark on every
		/// edge and calls I() on planarInfo.
		/// </summary>
		private void ReinsertEdges(se refedSet, sp setComOrder)
		{
            if(!((KY) refedSet).h)
            {
                planarInfo.a(refedSet);
                sK end = planarInfo.k().A();
                while(end.W)
                {
                    // All marks go false, not only those of the reinserted edges.
                    setComOrder.i(end.D, false);
                    end.V();
                }
                ((KcX) planarInfo).I();
            }
		}
		/// <summary>
		/// Clears the direction of each given edge and of each edge planarInfo.ka relates to it,
		/// plus their reverses, then repairs every node's first-in and first-out slots.
		/// </summary>
		private void ClearDirections(sK edges)
		{
            while(edges.W)
			{
                Kz edge = edges.D;
                directions.ja(edge, 0);
                // The related edges and their reverses are cleared too, so no half of a pair keeps
                // a direction.
                sK related = planarInfo.ka(edge);
                while(related.W)
                {
                    directions.ja(related.D, 0);
                    directions.ja(planarInfo.v(related.D), 0);
                    related.V();
                }
                edges.V();
			}
            // A slot may now point at an edge with direction 0, so each node is checked.
            sc nodes = planarInfo.k().S();
            while(nodes.W)
            {
                sH node = nodes.I;
                // The walk starts at the current slot edge itself and takes the first edge with
                // direction 2; after a full circle without one, or with no start edge, the slot
                // becomes null.
                Kz startIncoming = directions.a(node);
                Kz firstIncoming = null;
                if(startIncoming != null)
                {
                    sK inCursor = node.t(startIncoming);
                    while(true)
                    {
                        Kz inE = inCursor.D;
                        if(directions.a(inE) == 2)
                        {
                            firstIncoming = inE;
                        }
                        inCursor.HE();
                        if(inCursor.D == startIncoming || firstIncoming != null)
                        {
                            break;
                        }
                    }
                }
                // Written even when null, so a node left without incoming edges has an empty slot.
                directions.ja(node, firstIncoming);
                // Same repair for the outgoing slot, using direction 1.
                Kz startOutgoing = directions.L(node);
                Kz firstOutgoing = null;
                if(startOutgoing != null)
                {
                    sK outCursor = node.t(startOutgoing);
                    while(true)
                    {
                        Kz outE = outCursor.D;
                        if(directions.a(outE) == 1)
                        {
                            firstOutgoing = outE;
                        }
                        outCursor.HE();
                        if(outCursor.D == startOutgoing || firstOutgoing != null)
                        {
                            break;
                        }
                    }
                }
                directions.S(node, firstOutgoing);
                nodes.V();
            }
		}
		public void Xi()
        {
            planarInfo.N();
            planarInfo.YH();
        }
        /// <summary>
        /// b asks for every edge to be directed, b1 for the st test; planarity and the outer face
        /// are always checked while checks are on.
        /// </summary>
        protected void CheckPreconditions(bool b, bool b1)
        {
            if(!checksEnabled)
            {
                return;
            }
            if(!planarInfo.p())
            {
                throw new System.Exception("Not Planar!");
            }
            if(!planarInfo.j())
            {
                throw new System.Exception("Outer Face not set !");
            }
            if (b)
            {
                CheckEdgeDirections();
            }
            // A false result from KXu.A means the graph does not have exactly one all-incoming and
            // one all-outgoing node.
            if(b1 && !directions.A())
            {
                throw new System.Exception("Not an st graph !");
            }
        }
        /// <summary>
        /// Throws on the first edge whose direction is 0 and names that edge in the message.
        /// </summary>
        protected void CheckEdgeDirections()
        {
            sK edgelist = planarInfo.k().A();
            while(edgelist.W)
            {
                if((directions.a(edgelist.D)) == 0)
                {
                    throw new System.Exception("Edge has no direction (" + edgelist.D + ") !");
                }
                edgelist.V();
            }
        }
        /// <summary>
        /// Levels 0 and 3 are passed to sY.I; the header uses 0 and the settings use 3.
        /// </summary>
        private void LogSettings()
        {
            sY.I(this, 0, "***************************************");
			sY.I(this, 0, "********   PLANAR EMBEDDING    ********");
			sY.I(this, 0, "***************************************");
			sY.I(this, 3, "\nSETTINGS:");
			sY.I(this, 3, ("  edge rerouting enabled    : " + reroutingEnabled));
			if (rerouteIterations == -1)
			{
				sY.I(this, 3, "  no reroute iterations bound");
			}
			else
			{
				sY.I(this, 3, ("  reroute iterations        : " + rerouteIterations));
			}
		    sY.I(this, 3, "  allow randomization       : " + randomizationAllowed + "\n");
        }

        private void LogEdgeDirections()
        {
            sY.J(0, "*** SHOWING EDGE DIRECTIONS ***");
			sK edgeProcess = planarInfo.k().A();
			while(edgeProcess.W)
			{
			    sY.J(0, (" Edge: " + edgeProcess.D + " direction: " + directions.a(edgeProcess.D)));
				edgeProcess.V();
			}
        }
        /// <summary>
        /// Logs each face, the outer face, each node's edges with its first-in and first-out slots,
        /// and then every edge direction.
        /// </summary>
        protected void LogDebugInformation()
        {
            sY.J(0, "\n******************* DEBUG INFORMATION *******************");
            sY.J(0, "SHOWING FACES");
            KwT outFaceKServer = planarInfo.L();
            while(outFaceKServer.W)
            {
                sY.J(0, "  Face: " + outFaceKServer.hd());
                outFaceKServer.V();
            }
            sY.J(0, "  outer face: " + planarInfo.s());
            sc nodes = planarInfo.k().S();
            sY.J(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
            while(nodes.W)
            {
                sH selected = nodes.I;
                sY.J(0, "  currentNode: " + selected);
                sK outgoingEc = selected.JJ();
                while(outgoingEc.W)
                {
                    sY.J(0, "    outedge: " + outgoingEc.D);
                    outgoingEc.V();
                }
                sY.J(0, "  first in : " + directions.a(selected));
                sY.J(0, "  first out: " + directions.L(selected));
                nodes.V();
            }

            sY.J(0, "EDGE DIRECTIONS");
            LogEdgeDirections();
            sY.J(0, "**********************************************************");
        }

        /// <summary>
        /// Cost source for KMs: an edge's cost is decided by the given edge map alone.
        /// </summary>
        internal sealed class MarkedEdgeCosts : Bd
        {
            private sp marks;
            public MarkedEdgeCosts(sp b)
            {
                marks = b;
            }
			/// <summary>
			/// Marked edges return 1 and all others 10, so a fixed edge costs a tenth of an
			/// ordinary one.
			/// </summary>
			public override int U(System.Object b)
			{
			    if (marks.C(b))
			    {
			        return 1;
			    } else
			    {
			        return 10;
			    }
			}
		}
	}
}
