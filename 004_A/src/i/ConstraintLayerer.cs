namespace i
{
	// Positions the constraint variables by sweeping over their intervals.
	internal sealed partial class ConstraintLayerer : LMN
	{
		private int m_traversalStyle = 1;

		public int TraversalStyle
		{
			get { return m_traversalStyle; }
			set { m_traversalStyle = value; }
		}

		// cg contains only block edges
		// cg1 contains the constraint edges
		public void OptimizeLayering(LOh hl, ConstraintGraph cg, ConstraintGraph cg1)
		{
			LDr cloT = new LDr(cg, cg1);
			cloT.a(hl);

			// Initialization
			int val = int.MaxValue;
			int i = 0;
			int j = 1;
			int dval = 0;
			bool changed = true;

			while (changed)
			{
				Nr.T(this, "New Iteration: " + j);
				changed = false;
				switch (j)
				{
					case 1:
						i = 0;
						TraverseForward(hl, cg1, LMx.r);
						dval = LDr.E(hl, cg, cg1);
						if (dval < val)
						{
							changed = true;
						}
						val = dval;
						break;
					case 0:
						i = 1;
						TraverseForward(hl, cg, LMx.Y);
						dval = LDr.E(hl, cg, cg1);
						if (dval < val)
						{
							changed = true;
						}
						val = dval;
						break;
				}
				j = i;
				Nr.T(this, "Total Edge Length: " + dval);
			}
		}

		// Sweeps over the start and end events of the variables and adds a
		// minimum distance between each newly started variable and its
		// neighbours, then runs the chosen placement.
		public void TraverseForward(LOh hl, ConstraintGraph cg, LMx dpKey)
		{
			// Update first removes separation edges from earlier sweeps, so constraints reflect
			// the current positions only.
			cg.Update();
			LF startNodes = CreateEvents(cg.GetVariableCursor());
			LY it = startNodes.p();
			ActiveSet active = new ActiveSet(cg);

			while (it.D)
			{
				SweepEvent ev = (SweepEvent)it.X;
				switch (ev.Kind)
				{
					case 0:
						ConstraintVariable current = ev.Variable;
						ConstraintVariable[] neighbours = active.w(current);
						ConstraintVariable previous = neighbours[0];
						ConstraintVariable next = neighbours[1];
						// Variables at the same position, or chained end to start, get no
						// separation.
						if (previous != null && previous.Position != current.Position && !AreLinked(hl, previous, current))
						{
							cg.RequireMinDist(previous, current, 1);
						}
						if (next != null && current.Position != next.Position && !AreLinked(hl, current, next))
						{
							cg.RequireMinDist(current, next, 1);
						}
						break;
					case 1:
						// End events sort after start events at the same position. A variable
						// ending there is therefore still active when one starts, which is why
						// AreLinked is needed.
						active.Remove(ev.Variable);
						break;
				}
				it.Ph();
			}

			// Any other style value adds the constraints but runs no placement.
			switch (m_traversalStyle)
			{
				case 0:
					LMw placer = new LMw();
					placer.U(cg);
					return;
				case 1:
					LMM shifter = new LMM();
					shifter.U(cg);
					return;
				case 2:
					LMD solver = new LMD();
					solver.a(true);
					solver.a(cg);
					return;
				default:
					return;
			}
		}

		// Creates a start and an end event for each variable and sorts them.
		protected LF CreateEvents(LY edgeList)
		{
			LF events = new LF();
			while (edgeList.D)
			{
				ConstraintVariable cv = (ConstraintVariable)edgeList.X;
				SweepEvent start_node = new SweepEvent(cv.Start.Position, 0, cv);
				SweepEvent end_node = new SweepEvent(cv.End.Position, 1, cv);
				events.Add(start_node);
				events.Add(end_node);
				edgeList.Ph();
			}

			events.fV(new SweepEventComparer(this));
			return events;
		}

		// Tells if u and v are directly linked where one ends at the start of the other
		protected static bool AreLinked(LOh hl, ConstraintVariable u, ConstraintVariable v)
		{
			if (u.End == v.Start)
			{
				Lz constraint_u = u.j().d(v.FirstNode);
				return constraint_u != null;
			}
			if (v.End == u.Start)
			{
				Lz constraint_v = v.j().d(u.FirstNode);
				return constraint_v != null;
			}
			return false;
		}

		internal sealed class SweepEvent
		{
			private double m_position;
			// 0 = start, 1 = end
			private int m_kind;
			private ConstraintVariable m_variable;

			public SweepEvent(double position, int kind, ConstraintVariable variable)
			{
				m_variable = variable;
				m_position = position;
				m_kind = kind;
			}

			public double Position
			{
				get { return m_position; }
			}

			public int Kind
			{
				get { return m_kind; }
			}

			public ConstraintVariable Variable
			{
				get { return m_variable; }
			}

			public override string ToString()
			{
				if (m_kind == 0)
					return LMF.YLb.R(new object[] { "S: ", m_position, " ", m_variable }, 'λ', 915);
				if (m_kind == 1)
					return LMF.YLb.R(new object[] { "E: ", m_position, " ", m_variable }, 'ƥ', 397);
				return null;
			}
		}

		// Orders by position; at equal positions start events come first,
		// then by the position of the variable.
		public sealed class SweepEventComparer : System.Collections.IComparer
		{
			private readonly ConstraintLayerer m_owner;

			public int Compare(object b, object c)
			{
				SweepEvent d = (SweepEvent)b;
				SweepEvent e = (SweepEvent)c;
				if (d.Position < e.Position)
				{
					return -1;
				}
				if (d.Position > e.Position)
				{
					return 1;
				}
				if (d.Kind == 1 && e.Kind == 0)
				{
					return 1;
				}
				if (d.Kind == 0 && e.Kind == 1)
				{
					return -1;
				}
				if (d.Variable.Position < e.Variable.Position)
				{
					return -1;
				}
				if (d.Variable.Position > e.Variable.Position)
				{
					return 1;
				}
				return 0;
			}

			internal SweepEventComparer(ConstraintLayerer owner)
			{
				m_owner = owner;
			}
		}

		// The variables whose intervals are currently open during the sweep.
		internal sealed partial class ActiveSet
		{
			internal ConstraintGraph Owner;

			internal ActiveSet(ConstraintGraph graph)
			{
				S = new LF();
				Owner = graph;
			}

			public void Remove(ConstraintVariable variable)
			{
				S.Remove(variable);
			}
		}
	}
}
