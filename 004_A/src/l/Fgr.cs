/*
 * Merges the rectangular pieces built for mapped edges. YC stores the mapper and two partitions
 * and runs l at once. l builds a list of Ftz segments for each mapper group and keeps applying J
 * to it.
 */
namespace l
{
	internal sealed class Fgr : FgK
	{
		private FWF mapper;
		private Ftb firstPartition;
		private Ftb secondPartition;

		public void YC(FWF edgeMapper, Ftb first, Ftb second)
		{
			mapper = edgeMapper;
			firstPartition = first;
			secondPartition = second;
			this.l();
		}

		public void l()
		{
			FWl groups = mapper.R();

			while (groups.l)
			{
				Merge(CollectSegments(groups.hd()));
				groups.D();
			}
		}
		
		private void Merge(Ft segments)
		{
			int count = segments.l;
			int steps = 0;

			while (steps < count)
			{
				// A failed attempt adds segments.Q() at the end and counts a step; a merge resets
				// the count to the new length, so the loop stops after that many failures in a
				// row.
				if (!J(segments))
				{
					segments.Add(segments.Q());
					steps++;
				}
				else
				{
					steps = 0;
					count = segments.l;
				}
			}
		}
		
		private Ft CollectSegments(FWd group)
		{
			Ft segments = new Ft();
			uF edges = group.l();

			while (edges.l)
			{
				Fz edge = edges.W;

				if (mapper.oj(edge) == 2)
				{
					edges.D();
					continue;
				}

				Ftb targetPartition;
				Ftb sourcePartition;

				// E and cgt edges read the edge's cell from firstPartition and the u node's cell
				// from secondPartition; other directions swap them. Edges with oj 2 were skipped
				// above.
				if (mapper.K(edge) == FWx.E || mapper.K(edge) == FWx.cgt)
				{
					targetPartition = secondPartition;
					sourcePartition = firstPartition;
				}
				else
				{
					targetPartition = firstPartition;
					sourcePartition = secondPartition;
				}

				Ftd sourceCell = sourcePartition.Gx(edge);

				uA node = edge.u;

				Fts sourceBox = new Fts(sourceCell);

				Ftd targetCell = targetPartition.Gx(node);

				Fts targetBox = new Fts(targetCell);
				Ftz segment;

				switch (mapper.oj(edge))
				{
					case 1:
						segment = new Ftz(targetBox, sourceBox, 0, mapper.K(edge), 2);
						segments.Add(segment);
						break;

					case 3:
						segment = new Ftz(targetBox, sourceBox, 1, mapper.K(edge), 2);
						segments.Add(segment);
						break;

					// Case 4 adds a source-to-target segment with the direction from h before the
					// usual target-to-source one.
					case 4:
						FWx direction = mapper.K(edge).h();
						segment = new Ftz(sourceBox, targetBox, 1, direction, 2);
						segments.Add(segment);
						segment = new Ftz(targetBox, sourceBox, 1, mapper.K(edge), 2);
						segments.Add(segment);
						break;

					case 2:
					default:
						FeM.X<System.IO.TextWriter,string>(FWW.x(558,637), "Impossible Angle !", '¿', 225);
						break;
				}

				edges.D();
			}

			return segments;
		}

		public bool J(Ft segments)
		{
			if (segments.l >= 4)
			{
				FJ node = segments.w;
				Ftz first = (Ftz) node.M;
				node = node.i();
				Ftz second = (Ftz) node.M;
				node = node.i();
				Ftz third = (Ftz) node.M;
				node = node.i();
				Ftz fourth = (Ftz) node.M;

				// A match needs e() 0 on the second and third segments and 1 on the fourth. J is
				// then called four times, and a segment from the fourth's g to the second's b is
				// added, followed by the first.
				if ((third.e() == 0) && (second.e() == 0) && (fourth.e() == 1))
				{
					segments.J();
					segments.J();
					segments.J();
					segments.J();

					Ftz joined = new Ftz(fourth.g(), second.b(), 0, second.d(), 2);
					segments.Add(joined);
					segments.Add(first);

					Fts start = fourth.g();
					Fts end = first.b();

					// The fourth's direction picks the partition and argument order for Fts.f;
					// other directions go to ut.f but still count as a merge.
					if (fourth.d().oL(FWx.cgu))
					{
						Fts.f(firstPartition, start, end, 1);
					}
					else if (fourth.d().oL(FWx.cgt))
					{
						Fts.f(secondPartition, end, start, 1);
					}
					else if (fourth.d().oL(FWx.E))
					{
						Fts.f(secondPartition, start, end, 1);
					}
					else if (fourth.d().oL(FWx.s))
					{
						Fts.f(firstPartition, end, start, 1);
					}
					else
					{
						ut.f("Consistency Error in rect decomp.");
					}

					return true;
				}

			}

			return false;
		}
	}
}
