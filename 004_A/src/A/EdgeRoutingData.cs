/*
 * Holds routing state for one ABE edge. Most values come in a source and a target copy, and an
 * atSource flag picks between them: true means the source side, false the target side. It also
 * holds a KSE node, a processed flag, an Index and an optional path of CY points. That path is
 * created by AddPathPoint or SetPath and read back only through PathCursor.
 */
namespace A
{

	internal class EdgeRoutingData
	{
		/// <summary>
		/// Pairs a JKC entry with an EHE candidate. Both fields are public, and here only the
		/// constructor sets them.
		/// </summary>
		internal class CandidateEntry
		{
			public JKC Entry;

			public EHE Candidate;

			public CandidateEntry(JKC entry, EHE candidate)
			{
				this.Entry = entry;
				this.Candidate = candidate;
			}
		}

		private bool constrainedAtSource;

		private bool constrainedAtTarget;

		private DES sourceCandidates;

		private DES targetCandidates;

		private bool flaggedAtSource;

		private bool flaggedAtTarget;

		private MBE sourceList;

		private MBE targetList;

		private KSE node;

		private MBE path;

		private bool processed;

		private ABE edge;

		private bool markedAtSource;

		private bool markedAtTarget;

		/// <summary>
		/// A plain field with no accessor; nothing in this class reads or writes it.
		/// </summary>
		internal int Index;

		public EdgeRoutingData(ABE edge)
		{
			this.edge = edge;
		}

		public virtual ABE Edge
		{
			get
			{
				return edge;
			}
		}

		public virtual bool IsMarked(bool atSource)
		{
			if (atSource)
			{
				return markedAtSource;
			}
			return markedAtTarget;
		}

		/// <summary>
		/// Takes the value before the side flag, unlike SetCandidates, SetConstrained, SetFlagged
		/// and SetList, which take atSource first. Both parameters are bool, so swapped arguments
		/// still compile.
		/// </summary>
		public virtual void SetMarked(bool value, bool atSource)
		{
			if (atSource)
			{
				markedAtSource = value;
				return;
			}
			markedAtTarget = value;
		}

		public virtual bool IsConstrained(bool atSource)
		{
			if (!atSource)
			{
				return constrainedAtTarget;
			}
			return constrainedAtSource;
		}

		public virtual DES GetCandidates(bool atSource)
		{
			if (!atSource)
			{
				return targetCandidates;
			}
			return sourceCandidates;
		}

		public virtual bool IsFlagged(bool atSource)
		{
			if (!atSource)
			{
				return flaggedAtTarget;
			}
			return flaggedAtSource;
		}

		public virtual MBE GetList(bool atSource)
		{
			if (!atSource)
			{
				return targetList;
			}
			return sourceList;
		}

		public virtual KSE Node
		{
			get
			{
				return node;
			}
			set
			{
				node = value;
			}
		}

		/// <summary>
		/// Returns null while no path has been set or added; otherwise returns the result of
		/// calling JE on the path.
		/// </summary>
		public virtual JU PathCursor
		{
			get
			{
				if (path != null)
				{
					return path.JE();
				}
				return null;
			}
		}

		public virtual bool Processed
		{
			get
			{
				return processed;
			}
			set
			{
				processed = value;
			}
		}

		public virtual void SetCandidates(bool atSource, DES candidates)
		{
			if (atSource)
			{
				sourceCandidates = candidates;
				return;
			}
			targetCandidates = candidates;
		}

		public virtual void SetConstrained(bool atSource, bool value)
		{
			if (atSource)
			{
				constrainedAtSource = value;
				return;
			}
			constrainedAtTarget = value;
		}

		public virtual void SetFlagged(bool atSource, bool value)
		{
			if (atSource)
			{
				flaggedAtSource = value;
				return;
			}
			flaggedAtTarget = value;
		}

		public virtual void SetList(bool atSource, MBE list)
		{
			if (atSource)
			{
				sourceList = list;
				return;
			}
			targetList = list;
		}

		/// <summary>
		/// Creates the path on first use, so points can be added without calling SetPath first.
		/// </summary>
		public virtual void AddPathPoint(CY point)
		{
			if (path == null)
			{
				path = new MBE();
			}
			path.M(point);
		}

		/// <summary>
		/// Does nothing while no path exists. Otherwise it sets K on the cell from LE when atStart
		/// is true, and on the cell from TE when it is false.
		/// </summary>
		public virtual void SetPathEnd(bool atStart, CY point)
		{
			if (path != null)
			{
				QEE cell = (atStart ? path.LE : path.TE);
				cell.K = point;
			}
		}

		/// <summary>
		/// Write-only: it swaps in the given MBE by reference, and the path can be read back only
		/// through PathCursor.
		/// </summary>
		public virtual MBE Path
		{
			set
			{
				path = value;
			}
		}

		/// <summary>
		/// Clears and reuses an existing path, so earlier points are dropped, then walks points
		/// with BE, O, SE and G. Every element must be a CY, or the cast throws
		/// InvalidCastException and leaves the path partly filled.
		/// </summary>
		public virtual void SetPath(DU points)
		{
			if (path != null)
			{
				path.Clear();
			}
			else
			{
				path = new MBE();
			}
			points.BE();
			while (points.O)
			{
				path.M((CY)points.SE);
				points.G();
			}
		}
	}

}
