/*
 * Entry of a circular doubly linked list of Knf faces, used by Knw, with D as next and clq as
 * previous.
 */
namespace W
{
	internal sealed class KnY
	{
		internal Knf F;
		internal KnY D;
		internal KnY clq;
		internal KnY(Knf face, KnY next, KnY previous)
		{
			F = face;
			D = next;
			clq = previous;
		}
		internal Knf y()
		{
			return F;
		}
		internal void RV(KnY next)
		{
			D = next;
		}
		internal void J(KnY previous)
		{
			clq = previous;
		}
		internal KnY S()
		{
			return D;
		}
		internal KnY J()
		{
			return clq;
		}
		/// <summary>
		/// Unlinks by joining its neighbours to each other; its own D and clq still point at them.
		/// </summary>
		internal void N()
		{
			D.J(clq);
			clq.RV(D);
		}
		internal void M(KnY entry)
		{
			entry.RV(D);
			entry.J(this);
			D.J(entry);
			RV(entry);
		}
		/// <summary>
		/// Splices a non-empty list's entries, first to last, between this entry and its next.
		/// </summary>
		internal void RV(Knw list)
		{
			if (!list.K())
			{
				D.J(list.B());
				(list.B()).RV(D);
				RV(list.M());
				(list.M()).J(this);
			}
		}
		internal KnY RV(Knf face)
		{
			KnY entry = new KnY(face, D, this);
			D.J(entry);
			RV(entry);
			return entry;
		}
	}
}
