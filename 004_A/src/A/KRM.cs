using System;

namespace A
{
	internal class KRM:ANM
	{
		private TRM graph;
		private JNM horizontalSameConstraints;
		private JNM verticalSameConstraints;
		/// <summary>
		/// Edges to skip in I; null means every edge is processed.
		/// </summary>
		private KSG sameList;
		public KRM()
		{
		}
		
		public virtual void  S(KSG sameList)
		{
			this.sameList = sameList;
		}
		
		/// <summary>
		/// A renderer that is not a TRM makes the cast throw InvalidCastException. The two sets are
		/// kept in fields so that the nested rules can add to them through enclosingInstance.
		/// </summary>
		public virtual void  I(JYM renderer, JNM hConstraints, JNM vConstraints)
		{
			graph = (TRM) renderer;
			horizontalSameConstraints = hConstraints;
			verticalSameConstraints = vConstraints;
			
			KMT lastEdge = graph.P();
			while (lastEdge.Z)
			{
				if (sameList == null || !sameList.Contains(lastEdge.VG()))
				{
					generateHorizontalRule(lastEdge.VG());
				}
				lastEdge.R();
			}
		}
		
		/// <summary>
		/// The first pass tries three rules in the order ORM, QRM, BRM. If the result is not
		/// exactly four entries, combine builds a new list and only JRM is applied to it.
		/// </summary>
		private void  generateHorizontalRule(DMT ed)
		{
			KSG quadList = getQuads(ed);
			KSG doneEmptyQuads = new KSG();
			
			doneEmptyQuads.Q(new ORM(this));
			doneEmptyQuads.Q(new QRM(this));
			doneEmptyQuads.Q(new BRM(this));
			
			replaceLeftBends(quadList, doneEmptyQuads);
			if (quadList.Count != 4)
			{
				quadList = combine(quadList);
				KSG doneEmptyQuads2 = new KSG();
				doneEmptyQuads2.Q(new JRM(this));
				replaceLeftBends(quadList, doneEmptyQuads2);
			}
		}
		
		/// <summary>
		/// Angles for which graph.H returns 2 are skipped. A 1 adds one entry with a third argument
		/// of 0, a 3 adds one with 1, and a 4 adds two entries with 1, facing opposite directions
		/// and with the regions swapped. Example: bends valued 1, 2, 4 give three entries.
		/// </summary>
		private KSG getQuads(DMT ed)
		{
			KSG quadList = new KSG();
			NSG bendIt = ed.S();
			while (bendIt.Z)
			{
				OSG angle = bendIt.WG;
				if (graph.H(angle) != 2)
				{
					JNM nodeConstraints;
					JNM angleConstraints;
					// For bda or bdc the node region goes to the vertical set and the angle region
					// to the horizontal set; for any other direction the roles swap.
					if (graph.MG(angle) == IYM.bda || graph.MG(angle) == IYM.bdc)
					{
						nodeConstraints = verticalSameConstraints;
						angleConstraints = horizontalSameConstraints;
					}
					else
					{
						nodeConstraints = horizontalSameConstraints;
						angleConstraints = verticalSameConstraints;
					}
					
					SYM angleElement = angleConstraints.S(angle);
					VMG node = angle.Z;
					ARM angleRegion = new ARM(angleElement);
					SYM nodeElement = nodeConstraints.S(node);
					ARM nodeRegion = new ARM(nodeElement);
					// kind starts at 2. The graph.S check runs after graph.I and overrides it, so
					// a node that passes both gets 0.
					int kind = 2;
					if (graph.I(node))
					{
						kind = 1;
					}
					if (graph.S(node))
					{
						kind = 0;
					}
					
					IRM nowC;
					switch (graph.H(angle))
					{
						case 1:
							nowC = new IRM(nodeRegion, angleRegion, 0, graph.MG(angle), kind);
							quadList.Q(nowC);
							break;
						
						case 3:
							nowC = new IRM(nodeRegion, angleRegion, 1, graph.MG(angle), kind);
							// The two flags are set only when graph.U(node) holds. S(true) depends
							// on the node from graph.O(angle), and G(true) on the angle reached
							// through graph.Q().J(angle).
							if (graph.U(node))
							{
								if (graph.S(graph.O(angle)))
								{
									nowC.S(true);
								}
								if (graph.S(graph.O(graph.Q().J(angle))))
								{
									nowC.G(true);
								}
							}
							quadList.Q(nowC);
							break;
						
						case 4:
							IYM opposite = graph.MG(angle).H();
							nowC = new IRM(angleRegion, nodeRegion, 1, opposite, kind);
							quadList.Q(nowC);
							nowC = new IRM(nodeRegion, angleRegion, 1, graph.MG(angle), kind);
							quadList.Q(nowC);
							break;
						
						// Any other value is only written to standard error and adds no entry.
						default:
							Console.Error.WriteLine("Impossible Angle :" + graph.H(angle));
							break;
					}
				}
				bendIt.R();
			}
			return quadList;
		}
		
		/// <summary>
		/// Regroups the entries into a new cyclic list of IRM values with kind 2 that join
		/// consecutive ARM regions. It first rotates the list to a fixed starting entry. It then
		/// consumes entries from the head, region by region, until it comes back to that entry.
		/// </summary>
		internal virtual KSG combine(KSG quadList)
		{
			int state = 0;
			IRM current = null;
			IRM previous = null;
			
			// Each step moves the head entry to the tail. The loop stops at an entry whose M() is
			// 2, or at a 0 that comes after a 0 followed by one, three or four 1s. Example: the
			// sequence 0,1,0 stops at the second 0 in state 2, while 0,1,1,0 does not stop and
			// resets to state 1.
			while (true)
			{
				previous = current;
				current = (IRM) quadList.WG(0);
				quadList.SG();
				quadList.Q(current);
				if (current.M() == 2)
				{
					state = 0;
					break;
				}
				if (current.I() == 0 && (state == 2 || state == 4 || state == 5))
				{
					break;
				}
				
				if (current.I() == 1 && state == 4)
				{
					state = 5;
				}
				else if (current.I() == 1 && state == 3)
				{
					state = 4;
				}
				else if (current.I() == 1 && state == 2)
				{
					state = 3;
				}
				else if (current.I() == 1 && state == 1)
				{
					state = 2;
				}
				else if (current.I() == 0)
				{
					state = 1;
				}
				else
				{
					state = 0;
				}
			}
			
			IRM first = current;
			ARM end = null;
			ARM preg = null;
			IYM cDir = null;
			ARM reg = new ARM();
			// A nonzero state means the loop stopped after a run of 1s. In that case the first
			// region also takes previous's U element.
			if (state != 0)
			{
				reg.S(previous.U().S());
			}
			reg.S(current.G().S());
			KSG list = new KSG();
			int charge = -1;
			current = null;
			ARM firstStart = null;
			
			// Each pass reads entries until one changes nothing. A 0 moves to state 1; a 1 then
			// adds its start and moves to 2; another 1 moves to 3; a following 0 adds its start
			// and returns to 0. An entry whose M() is 2 sets state -1 and ends the pass at once.
			while (current != first)
			{
				state = 0;
				ARM creg = null;
				int oldState;
				do
				{
					previous = current;
					current = (IRM) quadList.WG(0);
					quadList.SG();
					if (creg == null)
					{
						creg = current.G();
					}
					if (current.M() == 2)
					{
						state = -1;
						break;
					}
					oldState = state;
					if (state == 0 && current.I() == 0)
					{
						state = 1;
					}
					else if (state == 1 && current.I() == 1)
					{
						reg.S(current.G().S());
						state = 2;
					}
					else if (state == 2 && current.I() == 1)
					{
						state = 3;
					}
					else if (state == 3 && current.I() == 0)
					{
						reg.S(current.G().S());
						state = 0;
					}
				}
				while (oldState != state);
				
				// The first region is kept as end, and its starting region as firstStart, so that
				// the entry added after the loop can close the cycle back to them.
				if (end == null)
				{
					end = reg;
					firstStart = creg;
				}
				else
				{
					// Each later region emits one IRM from the previous region using the charge
					// and direction recorded after the previous pass. separate runs only when this
					// pass began at a different entry from the one it stopped at.
					list.Q(new IRM(preg, reg, charge, cDir, 2));
					if (creg != current.G())
					{
						separate(cDir, preg, creg);
					}
				}
				
				preg = reg;
				reg = new ARM();
				if (state == -1)
				{
					reg.S(current.G().S());
					cDir = current.T();
					charge = current.I();
				}
				else if (state == 0 || state == 1)
				{
					throw new Exception("Consistency error: State == " + state);
				}
				else if (state == 2)
				{
					reg.S(previous.U().S());
					reg.S(current.G().S());
					cDir = current.T();
					charge = 0;
				}
				else if (state == 3)
				{
					reg.S(current.U().S());
					IRM second = (IRM) quadList.WG(0);
					quadList.SG();
					if (second.I() == 0)
					{
						reg.S(second.G().S());
						charge = 1;
						cDir = second.T();
						current = second;
					}
					else
					{
						charge = 1;
						cDir = current.T();
						IYM opposite = cDir.H();
						list.Q(new IRM(preg, reg, 1, opposite, 2));
						preg = reg;
						reg = new ARM();
						reg.S(current.G().S());
						IRM following = (IRM) quadList.WG(0);
						quadList.SG();
						reg.S(following.G().S());
						current = following;
					}
				}
			}
			
			// This closes the cycle from the last region back to end and separates it from
			// firstStart.
			list.Q(new IRM(preg, end, charge, cDir, 2));
			separate(cDir, preg, firstStart);
			return list;
		}
		
		/// <summary>
		/// The opposite of dir selects the set and the order of the pairs: bda gives horizontal
		/// first-then-second, bdc gives horizontal reversed, bdd gives vertical reversed, and bdb
		/// gives vertical first-then-second, all at distance 1. Each G test is checked on its own.
		/// </summary>
		private void  separate(IYM dir, ARM first, ARM second)
		{
			if (dir != null)
			{
				IYM opposite = dir.H();
				if (opposite.G(IYM.bda))
				{
					ARM.S(horizontalSameConstraints, first, second, 1);
				}
				if (opposite.G(IYM.bdc))
				{
					ARM.S(horizontalSameConstraints, second, first, 1);
				}
				if (opposite.G(IYM.bdd))
				{
					ARM.S(verticalSameConstraints, second, first, 1);
				}
				if (opposite.G(IYM.bdb))
				{
					ARM.S(verticalSameConstraints, first, second, 1);
				}
			}
			else
			{
				CKT.T("Error: Corner separate: direction == null");
			}
		}
		
		/// <summary>
		/// The rules are tried in order on the head of the list, and the first match wins. A match
		/// resets index and rereads the count. A miss moves the head to the tail, so the loop ends
		/// after a full rotation in which nothing matches. Example: five entries with no match
		/// rotate five times, and the order ends up unchanged.
		/// </summary>
		private void  replaceLeftBends(KSG listIn, KSG rules)
		{
			int index = 0;
			int numEles = listIn.Count;
			
			while (index < numEles)
			{
				bool matched = false;
				KZ rit = rules.AG();
				while (rit.Z && !matched)
				{
					VRM current = (VRM) rit.MG;
					matched = current.T(listIn);
					rit.R();
				}
				if (matched)
				{
					index = 0;
					numEles = listIn.Count;
				}
				else
				{
					// Failed to match any rules
					listIn.Q(listIn.SG());
					index++;
				}
			}
			
			// Only a four-entry cycle in which every I() is 0 gets the two extra pairs, anchored
			// at the entry whose direction passes the bda test.
			if (listIn.Count != 4)
				return;
			IRM[] orderedQuad = new IRM[]{((IRM) listIn.WG(0)), ((IRM) listIn.WG(1)), ((IRM) listIn.WG(2)), ((IRM) listIn.WG(3))};
			
			if (orderedQuad[0].I() != 0)
				return;
			if (orderedQuad[1].I() != 0)
				return;
			if (orderedQuad[2].I() != 0)
				return;
			if (orderedQuad[3].I() != 0)
				return;
			
			int quadIndex = 0;
			while (quadIndex < 4 && !orderedQuad[quadIndex].T().G(IYM.bda))
			{
				quadIndex++;
			}
			// Example: if entry 2 passes, the vertical pair uses entry 3's start and entry 2's U,
			// and the horizontal pair uses entry 1's U and entry 2's start.
			ARM.S(verticalSameConstraints, orderedQuad[(quadIndex + 1) % 4].G(), orderedQuad[quadIndex].U(), 1);
			ARM.S(horizontalSameConstraints, orderedQuad[(quadIndex + 3) % 4].U(), orderedQuad[quadIndex].G(), 1);
		}
		
		/// <summary>
		/// Matches when entries two and three have I() 0 and entry four has 1, whatever the first
		/// entry is. It removes the first four entries, appends a merged IRM from the fourth's U to
		/// the second's start, then appends the first again. It adds three distance-1 pairs chosen
		/// by the fourth's direction, and returns true even when it only reports a consistency
		/// error.
		/// </summary>
		internal class JRM:VRM
		{
			private readonly KRM enclosingInstance;
			internal JRM(KRM enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual bool T(KSG orderedQuad)
			{
				if (orderedQuad.Count < 4)
					return false;
				DGG qIt = orderedQuad.UG;
				IRM orderIn1 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn2 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn3 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn4 = (IRM) qIt.W;
				if (orderIn4.I() != 1)
					return false;
				if (orderIn3.I() != 0)
					return false;
				if (orderIn2.I() != 0)
					return false;
				
				orderedQuad.IG();
				orderedQuad.IG();
				orderedQuad.IG();
				orderedQuad.IG();
				
				IRM newQuadRule = new IRM(orderIn4.U(), orderIn2.G(), 0, orderIn2.T(), 2);
				orderedQuad.Q(newQuadRule);
				orderedQuad.Q(orderIn1);
				
				ARM fourthEnd = orderIn4.U();
				ARM firstStart = orderIn1.G();
				ARM fourthStart = orderIn4.G();
				ARM secondStart = orderIn2.G();
				ARM thirdStart = orderIn3.G();
				
				if (orderIn4.T().G(IYM.bdd))
				{
					ARM.S(enclosingInstance.horizontalSameConstraints, fourthEnd, firstStart, 1);
					ARM.S(enclosingInstance.horizontalSameConstraints, thirdStart, fourthEnd, 1);
					ARM.S(enclosingInstance.verticalSameConstraints, fourthStart, secondStart, 1);
				}
				else if (orderIn4.T().G(IYM.bdb))
				{
					ARM.S(enclosingInstance.horizontalSameConstraints, firstStart, fourthEnd, 1);
					ARM.S(enclosingInstance.horizontalSameConstraints, fourthEnd, thirdStart, 1);
					ARM.S(enclosingInstance.verticalSameConstraints, secondStart, fourthStart, 1);
				}
				else if (orderIn4.T().G(IYM.bdc))
				{
					ARM.S(enclosingInstance.verticalSameConstraints, firstStart, fourthEnd, 1);
					ARM.S(enclosingInstance.verticalSameConstraints, fourthEnd, thirdStart, 1);
					ARM.S(enclosingInstance.horizontalSameConstraints, fourthStart, secondStart, 1);
				}
				else if (orderIn4.T().G(IYM.bda))
				{
					ARM.S(enclosingInstance.verticalSameConstraints, fourthEnd, firstStart, 1);
					ARM.S(enclosingInstance.verticalSameConstraints, thirdStart, fourthEnd, 1);
					ARM.S(enclosingInstance.horizontalSameConstraints, secondStart, fourthStart, 1);
				}
				else
				{
					CKT.T("Consistency Error in rect decomp.");
				}
				return true;
			}
		}
		
		/// <summary>
		/// Requires I() values 0,0,0,1 and M() values 1,1,2 on entries two to four. It makes the
		/// same merge as JRM but adds a single pair between the fourth's U and the first's start,
		/// with the side and order set by the fourth's direction.
		/// </summary>
		internal class QRM:VRM
		{
			private readonly KRM enclosingInstance;
			internal QRM(KRM enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual bool T(KSG orderedQuad)
			{
				if (orderedQuad.Count < 4)
					return false;
				DGG qIt = orderedQuad.UG;
				IRM orderIn1 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn2 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn3 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn4 = (IRM) qIt.W;
				if (orderIn4.I() != 1)
					return false;
				if (orderIn3.I() != 0)
					return false;
				if (orderIn2.I() != 0)
					return false;
				if (orderIn1.I() != 0)
					return false;
				if (orderIn4.M() != 2)
					return false;
				if (orderIn3.M() != 1)
					return false;
				if (orderIn2.M() != 1)
					return false;
				
				orderedQuad.IG();
				orderedQuad.IG();
				orderedQuad.IG();
				orderedQuad.IG();
				
				IRM newQuadRule = new IRM(orderIn4.U(), orderIn2.G(), 0, orderIn2.T(), 2);
				orderedQuad.Q(newQuadRule);
				orderedQuad.Q(orderIn1);
				
				ARM fourthEnd = orderIn4.U();
				ARM firstStart = orderIn1.G();
				
				if (orderIn4.T().G(IYM.bdd))
				{
					ARM.S(enclosingInstance.horizontalSameConstraints, fourthEnd, firstStart, 1);
				}
				else if (orderIn4.T().G(IYM.bdb))
				{
					ARM.S(enclosingInstance.horizontalSameConstraints, firstStart, fourthEnd, 1);
				}
				else if (orderIn4.T().G(IYM.bdc))
				{
					ARM.S(enclosingInstance.verticalSameConstraints, firstStart, fourthEnd, 1);
				}
				else if (orderIn4.T().G(IYM.bda))
				{
					ARM.S(enclosingInstance.verticalSameConstraints, fourthEnd, firstStart, 1);
				}
				else
				{
					CKT.T("Consistency Error in rect decomp.");
				}
				return true;
			}
		}
		
		/// <summary>
		/// Matches I() values 1,0,0,0 with M() values 2,1,1 on entries one to three. Only three
		/// entries are removed, so the fourth stays at the head. It appends an IRM from the
		/// fourth's start to the first's start, and the direction of the second entry picks the
		/// single pair.
		/// </summary>
		internal class ORM:VRM
		{
			private readonly KRM enclosingInstance;
			internal ORM(KRM enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual bool T(KSG orderedQuad)
			{
				if (orderedQuad.Count < 4)
					return false;
				DGG qIt = orderedQuad.UG;
				IRM orderIn1 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn2 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn3 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn4 = (IRM) qIt.W;
				if (orderIn4.I() != 0)
					return false;
				if (orderIn3.I() != 0)
					return false;
				if (orderIn2.I() != 0)
					return false;
				if (orderIn1.I() != 1)
					return false;
				if (orderIn1.M() != 2)
					return false;
				if (orderIn3.M() != 1)
					return false;
				if (orderIn2.M() != 1)
					return false;
				
				orderedQuad.IG();
				orderedQuad.IG();
				orderedQuad.IG();
				
				IRM newQuadRule = new IRM(orderIn4.G(), orderIn1.G(), 0, orderIn1.T(), 2);
				orderedQuad.Q(newQuadRule);
				
				ARM fourthEnd = orderIn4.U();
				ARM firstStart = orderIn1.G();
				
				if (orderIn2.T().G(IYM.bdd))
				{
					ARM.S(enclosingInstance.horizontalSameConstraints, fourthEnd, firstStart, 1);
				}
				else if (orderIn2.T().G(IYM.bdb))
				{
					ARM.S(enclosingInstance.horizontalSameConstraints, firstStart, fourthEnd, 1);
				}
				else if (orderIn2.T().G(IYM.bdc))
				{
					ARM.S(enclosingInstance.verticalSameConstraints, firstStart, fourthEnd, 1);
				}
				else if (orderIn2.T().G(IYM.bda))
				{
					ARM.S(enclosingInstance.verticalSameConstraints, fourthEnd, firstStart, 1);
				}
				else
				{
					CKT.T("Consistency Error in rect decomp.");
				}
				return true;
			}
		}
		
		/// <summary>
		/// Needs at least six entries and the pattern I() 1,0,0,1 with M() 2,1,1,2. It delegates to
		/// PRM when the first entry's S() holds, otherwise to DRM when the fourth's W() holds, and
		/// throws if neither holds. Both helpers are built once and share the enclosing KRM.
		/// </summary>
		internal class BRM:VRM
		{
			private PRM t1;
			private DRM t0;
			private readonly KRM enclosingInstance;
			public BRM(KRM enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
				t1 = new PRM(this.enclosingInstance);
				t0 = new DRM(this.enclosingInstance);
			}
			public virtual bool T(KSG orderedQuad)
			{
				if (orderedQuad.Count < 6)
					return false;
				DGG qIt = orderedQuad.UG;
				IRM orderIn1 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn2 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn3 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn4 = (IRM) qIt.W;
				if (orderIn4.I() != 1)
					return false;
				if (orderIn3.I() != 0)
					return false;
				if (orderIn2.I() != 0)
					return false;
				if (orderIn1.I() != 1)
					return false;
				if (orderIn4.M() != 2)
					return false;
				if (orderIn3.M() != 1)
					return false;
				if (orderIn2.M() != 1)
					return false;
				if (orderIn1.M() != 2)
					return false;
				
				if (orderIn1.S())
				{
					return t1.T(orderedQuad);
				}
				else if (orderIn4.W())
				{
					return t0.T(orderedQuad);
				}
				
				throw new Exception("Cannot dispatch 1001 rule in KanCompactor !");
			}
		}
		
		/// <summary>
		/// Applies the same pattern test as BRM without the six-entry minimum. It rewrites like
		/// ORM: three entries are removed, the fourth stays at the head, and the second entry's
		/// direction picks the pair.
		/// </summary>
		internal class PRM:VRM
		{
			private readonly KRM enclosingInstance;
			internal PRM(KRM enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual bool T(KSG orderedQuad)
			{
				if (orderedQuad.Count < 4)
					return false;
				DGG qIt = orderedQuad.UG;
				IRM orderIn1 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn2 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn3 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn4 = (IRM) qIt.W;
				if (orderIn4.I() != 1)
					return false;
				if (orderIn3.I() != 0)
					return false;
				if (orderIn2.I() != 0)
					return false;
				if (orderIn1.I() != 1)
					return false;
				if (orderIn4.M() != 2)
					return false;
				if (orderIn3.M() != 1)
					return false;
				if (orderIn2.M() != 1)
					return false;
				if (orderIn1.M() != 2)
					return false;
				
				orderedQuad.IG();
				orderedQuad.IG();
				orderedQuad.IG();
				
				IRM newQuadRule = new IRM(orderIn4.G(), orderIn1.G(), 0, orderIn1.T(), 2);
				orderedQuad.Q(newQuadRule);
				
				ARM fourthEnd = orderIn4.U();
				ARM firstStart = orderIn1.G();
				
				if (orderIn2.T().G(IYM.bdd))
				{
					ARM.S(enclosingInstance.horizontalSameConstraints, fourthEnd, firstStart, 1);
				}
				else if (orderIn2.T().G(IYM.bdb))
				{
					ARM.S(enclosingInstance.horizontalSameConstraints, firstStart, fourthEnd, 1);
				}
				else if (orderIn2.T().G(IYM.bdc))
				{
					ARM.S(enclosingInstance.verticalSameConstraints, firstStart, fourthEnd, 1);
				}
				else if (orderIn2.T().G(IYM.bda))
				{
					ARM.S(enclosingInstance.verticalSameConstraints, fourthEnd, firstStart, 1);
				}
				else
				{
					CKT.T("Consistency Error in rect decomp.");
				}
				return true;
			}
		}
		
		/// <summary>
		/// Removes all four entries and appends a JRM-style merge followed by the first entry. For
		/// each direction of the second entry, the pair order is the reverse of PRM's; for example,
		/// bdd puts firstStart before fourthEnd.
		/// </summary>
		internal class DRM:VRM
		{
			private readonly KRM enclosingInstance;
			internal DRM(KRM enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual bool T(KSG orderedQuad)
			{
				if (orderedQuad.Count < 4)
					return false;
				DGG qIt = orderedQuad.UG;
				IRM orderIn1 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn2 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn3 = (IRM) qIt.W;
				qIt = qIt.I();
				IRM orderIn4 = (IRM) qIt.W;
				if (orderIn4.I() != 1)
					return false;
				if (orderIn3.I() != 0)
					return false;
				if (orderIn2.I() != 0)
					return false;
				if (orderIn1.I() != 1)
					return false;
				if (orderIn4.M() != 2)
					return false;
				if (orderIn3.M() != 1)
					return false;
				if (orderIn2.M() != 1)
					return false;
				if (orderIn1.M() != 2)
					return false;
				
				orderedQuad.IG();
				orderedQuad.IG();
				orderedQuad.IG();
				orderedQuad.IG();
				
				IRM newQuadRule = new IRM(orderIn4.U(), orderIn2.G(), 0, orderIn2.T(), 2);
				orderedQuad.Q(newQuadRule);
				orderedQuad.Q(orderIn1);
				
				ARM fourthEnd = orderIn4.U();
				ARM firstStart = orderIn1.G();
				
				if (orderIn2.T().G(IYM.bdd))
				{
					ARM.S(enclosingInstance.horizontalSameConstraints, firstStart, fourthEnd, 1);
				}
				else if (orderIn2.T().G(IYM.bdb))
				{
					ARM.S(enclosingInstance.horizontalSameConstraints, fourthEnd, firstStart, 1);
				}
				else if (orderIn2.T().G(IYM.bdc))
				{
					ARM.S(enclosingInstance.verticalSameConstraints, fourthEnd, firstStart, 1);
				}
				else if (orderIn2.T().G(IYM.bda))
				{
					ARM.S(enclosingInstance.verticalSameConstraints, firstStart, fourthEnd, 1);
				}
				else
				{
					CKT.T("Consistency Error in rect decomp.");
				}
				return true;
			}
		}
		internal interface VRM
		{
			// Returns true if it matched rule and performed operations
			// on the input... false means this rule cannot be performed given input
			bool T(KSG orderIn);
		}
	}
}
