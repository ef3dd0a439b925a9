using System;

namespace A
{
	/// <summary>
	/// Routes edges that share a source group or a target group and span several layers through bundling nodes
	/// placed in newly inserted layers, and afterwards restores the original edges from the bundled segments.
	/// </summary>
	internal class BAD
	{
		private const double Epsilon = 0.001;
		/// <summary>
		/// Groups of edges bundled at their source side.
		/// </summary>
		private NK sourceGroups;
		/// <summary>
		/// Groups of edges bundled at their target side.
		/// </summary>
		private NK targetGroups;
		private NNR sourceGroupsByNode;
		private NNR targetGroupsByNode;
		private BZD slots;

		public BAD()
		{
		}

		//Cached value to avoid recalculation.
		private static readonly double SquareRootOfTwo = Math.Sqrt( 2.0 );

		internal virtual BZD P()
		{
			return slots;
		}

		internal virtual void P(BZD slots)
		{
			this.slots = slots;
		}

		/// <summary>
		/// Checks, whether all edges of the given group carry the marker.
		/// </summary>
		private static bool AllEdgesMarked(EAD group, ENA.VNA markers)
		{
			if ( markers == null )
			{
				return false;
			}
			// An empty group counts as marked, because the loop never runs and the method falls
			// through to true.
			ZM cursor = group.D.XA();
			while ( cursor.S )
			{
				ENA.GRA marker = (ENA.GRA) markers.F( cursor.DA );
				if ( marker == null || marker.Q != QDA.R )
				{
					return false;
				}
				cursor.U();
			}
			return true;
		}

		/// <summary>
		/// Inserts a layer of bundling nodes above each layer whose outgoing edges share a source group
		/// and a layer of bundling nodes below each layer whose incoming edges share a target group.
		/// The grouped edges are replaced by edges through these bundling nodes.
		/// </summary>
		public virtual void P(PBA graph, MNA layers, JNA data, QNA builder, FK newCandidates, VYR candidates, ENA.VNA markers)
		{
			YK provider = graph.BA( ENA.L );
			ARA settings = provider != null ? (ARA) provider.F( graph ) : null;
			bool assignSlots = settings != null && settings.S() && this.slots != null;

			graph.BA( BQA.P );
			this.sourceGroupsByNode = new RVR();
			this.targetGroupsByNode = new RVR();
			ZHA replacedEdges = new ZHA( 255 );
			ENR replacedEdgeSet = new NVR();

			this.sourceGroups = new NK();
			this.targetGroups = new NK();

			NNR sourceGroupsByKey = new RVR();
			NNR targetGroupsByKey = new RVR();
			NNR groupsByKey = new RVR();

			VK groups = new ZHA( 255 );
			VK firstSideCandidates = new ZHA();
			VK secondSideCandidates = new ZHA();
			VK remainingCandidates = new ZHA();

			int layerIndex = 0;
			// layers.Q() is read again on every pass because inserted layers make the list longer.
			// layerIndex is moved past each inserted layer, so a new layer is never scanned as a
			// lower or upper layer.
			while ( layerIndex < layers.Q() - 1 )
			{
				FNA lowerLayer = layers.V( layerIndex );
				FNA upperLayer = layers.V( layerIndex + 1 );

				//group the edges leaving the lower layer by their source group
				groupsByKey.W();
				groups.Clear();
				for ( NH nodeCursor = lowerLayer.F.VA; nodeCursor != null; nodeCursor = nodeCursor.Z() )
				{
					IH node = (IH) nodeCursor.O;
					for ( AK edge = node.YA; edge != null; edge = edge.DA )
					{
						if ( data.Z( edge.U ).L > lowerLayer.M )
						{
							object key = data.R( edge ).W;
							if ( key != null )
							{
								EAD group = (EAD) groupsByKey.L( key );
								if ( group == null )
								{
									group = new EAD( key );
									groupsByKey.T( key, group );
									groups.L( group );
								}
								group.D.L( edge );
							}
						}
					}
				}

				if ( groupsByKey.Q() > 0 )
				{
					// The new layer goes in at layerIndex + 1, between the lower and the upper
					// layer. The upper layer then moves one place up and stays at the next index,
					// which the target pass below relies on.
					layerIndex++;
					FNA insertedLayer = layers.O( YDA.R, layerIndex );
					// Groups are handled in reverse order of creation.
					for ( int groupIndex = groups.Count - 1; groupIndex >= 0; groupIndex-- )
					{
						EAD group = (EAD) groups.ZD( groupIndex );
						bool marked = AllEdgesMarked( group, markers );
						this.sourceGroups.L( group );
						IH busNode = builder.RD( insertedLayer, group.P );
						group.V = busNode;
						this.sourceGroupsByNode.T( busNode, group );

						EAD previousGroup = (EAD) sourceGroupsByKey.L( group.P );
						if ( previousGroup != null )
						{
							//connect the bundling node of the same group in a lower layer
							AK firstPending = previousGroup.R.U ? null : (AK) previousGroup.R.TA().M();
							AK busEdge = builder.GD( previousGroup.V, busNode, firstPending );
							if ( marked )
							{
								markers.V( busEdge, ENA.GRA.R );
							}
							previousGroup.O = group.G = busEdge;
							group.Q = previousGroup;
							previousGroup.J = group;

							// Pending edges move up into the group of this layer. The Z set makes
							// sure each edge is added to R only once.
							BL pendingCursor = previousGroup.R.TA();
							while ( pendingCursor.J )
							{
								AK pending = (AK) pendingCursor.M();
								if ( group.Z.L( pending ) )
								{
									group.R.L( pending );
								}
							}
							// The group below gives up its pending lists. From now on only the
							// topmost group with this key holds them, and that is the group
							// sourceGroupsByKey will point to.
							previousGroup.R.Clear();
							previousGroup.R = null;
							previousGroup.Z.Clear();
							previousGroup.Z = null;
						}

						IVA minSourceSlot = null;
						IVA maxSourceSlot = null;
						IVA minTargetSlot = null;
						IVA maxTargetSlot = null;
						AK sourceEdge = null;
						firstSideCandidates.Clear();
						for ( NH edgeCursor = group.D.VA; edgeCursor != null; edgeCursor = edgeCursor.Z() )
						{
							AK edge = (AK) edgeCursor.O;
							bool reversed = data.R( edge ).AA;
							remainingCandidates.Clear();
							IH source = edge.S;

							// Edges of one source node sit next to each other in group.D because
							// they were collected node by node. So a new source edge is only built
							// when the source changes, and all edges of that node share it.
							if ( sourceEdge == null || source != sourceEdge.S )
							{
								// Candidates gathered so far belong to the source edge that is
								// being left behind, so they are attached to it before a new
								// source edge is built.
								if ( firstSideCandidates.Count > 0 && sourceEdge != null )
								{
									newCandidates.H( sourceEdge, ( (BHA) firstSideCandidates ).SA( new ZQA[ firstSideCandidates.Count ] ) );
									firstSideCandidates.Clear();
								}
								sourceEdge = builder.ED( source, busNode, edge, true, false );
								if ( marked )
								{
									markers.V( sourceEdge, ENA.GRA.R );
								}
								if ( assignSlots )
								{
									ONA sourceData = data.Z( source );
									if ( sourceData != null )
									{
										IVA sourceSlot = sourceData.Q;
										if ( sourceSlot != null )
										{
											int sourceSlotIndex = sourceSlot.BA;
											if ( minSourceSlot == null || minSourceSlot.BA > sourceSlotIndex )
											{
												minSourceSlot = sourceSlot;
											}
											if ( maxSourceSlot == null || maxSourceSlot.BA < sourceSlotIndex )
											{
												maxSourceSlot = sourceSlot;
											}
										}
									}
								}
							}

							if ( newCandidates != null )
							{
								ZQA[] edgeCandidates = (ZQA[]) candidates.F( edge );
								if ( edgeCandidates != null )
								{
									for ( int i = edgeCandidates.Length - 1; i >= 0; i-- )
									{
										DJA direction = edgeCandidates[ i ].F;
										// For a reversed edge the roles of the two sides are
										// swapped, so the other direction flag decides whether the
										// candidate stays on the source side.
										if ( reversed ? direction.VA : direction.ZA )
										{
											firstSideCandidates.L( edgeCandidates[ i ] );
										}
										else
										{
											remainingCandidates.L( edgeCandidates[ i ] );
										}
									}
								}
							}

							// An edge that also has a target group gets no target segment here. It
							// stays pending, and the target pass later joins it to its target
							// bundling node.
							if ( data.R( edge ).I != null )
							{
								//the edge also belongs to a target group and is continued later
								if ( group.Z.L( edge ) )
								{
									group.R.L( edge );
								}
							}
							else
							{
								AK targetEdge = builder.ED( busNode, edge.U, edge, false, true );
								group.M.T( edge, targetEdge );
								if ( markers != null )
								{
									markers.V( targetEdge, markers.F( edge ) );
								}
								if ( remainingCandidates.Count > 0 )
								{
									newCandidates.H( targetEdge, ( (BHA) remainingCandidates ).SA( new ZQA[ remainingCandidates.Count ] ) );
								}
							}

							if ( assignSlots )
							{
								ONA targetData = data.Z( edge.U );
								if ( targetData != null )
								{
									IVA targetSlot = targetData.Q;
									if ( targetSlot != null )
									{
										int targetSlotIndex = targetSlot.BA;
										if ( minTargetSlot == null || minTargetSlot.BA > targetSlotIndex )
										{
											minTargetSlot = targetSlot;
										}
										if ( maxTargetSlot == null || maxTargetSlot.BA < targetSlotIndex )
										{
											maxTargetSlot = targetSlot;
										}
									}
								}
							}

							// An edge can belong to both a source group and a target group. The
							// set keeps it from being listed twice for removal.
							if ( replacedEdgeSet.L( edge ) )
							{
								replacedEdges.L( edge );
							}
						}

						// This flushes the candidates of the last source in the group.
						if ( firstSideCandidates.Count > 0 && sourceEdge != null )
						{
							newCandidates.H( sourceEdge, ( (BHA) firstSideCandidates ).SA( new ZQA[ firstSideCandidates.Count ] ) );
							firstSideCandidates.Clear();
						}

						// The group is registered by key only while edges are still pending, so
						// the target pass can find the bundling node at which those edges leave.
						if ( !group.R.U )
						{
							sourceGroupsByKey.T( group.P, group );
						}

						if ( assignSlots )
						{
							int slotIndex;
							if ( minTargetSlot != null )
							{
								// The slot is the midpoint of the target slots, clamped to the
								// range of the source slots. For example, targets spanning 2..6
								// give 4, and sources spanning 5..7 then clamp it to 5.
								slotIndex = ( minTargetSlot.BA + maxTargetSlot.BA ) / 2;
								if ( minSourceSlot != null )
								{
									if ( slotIndex < minSourceSlot.BA )
									{
										slotIndex = minSourceSlot.BA;
									}
									else if ( slotIndex > maxSourceSlot.BA )
									{
										slotIndex = maxSourceSlot.BA;
									}
								}
							}
							else if ( minSourceSlot != null )
							{
								slotIndex = minSourceSlot.BA;
							}
							else
							{
								// -1 means that no end node had a slot, so the bundling node gets
								// no slot.
								slotIndex = -1;
							}

							if ( slotIndex > -1 )
							{
								IVA slot = this.slots.P( slotIndex );
								if ( slot != null )
								{
									( (ENA.YRA) (object) data.Z( busNode ) ).Z( slot );
								}
							}
						}
					}
				}

				//group the edges entering the upper layer by their target group
				groupsByKey.W();
				groups.Clear();
				for ( NH nodeCursor = upperLayer.F.VA; nodeCursor != null; nodeCursor = nodeCursor.Z() )
				{
					IH node = (IH) nodeCursor.O;
					for ( AK edge = node.JA; edge != null; edge = edge.RA )
					{
						// Only edges that come from a layer below the upper layer are grouped.
						if ( data.Z( edge.S ).L < upperLayer.M )
						{
							object key = data.R( edge ).I;
							if ( key != null )
							{
								EAD group = (EAD) groupsByKey.L( key );
								if ( group == null )
								{
									group = new EAD( key );
									groupsByKey.T( key, group );
									groups.L( group );
								}
								group.D.L( edge );
							}
						}
					}
				}

				if ( groupsByKey.Q() > 0 )
				{
					layerIndex++;
					FNA insertedLayer = layers.O( YDA.Z, layerIndex );
					for ( int groupIndex = groups.Count - 1; groupIndex >= 0; groupIndex-- )
					{
						EAD group = (EAD) groups.ZD( groupIndex );
						bool marked = AllEdgesMarked( group, markers );
						this.targetGroups.L( group );
						IH busNode = builder.RD( insertedLayer, group.P );
						group.V = busNode;
						this.targetGroupsByNode.T( busNode, group );

						EAD previousGroup = (EAD) targetGroupsByKey.L( group.P );
						if ( previousGroup != null )
						{
							// Target groups with the same key form a chain that reaches down
							// through the inserted layers. It is linked both ways through Q and J.
							previousGroup.J = group;
							group.Q = previousGroup;
						}
						targetGroupsByKey.T( group.P, group );

						IVA minSourceSlot = null;
						IVA maxSourceSlot = null;
						IVA minTargetSlot = null;
						IVA maxTargetSlot = null;
						AK targetEdge = null;
						secondSideCandidates.Clear();
						for ( NH edgeCursor = group.D.VA; edgeCursor != null; edgeCursor = edgeCursor.Z() )
						{
							remainingCandidates.Clear();
							firstSideCandidates.Clear();
							AK edge = (AK) edgeCursor.O;
							bool reversed = data.R( edge ).AA;
							IH target = edge.U;

							// Edges into one target node sit next to each other in group.D, so
							// they share one target segment.
							if ( targetEdge == null || target != targetEdge.U )
							{
								if ( secondSideCandidates.Count > 0 && targetEdge != null )
								{
									newCandidates.H( targetEdge, ( (BHA) secondSideCandidates ).SA( new ZQA[ secondSideCandidates.Count ] ) );
									secondSideCandidates.Clear();
								}
								targetEdge = builder.ED( busNode, target, edge, false, true );
								if ( marked )
								{
									markers.V( targetEdge, ENA.GRA.R );
								}
								if ( assignSlots )
								{
									ONA targetData = data.Z( target );
									if ( targetData != null )
									{
										IVA targetSlot = targetData.Q;
										if ( targetSlot != null )
										{
											int targetSlotIndex = targetSlot.BA;
											if ( minTargetSlot == null || minTargetSlot.BA > targetSlotIndex )
											{
												minTargetSlot = targetSlot;
											}
											if ( maxTargetSlot == null || maxTargetSlot.BA < targetSlotIndex )
											{
												maxTargetSlot = targetSlot;
											}
										}
									}
								}
							}

							if ( newCandidates != null )
							{
								ZQA[] edgeCandidates = (ZQA[]) candidates.F( edge );
								if ( edgeCandidates != null )
								{
									for ( int i = edgeCandidates.Length - 1; i >= 0; i-- )
									{
										DJA direction = edgeCandidates[ i ].F;
										// Candidates for the target side go to the shared target
										// edge. Candidates for the source side go only to the new
										// source edge of this edge. All others go to the segment
										// that joins the bundling nodes.
										if ( reversed ? direction.ZA : direction.VA )
										{
											secondSideCandidates.L( edgeCandidates[ i ] );
										}
										else if ( reversed ? direction.VA : direction.ZA )
										{
											firstSideCandidates.L( edgeCandidates[ i ] );
										}
										else
										{
											remainingCandidates.L( edgeCandidates[ i ] );
										}
									}
								}
							}

							object sourceKey = data.R( edge ).W;
							EAD chainGroup = group;
							if ( sourceKey != null )
							{
								//the edge has already been bundled at its source side
								EAD sourceGroup = (EAD) sourceGroupsByKey.L( sourceKey );
								IH sourceBusNode = sourceGroup.V;
								int sourceLayer = data.Z( sourceBusNode ).L;
								// This walks down the chain of target groups until it reaches the
								// layer just above the source bundling node. Any link between
								// chain members that is still missing is built along the way.
								while ( chainGroup.Q != null && data.Z( chainGroup.Q.V ).L > sourceLayer )
								{
									if ( chainGroup.G == null )
									{
										chainGroup.G = chainGroup.Q.O = builder.GD( chainGroup.Q.V, chainGroup.V, edge );
										if ( marked )
										{
											markers.V( chainGroup.G, ENA.GRA.R );
										}
									}
									chainGroup = chainGroup.Q;
								}

								// The bundling nodes may already be joined by an edge built for an
								// earlier edge. In that case the edge is reused and its candidates
								// are merged with the new ones.
								AK connectingEdge = sourceGroup.V.WA( chainGroup.V );
								if ( connectingEdge != null )
								{
									if ( remainingCandidates.Count > 0 )
									{
										ZQA[] existingCandidates = (ZQA[]) newCandidates.F( connectingEdge );
										if ( existingCandidates != null )
										{
											for ( int i = existingCandidates.Length - 1; i >= 0; i-- )
											{
												remainingCandidates.L( existingCandidates[ i ] );
											}
										}
										newCandidates.H( connectingEdge, ( (BHA) remainingCandidates ).SA( new ZQA[ remainingCandidates.Count ] ) );
									}
								}
								else
								{
									connectingEdge = builder.GD( sourceGroup.V, chainGroup.V, edge );
									if ( marked )
									{
										markers.V( connectingEdge, ENA.GRA.R );
									}
									if ( remainingCandidates.Count > 0 )
									{
										newCandidates.H( connectingEdge, ( (BHA) remainingCandidates ).SA( new ZQA[ remainingCandidates.Count ] ) );
									}
								}

								// The connecting segment is recorded in both groups, so the edge
								// path can be followed from either side when the edges are
								// restored.
								sourceGroup.M.T( edge, connectingEdge );
								chainGroup.M.T( edge, connectingEdge );
								sourceGroup.R.Remove( edge );
								sourceGroup.Z.Remove( edge );
								// Once no edge is pending any longer, the key is dropped. A later
								// group with the same key then starts a fresh chain.
								if ( sourceGroup.R.U )
								{
									sourceGroupsByKey.K( sourceKey );
								}
							}
							else
							{
								AK sourceEdge = builder.ED( edge.S, chainGroup.V, edge, true, false );
								if ( markers != null )
								{
									markers.V( sourceEdge, markers.F( edge ) );
								}
								chainGroup.M.T( edge, sourceEdge );
								if ( remainingCandidates.Count > 0 )
								{
									if ( firstSideCandidates.Count > 0 )
									{
										// Source side candidates and the remaining candidates all
										// end up on the single source edge.
										firstSideCandidates.T( (BHA) remainingCandidates );
										newCandidates.H( sourceEdge, ( (BHA) firstSideCandidates ).SA( new ZQA[ firstSideCandidates.Count ] ) );
									}
									else
									{
										newCandidates.H( sourceEdge, ( (BHA) remainingCandidates ).SA( new ZQA[ remainingCandidates.Count ] ) );
									}
								}
								else if ( firstSideCandidates.Count > 0 )
								{
									newCandidates.H( sourceEdge, ( (BHA) firstSideCandidates ).SA( new ZQA[ firstSideCandidates.Count ] ) );
								}
							}

							if ( assignSlots )
							{
								ONA sourceData = data.Z( edge.S );
								if ( sourceData != null )
								{
									IVA sourceSlot = sourceData.Q;
									if ( sourceSlot != null )
									{
										int sourceSlotIndex = sourceSlot.BA;
										if ( minSourceSlot == null || minSourceSlot.BA > sourceSlotIndex )
										{
											minSourceSlot = sourceSlot;
										}
										if ( maxSourceSlot == null || maxSourceSlot.BA < sourceSlotIndex )
										{
											maxSourceSlot = sourceSlot;
										}
									}
								}
							}

							if ( replacedEdgeSet.L( edge ) )
							{
								replacedEdges.L( edge );
							}
						}

						if ( secondSideCandidates.Count > 0 && targetEdge != null )
						{
							newCandidates.H( targetEdge, ( (BHA) secondSideCandidates ).SA( new ZQA[ secondSideCandidates.Count ] ) );
							secondSideCandidates.Clear();
						}

						if ( assignSlots )
						{
							int slotIndex;
							if ( minSourceSlot != null )
							{
								// This mirrors the source pass: the midpoint of the source slots,
								// clamped to the target slot range.
								slotIndex = ( minSourceSlot.BA + maxSourceSlot.BA ) / 2;
								if ( minTargetSlot != null )
								{
									if ( slotIndex < minTargetSlot.BA )
									{
										slotIndex = minTargetSlot.BA;
									}
									else if ( slotIndex > maxTargetSlot.BA )
									{
										slotIndex = maxTargetSlot.BA;
									}
								}
							}
							else if ( minTargetSlot != null )
							{
								slotIndex = minTargetSlot.BA;
							}
							else
							{
								slotIndex = -1;
							}

							if ( slotIndex > -1 )
							{
								IVA slot = this.slots.P( slotIndex );
								if ( slot != null )
								{
									( (ENA.YRA) (object) data.Z( busNode ) ).Z( slot );
								}
							}
						}
					}
				}

				layerIndex++;
			}

			// The original edges are removed only after all layers are done, because the loop
			// above still reads their data and candidates.
			for ( int i = replacedEdges.Count - 1; i >= 0; i-- )
			{
				graph.HA( (AK) replacedEdges.ZD( i ) );
			}
		}

		/// <summary>
		/// Determines, whether the constraint of an edge is of the first or second kind.
		/// </summary>
		/// <param name="data"> the layer data </param>
		/// <param name="edge"> the edge in question. </param>
		/// <returns> true, if it is, false otherwise </returns>
		private static bool IsRerouteCandidate(JNA data, AK edge)
		{
			if ( data != null && data.R( edge ) != null && data.R( edge ).M != null )
			{
				BVA kind = data.R( edge ).M.U;
				sbyte kindValue = (sbyte) kind.G;
				if ( kindValue == 1 )
				{
					return true;
				}
				return kindValue == 2;
			}
			return false;
		}

		/// <summary>
		/// Gets the spacing stored in the constraint of the edge.
		/// </summary>
		/// <param name="data"> the layer data </param>
		/// <param name="edge"> the edge </param>
		/// <returns> the spacing or 0 if there is no constraint </returns>
		private static double GetSpacing(JNA data, AK edge)
		{
			if ( data != null && data.R( edge ) != null && data.R( edge ).M != null )
			{
				return data.R( edge ).M.I;
			}
			else
			{
				return 0.0;
			}
		}

		/// <summary>
		/// Restores the original edges from the bundled segments: the points of all segments an edge was routed
		/// through are copied into its path, then the bundling nodes are removed.
		/// </summary>
		/// <param name="graph"> the graph </param>
		/// <param name="adjustedPoints"> collects points of edges that belong to groups with more than one edge </param>
		public virtual void P(PBA graph, MNA layers, JNA data, NVR adjustedPoints)
		{
			VK points = new ZHA( 50 );
			for ( NH groupCursor = this.sourceGroups.VA; groupCursor != null; groupCursor = groupCursor.Z() )
			{
				EAD group = (EAD) groupCursor.O;
				for ( NH edgeCursor = group.D.VA; edgeCursor != null; edgeCursor = edgeCursor.Z() )
				{
					AK edge = (AK) edgeCursor.O;
					KBA layout;
					if ( graph.ND( edge ) )
					{
						layout = graph.MR( edge );
					}
					else
					{
						// An edge that is not in the graph is put back, and its old path is
						// cleared before the segment points are added.
						graph.WA( edge );
						layout = graph.MR( edge );
						layout.Q();
					}

					// The walk starts at the segment from the source to the bundling node. At each
					// node it follows the mapping for this edge, or else the link to the next
					// bundling node.
					AK segment = group.V.SA( edge.S );
					points.Clear();
					while ( segment != null )
					{
						KBA segmentLayout = graph.MR( segment );
						if ( segment.S != edge.S )
						{
							KM sourcePoint = graph.HZ( segment );
							points.L( sourcePoint );
							// Bends are recorded for spreading only when the group really bundles
							// more than one edge.
							if ( group.D.Count > 1 )
							{
								adjustedPoints.L( new BendPointKey( edge, sourcePoint ) );
							}
						}
						else
						{
							// The ports of the first and the last segment become the ports of the
							// restored edge.
							layout.J = segmentLayout.J;
						}

						for ( int i = 0; i < segmentLayout.Z(); i++ )
						{
							points.L( segmentLayout.V( i ) );
						}

						if ( segment.U != edge.U )
						{
							KM targetPoint = graph.WZ( segment );
							points.L( targetPoint );
							if ( group.D.Count > 1 )
							{
								adjustedPoints.L( new BendPointKey( edge, targetPoint ) );
							}
						}
						else
						{
							layout.M = segmentLayout.M;
						}
						segment = NextEdgeTowardsTarget( segment.U, edge );
					}

					KM previous = graph.HZ( edge );
					for ( int i = 0; i < points.Count; i++ )
					{
						KM point = (KM) points.ZD( i );
						// A recorded bend that lies above the point before it is lowered to that
						// point's height, so the path never runs upward. The moved point is
						// recorded as well so that SpreadBends still sees it.
						if ( adjustedPoints.Contains( new BendPointKey( edge, point ) ) && point.D < previous.D )
						{
							point = new KM( point.P, previous.D );
							adjustedPoints.L( new BendPointKey( edge, point ) );
						}
						// A point equal to the one before it is skipped, so joins between segments
						// do not produce duplicate bends.
						if ( !previous.Equals( point ) )
						{
							layout.G( point.P, point.D );
						}
						previous = point;
					}
				}
			}

			// Target groups are walked from the target back toward the source, so points are
			// collected in reverse order and appended in reverse again.
			for ( NH groupCursor = this.targetGroups.VA; groupCursor != null; groupCursor = groupCursor.Z() )
			{
				EAD group = (EAD) groupCursor.O;
				for ( NH edgeCursor = group.D.VA; edgeCursor != null; edgeCursor = edgeCursor.Z() )
				{
					AK edge = (AK) edgeCursor.O;
					KBA layout;
					if ( graph.ND( edge ) )
					{
						layout = graph.MR( edge );
					}
					else
					{
						graph.WA( edge );
						layout = graph.MR( edge );
						layout.Q();
					}

					AK segment = group.V.WA( edge.U );
					points.Clear();
					while ( segment != null )
					{
						KBA segmentLayout = graph.MR( segment );
						if ( segment.U != edge.U )
						{
							KM targetPoint = graph.WZ( segment );
							points.L( targetPoint );
							if ( group.D.Count > 1 )
							{
								adjustedPoints.L( new BendPointKey( edge, targetPoint ) );
							}
						}
						else
						{
							layout.M = segmentLayout.M;
						}

						for ( int i = segmentLayout.Z() - 1; i >= 0; i-- )
						{
							points.L( segmentLayout.V( i ) );
						}

						if ( segment.S != edge.S )
						{
							KM sourcePoint = graph.HZ( segment );
							points.L( sourcePoint );
							if ( group.D.Count > 1 )
							{
								adjustedPoints.L( new BendPointKey( edge, sourcePoint ) );
							}
						}
						else
						{
							layout.J = segmentLayout.J;
						}
						segment = NextEdgeTowardsSource( segment.S, edge );
					}

					// An edge that also had a source group already holds the bends of its source
					// part, so appending continues after the last existing bend.
					KM previous = layout.Z() > 0 ? layout.V( layout.Z() - 1 ) : graph.HZ( edge );
					for ( int i = points.Count - 1; i >= 0; i-- )
					{
						KM point = (KM) points.ZD( i );
						if ( adjustedPoints.Contains( new BendPointKey( edge, point ) ) && point.D < previous.D )
						{
							point = new KM( point.P, previous.D );
							adjustedPoints.L( new BendPointKey( edge, point ) );
						}
						if ( !previous.Equals( point ) )
						{
							layout.G( point.P, point.D );
						}
						previous = point;
					}
				}
			}

			// The bundling nodes are removed only after every edge has been restored, because the
			// paths are read from the segments attached to them.
			for ( NH groupCursor = this.sourceGroups.VA; groupCursor != null; groupCursor = groupCursor.Z() )
			{
				IH busNode = ( (EAD) groupCursor.O ).V;
				if ( graph.ND( busNode ) )
				{
					graph.FA( busNode );
				}
			}

			for ( NH groupCursor = this.targetGroups.VA; groupCursor != null; groupCursor = groupCursor.Z() )
			{
				IH busNode = ( (EAD) groupCursor.O ).V;
				if ( graph.ND( busNode ) )
				{
					graph.FA( busNode );
				}
			}
		}

		/// <summary>
		/// Determines, whether two KM objects are positioned
		/// on a common vertical axis with the first one above the second one.
		/// </summary>
		/// <param name="first"> the first point </param>
		/// <param name="second"> the second point </param>
		/// <returns> true, if those points share a vertical axis, false otherwise </returns>
		private static bool IsVerticalDownward(KM first, KM second)
		{
			// Epsilon absorbs rounding, so points within 0.001 of each other count as being on the
			// same axis.
			return System.Math.Abs( first.P - second.P ) < Epsilon && first.D < second.D;
		}

		/// <summary>
		/// Determines, whether two KM objects are positioned
		/// on a common horizontal axis.
		/// </summary>
		/// <param name="first"> the first point </param>
		/// <param name="second"> the second point </param>
		/// <returns> true, if those points share a horizontal axis, false otherwise </returns>
		private static bool IsHorizontal(KM first, KM second)
		{
			return System.Math.Abs( first.D - second.D ) < Epsilon;
		}

		/// <summary>
		/// Spreads the bends of all grouped edges that span more than one layer and whose constraint asks for it.
		/// </summary>
		/// <param name="graph"> the graph </param>
		/// <param name="data"> the layer data </param>
		/// <param name="adjustedPoints"> the points collected while restoring the edges </param>
		public virtual void P(PBA graph, JNA data, NVR adjustedPoints)
		{
			QK cursor = graph.MD();
			while ( cursor.S )
			{
				AK edge = cursor.NA;
				GNA edgeData = data.R( edge );

				// Only edges that are not self loops, span layers, belong to a group and have a
				// constraint of the first or second kind are spread.
				if ( !edge.PA && !IsSameLayer( edge, data ) && ( edgeData.W != null || edgeData.I != null ) && IsRerouteCandidate( data, edge ) )
				{
					SpreadBends( edge, graph, data, adjustedPoints );
				}
				cursor.U();
			}
		}

		/// <summary>
		/// Determines, whether source and target of an edge lie in the same layer.
		/// </summary>
		/// <param name="edge"> the edge in question. </param>
		/// <param name="data"> the layer data. </param>
		/// <returns> true, if both end nodes share a layer, false otherwise. </returns>
		private static bool IsSameLayer(AK edge, JNA data)
		{
			return data.Z( edge.S ).L == data.Z( edge.U ).L;
		}

		/// <summary>
		/// Appends the point if it differs from the previously appended one.
		/// </summary>
		private static void AddPoint(NK points, KM point)
		{
			// The last point is compared only when the list is not empty.
			if ( points.U || !points.RA.Equals( point ) )
			{
				points.L( point );
			}
		}

		/// <summary>
		/// Appends a point with the given coordinates if it differs from the previously appended one.
		/// </summary>
		private static void AddPoint(NK points, double x, double y)
		{
			KM lastAdded = (KM) points.RA;

			if ( lastAdded == null || lastAdded.P != x || lastAdded.D != y )
			{
				points.L( new KM( x, y ) );
			}
		}

		/// <summary>
		/// Determines, whether the constraint of an edge is of the first or second kind,
		/// in which case its bends are always spread.
		/// </summary>
		/// <param name="edge"> the edge in question. </param>
		/// <param name="data"> the layer data </param>
		/// <returns> true, if it is, false otherwise </returns>
		private static bool AlwaysSpread(AK edge, JNA data)
		{
			if ( data != null && data.R( edge ) != null && data.R( edge ).M != null )
			{
				BVA kind = data.R( edge ).M.U;
				sbyte kindValue = (sbyte) kind.G;
				if ( kindValue == 1 )
				{
					return true;
				}
				return kindValue == 2;
			}
			return false;
		}

		/// <summary>
		/// Replaces each vertical-horizontal-vertical step of the edge path by a step with diagonal ends,
		/// so that the horizontal part keeps some distance from the adjacent bends. </summary>
		/// <param name="edge"> the edge whose path is changed. </param>
		/// <param name="graph"> the graph </param>
		/// <param name="data"> the layer data </param>
		/// <param name="adjustedPoints"> the points that may be moved </param>
		private static void SpreadBends(AK edge, PBA graph, JNA data, NVR adjustedPoints)
		{
			NK line = graph.JZ( edge );

			//shorter paths contain no step to spread
			if ( line.Count < 4 )
			{
				return;
			}
			KM[] points = (KM[]) line.SA( new KM[ line.Count ] );
			bool extraPush = AlwaysSpread( edge, data );
			double longEdgeLap = GetSpacing( data, edge );
			// The lap is split into a diagonal at 45 degrees. For example, a spacing of 10 gives
			// about 7.07 along each axis, which is a diagonal length of 10.
			double shortLap = longEdgeLap / SquareRootOfTwo;
			NK curPoints = new NK();
			KM prevPoint = points[ 0 ];
			KM point = points[ 1 ];
			int i = 2;

			// The path is read two points at a time as vertical run, horizontal run, vertical run.
			// prevPoint carries the possibly moved end of the last step into the next one.
			while ( i + 1 < points.Length )
			{
				KM next = points[ i ];
				KM afterNext = points[ i + 1 ];
				if ( ( extraPush || adjustedPoints.Contains( new BendPointKey( edge, point ) ) || adjustedPoints.Contains( new BendPointKey( edge, next ) ) )
					&& IsVerticalDownward( prevPoint, point ) && IsHorizontal( point, next ) && IsVerticalDownward( next, afterNext ) )
				{
					double dist = Math.Abs( point.P - next.P );
					// Two diagonals of shortLap each fit only when the horizontal run is longer
					// than 2 * shortLap. For example, a run of 20 with a lap of 7.07 keeps a
					// middle part of about 5.86.
					if ( dist > 2 * shortLap )
					{
						AddPoint( curPoints, prevPoint );
						AddPoint( curPoints, point.P, point.D - shortLap );
						if ( point.P < next.P )
						{
							AddPoint( curPoints, point.P + shortLap, point.D );
							AddPoint( curPoints, next.P - shortLap, next.D );
						}
						else
						{
							AddPoint( curPoints, point.P - shortLap, point.D );
							AddPoint( curPoints, next.P + shortLap, next.D );
						}
						prevPoint = new KM( next.P, next.D + shortLap );
						AddPoint( curPoints, prevPoint );
					}
					else
					{
						// For a shorter run both ends move by half of it, and the step becomes a
						// single diagonal. For example, a run of 8 moves each end by 4.
						double val = dist / 2;
						AddPoint( curPoints, prevPoint );
						AddPoint( curPoints, point.P, point.D - val );
						prevPoint = new KM( next.P, next.D + val );
						AddPoint( curPoints, prevPoint );
					}
				}
				else
				{
					AddPoint( curPoints, prevPoint );
					AddPoint( curPoints, point );
					prevPoint = next;
				}

				point = afterNext;
				// Near the end of the array the remaining one or two points are appended, because
				// the loop condition stops before it can reach them.
				if ( i + 3 >= points.Length )
				{
					AddPoint( curPoints, prevPoint );
					AddPoint( curPoints, point );
					if ( i + 2 < points.Length )
					{
						AddPoint( curPoints, points[ i + 2 ] );
					}
				}
				i += 2;
			}

			graph.MZ( edge, RemoveCollinearPoints( curPoints ) );
		}

		/// <summary>
		/// Removes points that lie on the straight line between their neighbours. </summary>
		/// <param name="line"> the points of the path </param>
		private static NK RemoveCollinearPoints(NK line)
		{
			if ( line.Count < 3 )
			{
				return line;
			}
			// A point is kept when it lies more than half a unit off the line between the last
			// kept point and the next point. The check uses the x coordinate of that line at the
			// point's height.
			double correctDist = 0.5;
			NK result = new NK();
			ZM cursor = line.XA();
			KM current = (KM) cursor.DA;
			result.L( current );
			cursor.U();
			double prevPointX = current.Z;
			double prevPointY = current.V;
			if ( cursor.S )
			{
				current = (KM) cursor.DA;
				double currentPointX = current.Z;
				double currentPointY = current.V;
				cursor.U();
				while ( cursor.S )
				{
					KM next = (KM) cursor.DA;
					double nextPointX = next.Z;
					double nextPointY = next.V;
					double nextPrevX = ( prevPointX - nextPointX ) * ( currentPointY - nextPointY ) / ( prevPointY - nextPointY ) + nextPointX;
					if ( Math.Abs( nextPrevX - currentPointX ) > correctDist )
					{
						result.L( current );
						prevPointX = currentPointX;
						prevPointY = currentPointY;
					}
					current = next;
					currentPointX = nextPointX;
					currentPointY = nextPointY;
					cursor.U();
				}
				// The last point is always kept.
				result.L( current );
			}
			return result;
		}

		/// <summary>
		/// Gets the segment that continues the given edge from a source side bundling node towards its target. </summary>
		/// <param name="node"> the node reached so far </param>
		/// <param name="edge"> the original edge </param>
		/// <returns> the next segment or null if the target has been reached </returns>
		private AK NextEdgeTowardsTarget(IH node, AK edge)
		{
			if ( node == edge.U )
			{
				return null;
			}
			// A node that is not a source side bundling node ends the walk.
			EAD group = (EAD) this.sourceGroupsByNode.L( node );
			if ( group == null )
			{
				return null;
			}
			AK next = (AK) group.M.L( edge );
			if ( next == null )
			{
				// Edges without their own mapping go on through the link to the bundling node of
				// the same key in the next layer.
				next = group.O;
			}
			return next;
		}

		/// <summary>
		/// Gets the segment that continues the given edge from a target side bundling node towards its source. </summary>
		/// <param name="node"> the node reached so far </param>
		/// <param name="edge"> the original edge </param>
		/// <returns> the next segment or null if the source or a source side bundling node has been reached </returns>
		private AK NextEdgeTowardsSource(IH node, AK edge)
		{
			if ( node == edge.S )
			{
				return null;
			}
			EAD group = (EAD) this.targetGroupsByNode.L( node );
			if ( group == null )
			{
				return null;
			}
			AK next = (AK) group.M.L( edge );
			if ( next == null )
			{
				next = group.G;
			}
			// The walk stops at a source side bundling node, because the source pass already
			// restored that part of the path.
			if ( next != null && this.sourceGroupsByNode.F( next.S ) )
			{
				return null;
			}
			return next;
		}

		/// <summary>
		/// This drops the group data once routing is over. The slots are kept.
		/// </summary>
		public virtual void P(PBA graph)
		{
			sourceGroupsByNode = null;
			targetGroupsByNode = null;
			sourceGroups = null;
			targetGroups = null;
		}

		/// <summary>
		/// This is the key for a bend of one edge. It is equal by edge and point, so the same
		/// coordinates on different edges stay apart.
		/// </summary>
		private class BendPointKey
		{
			private readonly KM point;
			private readonly AK edge;
			internal BendPointKey(AK edge, KM point)
			{
				this.edge = edge;
				this.point = point;
			}
			public override bool Equals(object o)
			{
				if ( this == o )
				{
					return true;
				}
				if ( o == null || GetType() != o.GetType() )
				{
					return false;
				}

				BendPointKey that = (BendPointKey) o;

				if ( !( edge == null ? that.edge == null : edge.Equals( that.edge ) ) )
				{
					return false;
				}
				if ( !( point == null ? that.point == null : point.Equals( that.point ) ) )
				{
					return false;
				}

				return true;
			}

			public override int GetHashCode()
			{
				int result = point != null ? point.GetHashCode() : 0;
				// The point hash and the edge hash are combined with the factor 31.
				result = 31 * result + ( edge != null ? edge.GetHashCode() : 0 );
				return result;
			}
		}

		/// <summary>
		/// A group of edges together with its bundling node and the segments created for it.
		/// </summary>
		internal sealed class EAD
		{
			public object P;
			public NK D;
			public VK R;
			public ENR Z;
			public IH V;
			public AK O;
			public AK G;
			public BAD.EAD Q;
			public BAD.EAD J;
			public NNR M;

			public EAD(object P)
			{
				this.D = new NK();
				this.R = new ZHA();
				this.Z = new NVR();
				this.M = new RVR();
				this.P = P;
			}
		}
	}
}
