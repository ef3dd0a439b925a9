using System;

/// <summary>
/// Removes bends around the faces of an orthogonal representation.
/// For every face the sequence of its segments is rewritten by a set of rules
/// that merge segments and align the sides of the merged segments to each other.
/// </summary>
internal class RouteCompactor : ILabelPlacer {
	private MarkedLayoutModel model;
	private LabelBox firstBox;
	private LabelBox secondBox;
	private zaldaNia.Algorithms.YList excludedNodes;
	private RandomSampler randomizer;

	/// <summary>
	/// If not null, the contained elements are skipped.
	/// If null every available element is taken into account.
	/// </summary>
	public virtual void SetExcludedNodes(zaldaNia.Algorithms.YList excludedNodes) {
		this.excludedNodes = excludedNodes;
	}

	/// <summary>
	/// Returns the used random number generator.
	/// </summary>
	public virtual RandomSampler GetRandomizer() {
		return randomizer;
	}

	/// <summary>
	/// Sets the random number generator. If null, the rules are applied deterministically.
	/// </summary>
	public virtual void SetRandomizer(RandomSampler randomizer) {
		this.randomizer = randomizer;
	}

	/// <summary>
	/// Removes the bends around every face that is not excluded.
	/// The decision of which rule to apply is either made by strategy or by random decision.
	/// </summary>
	public virtual void PlaceLabel(OrthogonalShapeGraph connectivity, LabelBox costs, LabelBox amounts) {
		// The face cursor comes from the model, so the argument must be a MarkedLayoutModel or the
		// cast throws. The two boxes are kept in fields because the rules read them through their
		// owner.
		model = (MarkedLayoutModel)connectivity;
		firstBox = costs;
		secondBox = amounts;
		IBendCursor cursor = model.GetFaceCursor();
		while (cursor.Ok) {
			// A null exclusion list means every face is processed. Otherwise a face is skipped
			// only when the list contains it.
			if (excludedNodes == null) RemoveBends(cursor.GetBend());
			else if (!excludedNodes.Contains(cursor.GetBend())) RemoveBends(cursor.GetBend());
			cursor.Next();
		}
	}

	private void RemoveBends(Face symmetricSubs) {
		// First pass: the rules that look at four-element windows, in fixed or random order. The
		// fallback pass below runs only if the snake did not shrink to four elements.
		zaldaNia.Algorithms.YList snake = GetArcLabelSnake(symmetricSubs);
		zaldaNia.Algorithms.YList rules = new zaldaNia.Algorithms.YList();
		rules.Add(new Pattern0001Rule(this));
		rules.Add(new Pattern1000Rule(this));
		rules.Add(new Pattern1001Rule(this));
		DoAllRuleDispatchingAndPossibleReflections(snake, rules, true);
		// Four remaining elements means the face is reduced to a rectangle, so no split is needed.
		// Any other count means the snake must be cut at a chosen state and reworked with the
		// cost-driven rules.
		if (snake.Count != 4) {
			//there's remaining dirt left in the snake
			RuleMatch bestState = GetBestBendLocation(snake);
			// The snake is replaced by the list that ApplyRuleMatch builds. The old list has been
			// consumed by that call.
			snake = ApplyRuleMatch(bestState, snake);
			rules = new zaldaNia.Algorithms.YList();
			rules.Add(new Pattern001Rule(this));
			rules.Add(new Pattern100Rule(this));
			rules.Add(new Pattern101Rule(this));
			// The second pass uses cost-driven selection (doRandom false), whether or not a
			// randomizer is set.
			DoAllRuleDispatchingAndPossibleReflections(snake, rules, false);
		}
	}

	/// <summary>
	/// Builds the ylist structure that has one snake object for
	/// every edge of the argument face that is not straight.
	/// </summary>
	/// <param name="symmetricSubs">the face whose edges are collected</param>
	/// <returns> a list of <see cref="LayerEdge"/></returns>
	private zaldaNia.Algorithms.YList GetArcLabelSnake(Face symmetricSubs) {
		zaldaNia.Algorithms.YList snake = new zaldaNia.Algorithms.YList();
		zaldaNia.Algorithms.IEdgeCursor edges = symmetricSubs.GetEdgeCursor();
		while (edges.Ok) {
			zaldaNia.Algorithms.Edge edge = edges.Edge;
			// An angle value of 2 marks a straight edge. It gets no snake element, so only edges
			// with a turn contribute.
			if (model.GetEdgeAngle(edge) != 2)
			{
				LabelBox costs, amounts;
				// For vertical edges the first box gives the edge list and the second box gives
				// the node list. For horizontal edges the roles swap, so each element pairs one
				// list from each axis.
				if (model.GetEdgeDirectionSymbol(edge) == OrthogonalDirection.Up ||
					model.GetEdgeDirectionSymbol(edge) == OrthogonalDirection.Down) {
					costs = this.firstBox;
					amounts = this.secondBox;
				} else {
					costs = this.secondBox;
					amounts = this.firstBox;
				}
				ShapeSegment theArc = costs.GetEdgeSegment(edge);
				zaldaNia.Algorithms.Node node = edge.Source;
				SegmentList costsO = new SegmentList(theArc);
				SegmentList amountsO = new SegmentList(amounts.GetNodeSegment(node));
				// Default flow type is 2. A convex source node lowers it to 1. A marked node
				// lowers it to 0, and the marked check runs last, so it wins over convexity.
				int flowType = 2;
				if (model.IsConvex(node)) flowType = 1;
				if (model.IsNodeMarked(node)) flowType = 0;
				LayerEdge arc1;
				switch (model.GetEdgeAngle(edge)) {
					// Angle 1 yields one element with count 0.
					case 1: {
							arc1 = new LayerEdge(amountsO, costsO, 0, model.GetEdgeDirectionSymbol(edge),
								flowType);
							snake.Add(arc1);
							break;
						}
					// Angle 3 yields one element with count 1. At a bend node, the two dual edges
					// of this edge and of its base-graph counterpart can set extra flags on it.
					case 3: {
							arc1 = new LayerEdge(amountsO, costsO, 1, model.GetEdgeDirectionSymbol(edge),
								flowType);
							if (model.IsBend(node)) {
								if (model.IsEdgeMarked(model.GetDualEdge(edge))) {
									arc1.SetSourceMarked(true);
								}
								if (model.IsEdgeMarked(model.GetDualEdge(model.GetBaseGraph().GetNextEdgeAroundNode(edge)))) {
									arc1.SetTargetMarked(true);
								}
							}
							snake.Add(arc1);
							break;
						}
					// Angle 4 yields two count-1 elements. The first has swapped lists and a
					// counterclockwise-rotated direction, and the second has the edge's own
					// direction.
					case 4: {
							OrthogonalDirection type2 = model.GetEdgeDirectionSymbol(edge).RotateCounterclockwise();
							arc1 = new LayerEdge(costsO, amountsO, 1, type2, flowType);
							snake.Add(arc1);
							arc1 = new LayerEdge(amountsO, costsO, 1, model.GetEdgeDirectionSymbol(edge),
								flowType);
							snake.Add(arc1);
							break;
						}
				}
			}
			edges.Next();
		}
		return snake;
	}

	/// <summary>
	/// Returns the state at which the argument snake is split up.
	/// Without a random number generator the first state found is returned,
	/// otherwise one of all states found is chosen randomly.
	/// </summary>
	private RuleMatch GetBestBendLocation(zaldaNia.Algorithms.YList snake) {
		zaldaNia.Algorithms.YList states = new zaldaNia.Algorithms.YList();
		int phase = 0;
		RuleMatch randomState = null;
		// The walk starts at the current head. Each step below pops the head and appends it to the
		// tail, so the list rotates one place per step.
		LayerEdge oneState = (LayerEdge)snake.ElementAt(0);
		LayerEdge twoState = null;
		while (true) {
			snake.Pop();
			snake.Add(oneState);
			RuleMatch theState;
			// An element whose corner type is 2 is always a split state of kind 0, whatever the
			// phase.
			if (oneState.GetCornerType() == 2) {
				phase = 0;
				theState = new RuleMatch(oneState, twoState, 0);
				if (randomizer != null) {
					//short curcuit
					if (randomState == null) randomState = theState;
					states.Add(theState);
				} else return theState;
			}
			// Phase counts a run that starts with a count-0 element, followed by count-1 elements:
			// 1 after the zero, then 2, 3, 4, 5 for each further one. A zero closes a match only
			// after exactly one, three or four ones (phase 2, 4 or 5). For example, 0,1,0 matches
			// at the second zero with kind 2.
			if (oneState.GetKind() == 0 &&
				(phase == 2 || phase == 4 || phase == 5)) {
				theState = new RuleMatch(oneState, twoState, phase);
				if (randomizer != null) {
					//short circuit
					if (randomState == null) randomState = theState;
					states.Add(theState);
				} else return theState;
				// The zero that closed the match also starts the next run, so phase restarts at 1
				// rather than 0.
				phase = 1;
			} else if (oneState.GetKind() == 1 && phase == 4) phase = 5;
			else if (oneState.GetKind() == 1 && phase == 3) phase = 4;
			else if (oneState.GetKind() == 1 && phase == 2) phase = 3;
			else if (oneState.GetKind() == 1 && phase == 1) phase = 2;
			else if (oneState.GetKind() == 0) phase = 1;
			else phase = 0;
			twoState = oneState;
			oneState = (LayerEdge)snake.ElementAt(0);
			// Only with a randomizer is randomState set. The walk then stops after one full turn,
			// when it comes back to the first state found, so every state is collected once.
			if (randomState != null && randomState.GetFirstSegment() == oneState) break;
		}
		// All collected states are equally likely.
		return (RuleMatch)states[randomizer.Next(states.Count)];
	}

	/// <summary>
	/// This method executes the side-effects for the argument state and restructures the argument yList.
	/// It returns the snake objects that were created by the operation.
	/// </summary>
	/// <param name="transition">the state that denotes the preliminary phase and first reaching snake object described above</param>
	/// <param name="snake">the yList of elementary snake objects</param>
	/// <returns>a yList of new elementary snake objects</returns>
	internal virtual zaldaNia.Algorithms.YList ApplyRuleMatch(RuleMatch transition, zaldaNia.Algorithms.YList snake) {
		// Kind 0 means the cut begins at arc1 alone. Any other kind also pulls in the source list
		// of arc1's predecessor.
		int arc1Action = transition.GetKind();
		//the action flag
		LayerEdge arc1 = transition.GetFirstSegment();
		//the first reaching snake obejct in
		// the sequence delimiting the subsequence that should be canceled.
		LayerEdge arc2 = transition.GetSecondSegment(); //the immediate predecessor of arc1
		//rotates the argument snake such that arc1 is the last element
		while (snake.Last != arc1) snake.Add(snake.Pop());
		//remembers arc1 as the end of the traversal
		LayerEdge arc3 = arc1;
		SegmentList arc2Cs = null;
		SegmentList arcACs = null;
		OrthogonalDirection type = null;
		//creates the new snace object wrapper for the first snake arc
		SegmentList arc3C = new SegmentList();
		// For a nonzero kind the first wrapper starts with the predecessor's source segment, so
		// the cut includes the bend that precedes arc1.
		if (arc1Action != 0) arc3C.AddItem(arc2.GetSourceList().FirstItem());
		arc3C.AddItem(arc1.GetTargetList().FirstItem());
		//creates a new empty snake
		zaldaNia.Algorithms.YList newSnake = new zaldaNia.Algorithms.YList();
		int count = -1;
		arc1 = null;
		SegmentList arc4Cs = null;
		// Each outer pass consumes one run of elements from the head and emits one new element. It
		// stops when the element that was rotated to the tail has been consumed.
		while (arc1 != arc3) {
			int state = 0;
			SegmentList arc3CLast = null;
			// Inner automaton: state 0 on a zero goes to 1; on a one goes to 2 and collects a
			// segment; on a further one goes to 3; a zero then returns to 0 and collects again. It
			// stops as soon as an element leaves the state unchanged, or at once on an element
			// whose corner type is 2 (state -1).
			while (true) {
				arc2 = arc1;
				arc1 = (LayerEdge)snake.ElementAt(0);
				snake.Pop();
				if (arc3CLast == null) arc3CLast = arc1.GetTargetList();
				if (arc1.GetCornerType() == 2) {
					state = -1;
					break;
				}
				int ps = state;
				if (state == 0 && arc1.GetKind() == 0) state = 1;
				else if (state == 1 && arc1.GetKind() == 1) {
					arc3C.AddItem(arc1.GetTargetList().FirstItem());
					state = 2;
				} else if (state == 2 && arc1.GetKind() == 1) state = 3;
				else if (state == 3 && arc1.GetKind() == 0) {
					arc3C.AddItem(arc1.GetTargetList().FirstItem());
					state = 0;
				}
				if (ps == state) break;
			}
			// The first wrapper is held back, together with the first element's target list, so
			// the ring can be closed after the loop.
			if (arc2Cs == null) {
				arc2Cs = arc3C;
				arc4Cs = arc3CLast;
			} else {
				LayerEdge arcCopy = new LayerEdge(arcACs, arc3C, count, type, 2);
				newSnake.Add(arcCopy);
				// Sides are aligned only when the run spanned more than one element, that is, when
				// its first target list is not arc1's own.
				if (arc3CLast != arc1.GetTargetList()) {
					//rotate the wrappers
					this.ReflectSides(type, arcACs, arc3CLast);
				}
			}
			arcACs = arc3C;
			arc3C = new SegmentList();
			// The state after the run decides how the next wrapper starts, and its count and
			// direction.
			if (state == -1) {
				arc3C.AddItem(arc1.GetTargetList().FirstItem());
				type = arc1.GetDirection();
				count = arc1.GetKind();
			} else if (state == 0 || state == 1) {
				// A run may only end in states -1, 2 or 3. Ending in 0 or 1 means the snake does
				// not have the shape the split state promised.
				throw new System.Exception("Consistency error: State == " + state.ToString());
			} else if (state == 2) {
				//in this case only arc1 should be canceled and reversed
				arc3C.AddItem(arc2.GetSourceList().FirstItem());
				arc3C.AddItem(arc1.GetTargetList().FirstItem());
				type = arc1.GetDirection();
				count = 0;
			} else if (state == 3) {
				arc3C.AddItem(arc1.GetSourceList().FirstItem());
				LayerEdge tmpA = (LayerEdge)snake.ElementAt(0);
				snake.Pop();
				if (tmpA.GetKind() == 0) {
					arc3C.AddItem(tmpA.GetTargetList().FirstItem());
					count = 1;
					type = tmpA.GetDirection();
					arc1 = tmpA;
				} else {
					count = 1;
					type = arc1.GetDirection();
					OrthogonalDirection orgType = type.RotateCounterclockwise();
					newSnake.Add(new LayerEdge(arcACs, arc3C, 1, orgType,
						2)); //normalized arc set
					arcACs = arc3C;
					arc3C = new SegmentList();
					arc3C.AddItem(arc1.GetTargetList().FirstItem());
					LayerEdge tmpB = (LayerEdge)snake.ElementAt(0);
					snake.Pop();
					arc3C.AddItem(tmpB.GetTargetList().FirstItem());
					arc1 = tmpB;
				}
			}
		}
		// The ring is closed by joining the last wrapper to the first held-back wrapper, and their
		// sides are aligned like every other junction.
		newSnake.Add(new LayerEdge(arcACs, arc2Cs, count, type, 2));
		ReflectSides(type, arcACs, arc4Cs);
		return newSnake;
	}

	/// <summary>
	/// Reflect the sides of the arc chain fragment wrappers.
	/// </summary>
	private void ReflectSides(OrthogonalDirection mType, SegmentList smark, SegmentList tmark) {
		// A null direction means no element set one, and nothing is aligned.
		if (mType == null) return;
		// The direction is rotated counterclockwise first. Up and Down align through the first
		// box, Left and Right through the second. The pair order flips between opposite
		// directions.
		OrthogonalDirection type = mType.RotateCounterclockwise();
		if (type.IsSameDirection(OrthogonalDirection.Up))
			SegmentList.ApplyToPairs(firstBox, smark, tmark, 1);
		if (type.IsSameDirection(OrthogonalDirection.Down))
			SegmentList.ApplyToPairs(firstBox, tmark, smark, 1);
		if (type.IsSameDirection(OrthogonalDirection.Left))
			SegmentList.ApplyToPairs(secondBox, tmark, smark, 1);
		if (type.IsSameDirection(OrthogonalDirection.Right))
			SegmentList.ApplyToPairs(secondBox, smark, tmark, 1);
	}

	/// <summary>
	/// Applies the argument rules to the argument ylist and reflects
	/// the sides if four segments without bends remain.
	/// </summary>
	private void DoAllRuleDispatchingAndPossibleReflections(zaldaNia.Algorithms.YList snake,
		zaldaNia.Algorithms.YList rules, bool doRandom) {
		// With doRandom, a set randomizer picks between random and fixed order by a coin flip.
		// Without doRandom, cost-driven selection is always used.
		bool isRandom = randomizer != null;
		if (doRandom) {
			if (isRandom) {
				if (randomizer.NextBoolean())
					ApplyRulesRandomly(snake, rules);
				else
					ApplyRulesInOrder(snake, rules);
			} else
				ApplyRulesInOrder(snake, rules);
		} else
			ApplyCheapestCandidates(snake, rules);
		if (snake.Count == 4) {
			//simple case maybe reflections apply:
			//determine cyclic order of sides
			LayerEdge[] arcs = new LayerEdge[4];
			arcs[0] = (LayerEdge)snake.ElementAt(0);
			arcs[1] = (LayerEdge)snake.ElementAt(1);
			arcs[2] = (LayerEdge)snake.ElementAt(2);
			arcs[3] = (LayerEdge)snake.ElementAt(3);
			// Reflection applies only to a rectangle whose four elements all have count 0.
			if (arcs[0].GetKind() == 0 && arcs[1].GetKind() == 0
				&& arcs[2].GetKind() == 0 && arcs[3].GetKind() == 0) {
				int index = 0;
				//find the correct index
				for (; index < 4; index++) {
					if (arcs[index].GetDirection().IsSameDirection(OrthogonalDirection.Up)) break;
				}

				SegmentList.ApplyToPairs(secondBox, arcs[(index + 1) % 4].GetTargetList(),
					arcs[index].GetSourceList(), 1);
				SegmentList.ApplyToPairs(firstBox, arcs[(index + 3) % 4].GetSourceList(),
					arcs[index].GetTargetList(), 1);
			}
		}
	}

	/// <summary>
	/// Executes the rules in random order, rotating the argument ylist,
	/// until no rule matches any more.
	/// </summary>
	private void ApplyRulesRandomly(zaldaNia.Algorithms.YList snake, zaldaNia.Algorithms.YList rules) {
		// The rules are copied into an array so they can be picked by index.
		CompactionRule[] theRules = new CompactionRule[rules.Count];
		int cursor = 0;
		zaldaNia.Algorithms.ListCell cell = rules.FirstCell;
		while (cell != null) {
			theRules[cursor] = (CompactionRule)cell.Info;
			cell = cell.Succ();
			cursor++;
		}
		int i = 0;
		// n is the number of rotations still to try for the current rule. Once n rotations pass
		// without a match, every orientation of the snake has been tested for that rule.
		int n = snake.Count;
		int index = randomizer.Next(theRules.Length);
		CompactionRule next2Dispatch = theRules[index];
		bool[] tested = new bool[theRules.Length];
		int count = 0;
		while (i < n) {
			//the previous action has deside whether we got a match or not
			bool didmatch = next2Dispatch.TryApply(snake);
			// Any match changes the snake. The rotation count, the chosen rule and the set of
			// exhausted rules all start over.
			if (didmatch) {
				//reset search space for next round
				i = 0;
				n = snake.Count;
				index = randomizer.Next(theRules.Length);
				next2Dispatch = theRules[index];
				//reset stack of seen rules;
				tested = new bool[theRules.Length];
				count = 0;
			} else {
				//next dispatch orientation to be tested
				snake.Add(snake.Pop());
				i++;
				//total round failed
				if (i == n) {
					tested[index] = true;
					count++;
					//looped all orientations not check all types
					if (count < theRules.Length) {
						i = 0;
						n = snake.Count;
						// The next rule is drawn only from those not yet exhausted since the last
						// match. For example, with three rules and one tested, the draw is among
						// the two others.
						int[] cands = new int[theRules.Length - count];
						int j = 0;
						for (int k = 0; k < theRules.Length; k++) {
							if (!tested[k]) cands[j++] = k;
						}
						index = cands[randomizer.Next(cands.Length)];
						next2Dispatch = theRules[index];
					} else break; // the run has failed!!!
				}
			}
		}
	}

	/// <summary>
	/// Executes the rules in order of their occurance in the ylist.
	/// </summary>
	private void ApplyRulesInOrder(zaldaNia.Algorithms.YList snake, zaldaNia.Algorithms.YList rules) {
		int i = 0;
		int n = snake.Count;
		while (i < n) {
			//the previous action has deside whether we got a match or not
			bool didmatch = false;
			zaldaNia.Algorithms.ICursor cursor = rules.Cursor();
			// The rules are tried in list order on the same orientation. The first that matches
			// ends the scan.
			while (cursor.Ok) {
				if (didmatch) break;
				CompactionRule rule = (CompactionRule)cursor.Current;
				didmatch = rule.TryApply(snake);
				cursor.Next();
			}
			// After a match all orientations are retried from the start. The loop ends only after
			// a full rotation in which no rule matches.
			if (didmatch) {
				//reset search space for next round
				i = 0;
				n = snake.Count;
			} else {
				snake.Add(snake.Pop());
				i++;
			}
		}
	}

	/// <summary>
	/// Applies all candidates of minimal cost that the rules find in the argument snake
	/// until no rule finds a candidate any more.
	/// </summary>
	private void ApplyCheapestCandidates(zaldaNia.Algorithms.YList snake, zaldaNia.Algorithms.YList rules) {
		System.Collections.Generic.IList<object> candidates = new ObjectArrayList();
		System.Collections.Generic.IList<object> finalists;
		double minCost;
		// Each round collects candidates from all rules over all rotations, then applies every
		// candidate that ties for the lowest cost.
		do {
			candidates.Clear();
			zaldaNia.Algorithms.ICursor cursor = rules.Cursor();
			while (cursor.Ok) {
				CompactionRule rule = (CompactionRule)cursor.Current;
				CollectionExtensions.TryAddRange(candidates, rule.FindCandidates(snake));
				cursor.Next();
			}
			//select the winner(s)
			finalists = new ObjectArrayList();
			minCost = double.MaxValue;
			IToggleable e = CollectionExtensions.AsIterator(candidates);
			while (e.IsEnabled()) {
				RuleCandidate candidate = (RuleCandidate)e.GetValue();
				// Exact double equality decides ties. Only candidates with the very same cost join
				// the finalists.
				if (minCost > candidate.cost) {
					minCost = candidate.cost;
					finalists.Clear();
					finalists.Add(candidate);
				} else if (minCost == candidate.cost) {
					finalists.Add(candidate);
				}
			}
			if (!CollectionExtensions.IsEmptyCollection(finalists)) {
				for (int i = 0; i < finalists.Count; i++) {
					RuleCandidate finalist = (RuleCandidate)finalists[i];
					// Finalists can overlap. An earlier application clears the flags of the
					// elements it consumes, so later overlapping finalists do nothing.
					finalist.Apply(snake);
				}
			}
			//repeat until we egzaust the possibilities
		} while (!CollectionExtensions.IsEmptyCollection(candidates));
	}

	/// <summary>
	/// Treats the list as a ring: the predecessor of the first cell is the last cell.
	/// </summary>
	internal static zaldaNia.Algorithms.ListCell GetPredecessorCell(zaldaNia.Algorithms.ListCell cell, zaldaNia.Algorithms.YList list) {
		zaldaNia.Algorithms.ListCell retVal = cell.Pred();
		if (retVal == null) retVal = list.LastCell;
		return retVal;
	}

	/// <summary>
	/// A split state for ApplyRuleMatch: the element where the cut begins, its predecessor (null
	/// when the state was found at the very first step), and the phase kind.
	/// </summary>
	internal class RuleMatch {
		private readonly LayerEdge firstSegment;

		private readonly LayerEdge secondSegment;

		private readonly int kind;

		internal RuleMatch(LayerEdge firstSegment, LayerEdge secondSegment, int kind)
		{
			this.firstSegment = firstSegment;
			this.secondSegment = secondSegment;
			this.kind = kind;
		}

		/// <summary>
		/// Returns the first arc label of this match.
		/// </summary>
		public virtual LayerEdge GetFirstSegment() {
			return firstSegment;
		}

		/// <summary>
		/// Returns the second arc label of this match.
		/// </summary>
		public virtual LayerEdge GetSecondSegment() {
			return secondSegment;
		}

		/// <summary>
		/// Returns the state flag of this match.
		/// </summary>
		public virtual int GetKind() {
			return kind;
		}
	}

	/// <summary>
	/// Rules work on the tail window of the snake, and callers rotate the list between tries.
	/// </summary>
	internal abstract class CompactionRule {
		/// <summary>
		/// Compares the current status with the last elements to determine
		/// whether a rule has been reached.
		/// Changes the argument list if so.
		/// Returns whether a transition is reached.
		/// </summary>
		public abstract bool TryApply(zaldaNia.Algorithms.YList snake);

		/// <summary>
		/// Executes actions for this match. Sets the necessary side-effects
		/// which remove the introduced bent-ness w/o introducing additional crossings
		/// or bends resulting from the argument match.
		/// </summary>
		internal virtual void ApplyCandidate(RuleCandidate candidate, zaldaNia.Algorithms.YList snake) {
		}

		/// <summary>
		/// Performs the status check for the argument elements.
		/// Default return value is false.
		/// </summary>
		internal virtual bool MatchesSegments(LayerEdge first, LayerEdge second, LayerEdge third) {
			return false;
		}

		/// <summary>
		/// Returns a new match object if argument elements satisfy
		/// the type transition function of this rule instance.
		/// </summary>
		internal virtual RuleCandidate CreateCandidate(zaldaNia.Algorithms.ListCell cell, LayerEdge first, LayerEdge second, LayerEdge third) {
			if (!MatchesSegments(first, second, third)) return null;
			return new RuleCandidate((LayerEdge)cell.Info, first, second, third, cell, this);
		}

		/// <summary>
		/// Collects the candidates of this rule for every rotation of the argument list.
		/// After a full rotation the list has its original order again.
		/// </summary>
		internal virtual System.Collections.Generic.IList<object> FindCandidates(zaldaNia.Algorithms.YList snake) {
			System.Collections.Generic.IList<object> retVal = new ObjectArrayList();
			// Each pass tests the window of the last four cells, then moves the last cell to the
			// front. After Count passes the order is restored.
			for (int i = 0; i < snake.Count; i++) {
				zaldaNia.Algorithms.ListCell secondCell = snake.LastCell.Pred();
				LayerEdge second = (LayerEdge)secondCell.Info;
				zaldaNia.Algorithms.ListCell thirdCell = secondCell.Pred();
				LayerEdge third = (LayerEdge)thirdCell.Info;
				LayerEdge fourth = (LayerEdge)thirdCell.Pred().Info;
				RuleCandidate match = CreateCandidate(snake.LastCell, second, third, fourth);
				if (match != null) retVal.Add(match);
				zaldaNia.Algorithms.ListCell snakeFirst = snake.LastCell;
				snake.RemoveCell(snakeFirst);
				snake.AddFirstCell(snakeFirst);
			}
			return retVal;
		}
	}

	/// <summary>
	/// A single match of a rule in the snake. If all of its elements are still
	/// valid when it is applied, the respective side-effect is initiated.
	/// </summary>
	internal class RuleCandidate {
		/// <summary>
		/// the first arc label of the match
		/// </summary>
		internal readonly LayerEdge first;
		/// <summary>
		/// the second arc label of the match
		/// </summary>
		internal readonly LayerEdge second;
		/// <summary>
		/// the third arc label of the match
		/// </summary>
		internal readonly LayerEdge third;
		/// <summary>
		/// the fourth arc label of the match
		/// </summary>
		internal readonly LayerEdge fourth;
		/// <summary>
		/// the list cell that holds the first arc label
		/// </summary>
		internal readonly zaldaNia.Algorithms.ListCell cell;

		private readonly CompactionRule rule;

		/// <summary>
		/// The cost is the sum of the two middle elements' values. For example, 2.5 and 1 give 3.5.
		/// </summary>
		internal readonly double cost;

		/// <summary>
		/// instantiates the match and assigns the match properties
		/// </summary>
		internal RuleCandidate(LayerEdge first, LayerEdge second, LayerEdge third, LayerEdge fourth, zaldaNia.Algorithms.ListCell cell, CompactionRule rule) {
			this.first = first;
			this.second = second;
			this.third = third;
			this.fourth = fourth;
			this.cell = cell;
			this.rule = rule;
			this.cost = second.GetCost() + third.GetCost();
		}

		/// <summary>
		///	this method checks if this match is representative at the moment
		/// and applies it if so
		///  </summary>
		internal virtual void Apply(zaldaNia.Algorithms.YList snake) {
			//here that conditions are checked
			if (first.available && second.available && third.available && fourth.available) {
				//effect the side-effect
				rule.ApplyCandidate(this, snake);
			}
		}

	}

	/// <summary>
	/// Rule 101 merges a one, a zero and a one into a single count-1 element.
	/// </summary>
	internal class Pattern101Rule : CompactionRule {
		private readonly RouteCompactor owner;

		/// <summary>
		/// Executes actions for this match. Sets the necessary side-effects
		/// which remove the introduced bent-ness w/o introducing additional crossings
		/// or bends resulting from the argument match.
		/// </summary>
		internal override void ApplyCandidate(RuleCandidate candidate, zaldaNia.Algorithms.YList snake) {
			// The surviving first element absorbs the third element's value. Rule 001 below passes
			// the negated value instead.
			candidate.first.AddCost(candidate.third.GetCost());
			// The merged value is the sum. For example, 2 and 3 give 5.
			double costum = candidate.second.GetCost() +
							candidate.fourth.GetCost();
			LayerEdge newArc = new LayerEdge(candidate.fourth.GetSourceList(),
				candidate.second.GetTargetList(), 1, candidate.second.GetDirection(), 2,
				costum);
			// The cell before the candidate's cell gets the merged element. The next two
			// predecessors are removed, so four elements become two.
			zaldaNia.Algorithms.ListCell level = RouteCompactor.GetPredecessorCell(candidate.cell, snake);
			level.Info = newArc;
			zaldaNia.Algorithms.ListCell level2 = RouteCompactor.GetPredecessorCell(level, snake);
			snake.RemoveCell(level2);
			snake.RemoveCell(RouteCompactor.GetPredecessorCell(level2, snake));
			// The consumed elements are flagged so that other candidates of this round skip them.
			candidate.second.available =
				candidate.third.available = candidate.fourth.available = false;
			//3. apply the canceling side effect
			SegmentList sourceS = candidate.fourth.GetSourceList();
			SegmentList targetS = candidate.fourth.GetTargetList();
			SegmentList sourceC = candidate.third.GetTargetList();
			SegmentList targetC = candidate.second.GetTargetList();
			// The fourth element's direction picks which box aligns which pair of lists. Left and
			// Right align targets in the second box, Up and Down in the first.
			if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Left)) {
				SegmentList.ApplyToPairs(owner.secondBox, targetS, targetC, 1);
				SegmentList.ApplyToPairs(owner.firstBox, sourceC, sourceS, 1);
			} else if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Right)) {
				SegmentList.ApplyToPairs(owner.secondBox, targetC, targetS, 1);
				SegmentList.ApplyToPairs(owner.firstBox, sourceS, sourceC, 1);
			} else if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Down)) {
				SegmentList.ApplyToPairs(owner.firstBox, targetS, targetC, 1);
				SegmentList.ApplyToPairs(owner.secondBox, sourceS, sourceC, 1);
			} else if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Up)) {
				SegmentList.ApplyToPairs(owner.firstBox, targetC, targetS, 1);
				SegmentList.ApplyToPairs(owner.secondBox, sourceC, sourceS, 1);
			}
		}

		/// <summary>
		/// Returns whether the argument elements satisfy the rule 
		/// specialized by this object
		/// return val[2] == 1 &amp;&amp; val[1] == 0 &amp;&amp; val[0] == 1;
		/// </summary>
		internal override bool MatchesSegments(LayerEdge first, LayerEdge second, LayerEdge third) {
			return third.GetKind() == 1 && second.GetKind() == 0 &&
				   first.GetKind() == 1;
		}

		/// <summary>
		/// Checks if the current combinational structure of the argument ylist
		/// matches this rule.
		/// </summary>
		public override bool TryApply(zaldaNia.Algorithms.YList snake) {
			// The window needs four elements. The last one is kept, and the three before it are
			// replaced by one.
			if (snake.Count < 4) return false; //no match
			zaldaNia.Algorithms.ListCell lastCell = snake.LastCell;
			LayerEdge lastArc = (LayerEdge)lastCell.Info;
			zaldaNia.Algorithms.ListCell sndCell =
				lastCell.Pred(); //second versus last arc (ascending)
			zaldaNia.Algorithms.ListCell trdCell =
				sndCell.Pred(); //third versus last arc (ascending)
			LayerEdge snd2Last = (LayerEdge)sndCell.Info;
			LayerEdge trd2Last = (LayerEdge)trdCell.Info;
			LayerEdge quad2Last = (LayerEdge)trdCell.Pred().Info;
			if (MatchesSegments(snd2Last, trd2Last, quad2Last)) {
				//action
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				//1. build the new element
				LayerEdge newArc = new LayerEdge(quad2Last.GetSourceList(),
					snd2Last.GetTargetList(), 1, snd2Last.GetDirection(), 2);
				//2. push it to the end of the list
				snake.Add(newArc);
				// The kept last element is appended again so that it stays at the tail after the
				// merge.
				snake.Add(lastArc);
				//3. align sides to each other
				SegmentList srcS = quad2Last.GetSourceList();
				SegmentList tarS = quad2Last.GetTargetList();
				SegmentList srcC = trd2Last.GetTargetList();
				SegmentList tarC = snd2Last.GetTargetList();
				if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Left)) {
					SegmentList.ApplyToPairs(owner.secondBox, tarS, tarC, 1);
					SegmentList.ApplyToPairs(owner.firstBox, srcC, srcS, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Right)) {
					SegmentList.ApplyToPairs(owner.secondBox, tarC, tarS, 1);
					SegmentList.ApplyToPairs(owner.firstBox, srcS, srcC, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Down)) {
					SegmentList.ApplyToPairs(owner.firstBox, tarS, tarC, 1);
					SegmentList.ApplyToPairs(owner.secondBox, srcS, srcC, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Up)) {
					SegmentList.ApplyToPairs(owner.firstBox, tarC, tarS, 1);
					SegmentList.ApplyToPairs(owner.secondBox, srcC, srcS, 1);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns string representation.
		/// </summary>
		public override string ToString() {
			return "101";
		}

		internal Pattern101Rule(RouteCompactor owner) {
			this.owner = owner;
		}
	}

	/// <summary>
	/// Rule 100 merges a one followed by two zeros into a count-0 element.
	/// </summary>
	internal class Pattern100Rule : CompactionRule {
		private readonly RouteCompactor owner;

		/// <summary>
		/// Executes actions for this match. Sets the necessary side-effects
		/// which remove the introduced bent-ness w/o introducing additional crossings
		/// or bends resulting from the argument match.
		/// </summary>
		internal override void ApplyCandidate(RuleCandidate candidate, zaldaNia.Algorithms.YList snake) {
			candidate.first.AddCost(candidate.third.GetCost());
			// The merged value is the difference, clamped at zero. For example, 5 and 3 give 0,
			// and 3 and 5 give 2.
			double costum = System.Math.Max(0d, candidate.fourth.GetCost() -
												candidate.second.GetCost());
			LayerEdge newArc = new LayerEdge(candidate.fourth.GetSourceList(),
				candidate.second.GetTargetList(), 0, candidate.second.GetDirection(), 2,
				costum);
			zaldaNia.Algorithms.ListCell level = RouteCompactor.GetPredecessorCell(candidate.cell, snake);
			level.Info = newArc;
			zaldaNia.Algorithms.ListCell level2 = RouteCompactor.GetPredecessorCell(level, snake);
			snake.RemoveCell(level2);
			snake.RemoveCell(RouteCompactor.GetPredecessorCell(level2, snake));
			candidate.second.available =
				candidate.third.available = candidate.fourth.available = false;
			//3. apply the canceling side effect
			SegmentList sourceS = candidate.fourth.GetSourceList();
			SegmentList targetS = candidate.fourth.GetTargetList();
			SegmentList sourceC = candidate.third.GetTargetList();
			SegmentList targetC = candidate.second.GetTargetList();
			if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Left)) {
				SegmentList.ApplyToPairs(owner.secondBox, targetS, targetC, 1);
				SegmentList.ApplyToPairs(owner.firstBox, sourceC, sourceS, 1);
			} else if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Right)) {
				SegmentList.ApplyToPairs(owner.secondBox, targetC, targetS, 1);
				SegmentList.ApplyToPairs(owner.firstBox, sourceS, sourceC, 1);
			} else if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Down)) {
				SegmentList.ApplyToPairs(owner.firstBox, targetS, targetC, 1);
				SegmentList.ApplyToPairs(owner.secondBox, sourceS, sourceC, 1);
			} else if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Up)) {
				SegmentList.ApplyToPairs(owner.firstBox, targetC, targetS, 1);
				SegmentList.ApplyToPairs(owner.secondBox, sourceC, sourceS, 1);
			}
		}

		/// <summary>
		/// Returns whether the argument elements satisfy the rule 
		/// specialized by this object
		/// return val[2] == 0 &amp;&amp; val[1] == 0 &amp;&amp; val[0] == 1;
		/// </summary>
		internal override bool MatchesSegments(LayerEdge first, LayerEdge second, LayerEdge third) {
			return third.GetKind() == 0 && second.GetKind() == 0 &&
				   first.GetKind() == 1;
		}

		/// <summary>
		/// Checks if the current combinational structure of the argument ylist
		/// matches this rule.
		/// </summary>
		public override bool TryApply(zaldaNia.Algorithms.YList snake) {
			if (snake.Count < 4) return false; //no match
			zaldaNia.Algorithms.ListCell lastCell = snake.LastCell;
			LayerEdge lastArc = (LayerEdge)lastCell.Info;
			zaldaNia.Algorithms.ListCell sndCell =
				lastCell.Pred(); //second versus last arc (ascending)
			zaldaNia.Algorithms.ListCell trdCell =
				sndCell.Pred(); //third versus last arc (ascending)
			LayerEdge snd2Last = (LayerEdge)sndCell.Info;
			LayerEdge trd2Last = (LayerEdge)trdCell.Info;
			LayerEdge quad2Last = (LayerEdge)trdCell.Pred().Info;
			if (MatchesSegments(snd2Last, trd2Last, quad2Last)) {
				//action
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				//1. build the new element
				LayerEdge newArc = new LayerEdge(quad2Last.GetSourceList(),
					snd2Last.GetTargetList(), 0, snd2Last.GetDirection(), 2);
				//2. push it to the end of the list
				snake.Add(newArc);
				snake.Add(lastArc);
				//3. align sides to each other
				SegmentList srcS = quad2Last.GetSourceList();
				SegmentList tarS = quad2Last.GetTargetList();
				SegmentList srcC = trd2Last.GetTargetList();
				SegmentList tarC = snd2Last.GetTargetList();
				if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Left)) {
					SegmentList.ApplyToPairs(owner.secondBox, tarS, tarC, 1);
					SegmentList.ApplyToPairs(owner.firstBox, srcC, srcS, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Right)) {
					SegmentList.ApplyToPairs(owner.secondBox, tarC, tarS, 1);
					SegmentList.ApplyToPairs(owner.firstBox, srcS, srcC, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Down)) {
					SegmentList.ApplyToPairs(owner.firstBox, tarS, tarC, 1);
					SegmentList.ApplyToPairs(owner.secondBox, srcS, srcC, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Up)) {
					SegmentList.ApplyToPairs(owner.firstBox, tarC, tarS, 1);
					SegmentList.ApplyToPairs(owner.secondBox, srcC, srcS, 1);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns string representation.
		/// </summary>
		public override string ToString() {
			return "100";
		}

		internal Pattern100Rule(RouteCompactor owner) {
			this.owner = owner;
		}
	}

	/// <summary>
	/// Rule 001 merges two zeros followed by a one into a count-0 element, with the source and
	/// target sides crossed in the alignment.
	/// </summary>
	internal class Pattern001Rule : CompactionRule {
		private readonly RouteCompactor owner;

		/// <summary>
		/// Implements a special side-effect that performs a reflection of labels
		/// such as to cancel a respective bend from the orthogonal representation.
		/// Executes actions for this match. Sets the necessary side-effects
		/// which remove the introduced bent-ness w/o introducing additional crossings
		/// or bends resulting from the argument match.
		/// </summary>
		internal override void ApplyCandidate(RuleCandidate candidate, zaldaNia.Algorithms.YList snake) {
			// The third element's value is subtracted here, not added as in rules 101 and 100.
			candidate.first.AddCost(-candidate.third.GetCost());
			double costum = candidate.second.GetCost() +
							candidate.fourth.GetCost();
			LayerEdge newArc = new LayerEdge(candidate.fourth.GetSourceList(),
				candidate.second.GetTargetList(), 0, candidate.second.GetDirection(), 2,
				costum);
			zaldaNia.Algorithms.ListCell level = RouteCompactor.GetPredecessorCell(candidate.cell, snake);
			level.Info = newArc;
			zaldaNia.Algorithms.ListCell level2 = RouteCompactor.GetPredecessorCell(level, snake);
			snake.RemoveCell(level2);
			snake.RemoveCell(RouteCompactor.GetPredecessorCell(level2, snake));
			candidate.second.available =
				candidate.third.available = candidate.fourth.available = false;
			//3. apply the canceling side effect
			SegmentList sourceS = candidate.fourth.GetSourceList();
			SegmentList targetS = candidate.fourth.GetTargetList();
			SegmentList sourceC = candidate.second.GetTargetList();
			SegmentList targetC = candidate.third.GetTargetList();
			if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Left)) {
				SegmentList.ApplyToPairs(owner.firstBox, targetC, sourceS, 1);
				SegmentList.ApplyToPairs(owner.secondBox, targetS, sourceC, 1);
			} else if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Right)) {
				SegmentList.ApplyToPairs(owner.firstBox, sourceS, targetC, 1);
				SegmentList.ApplyToPairs(owner.secondBox, sourceC, targetS, 1);
			} else if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Down)) {
				SegmentList.ApplyToPairs(owner.secondBox, sourceS, targetC, 1);
				SegmentList.ApplyToPairs(owner.firstBox, targetS, sourceC, 1);
			} else if (candidate.fourth.GetDirection().IsSameDirection(OrthogonalDirection.Up)) {
				SegmentList.ApplyToPairs(owner.secondBox, targetC, sourceS, 1);
				SegmentList.ApplyToPairs(owner.firstBox, sourceC, targetS, 1);
			}
		}

		/// <summary>
		/// Returns whether the argument elements satisfy the rule 
		/// specialized by this object
		/// return val[2] == 1 &amp;&amp; val[1] == 0 &amp;&amp; val[0] == 0;
		/// </summary>
		internal override bool MatchesSegments(LayerEdge first, LayerEdge second, LayerEdge third) {
			return third.GetKind() == 1 && second.GetKind() == 0 &&
				   first.GetKind() == 0;
		}

		/// <summary>
		/// Checks if the current combinational structure of the argument ylist
		/// matches this rule.
		/// </summary>
		public override bool TryApply(zaldaNia.Algorithms.YList snake) {
			if (snake.Count < 4) return false; //no match
			zaldaNia.Algorithms.ListCell lastCell = snake.LastCell;
			LayerEdge lastArc = (LayerEdge)lastCell.Info;
			zaldaNia.Algorithms.ListCell sndCell =
				lastCell.Pred(); //second versus last arc (ascending)
			zaldaNia.Algorithms.ListCell trdCell =
				sndCell.Pred(); //third versus last arc (ascending)
			LayerEdge snd2Last = (LayerEdge)sndCell.Info;
			LayerEdge trd2Last = (LayerEdge)trdCell.Info;
			LayerEdge quad2Last = (LayerEdge)trdCell.Pred().Info;
			// The same test as MatchesSegments, written out.
			if (quad2Last.GetKind() == 1 && trd2Last.GetKind() == 0 &&
				snd2Last.GetKind() == 0) {
				//action
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				//1. build the new element
				LayerEdge newArc = new LayerEdge(quad2Last.GetSourceList(),
					snd2Last.GetTargetList(), 0, snd2Last.GetDirection(), 2);
				//2. push it to the end of the list
				snake.Add(newArc);
				snake.Add(lastArc);
				//3. align sides to each other
				SegmentList srcS = quad2Last.GetSourceList();
				SegmentList tarS = quad2Last.GetTargetList();
				SegmentList srcC = snd2Last.GetTargetList();
				SegmentList tarC = trd2Last.GetTargetList();
				if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Left)) {
					SegmentList.ApplyToPairs(owner.firstBox, tarC, srcS, 1);
					SegmentList.ApplyToPairs(owner.secondBox, tarS, srcC, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Right)) {
					SegmentList.ApplyToPairs(owner.firstBox, srcS, tarC, 1);
					SegmentList.ApplyToPairs(owner.secondBox, srcC, tarS, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Down)) {
					SegmentList.ApplyToPairs(owner.secondBox, srcS, tarC, 1);
					SegmentList.ApplyToPairs(owner.firstBox, tarS, srcC, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Up)) {
					SegmentList.ApplyToPairs(owner.secondBox, tarC, srcS, 1);
					SegmentList.ApplyToPairs(owner.firstBox, srcC, tarS, 1);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns string representation.
		/// </summary>
		public override string ToString() {
			return "001";
		}

		internal Pattern001Rule(RouteCompactor owner) {
			this.owner = owner;
		}
	}

	/// <summary>
	/// Rule 1000 needs a one and then three zeros. It also needs a corner type of 2 on the one and 1
	/// on the two middle zeros.
	/// </summary>
	internal class Pattern1000Rule : CompactionRule {
		private readonly RouteCompactor owner;

		/// <summary>
		/// Checks if the current combinational structure of the argument ylist
		/// matches this rule.
		/// </summary>
		public override bool TryApply(zaldaNia.Algorithms.YList snake) {
			if (snake.Count < 4) return false; //no match
			zaldaNia.Algorithms.ListCell lastCell = snake.LastCell;
			LayerEdge lastArc = (LayerEdge)lastCell.Info;
			zaldaNia.Algorithms.ListCell sndCell =
				lastCell.Pred(); //second versus last arc (ascending)
			zaldaNia.Algorithms.ListCell trdCell =
				sndCell.Pred(); //third versus last arc (ascending)
			LayerEdge snd2Last = (LayerEdge)sndCell.Info;
			LayerEdge trd2Last = (LayerEdge)trdCell.Info;
			LayerEdge quad2Last = (LayerEdge)trdCell.Pred().Info;
			if (quad2Last.GetKind() == 1 && trd2Last.GetKind() == 0 &&
				snd2Last.GetKind() == 0 && lastArc.GetKind() == 0 &&
				quad2Last.GetCornerType() == 2 && trd2Last.GetCornerType() == 1 &&
				snd2Last.GetCornerType() == 1) {
				//action
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				//1. build the new element
				LayerEdge newArc = new LayerEdge(quad2Last.GetSourceList(),
					snd2Last.GetTargetList(), 0, snd2Last.GetDirection(), 2);
				//2. push it to the end of the list
				snake.Add(newArc);
				snake.Add(lastArc);
				// Only the first source list and the last target list are aligned. The middle
				// lists drop out.
				SegmentList srcQ = quad2Last.GetSourceList();
				SegmentList tarL = lastArc.GetTargetList();
				//3. align sides to each other
				if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Left)) {
					SegmentList.ApplyToPairs(owner.firstBox, srcQ, tarL, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Right)) {
					SegmentList.ApplyToPairs(owner.firstBox, tarL, srcQ, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Down)) {
					SegmentList.ApplyToPairs(owner.secondBox, tarL, srcQ, 1);
				} else if (quad2Last.GetDirection().IsSameDirection(OrthogonalDirection.Up)) {
					SegmentList.ApplyToPairs(owner.secondBox, srcQ, tarL, 1);
				}
				return true;
			}
			return false;
		}

		internal Pattern1000Rule(RouteCompactor owner) {
			this.owner = owner;
		}
	}

	/// <summary>
	/// Rule 0001 needs three zeros and then a one whose corner type is 2, with 1 on the middle two.
	/// </summary>
	internal class Pattern0001Rule : CompactionRule {
		private readonly RouteCompactor owner;

		/// <summary>
		/// Checks if the current combinational structure of the argument ylist
		/// matches this rule.
		/// </summary>
		public override bool TryApply(zaldaNia.Algorithms.YList snake) {
			if (snake.Count < 4) return false; //no match
			zaldaNia.Algorithms.ListCell lastCell = snake.LastCell;
			LayerEdge lastArc = (LayerEdge)lastCell.Info;
			zaldaNia.Algorithms.ListCell sndCell =
				lastCell.Pred(); //second versus last arc (ascending)
			zaldaNia.Algorithms.ListCell trdCell =
				sndCell.Pred(); //third versus last arc (ascending)
			LayerEdge snd2Last = (LayerEdge)sndCell.Info;
			LayerEdge trd2Last = (LayerEdge)trdCell.Info;
			LayerEdge quad2Last = (LayerEdge)trdCell.Pred().Info;
			if (quad2Last.GetKind() == 0 && trd2Last.GetKind() == 0 &&
				snd2Last.GetKind() == 0 && lastArc.GetKind() == 1 &&
				lastArc.GetCornerType() == 2 && trd2Last.GetCornerType() == 1 &&
				snd2Last.GetCornerType() == 1) {
				//action
				snake.PopLast(); //pop the three last actions from the list
				snake.PopLast(); //pop the three last actions from the list
				snake.PopLast(); //pop the three last actions from the list
				//1. build the new element
				LayerEdge newArc = new LayerEdge(quad2Last.GetTargetList(),
					lastArc.GetTargetList(), 0, lastArc.GetDirection(), 2);
				//2. push it to the end of the list
				snake.Add(newArc);
				//3. align sides to each other
				SegmentList srcQ = quad2Last.GetSourceList();
				SegmentList tarL = lastArc.GetTargetList();
				// Here the second-to-last element's direction picks the box, not the oldest
				// element's direction as in rule 1000.
				if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Left)) {
					SegmentList.ApplyToPairs(owner.firstBox, srcQ, tarL, 1);
				} else if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Right)) {
					SegmentList.ApplyToPairs(owner.firstBox, tarL, srcQ, 1);
				} else if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Down)) {
					SegmentList.ApplyToPairs(owner.secondBox, tarL, srcQ, 1);
				} else if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Up)) {
					SegmentList.ApplyToPairs(owner.secondBox, srcQ, tarL, 1);
				}
				return true;
			}
			return false;
		}

		internal Pattern0001Rule(RouteCompactor owner) {
			this.owner = owner;
		}
	}

	internal class Pattern1001Rule : CompactionRule {
		private Pattern1001FirstRule firstRule;
		private Pattern1001SecondRule secondRule;
		private readonly RouteCompactor owner;

		/// <summary>
		/// Checks if the current combinational structure of the argument ylist
		/// matches this rule and dispatches to the matching variant.
		/// </summary>
		public override bool TryApply(zaldaNia.Algorithms.YList snake) {
			// Six elements are required, even though the variants it dispatches to need only four.
			if (snake.Count < 6) return false; //no match
			zaldaNia.Algorithms.ListCell lastCell = snake.LastCell;
			LayerEdge lastArc = (LayerEdge)lastCell.Info;
			zaldaNia.Algorithms.ListCell sndCell =
				lastCell.Pred(); //second versus last arc (ascending)
			zaldaNia.Algorithms.ListCell trdCell =
				sndCell.Pred(); //third versus last arc (ascending)
			LayerEdge snd2Last = (LayerEdge)sndCell.Info;
			LayerEdge trd2Last = (LayerEdge)trdCell.Info;
			LayerEdge quad2Last = (LayerEdge)trdCell.Pred().Info;
			if (quad2Last.GetKind() == 1 && trd2Last.GetKind() == 0 &&
				snd2Last.GetKind() == 0 && lastArc.GetKind() == 1 &&
				quad2Last.GetCornerType() == 2 && trd2Last.GetCornerType() == 1 &&
				snd2Last.GetCornerType() == 1) {
				// Only a last element whose corner type is 2 is dispatched. Any other value is no
				// match.
				switch (lastArc.GetCornerType()) {
					case 2: {
							//both orientation are to be tested?
							if (lastArc.IsTargetMarked()) return firstRule.TryApply(snake);
							else if (quad2Last.IsSourceMarked())
								return secondRule.TryApply(snake);
							else
								throw new System.Exception(
									"Cannot dispatch 1001 rule in KanCompactor !");
						}
				}
			}
			return false;
		}

		public Pattern1001Rule(RouteCompactor owner) {
			this.owner = owner;
			firstRule = new Pattern1001FirstRule(this.owner);
			secondRule = new Pattern1001SecondRule(this.owner);
		}
	}

	internal class Pattern1001FirstRule : CompactionRule {
		private readonly RouteCompactor owner;

		/// <summary>
		/// Checks if the current combinational structure of the argument ylist
		/// matches this rule.
		/// </summary>
		public override bool TryApply(zaldaNia.Algorithms.YList snake) {
			if (snake.Count < 4) return false; //no match
			zaldaNia.Algorithms.ListCell lastCell = snake.LastCell;
			LayerEdge lastArc = (LayerEdge)lastCell.Info;
			zaldaNia.Algorithms.ListCell sndCell =
				lastCell.Pred(); //second versus last arc (ascending)
			zaldaNia.Algorithms.ListCell trdCell =
				sndCell.Pred(); //third versus last arc (ascending)
			LayerEdge snd2Last = (LayerEdge)sndCell.Info;
			LayerEdge trd2Last = (LayerEdge)trdCell.Info;
			LayerEdge quad2Last = (LayerEdge)trdCell.Pred().Info;
			if (quad2Last.GetKind() == 1 && trd2Last.GetKind() == 0 &&
				snd2Last.GetKind() == 0 && lastArc.GetKind() == 1 &&
				quad2Last.GetCornerType() == 2 && trd2Last.GetCornerType() == 1 &&
				snd2Last.GetCornerType() == 1 && lastArc.GetCornerType() == 2) {
				//action
				snake.PopLast(); //pop the three last actions from the list
				snake.PopLast(); //pop the three last actions from the list
				snake.PopLast(); //pop the three last actions from the list
				//1. build the new element
				LayerEdge newArc = new LayerEdge(quad2Last.GetTargetList(),
					lastArc.GetTargetList(), 0, lastArc.GetDirection(), 2);
				//2. push it to the end of the list
				snake.Add(newArc);
				//3. align sides to each other
				SegmentList srcQ = quad2Last.GetSourceList();
				SegmentList tarL = lastArc.GetTargetList();
				if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Left)) {
					SegmentList.ApplyToPairs(owner.firstBox, srcQ, tarL, 1);
				} else if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Right)) {
					SegmentList.ApplyToPairs(owner.firstBox, tarL, srcQ, 1);
				} else if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Down)) {
					SegmentList.ApplyToPairs(owner.secondBox, tarL, srcQ, 1);
				} else if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Up)) {
					SegmentList.ApplyToPairs(owner.secondBox, srcQ, tarL, 1);
				}
				return true;
			}
			return false;
		}

		internal Pattern1001FirstRule(RouteCompactor owner) {
			this.owner = owner;
		}
	}

	internal class Pattern1001SecondRule : CompactionRule {
		private readonly RouteCompactor owner;

		/// <summary>
		/// Checks if the current combinational structure of the argument ylist
		/// matches this rule.
		/// </summary>
		public override bool TryApply(zaldaNia.Algorithms.YList snake) {
			if (snake.Count < 4) return false; //no match
			zaldaNia.Algorithms.ListCell lastCell = snake.LastCell;
			LayerEdge lastArc = (LayerEdge)lastCell.Info;
			zaldaNia.Algorithms.ListCell sndCell =
				lastCell.Pred(); //second versus last arc (ascending)
			zaldaNia.Algorithms.ListCell trdCell =
				sndCell.Pred(); //third versus last arc (ascending)
			LayerEdge snd2Last = (LayerEdge)sndCell.Info;
			LayerEdge trd2Last = (LayerEdge)trdCell.Info;
			LayerEdge quad2Last = (LayerEdge)trdCell.Pred().Info;
			if (quad2Last.GetKind() == 1 && trd2Last.GetKind() == 0 &&
				snd2Last.GetKind() == 0 && lastArc.GetKind() == 1 &&
				quad2Last.GetCornerType() == 2 && trd2Last.GetCornerType() == 1 &&
				snd2Last.GetCornerType() == 1 && lastArc.GetCornerType() == 2) {
				//action
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				snake.PopLast(); //pop the four last actions from the list
				//1. build the new element
				LayerEdge newArc = new LayerEdge(quad2Last.GetSourceList(),
					snd2Last.GetTargetList(), 0, snd2Last.GetDirection(), 2);
				//2. push it to the end of the list
				snake.Add(newArc);
				snake.Add(lastArc);
				SegmentList srcQ = quad2Last.GetSourceList();
				SegmentList tarL = lastArc.GetTargetList();
				if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Left)) {
					SegmentList.ApplyToPairs(owner.firstBox, tarL, srcQ, 1);
				} else if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Right)) {
					SegmentList.ApplyToPairs(owner.firstBox, srcQ, tarL, 1);
				} else if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Down)) {
					SegmentList.ApplyToPairs(owner.secondBox, srcQ, tarL, 1);
				} else if (snd2Last.GetDirection().IsSameDirection(OrthogonalDirection.Up)) {
					SegmentList.ApplyToPairs(owner.secondBox, tarL, srcQ, 1);
				}
				return true;
			}
			return false;
		}

		internal Pattern1001SecondRule(RouteCompactor owner) {
			this.owner = owner;
		}
	}
}
