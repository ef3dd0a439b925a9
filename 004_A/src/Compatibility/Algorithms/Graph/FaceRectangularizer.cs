/*
 * Reduces each face of an orthogonal representation to four straight sides, adding constraints of
 * value 1 to a horizontal and a vertical constraint graph as it goes. Decompose stores the
 * representation and both graphs in fields that every later step reads, including the nested rule
 * objects through their owner. For each face, CreateSides turns the boundary edges into a cyclic
 * list of FaceSide records. ApplyRules then rotates that list and lets pattern rules replace runs
 * of sides with a shortcut side. If the count is not four afterwards, MergeSides regroups the list
 * and one more rule pass runs.
 */
using System;

namespace Compatibility.Algorithms.Graph
{
	
	internal sealed partial class FaceRectangularizer:CompactionPhase
	{
		/// <summary>
		/// Set by Decompose and read by CreateSides; it must hold an OrthogonalRepresentation,
		/// since Decompose casts to that type.
		/// </summary>
		private OrthogonalRepresentation representation;
		/// <summary>
		/// Receivers of every constraint added here. Which graph is used depends on the direction a
		/// side or rule is looking at.
		/// </summary>
		private ConstraintGraph horizontalGraph;
		private ConstraintGraph verticalGraph;
		
		/// <summary>
		/// Faces listed here are skipped by Decompose. Null means no face is skipped.
		/// </summary>
		public YList ExcludedFaces
		{
			set
			{
				excludedFaces = value;
			}
		}
		
		/// <summary>
		/// Must run before any other method, because the fields it assigns are used by CreateSides,
		/// the rules and AddCornerConstraints. Faces are processed one at a time in cursor order,
		/// and constraints accumulate in the two graphs across faces.
		/// </summary>
		public void  Decompose(OrthogonalRepresentationBase orthogonalRepresentation, ConstraintGraph horizontalGraph, ConstraintGraph verticalGraph)
		{
			this.representation = (OrthogonalRepresentation) orthogonalRepresentation;
			this.horizontalGraph = horizontalGraph;
			this.verticalGraph = verticalGraph;
			for (IFaceCursor faceCursor = representation.Faces(); faceCursor.Ok; faceCursor.Next())
			{
				if (excludedFaces == null || !excludedFaces.Contains(faceCursor.Current()))
					ProcessFace(faceCursor.Current());
			}
		}
		
		/// <summary>
		/// Runs the first rule pass with the rules tried in the order they are added. If exactly
		/// four sides remain, the face counts as done whatever their turns are; otherwise the list
		/// is merged and only RuleX001 is applied.
		/// </summary>
		private void  ProcessFace(Face face)
		{
			YList sides = CreateSides(face);
			YList rules = new YList();
			rules.Add(new FaceRectangularizer.Rule1000(this));
			rules.Add(new FaceRectangularizer.Rule0001(this));
			rules.Add(new FaceRectangularizer.Rule1001(this));
			ApplyRules(sides, rules);
			bool isRectangle = sides.Count == 4;
			if (!isRectangle)
			{
				sides = MergeSides(sides);
				YList remainingRules = new YList();
				remainingRules.Add(new FaceRectangularizer.RuleX001(this));
				ApplyRules(sides, remainingRules);
			}
		}
		
		/// <summary>
		/// Builds one or two sides per boundary edge in face order, keyed on the edge's angle
		/// value. Edges with angle 2 add no side, 1 adds a side with turn 0, 3 adds a side with
		/// turn 1, and 4 adds two sides with turn 1.
		/// </summary>
		private YList CreateSides(Face face)
		{
			YList sides = new YList();
			for (IEdgeCursor edgeCursor = face.Edges(); edgeCursor.Ok; edgeCursor.Next())
			{
				Edge edge = edgeCursor.Edge;
				if (representation.GetAngle(edge) == 2)
					continue;
				
				ConstraintGraph nodeGraph;
				ConstraintGraph edgeGraph;
				// Up/Down edges take their node's constraint node from the vertical graph and the
				// edge's from the horizontal graph; other directions swap the graphs. Each side
				// therefore pairs nodes from both graphs.
				if (representation.GetDirection(edge) == Direction.Up || representation.GetDirection(edge) == Direction.Down)
				{
					nodeGraph = verticalGraph;
					edgeGraph = horizontalGraph;
				}
				else
				{
					nodeGraph = horizontalGraph;
					edgeGraph = verticalGraph;
				}
				
				ConstraintNode edgeNode = edgeGraph.GetConstraintNode(edge);
				Node node = edge.Source;
				ConstraintNodeSet edgeSet = new ConstraintNodeSet(edgeNode);
				ConstraintNode nodeNode = nodeGraph.GetConstraintNode(node);
				ConstraintNodeSet nodeSet = new ConstraintNodeSet(nodeNode);
				// Corner kind 2 is the default. A bend node lowers it to 1, and an artificial node
				// to 0; the artificial test comes second, so it wins when both hold.
				int cornerKind = 2;
				if (representation.IsBendNode(node))
					cornerKind = 1;
				if (representation.IsArtificialNode(node))
					cornerKind = 0;
				
				FaceSide side;
				switch (representation.GetAngle(edge))
				{
					case 1:
						side = new FaceSide(nodeSet, edgeSet, 0, representation.GetDirection(edge), cornerKind);
						sides.Add(side);
						break;
					case 3:
						side = new FaceSide(nodeSet, edgeSet, 1, representation.GetDirection(edge), cornerKind);
						// Flags are set only on corner nodes. The end flag depends on the edge's
						// target and the start flag on the target of the reverse edge; Rule1001
						// later dispatches on these flags.
						if (representation.IsCornerNode(node))
						{
							if (representation.IsArtificialNode(representation.GetTarget(edge)))
								side.SetEndFlag(true);
							if (representation.IsArtificialNode(representation.GetTarget(representation.GetGraph().GetReverseEdge(edge))))
								side.SetStartFlag(true);
						}
						sides.Add(side);
						break;
					// Produces two sides at the same node: first one with the edge set and node
					// set swapped and the opposite direction, then the normal one. Both have turn
					// 1, so the list records two consecutive turns.
					case 4:
						Direction opposite = representation.GetDirection(edge).Opposite();
						side = new FaceSide(edgeSet, nodeSet, 1, opposite, cornerKind);
						sides.Add(side);
						side = new FaceSide(nodeSet, edgeSet, 1, representation.GetDirection(edge), cornerKind);
						sides.Add(side);
						break;
					default:
						// Any other angle value only logs and adds no side, so the face continues
						// with fewer sides.
						Console.Error.WriteLine("Impossible Angle :" + representation.GetAngle(edge));
						break;
				}
			}
			return sides;
		}
		
		/// <summary>
		/// Regroups the sides into a new list of sides with corner kind 2 whose endpoints are
		/// merged node sets. It also adds corner constraints wherever a group did not start where
		/// its last side starts. The input list is consumed: it is first rotated and then popped
		/// empty up to the chosen start side.
		/// </summary>
		internal YList MergeSides(YList sides)
		{
			int state = 0;
			FaceSide current = null;
			FaceSide previous = null;
			// Rotates the head to the tail until a start point is found: a side with corner kind
			// 2, or a turn-0 side reached in state 2, 4 or 5. Example with no kind-2 side and
			// turns 0,1,1,1,0: the states run 1,2,3,4, and the final 0 breaks at state 4.
			while (true)
			{
				previous = current;
				current = (FaceSide) sides.GetAt(0);
				sides.Pop();
				sides.Add(current);
				if (current.GetCornerKind() == 2)
				{
					state = 0;
					break;
				}
				if (current.GetTurn() == 0 && (state == 2 || state == 4 || state == 5))
					break;
				
				if (current.GetTurn() == 1 && state == 4)
					state = 5;
				else if (current.GetTurn() == 1 && state == 3)
					state = 4;
				else if (current.GetTurn() == 1 && state == 2)
					state = 3;
				else if (current.GetTurn() == 1 && state == 1)
					state = 2;
				else if (current.GetTurn() == 0)
					state = 1;
				else
					state = 0;
			}
			
			// After the rotation the chosen side is at the tail, so the drain loop below stops
			// exactly when it pops that side again.
			FaceSide first = current;
			ConstraintNodeSet firstGroup = null;
			ConstraintNodeSet previousGroup = null;
			Direction direction = null;
			ConstraintNodeSet currentGroup = new ConstraintNodeSet();
			// State 0 here means the start was a kind-2 side. Otherwise the end of the side before
			// it joins the first group, together with the start side's own start nodes.
			if (state != 0)
				currentGroup.AddAll(previous.GetEnd().GetNodes());
			currentGroup.AddAll(current.GetStart().GetNodes());
			YList result = new YList();
			int turn = -1;
			current = null;
			ConstraintNodeSet firstGroupStart = null;
			
			// Each pass collects one group by scanning sides until one fails to advance the inner
			// state. It then emits a merged side from the previous group to the finished group.
			while (current != first)
			{
				state = 0;
				ConstraintNodeSet groupStart = null;
				while (true)
				{
					previous = current;
					current = (FaceSide) sides.GetAt(0);
					sides.Pop();
					// Remembers where this group's scan began; it is compared with the last side's
					// start to decide whether to add corner constraints.
					if (groupStart == null)
						groupStart = current.GetStart();
					// A kind-2 side always ends the scan immediately and starts a new group with
					// its own direction and turn.
					if (current.GetCornerKind() == 2)
					{
						state = -1;
						break;
					}
					
					int oldState = state;
					// The inner states accept the turn sequence 0,1,1,0 repeatedly, adding the
					// start nodes of the first turn-1 side and of the closing turn-0 side to the
					// current group.
					if (state == 0 && current.GetTurn() == 0)
					{
						state = 1;
					}
					else if (state == 1 && current.GetTurn() == 1)
					{
						currentGroup.AddAll(current.GetStart().GetNodes());
						state = 2;
					}
					else if (state == 2 && current.GetTurn() == 1)
					{
						state = 3;
					}
					else if (state == 3 && current.GetTurn() == 0)
					{
						currentGroup.AddAll(current.GetStart().GetNodes());
						state = 0;
					}
					// A side that matches no transition leaves the state unchanged and ends the
					// scan. That side is then handled by the state branch below.
					if (oldState == state)
						break;
				}
				
				// The first group has nothing before it yet, so it is stored and closed only after
				// the loop. direction and turn are still null and -1 during that first pass.
				if (firstGroup != null)
				{
					result.Add(new FaceSide(previousGroup, currentGroup, turn, direction, 2));
					// The sets are compared by reference, so constraints are added whenever the
					// scan began on a side other than the one that ended it.
					if (groupStart != current.GetStart())
						AddCornerConstraints(direction, previousGroup, groupStart);
				}
				else
				{
					firstGroup = currentGroup;
					firstGroupStart = groupStart;
				}
				
				previousGroup = currentGroup;
				currentGroup = new ConstraintNodeSet();
				if (state == -1)
				{
					currentGroup.AddAll(current.GetStart().GetNodes());
					direction = current.GetDirection();
					turn = current.GetTurn();
				}
				else if (state == 0 || state == 1)
				{
					// Neither state can end a scan, because a failed transition from state 0 or 1
					// ends with state 0 or 1 only if a turn did not match; any such result is
					// treated as fatal.
					throw new Exception("Consistency error: State == " + state);
				}
				else if (state == 2)
				{
					// Ended on the turn-0 side after 0,1: the new group joins the previous side's
					// end and the current start, and its side has turn 0.
					currentGroup.AddAll(previous.GetEnd().GetNodes());
					currentGroup.AddAll(current.GetStart().GetNodes());
					direction = current.GetDirection();
					turn = 0;
				}
				else if (state == 3)
				{
					// Ended on a third turn-1 side. One more side is popped here, so this branch
					// consumes two sides in total.
					currentGroup.AddAll(current.GetEnd().GetNodes());
					FaceSide next = (FaceSide) sides.GetAt(0);
					sides.Pop();
					// A following turn-0 side merges into the same group, which gets turn 1.
					if (next.GetTurn() == 0)
					{
						currentGroup.AddAll(next.GetStart().GetNodes());
						turn = 1;
						direction = next.GetDirection();
						current = next;
					}
					else
					{
						// A further turn 1 adds an extra side with turn 1 in the opposite
						// direction, then starts a new group from the current and the following
						// side.
						turn = 1;
						direction = current.GetDirection();
						Direction opposite = direction.Opposite();
						result.Add(new FaceSide(previousGroup, currentGroup, 1, opposite, 2));
						previousGroup = currentGroup;
						currentGroup = new ConstraintNodeSet();
						currentGroup.AddAll(current.GetStart().GetNodes());
						FaceSide following = (FaceSide) sides.GetAt(0);
						sides.Pop();
						currentGroup.AddAll(following.GetStart().GetNodes());
						current = following;
					}
				}
			}
			
			// Closes the cycle from the last group back to the first one and adds its corner
			// constraints using the first group's scan start.
			result.Add(new FaceSide(previousGroup, firstGroup, turn, direction, 2));
			AddCornerConstraints(direction, previousGroup, firstGroupStart);
			return result;
		}
		
		/// <summary>
		/// Orders the two sets in the graph matching the opposite of direction. Up and Right put
		/// from before to; Down and Left reverse them. Up and Down use the horizontal graph.
		/// </summary>
		private void  AddCornerConstraints(Direction direction, ConstraintNodeSet from, ConstraintNodeSet to)
		{
			// A null direction only logs and adds nothing; this happens when the merge loop closes
			// before any group has set a direction.
			if (direction == null)
			{
				DebugLog.Print("Error: Corner separate: direction == null");
				return ;
			}
			Direction opposite = direction.Opposite();
			if (opposite.Matches(Direction.Up))
				ConstraintNodeSet.AddConstraint(horizontalGraph, from, to, 1);
			if (opposite.Matches(Direction.Down))
				ConstraintNodeSet.AddConstraint(horizontalGraph, to, from, 1);
			if (opposite.Matches(Direction.Left))
				ConstraintNodeSet.AddConstraint(verticalGraph, to, from, 1);
			if (opposite.Matches(Direction.Right))
				ConstraintNodeSet.AddConstraint(verticalGraph, from, to, 1);
		}
		
		/// <summary>
		/// Tries the rules on the head of the list and rotates by one whenever none applies. It
		/// stops after a full round of count rotations without success. Every successful rule
		/// shrinks the list by two sides, so the loop always ends. Example: six sides with no match
		/// end after six rotations.
		/// </summary>
		private void  ApplyRules(YList sides, YList rules)
		{
			int unchangedRotations = 0;
			int count = sides.Count;
			while (unchangedRotations < count)
			{
				bool applied = false;
				for (ICursor ruleCursor = rules.Cursor(); ruleCursor.Ok && !applied; ruleCursor.Next())
				{
					FaceRectangularizer.IRectangularizationRule rule = (FaceRectangularizer.IRectangularizationRule) ruleCursor.Current;
					applied = rule.Apply(sides);
				}
				// The count is re-read after a change so that a full round is measured against the
				// new length.
				if (applied)
				{
					unchangedRotations = 0;
					count = sides.Count;
				}
				else
				{
					// Pop removes the head, and adding it back at the tail rotates the list by one
					// side.
					sides.Add(sides.Pop());
					unchangedRotations++;
				}
			}
			
			if (sides.Count != 4)
				return ;
			
			FaceSide[] rectangle = new FaceSide[4];
			rectangle[0] = (FaceSide) sides.GetAt(0);
			rectangle[1] = (FaceSide) sides.GetAt(1);
			rectangle[2] = (FaceSide) sides.GetAt(2);
			rectangle[3] = (FaceSide) sides.GetAt(3);
			// Constraints are added only for four sides with turn 0.
			if (rectangle[0].GetTurn() != 0 || rectangle[1].GetTurn() != 0 || rectangle[2].GetTurn() != 0 || rectangle[3].GetTurn() != 0)
				return ;
			
			// Finds the first side whose direction matches Up and uses its neighbours by
			// wrap-around. Example: with Up at index 2, side 3 gives the start node set for the
			// vertical constraint and side 1 gives the end node set for the horizontal one.
			int index = 0;
			while (index < 4 && !rectangle[index].GetDirection().Matches(Direction.Up))
				index++;
			ConstraintNodeSet.AddConstraint(verticalGraph, rectangle[(index + 1) % 4].GetStart(), rectangle[index].GetEnd(), 1);
			ConstraintNodeSet.AddConstraint(horizontalGraph, rectangle[(index + 3) % 4].GetEnd(), rectangle[index].GetStart(), 1);
		}
		
		public FaceRectangularizer()
		{
		}
		
		/// <summary>
		/// Used only after MergeSides. It has the same shortcut as Rule0001 but requires neither
		/// corner kinds nor a turn on the first side, and it adds three constraints instead of one.
		/// </summary>
		internal sealed class RuleX001:FaceRectangularizer.IRectangularizationRule
		{
			private readonly FaceRectangularizer owner;
			
			public bool Apply(YList sides)
			{
				if (sides.Count < 4)
					return false;
				
				ListCell cell = sides.FirstCell;
				FaceSide first = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide second = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide third = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide fourth = (FaceSide) cell.Info;
				// Requires turns 0,0,1 on the second to fourth sides; the first side may have any
				// turn.
				if (fourth.GetTurn() != 1 || third.GetTurn() != 0 || second.GetTurn() != 0)
					return false;
				
				// The four head sides are replaced by the shortcut followed by the first side,
				// both at the tail, so the list shrinks by two.
				sides.RemoveFirst();
				sides.RemoveFirst();
				sides.RemoveFirst();
				sides.RemoveFirst();
				FaceSide shortcut = new FaceSide(fourth.GetEnd(), second.GetStart(), 0, second.GetDirection(), 2);
				sides.Add(shortcut);
				sides.Add(first);
				ConstraintNodeSet fourthEnd = fourth.GetEnd();
				ConstraintNodeSet firstStart = first.GetStart();
				ConstraintNodeSet fourthStart = fourth.GetStart();
				ConstraintNodeSet secondStart = second.GetStart();
				ConstraintNodeSet thirdStart = third.GetStart();
				// The fourth side's direction picks the graphs. Its end is placed between the
				// first and third sides' starts in one graph, and the fourth and second starts are
				// ordered in the other.
				if (fourth.GetDirection().Matches(Direction.Left))
				{
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, fourthEnd, firstStart, 1);
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, thirdStart, fourthEnd, 1);
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, fourthStart, secondStart, 1);
				}
				else if (fourth.GetDirection().Matches(Direction.Right))
				{
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, firstStart, fourthEnd, 1);
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, fourthEnd, thirdStart, 1);
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, secondStart, fourthStart, 1);
				}
				else if (fourth.GetDirection().Matches(Direction.Down))
				{
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, firstStart, fourthEnd, 1);
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, fourthEnd, thirdStart, 1);
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, fourthStart, secondStart, 1);
				}
				else if (fourth.GetDirection().Matches(Direction.Up))
				{
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, fourthEnd, firstStart, 1);
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, thirdStart, fourthEnd, 1);
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, secondStart, fourthStart, 1);
				}
				else
				{
					DebugLog.Print("Consistency Error in rect decomp.");
				}
				return true;
			}
			
			internal RuleX001(FaceRectangularizer owner)
			{
				this.owner = owner;
			}
		}
		
		/// <summary>
		/// Matches turns 0,0,0,1 on the first four sides. The second and third must have corner
		/// kind 1 and the fourth kind 2.
		/// </summary>
		internal sealed class Rule0001:FaceRectangularizer.IRectangularizationRule
		{
			private readonly FaceRectangularizer owner;
			
			public bool Apply(YList sides)
			{
				if (sides.Count < 4)
					return false;
				
				ListCell cell = sides.FirstCell;
				FaceSide first = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide second = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide third = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide fourth = (FaceSide) cell.Info;
				if (fourth.GetTurn() != 1 || third.GetTurn() != 0 || second.GetTurn() != 0 || first.GetTurn() != 0 || fourth.GetCornerKind() != 2 || third.GetCornerKind() != 1 || second.GetCornerKind() != 1)
					return false;
				
				sides.RemoveFirst();
				sides.RemoveFirst();
				sides.RemoveFirst();
				sides.RemoveFirst();
				// The shortcut runs from the fourth side's end to the second side's start in the
				// second side's direction. The first side is moved behind it at the tail.
				FaceSide shortcut = new FaceSide(fourth.GetEnd(), second.GetStart(), 0, second.GetDirection(), 2);
				sides.Add(shortcut);
				sides.Add(first);
				ConstraintNodeSet fourthEnd = fourth.GetEnd();
				ConstraintNodeSet firstStart = first.GetStart();
				// The fourth side's direction picks the graph and order of the single constraint
				// between its end and the first side's start.
				if (fourth.GetDirection().Matches(Direction.Left))
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, fourthEnd, firstStart, 1);
				else if (fourth.GetDirection().Matches(Direction.Right))
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, firstStart, fourthEnd, 1);
				else if (fourth.GetDirection().Matches(Direction.Down))
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, firstStart, fourthEnd, 1);
				else if (fourth.GetDirection().Matches(Direction.Up))
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, fourthEnd, firstStart, 1);
				else
					DebugLog.Print("Consistency Error in rect decomp.");
				return true;
			}
			
			internal Rule0001(FaceRectangularizer owner)
			{
				this.owner = owner;
			}
		}
		
		/// <summary>
		/// Matches turns 1,0,0,0. The first side must have corner kind 2 and the second and third
		/// kind 1.
		/// </summary>
		internal sealed class Rule1000:FaceRectangularizer.IRectangularizationRule
		{
			private readonly FaceRectangularizer owner;
			
			public bool Apply(YList sides)
			{
				if (sides.Count < 4)
					return false;
				
				ListCell cell = sides.FirstCell;
				FaceSide first = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide second = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide third = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide fourth = (FaceSide) cell.Info;
				if (fourth.GetTurn() != 0 || third.GetTurn() != 0 || second.GetTurn() != 0 || first.GetTurn() != 1 || first.GetCornerKind() != 2 || third.GetCornerKind() != 1 || second.GetCornerKind() != 1)
					return false;
				
				// Only three sides are removed, so the fourth stays at the head and the shortcut
				// from its start to the first side's start goes to the tail.
				sides.RemoveFirst();
				sides.RemoveFirst();
				sides.RemoveFirst();
				FaceSide shortcut = new FaceSide(fourth.GetStart(), first.GetStart(), 0, first.GetDirection(), 2);
				sides.Add(shortcut);
				ConstraintNodeSet fourthEnd = fourth.GetEnd();
				ConstraintNodeSet firstStart = first.GetStart();
				// Unlike Rule0001, the second side's direction chooses the constraint's graph and
				// order.
				if (second.GetDirection().Matches(Direction.Left))
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, fourthEnd, firstStart, 1);
				else if (second.GetDirection().Matches(Direction.Right))
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, firstStart, fourthEnd, 1);
				else if (second.GetDirection().Matches(Direction.Down))
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, firstStart, fourthEnd, 1);
				else if (second.GetDirection().Matches(Direction.Up))
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, fourthEnd, firstStart, 1);
				else
					DebugLog.Print("Consistency Error in rect decomp.");
				return true;
			}
			
			internal Rule1000(FaceRectangularizer owner)
			{
				this.owner = owner;
			}
		}
		
		/// <summary>
		/// Matches turns 1,0,0,1 with corner kinds 2,1,1,2 and delegates to one of two rewrites. It
		/// needs at least six sides, while the delegates themselves check for four.
		/// </summary>
		internal sealed class Rule1001:FaceRectangularizer.IRectangularizationRule
		{
			private FaceRectangularizer.Rule1001First firstRule;
			private FaceRectangularizer.Rule1001Last lastRule;
			private readonly FaceRectangularizer owner;
			
			public bool Apply(YList sides)
			{
				if (sides.Count < 6)
					return false;
				
				ListCell cell = sides.FirstCell;
				FaceSide first = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide second = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide third = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide fourth = (FaceSide) cell.Info;
				if (fourth.GetTurn() != 1 || third.GetTurn() != 0 || second.GetTurn() != 0 || first.GetTurn() != 1 || fourth.GetCornerKind() != 2 || third.GetCornerKind() != 1 || second.GetCornerKind() != 1 || first.GetCornerKind() != 2)
					return false;
				
				// The first side's end flag is checked before the fourth side's start flag, so
				// Rule1001First wins when both are set.
				if (first.HasEndFlag())
					return firstRule.Apply(sides);
				if (fourth.HasStartFlag())
					return lastRule.Apply(sides);
				// A match with neither flag set is treated as fatal and aborts the whole
				// decomposition.
				throw new Exception("Cannot dispatch 1001 rule in KanCompactor !");
			}
			
			public Rule1001(FaceRectangularizer owner)
			{
				this.owner = owner;
				firstRule = new FaceRectangularizer.Rule1001First(this.owner);
				lastRule = new FaceRectangularizer.Rule1001Last(this.owner);
			}
		}
		
		/// <summary>
		/// Same pattern test as Rule1001, with the three-side removal and constraint choice of
		/// Rule1000.
		/// </summary>
		internal sealed class Rule1001First:FaceRectangularizer.IRectangularizationRule
		{
			private readonly FaceRectangularizer owner;
			
			public bool Apply(YList sides)
			{
				if (sides.Count < 4)
					return false;
				
				ListCell cell = sides.FirstCell;
				FaceSide first = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide second = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide third = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide fourth = (FaceSide) cell.Info;
				if (fourth.GetTurn() != 1 || third.GetTurn() != 0 || second.GetTurn() != 0 || first.GetTurn() != 1 || fourth.GetCornerKind() != 2 || third.GetCornerKind() != 1 || second.GetCornerKind() != 1 || first.GetCornerKind() != 2)
					return false;
				
				sides.RemoveFirst();
				sides.RemoveFirst();
				sides.RemoveFirst();
				// Keeps the fourth side at the head and appends a shortcut from its start to the
				// first side's start.
				FaceSide shortcut = new FaceSide(fourth.GetStart(), first.GetStart(), 0, first.GetDirection(), 2);
				sides.Add(shortcut);
				ConstraintNodeSet fourthEnd = fourth.GetEnd();
				ConstraintNodeSet firstStart = first.GetStart();
				if (second.GetDirection().Matches(Direction.Left))
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, fourthEnd, firstStart, 1);
				else if (second.GetDirection().Matches(Direction.Right))
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, firstStart, fourthEnd, 1);
				else if (second.GetDirection().Matches(Direction.Down))
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, firstStart, fourthEnd, 1);
				else if (second.GetDirection().Matches(Direction.Up))
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, fourthEnd, firstStart, 1);
				else
					DebugLog.Print("Consistency Error in rect decomp.");
				return true;
			}
			
			internal Rule1001First(FaceRectangularizer owner)
			{
				this.owner = owner;
			}
		}
		
		/// <summary>
		/// Same pattern test as Rule1001, with the four-side removal and shortcut of Rule0001.
		/// </summary>
		internal sealed class Rule1001Last:FaceRectangularizer.IRectangularizationRule
		{
			private readonly FaceRectangularizer owner;
			
			public bool Apply(YList sides)
			{
				if (sides.Count < 4)
					return false;
				
				ListCell cell = sides.FirstCell;
				FaceSide first = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide second = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide third = (FaceSide) cell.Info;
				cell = cell.Succ();
				FaceSide fourth = (FaceSide) cell.Info;
				if (fourth.GetTurn() != 1 || third.GetTurn() != 0 || second.GetTurn() != 0 || first.GetTurn() != 1 || fourth.GetCornerKind() != 2 || third.GetCornerKind() != 1 || second.GetCornerKind() != 1 || first.GetCornerKind() != 2)
					return false;
				
				sides.RemoveFirst();
				sides.RemoveFirst();
				sides.RemoveFirst();
				sides.RemoveFirst();
				FaceSide shortcut = new FaceSide(fourth.GetEnd(), second.GetStart(), 0, second.GetDirection(), 2);
				sides.Add(shortcut);
				sides.Add(first);
				ConstraintNodeSet fourthEnd = fourth.GetEnd();
				ConstraintNodeSet firstStart = first.GetStart();
				// The order of each constraint is the reverse of the one Rule1001First adds for
				// the same direction of the second side.
				if (second.GetDirection().Matches(Direction.Left))
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, firstStart, fourthEnd, 1);
				else if (second.GetDirection().Matches(Direction.Right))
					ConstraintNodeSet.AddConstraint(owner.horizontalGraph, fourthEnd, firstStart, 1);
				else if (second.GetDirection().Matches(Direction.Down))
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, fourthEnd, firstStart, 1);
				else if (second.GetDirection().Matches(Direction.Up))
					ConstraintNodeSet.AddConstraint(owner.verticalGraph, firstStart, fourthEnd, 1);
				else
					DebugLog.Print("Consistency Error in rect decomp.");
				return true;
			}
			
			internal Rule1001Last(FaceRectangularizer owner)
			{
				this.owner = owner;
			}
		}
	}
}
