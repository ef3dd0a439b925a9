/*
 * Moves labels from the label map d onto the edges that layout works on. Sf scans every graph
 * edge, adds each non-empty label list to bxx, and stores in bxs the first OG entry it finds. E
 * instead walks the given edges, takes each edge's parts from the DuL context, drops hidden parts,
 * and splits the labels over the remaining parts by placement.
 */
namespace S
{
	internal sealed class DuP : bs
	{
		public DuP(eL labels)
		{
			d = labels;
		}
		public void Q(DuC layoutGraph, Db stage)
		{
		}
		public override void Sf(DuC layoutGraph, Db stage, int level)
		{
			R = layoutGraph;
			bxv = level;
			bxq = (KX) layoutGraph.k();
			bxr = bxq.pN();
			bxs = null;
			((zaldaNia.jalsaTro.Algorithms.Graph) bxq).B(bM.S, (Db) bxr);
			eD cursor = bxq.pj();
			while (cursor.L)
			{
				Dz edge = cursor.h;
				KD labels = (KD) d.u(edge);
				if (labels != null)
				{
					if (labels.get_Count() > 0)
					{
						bxx.p(labels);
						// Only the first labelled edge whose OG array is non-empty sets bxs; later
						// edges leave it unchanged.
						if (bxs == null)
						{
							qC[] entries = bxq.OG(edge);
							if (entries != null)
							{
								if (entries.Length > 0)
								{
									qC entry = entries[0];
									bxs = entry.f;
								}
							}
						}
					}
				}
				((Df) cursor).h();
			}
			layoutGraph.b(this);
			bxw = new ww();
		}
		public void E(DuL context, DuC layoutGraph, Db stage, eM edges)
		{
			R = layoutGraph;
			bxq = (KX) layoutGraph.k();
			bxr = bxq.pN();
			bxs = null;
			((zaldaNia.jalsaTro.Algorithms.Graph) bxq).B(bM.S, (Db) bxr);
			eD cursor = edges.c();
			while (cursor.L)
			{
				Dz edge = cursor.h;
				KD labels = (KD) d.u(edge);
				if (labels != null)
				{
					if (!labels.get_Empty())
					{
						eM parts = context.P(edge);
						if (parts != null)
						{
							// Hidden parts are removed before labels are split, so no label is
							// placed on a part that context.mD rejects.
							if (context.yw(edge))
							{
								RemoveHidden(parts, context);
							}
							DistributeLabels(edge, parts.P());
						}
						if (bxs == null)
						{
							qC[] entries = bxq.OG(edge);
							if (entries != null)
							{
								if (entries.Length > 0)
								{
									bxs = entries[0].f;
								}
							}
						}
					}
				}
				((Df) cursor).h();
			}
			layoutGraph.b(this);
		}
		private void RemoveHidden(eM parts, DuL context)
		{
			eD cursor = parts.c();
			while (cursor.L)
			{
				Dz edge = cursor.h;
				if (context.mD(edge))
				{
					parts.RemoveAt(cursor);
				}
				((Df) cursor).h();
			}
		}
		private void DistributeLabels(Dz edge, Dz[] parts)
		{
			KD labels = (KD) d.u(edge);
			if (labels == null)
			{
				return;
			}
			if (labels.get_Empty())
			{
				return;
			}
			// With no parts nothing is reassigned; with a single part it gets the whole original
			// list.
			if (parts.Length == 0)
			{
				return;
			}
			if (parts.Length == 1)
			{
				d.h(parts[0], labels);
				return;
			}
			KD sourceLabels = new KD();
			KD centerLabels = new KD();
			KD targetLabels = new KD();
			ez cursor = labels.O();
			while (cursor.L)
			{
				jC label = (jC) cursor.e();
				// Placement 1 goes to the source side, 2 to the target side, and any other value
				// to the center.
				sbyte placement = (sbyte) label.p.I;
				if (placement == 1)
				{
					sourceLabels.Add(label);
				}
				else if (placement == 2)
				{
					targetLabels.Add(label);
				}
				else
				{
					centerLabels.Add(label);
				}
			}
			// With two parts, the first gets the source labels and the second gets the center
			// labels followed by the target labels.
			if (parts.Length == 2)
			{
				d.h(parts[0], sourceLabels);
				centerLabels.p(targetLabels);
				d.h(parts[1], centerLabels);
				return;
			}
			Dz first = parts[0];
			Dz last = parts[parts.Length - 1];
			// For n parts the middle index is (n+1)/2-1: n=3 gives 1, n=4 gives 1, n=5 gives 2.
			// Only the first, middle and last parts get labels here.
			int middleIndex = (parts.Length + 1) / 2 - 1;
			Dz middle = parts[middleIndex];
			d.h(first, sourceLabels);
			d.h(last, targetLabels);
			d.h(middle, centerLabels);
		}
	}
}
