/*
 * Turns each face of an EWS representation into constraints in two KOS graphs. R stores the graphs
 * and walks the faces, skipping any in the MBE given to S beforehand. For each face, S(face)
 * builds one SWS per dart of angle 1 or 3 and two per dart of angle 4, and S(rules, ruleSet) then
 * applies the end and dispatch rules until none match. If the rules left are not four, P(MBE)
 * regroups them into segment-level SWS entries and SegmentRule runs over those. Every edge is
 * added through MWS.S with minimum distance 1.
 */
using System;
namespace A
{
	internal class QWS:MOS
	{
		/// <summary>
		/// Set by R and read by every later step, so no face method may run before R.
		/// </summary>
		private EWS representation;
		private KOS firstConstraintGraph = null;
		private KOS secondConstraintGraph = null;
		private MBE skippedFaces = null;
		
		public QWS()
		{
		}
		
		/// <summary>
		/// Only calls to R made after this one are affected; null, the initial value, processes
		/// every face.
		/// </summary>
		public virtual void  S(MBE skippedFaces)
		{
			this.skippedFaces = skippedFaces;
		}
		
		/// <summary>
		/// The KGS must be an EWS, because the cast throws InvalidCastException otherwise.
		/// </summary>
		public virtual void  R(KGS graph, KOS firstConstraintGraph, KOS secondConstraintGraph)
		{
			this.representation = (EWS) graph;
			this.firstConstraintGraph = firstConstraintGraph;
			this.secondConstraintGraph = secondConstraintGraph;
			QSC faces = representation.J();
			while (faces.O)
			{
				if (skippedFaces == null || !skippedFaces.Contains(faces.FE()))
				{
					P(faces.FE());
				}
				faces.G();
			}
		}
		
		/// <summary>
		/// If the rectangle rules leave exactly four rules, the face is finished. Otherwise P(MBE)
		/// builds segment rules from what is left, and SegmentRule runs over them. A fresh rule set
		/// is built for every face.
		/// </summary>
		private void  P(ZSC face)
		{
			MBE rules = this.S(face);
			MBE rectangleRules = new MBE();
			rectangleRules.M(new ConvexEndRule(this));
			rectangleRules.M(new ReflexEndRule(this));
			rectangleRules.M(new DispatchRule(this));
			this.S(rules, rectangleRules);
			if (rules.Count != 4)
			{
				rules = P(rules);
				MBE segmentRules = new MBE();
				segmentRules.M(new SegmentRule(this));
				this.S(rules, segmentRules);
			}
		}
		
		/// <summary>
		/// Returns the rules for one face in the order face.S() yields its darts. Each rule pairs
		/// an MWS holding the corner's node (after) with one holding the dart's node (before).
		/// </summary>
		private MBE S(ZSC face)
		{
			MBE rules = new MBE();
			YBE darts = face.S();
			while (darts.O)
			{
				ABE dart = darts.PE;
				int angle = representation.V(dart);
				// A dart with angle 2 gives no rule.
				if (angle != 2)
				{
					KOS targetGraph;
					KOS sourceGraph;
					// If a dart's SE is bda or bdc, its node comes from the first graph and its
					// corner's node from the second; for every other dart it is the reverse.
					if (representation.SE(dart) == SGS.bda || representation.SE(dart) == SGS.bdc)
					{
						targetGraph = secondConstraintGraph;
						sourceGraph = firstConstraintGraph;
					}
					else
					{
						targetGraph = firstConstraintGraph;
						sourceGraph = secondConstraintGraph;
					}
					WOS dartNode = sourceGraph.S(dart);
					KSE corner = dart.O;
					MWS before = new MWS(dartNode);
					WOS cornerNode = targetGraph.S(corner);
					MWS after = new MWS(cornerNode);
					// rotation is 2 by default, 1 when R(corner) holds and 0 when S(corner) holds.
					// S is tested last, so it wins when both hold.
					int rotation = 2;
					if (representation.R(corner))
					{
						rotation = 1;
					}
					if (representation.S(corner))
					{
						rotation = 0;
					}
					SWS rule;
					switch (angle)
					{
						
						case 3:  {
							rule = new SWS(after, before, 1, representation.SE(dart), rotation);
							// At an angle-3 dart whose corner passes F, two flags are set: one
							// from S tested on D(dart) and one from S tested on D of M().Q(dart).
							if (representation.F(corner))
							{
								if (representation.S(representation.D(dart)))
								{
									rule.S(true);
								}
								if (representation.S(representation.D(representation.M().Q(dart))))
								{
									rule.P(true);
								}
							}
							rules.M(rule);
							break;
						}
						
						// Angle 4 gives two rules, both with third argument 1. The first runs
						// before to after with the opposite direction, and the second runs after
						// to before with the dart's own direction.
						case 4:  {
							SGS opposite = representation.SE(dart).V();
							rule = new SWS(before, after, 1, opposite, rotation);
							rules.M(rule);
							rule = new SWS(after, before, 1, representation.SE(dart), rotation);
							rules.M(rule);
							break;
						}
						
						case 1:  {
							rule = new SWS(after, before, 0, representation.SE(dart), rotation);
							rules.M(rule);
							break;
						}
						
						// Any other angle is only reported on standard error and yields no rule.
						default:  {
							System.Console.Error.WriteLine("Impossible Angle :" + angle);
							break;
						}
						
					}
				}
				darts.G();
			}
			return rules;
		}
		
		/// <summary>
		/// Regroups the rule list into segments in two passes, and both passes take the head with
		/// PE(0) and then call BE. The first pass also hands each element back to M. The second
		/// pass consumes elements until it reaches again the element where the first pass stopped.
		/// </summary>
		internal virtual MBE P(MBE S)
		{
			int state = 0;
			SWS current = null;
			SWS previous = null;
			while (true)
			{
				previous = current;
				current = (SWS) S.PE(0);
				S.BE();
				S.M(current);
				// The first pass stops at an element whose L() is 2, or at an element with R() 0
				// reached in state 2, 4 or 5. An R() of 0 sets state 1, and each R() of 1 after it
				// raises the state by one up to 5; any other case resets it to 0. For R() values
				// 0, 1, 0 the states run 1, 2 and the pass stops at the third element. For 0, 1,
				// 1, 0 they run 1, 2, 3, 1 and the pass goes on.
				if (current.L() == 2)
				{
					state = 0;
					break;
				}
				if (current.R() == 0 && (state == 2 || state == 4 || state == 5))
				{
					break;
				}
				if (current.R() == 1 && state == 4)
				{
					state = 5;
				}
				else if (current.R() == 1 && state == 3)
				{
					state = 4;
				}
				else if (current.R() == 1 && state == 2)
				{
					state = 3;
				}
				else if (current.R() == 1 && state == 1)
				{
					state = 2;
				}
				else if (current.R() == 0)
				{
					state = 1;
				}
				else
				{
					state = 0;
				}
			}
			SWS start = current;
			MWS firstSegment = null;
			MWS lastSegment = null;
			SGS direction = null;
			MWS segment = new MWS();
			// If the stop came from the R() pattern, the first segment also takes the first item
			// of previous.F(). previous is always set here, because a non-zero state needs at
			// least one earlier step.
			if (state != 0)
			{
				segment.S(previous.F().S());
			}
			segment.S(current.P().S());
			MBE result = new MBE();
			int turn = -1;
			// current is cleared so the outer loop runs at least once, even though start is
			// already set.
			current = null;
			MWS firstOrigin = null;
			while (current != start)
			{
				state = 0;
				MWS origin = null;
				int oldState;
				// In the inner loop the state goes 0 to 1 on R() 0, 1 to 2 on R() 1, 2 to 3 on R()
				// 1 and 3 back to 0 on R() 0. Steps 1-to-2 and 3-to-0 add the first item of
				// current.P() to the segment. The loop stops when a step leaves the state
				// unchanged, or with state -1 at an element whose L() is 2. origin keeps the P()
				// of the first element consumed.
				do
				{
					previous = current;
					current = (SWS) S.PE(0);
					S.BE();
					if (origin == null)
					{
						origin = current.P();
					}
					if (current.L() == 2)
					{
						state = -1;
						break;
					}
					oldState = state;
					if (state == 0 && current.R() == 0)
					{
						state = 1;
					}
					else if (state == 1 && current.R() == 1)
					{
						segment.S(current.P().S());
						state = 2;
					}
					else if (state == 2 && current.R() == 1)
					{
						state = 3;
					}
					else if (state == 3 && current.R() == 0)
					{
						segment.S(current.P().S());
						state = 0;
					}
				}
				while (oldState != state);
				if (firstSegment == null)
				{
					firstSegment = segment;
					firstOrigin = origin;
				}
				else
				{
					// Every segment after the first is joined to the one before it, using the turn
					// and direction left by the previous pass and rotation 2.
					result.M(new SWS(lastSegment, segment, turn, direction, 2));
					// origin is compared with current.P() by reference. When they differ,
					// lastSegment is separated from origin's items.
					if (origin != current.P())
					{
						this.S(direction, lastSegment, origin);
					}
				}
				lastSegment = segment;
				segment = new MWS();
				// The state the pass ended in sets how the next segment starts. It also sets the
				// turn and direction of the rule that will join that segment.
				if (state == -1)
				{
					segment.S(current.P().S());
					direction = current.T();
					turn = current.R();
				}
				else if (state == 0 || state == 1)
				{
					// A pass that ends in state 0 or 1 aborts the whole regrouping with an
					// exception.
					throw new System.Exception("Consistency error: State == " + state);
				}
				else if (state == 2)
				{
					segment.S(previous.F().S());
					segment.S(current.P().S());
					direction = current.T();
					turn = 0;
				}
				else if (state == 3)
				{
					// State 3 consumes one more element. If its R() is 0, it ends the new segment
					// with turn 1. Otherwise an extra rule with turn 1 and the opposite direction
					// closes this segment, and a new segment starts from current and the element
					// after next, which is also consumed.
					segment.S(current.F().S());
					SWS next = (SWS) S.PE(0);
					S.BE();
					if (next.R() == 0)
					{
						segment.S(next.P().S());
						turn = 1;
						direction = next.T();
						current = next;
					}
					else
					{
						turn = 1;
						direction = current.T();
						SGS opposite = direction.V();
						result.M(new SWS(lastSegment, segment, 1, opposite, 2));
						lastSegment = segment;
						segment = new MWS();
						segment.S(current.P().S());
						SWS following = (SWS) S.PE(0);
						S.BE();
						segment.S(following.P().S());
						current = following;
					}
				}
			}
			// Closes the cycle from the last segment back to the first, then separates the last
			// segment from the origin of the first pass.
			result.M(new SWS(lastSegment, firstSegment, turn, direction, 2));
			this.S(direction, lastSegment, firstOrigin);
			return result;
		}
		
		/// <summary>
		/// Adds minimum-distance-1 edges between every item of first and every item of second, with
		/// the graph and order chosen from the opposite of direction. bda gives first to second and
		/// bdc gives second to first in firstConstraintGraph; bdb gives first to second and bdd
		/// gives second to first in secondConstraintGraph. The four tests are independent, so each
		/// one that P accepts adds its edges.
		/// </summary>
		private void  S(SGS direction, MWS first, MWS second)
		{
			// A null direction is logged through HDC.T and adds nothing.
			if (direction == null)
			{
				HDC.T("Error: Corner separate: direction == null");
				return;
			}
			SGS opposite = direction.V();
			if (opposite.P(SGS.bda))
			{
				MWS.S(firstConstraintGraph, first, second, 1);
			}
			if (opposite.P(SGS.bdc))
			{
				MWS.S(firstConstraintGraph, second, first, 1);
			}
			if (opposite.P(SGS.bdd))
			{
				MWS.S(secondConstraintGraph, second, first, 1);
			}
			if (opposite.P(SGS.bdb))
			{
				MWS.S(secondConstraintGraph, first, second, 1);
			}
		}
		
		/// <summary>
		/// Tries the rules of ruleSet in order until one returns true. On a match, index restarts
		/// at 0 with the new Count; otherwise the result of BE goes back through M and index
		/// advances. The loop ends once Count positions in a row match nothing.
		/// </summary>
		private void  S(MBE rules, MBE ruleSet)
		{
			int index = 0;
			int count = rules.Count;
			while (index < count)
			{
				bool matched = false;
				JU cursor = ruleSet.JE();
				while (cursor.O && !matched)
				{
					IRule rule = (IRule) cursor.SE;
					matched = rule.T(rules);
					cursor.G();
				}
				if (matched)
				{
					index = 0;
					count = rules.Count;
				}
				else
				{
					rules.M(rules.BE());
					index++;
				}
			}
			// A face left as exactly four rules, all with R() 0, gets two more edges tied to the
			// corner whose T() accepts bda. For example, with that corner at index 2, edges run
			// from corners[3].P() to corners[2].F() in the second graph and from corners[1].F() to
			// corners[2].P() in the first.
			if (rules.Count == 4)
			{
				SWS[] corners = new SWS[]{(SWS) rules.PE(0), (SWS) rules.PE(1), (SWS) rules.PE(2), (SWS) rules.PE(3)};
				if (corners[0].R() == 0 && corners[1].R() == 0 && corners[2].R() == 0 && corners[3].R() == 0)
				{
					int corner = 0;
					while (corner < 4 && !corners[corner].T().P(SGS.bda))
					{
						corner++;
					}
					MWS.S(secondConstraintGraph, corners[(corner + 1) % 4].P(), corners[corner].F(), 1);
					MWS.S(firstConstraintGraph, corners[(corner + 3) % 4].F(), corners[corner].P(), 1);
				}
			}
		}
		
		/// <summary>
		/// Reads four entries from TE through R(). It matches when second and third have R() 0 and
		/// fourth has R() 1, whatever first holds.
		/// </summary>
		internal class SegmentRule:IRule
		{
			private readonly QWS owner;
			internal SegmentRule(QWS owner)
			{
				this.owner = owner;
			}
			public virtual bool T(MBE rules)
			{
				if (rules.Count < 4)
				{
					return false;
				}
				QEE node = rules.TE;
				SWS first = (SWS) node.K;
				node = node.R();
				SWS second = (SWS) node.K;
				node = node.R();
				SWS third = (SWS) node.K;
				node = node.R();
				SWS fourth = (SWS) node.K;
				if (fourth.R() != 1 || third.R() != 0 || second.R() != 0)
				{
					return false;
				}
				// NE runs four times. Then a merged rule from fourth.F() to second.P() is added,
				// with turn 0 and second's direction, followed by first again.
				rules.NE();
				rules.NE();
				rules.NE();
				rules.NE();
				SWS merged = new SWS(fourth.F(), second.P(), 0, second.T(), 2);
				rules.M(merged);
				rules.M(first);
				MWS corner = fourth.F();
				MWS firstStart = first.P();
				MWS fourthStart = fourth.P();
				MWS secondStart = second.P();
				MWS thirdStart = third.P();
				// Fourth's direction picks three edges, each pair ordered by that direction:
				// corner with firstStart and with thirdStart in one graph, and fourthStart with
				// secondStart in the other.
				if (fourth.T().P(SGS.bdd))
				{
					MWS.S(owner.firstConstraintGraph, corner, firstStart, 1);
					MWS.S(owner.firstConstraintGraph, thirdStart, corner, 1);
					MWS.S(owner.secondConstraintGraph, fourthStart, secondStart, 1);
				}
				else if (fourth.T().P(SGS.bdb))
				{
					MWS.S(owner.firstConstraintGraph, firstStart, corner, 1);
					MWS.S(owner.firstConstraintGraph, corner, thirdStart, 1);
					MWS.S(owner.secondConstraintGraph, secondStart, fourthStart, 1);
				}
				else if (fourth.T().P(SGS.bdc))
				{
					MWS.S(owner.secondConstraintGraph, firstStart, corner, 1);
					MWS.S(owner.secondConstraintGraph, corner, thirdStart, 1);
					MWS.S(owner.firstConstraintGraph, fourthStart, secondStart, 1);
				}
				else if (fourth.T().P(SGS.bda))
				{
					MWS.S(owner.secondConstraintGraph, corner, firstStart, 1);
					MWS.S(owner.secondConstraintGraph, thirdStart, corner, 1);
					MWS.S(owner.firstConstraintGraph, secondStart, fourthStart, 1);
				}
				else
				{
					HDC.T("Consistency Error in rect decomp.");
				}
				return true;
			}
		}
		
		/// <summary>
		/// Makes the same rewrite as SegmentRule, but only when first also has R() 0, fourth has
		/// L() 2, and second and third have L() 1. It adds a single edge, between corner and
		/// firstStart.
		/// </summary>
		internal class ReflexEndRule:IRule
		{
			private readonly QWS owner;
			internal ReflexEndRule(QWS owner)
			{
				this.owner = owner;
			}
			public virtual bool T(MBE rules)
			{
				if (rules.Count < 4)
				{
					return false;
				}
				QEE node = rules.TE;
				SWS first = (SWS) node.K;
				node = node.R();
				SWS second = (SWS) node.K;
				node = node.R();
				SWS third = (SWS) node.K;
				node = node.R();
				SWS fourth = (SWS) node.K;
				if (fourth.R() != 1 || third.R() != 0 || second.R() != 0 || first.R() != 0 || fourth.L() != 2 || third.L() != 1 || second.L() != 1)
				{
					return false;
				}
				rules.NE();
				rules.NE();
				rules.NE();
				rules.NE();
				SWS merged = new SWS(fourth.F(), second.P(), 0, second.T(), 2);
				rules.M(merged);
				rules.M(first);
				MWS corner = fourth.F();
				MWS firstStart = first.P();
				if (fourth.T().P(SGS.bdd))
				{
					MWS.S(owner.firstConstraintGraph, corner, firstStart, 1);
				}
				else if (fourth.T().P(SGS.bdb))
				{
					MWS.S(owner.firstConstraintGraph, firstStart, corner, 1);
				}
				else if (fourth.T().P(SGS.bdc))
				{
					MWS.S(owner.secondConstraintGraph, firstStart, corner, 1);
				}
				else if (fourth.T().P(SGS.bda))
				{
					MWS.S(owner.secondConstraintGraph, corner, firstStart, 1);
				}
				else
				{
					HDC.T("Consistency Error in rect decomp.");
				}
				return true;
			}
		}
		
		/// <summary>
		/// Matches R() values 1, 0, 0, 0 for first to fourth, with first.L() 2 and L() 1 for second
		/// and third. It calls NE three times, adds one merged rule from fourth.P() to first.P() in
		/// first's direction, and does not add first back.
		/// </summary>
		internal class ConvexEndRule:IRule
		{
			private readonly QWS owner;
			internal ConvexEndRule(QWS owner)
			{
				this.owner = owner;
			}
			public virtual bool T(MBE rules)
			{
				if (rules.Count < 4)
				{
					return false;
				}
				QEE node = rules.TE;
				SWS first = (SWS) node.K;
				node = node.R();
				SWS second = (SWS) node.K;
				node = node.R();
				SWS third = (SWS) node.K;
				node = node.R();
				SWS fourth = (SWS) node.K;
				if (fourth.R() != 0 || third.R() != 0 || second.R() != 0 || first.R() != 1 || first.L() != 2 || third.L() != 1 || second.L() != 1)
				{
					return false;
				}
				rules.NE();
				rules.NE();
				rules.NE();
				SWS merged = new SWS(fourth.P(), first.P(), 0, first.T(), 2);
				rules.M(merged);
				MWS corner = fourth.F();
				MWS firstStart = first.P();
				// Here second's direction, not fourth's, picks the graph and the order of the
				// single edge.
				if (second.T().P(SGS.bdd))
				{
					MWS.S(owner.firstConstraintGraph, corner, firstStart, 1);
				}
				else if (second.T().P(SGS.bdb))
				{
					MWS.S(owner.firstConstraintGraph, firstStart, corner, 1);
				}
				else if (second.T().P(SGS.bdc))
				{
					MWS.S(owner.secondConstraintGraph, firstStart, corner, 1);
				}
				else if (second.T().P(SGS.bda))
				{
					MWS.S(owner.secondConstraintGraph, corner, firstStart, 1);
				}
				else
				{
					HDC.T("Consistency Error in rect decomp.");
				}
				return true;
			}
		}
		
		/// <summary>
		/// Matches R() values 1, 0, 0, 1 with L() values 2, 1, 1, 2, a pattern that ConvexEndRule
		/// and ReflexEndRule both reject, and needs at least six entries. The list goes to
		/// FirstFlaggedRule when first.S() holds, otherwise to LastFlaggedRule when fourth.K()
		/// holds, and the rule throws if neither holds.
		/// </summary>
		internal class DispatchRule:IRule
		{
			private FirstFlaggedRule firstFlaggedRule;
			private LastFlaggedRule lastFlaggedRule;
			private readonly QWS owner;
			public DispatchRule(QWS owner)
			{
				this.owner = owner;
				this.firstFlaggedRule = new FirstFlaggedRule(this.owner);
				lastFlaggedRule = new LastFlaggedRule(this.owner);
			}
			public virtual bool T(MBE rules)
			{
				if (rules.Count < 6)
				{
					return false;
				}
				QEE node = rules.TE;
				SWS first = (SWS) node.K;
				node = node.R();
				SWS second = (SWS) node.K;
				node = node.R();
				SWS third = (SWS) node.K;
				node = node.R();
				SWS fourth = (SWS) node.K;
				if (fourth.R() != 1 || third.R() != 0 || second.R() != 0 || first.R() != 1 || fourth.L() != 2 || third.L() != 1 || second.L() != 1 || first.L() != 2)
				{
					return false;
				}
				// first.S() is tested first, so it decides when both flags hold.
				if (first.S())
				{
					return firstFlaggedRule.T(rules);
				}
				else if (fourth.K())
				{
					return lastFlaggedRule.T(rules);
				}
				else
				{
					throw new System.Exception("Cannot dispatch 1001 rule in KanCompactor !");
				}
			}
		}
		
		/// <summary>
		/// Rewrites like ConvexEndRule: three NE calls and one merged rule from fourth.P() to
		/// first.P(), with the single edge ordered by second's direction.
		/// </summary>
		internal class FirstFlaggedRule:IRule
		{
			private readonly QWS owner;
			internal FirstFlaggedRule(QWS owner)
			{
				this.owner = owner;
			}
			public virtual bool T(MBE rules)
			{
				if (rules.Count < 4)
				{
					return false;
				}
				QEE node = rules.TE;
				SWS first = (SWS) node.K;
				node = node.R();
				SWS second = (SWS) node.K;
				node = node.R();
				SWS third = (SWS) node.K;
				node = node.R();
				SWS fourth = (SWS) node.K;
				if (fourth.R() != 1 || third.R() != 0 || second.R() != 0 || first.R() != 1 || fourth.L() != 2 || third.L() != 1 || second.L() != 1 || first.L() != 2)
				{
					return false;
				}
				rules.NE();
				rules.NE();
				rules.NE();
				SWS merged = new SWS(fourth.P(), first.P(), 0, first.T(), 2);
				rules.M(merged);
				MWS corner = fourth.F();
				MWS firstStart = first.P();
				if (second.T().P(SGS.bdd))
				{
					MWS.S(owner.firstConstraintGraph, corner, firstStart, 1);
				}
				else if (second.T().P(SGS.bdb))
				{
					MWS.S(owner.firstConstraintGraph, firstStart, corner, 1);
				}
				else if (second.T().P(SGS.bdc))
				{
					MWS.S(owner.secondConstraintGraph, firstStart, corner, 1);
				}
				else if (second.T().P(SGS.bda))
				{
					MWS.S(owner.secondConstraintGraph, corner, firstStart, 1);
				}
				else
				{
					HDC.T("Consistency Error in rect decomp.");
				}
				return true;
			}
		}
		
		/// <summary>
		/// Rewrites like SegmentRule: four NE calls, a merged rule from fourth.F() to second.P(),
		/// then first again.
		/// </summary>
		internal class LastFlaggedRule:IRule
		{
			private readonly QWS owner;
			internal LastFlaggedRule(QWS owner)
			{
				this.owner = owner;
			}
			public virtual bool T(MBE rules)
			{
				if (rules.Count < 4)
				{
					return false;
				}
				QEE node = rules.TE;
				SWS first = (SWS) node.K;
				node = node.R();
				SWS second = (SWS) node.K;
				node = node.R();
				SWS third = (SWS) node.K;
				node = node.R();
				SWS fourth = (SWS) node.K;
				if (fourth.R() != 1 || third.R() != 0 || second.R() != 0 || first.R() != 1 || fourth.L() != 2 || third.L() != 1 || second.L() != 1 || first.L() != 2)
				{
					return false;
				}
				rules.NE();
				rules.NE();
				rules.NE();
				rules.NE();
				SWS merged = new SWS(fourth.F(), second.P(), 0, second.T(), 2);
				rules.M(merged);
				rules.M(first);
				MWS corner = fourth.F();
				MWS firstStart = first.P();
				// Every direction orders the edge the other way from FirstFlaggedRule. For
				// example, under bdd firstStart is the source and corner the target in the first
				// graph.
				if (second.T().P(SGS.bdd))
				{
					MWS.S(owner.firstConstraintGraph, firstStart, corner, 1);
				}
				else if (second.T().P(SGS.bdb))
				{
					MWS.S(owner.firstConstraintGraph, corner, firstStart, 1);
				}
				else if (second.T().P(SGS.bdc))
				{
					MWS.S(owner.secondConstraintGraph, corner, firstStart, 1);
				}
				else if (second.T().P(SGS.bda))
				{
					MWS.S(owner.secondConstraintGraph, firstStart, corner, 1);
				}
				else
				{
					HDC.T("Consistency Error in rect decomp.");
				}
				return true;
			}
		}
		
		/// <summary>
		/// T returns true only after it has rewritten the list, and S(rules, ruleSet) counts that
		/// as a match.
		/// </summary>
		internal interface IRule
		{
			bool T(MBE rules);
		}
	}
}
