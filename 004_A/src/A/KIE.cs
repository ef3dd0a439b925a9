using System;

namespace A
{
	/// <summary>
	/// Element of a sequence. It is ordered by its associated object or by a comparator.
	/// </summary>
	public class KIE : System.IComparable, TLE.GPE
	{
		private KIE.LineSegment[] ls;
		private object obj;
		private System.Collections.IComparer comparator;
		private double minWidth;
		private double leadingSpace;
		private double trailingSpace;
		private double width;
		private double location;
		private double progress;
		/// <summary>
		/// Stays -1 until SetPosInList is called, and RE reports -1 as "no position in the list".
		/// </summary>
		private int checkVariable = -1;
		private bool active = true;

		/// <summary>
		/// Creates a new KIE with the given object.
		/// The <see cref="G">comparator</see> will be null.
		/// </summary>
		/// <param name="o">
		/// The object associated with this element.
		/// </param>
		public KIE(System.IComparable o)
		{
			// Rejecting null here means U always holds a comparable object while no comparator is
			// set, which CompareTo relies on.
			if (o == null)
			{
				throw new System.ArgumentNullException();

			}
			this.obj = o;
			this.comparator = null;
		}

		/// <summary>
		/// Creates a new KIE with the given object and comparator.
		/// </summary>
		/// <param name="o">
		/// The object associated with this element. It must be comparable
		/// if no comparator is given.
		/// </param>
		/// <param name="comp">An implementation of the <see cref="System.Collections.IComparer">IComparer</see> interface.</param>
		public KIE(object o, System.Collections.IComparer comp)
		{
			// Null is rejected outright, and an object that is not comparable is accepted only
			// together with a comparator.
			if (o == null)
			{
				throw new System.ArgumentNullException();

			}
			else if (!(o is System.IComparable) && comp == null)
			{
				throw new System.ArgumentNullException();

			}
			this.obj = o;
			this.comparator = comp;
		}

		/// <summary>
		/// Returns the array with line segments.
		/// </summary>
		/// <returns>An array of line segments.</returns>
		internal virtual KIE.LineSegment[] GetLineSegment()
		{
			return ls;
		}

		/// <summary>
		/// Sets the array with line segments.
		/// </summary>
		/// <param name="ls">The array with line segments.</param>
		internal virtual void SetLineSegment(KIE.LineSegment[] ls)
		{
			this.ls = ls;
		}

		/// <summary>
		/// Sets/returns the active flag.
		/// </summary>
		public virtual bool H
		{
			get { return active; }
			set { active = value; }
		}

		/// <summary>
		/// Sets/returns the object associated with this element.
		/// It must be comparable if no comparator is set.
		/// </summary>
		public virtual object U
		{
			get { return obj; }
			set
			{
				// With no comparator, CompareTo casts U to IComparable, so a non-comparable value
				// would fail later at comparison time.
				if (comparator == null && !(value is System.IComparable))
				{
					throw new System.ArgumentException("Object must be Comparable if no comparator is set!");

				}
				else
					this.obj = value;
			}
		}

		/// <summary>
		/// Sets/returns the progress, a value between 0 and 1.
		/// </summary>
		public virtual double O
		{
			get { return progress; }
			set
			{
				// Both bounds are inclusive, so 0.0 and 1.0 are accepted.
				if (value < 0.0 || value > 1.0)
				{
					throw new System.ArgumentException();

				}
				else
					this.progress = value;
			}
		}

		/// <summary>
		/// Sets/returns the comparator. If set, it is used instead of the natural
		/// order of the associated objects.
		/// </summary>
		public virtual System.Collections.IComparer G
		{
			get { return comparator; }
			set
			{
				// A null comparator cannot be set through this property, so once set, the natural
				// order is never used again.
				if (value == null)
				{
					throw new System.ArgumentNullException();

				}
				else
					this.comparator = value;
			}
		}

		/// <summary>
		/// Sets/returns the minimum width. Must not be negative.
		/// </summary>
		public virtual double W
		{
			get { return minWidth; }
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException();

				}
				else
					this.minWidth = value;
			}
		}

		/// <summary>
		/// Sets/returns the space before this element. Must not be negative.
		/// </summary>
		public virtual double BE
		{
			get { return leadingSpace; }
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException();
				}
				this.leadingSpace = value;
			}
		}

		/// <summary>
		/// Sets/returns the space after this element. Must not be negative.
		/// </summary>
		public virtual double EE
		{
			get { return trailingSpace; }
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException();
				}
				this.trailingSpace = value;
			}
		}

		/// <summary>
		/// Sets the computed location of this element.
		/// </summary>
		/// <param name="location">The location.</param>
		internal virtual void SetLocation(double location)
		{
			this.location = location;
		}

		/// <summary>
		/// Returns the computed location of this element.
		/// </summary>
		public virtual double CE
		{
			get { return location; }
		}

		/// <summary>
		/// Sets the computed width of this element.
		/// </summary>
		/// <param name="width">The width.</param>
		internal virtual void SetWidth(double width)
		{
			this.width = width;
		}

		/// <summary>
		/// Returns the computed width of this element.
		/// </summary>
		public virtual double PE
		{
			get { return width; }
		}

		/// <summary>
		/// Sets the position of this element within its list.
		/// </summary>
		/// <param name="pos">The position of this element.</param>
		internal virtual void SetPosInList(int pos)
		{
			this.checkVariable = pos;
		}

		/// <summary>
		/// Returns the line segment stored for the given node. If there is none,
		/// a segment that starts and ends at the position of this element is returned.
		/// </summary>
		/// <param name="node">
		/// The node.
		/// </param>
		internal virtual KIE.LineSegment GetLineSegment(ACE node)
		{
			if (node != null)
			{
				if (this.ls != null)
				{
					// Segments are indexed by the node's M value; an index past the array end, or
					// an empty slot, falls through to the default.
					if (node.M < this.ls.Length)
					{
						if (this.ls[node.M] != null)
						{
							return this.ls[node.M];
						}
					}
				}
			}
			// The fallback segment has zero length at this element's list position, so it is (-1,
			// -1) if no position was set.
			int kieIndex = RE;
			return new KIE.LineSegment(kieIndex, kieIndex);
		}

		/// <summary>
		/// Returns the position of this element within its list, or -1 if it has none.
		/// </summary>
		public virtual int RE
		{
			get { return this.checkVariable; }
		}

		/// <summary>
		/// The comparator method.
		/// </summary>
		/// <param name="o">The object to be compared to this KIE</param>
		public virtual int CompareTo(object o)
		{
			// Throws if o is not a KIE; the comparator of this element, not that of o, decides the
			// order.
			KIE kie = (KIE)o;
			System.Collections.IComparer comp = G;
			if (comp == null)
			{
				return ((System.IComparable)U).CompareTo(kie.U);
			}
			else
			{
				return comp.Compare(U, kie.U);
			}
		}

		/// <summary>
		/// A pair of a start and an end position.
		/// </summary>
		internal class LineSegment
		{
			private readonly int start;
			private readonly int end;

			internal LineSegment(int start, int end)
			{
				this.start = start;
				this.end = end;
			}

			public virtual int GetEnd()
			{
				return end;
			}

			public virtual int GetStart()
			{
				return start;
			}
		}
	}
}
