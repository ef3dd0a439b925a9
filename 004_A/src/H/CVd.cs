using System;
using System.IO;

namespace H
{
	
	/// <summary> A routing region that keeps the segments routed through it,
	/// sorted by their coordinate, and estimated coordinate infos.
	/// </summary>
	internal sealed class CVd:VR
	{
		/// <summary>Is this region a primary routing orientation region?</summary>
		private bool primaryRegion;
		/// <summary>Whether the list of crossing segments was created by this region.</summary>
		private bool ownsCrossingSegments;
		/// <summary>Cached number of distinct segment coordinates, -1 if unknown.</summary>
		private int trackCount;
		
		/// <summary>Constructs a path region with the specified coordinates.</summary>
		/// <param name="left">the left x coordinate
		/// </param>
		/// <param name="right">the right x coordinate
		/// </param>
		/// <param name="bottom">the bottom y coordinate
		/// </param>
		/// <param name="top">the top y coordinate
		/// </param>
		/// <param name="primary">the orientation
		/// </param>
		public CVd(double left, double right, double bottom, double top, bool primary):base(left, right, bottom, top, primary)
		{
			// -1 marks the count as unknown, so Pb(YM, YM) counts the segments instead of
			// returning a cached value.
			trackCount = - 1;
			N = new Cf[2];
		}
		
		/// <summary>Adds the interval of the given edge at the given coordinate to this region's segments,
		/// clipped to the region. Nothing is added if the edge already has a segment at that coordinate.
		/// </summary>
		public void O(YC edge, double coord, double bottom, double top)
		{
			bool r;
			CW nextLink;
			KNJ o;
			double tmpBottom;
			
			// Coordinates outside [z(), q()] lie outside the region and are ignored.
			if (coord < z() || coord > q())
				return ;
			
			// The result is held in tmpBottom because top is overwritten next, and both new values
			// are derived from the original bottom and top.
			tmpBottom = zG.B(bottom, top, 998, 949);
			top = CCU.KbW.J(bottom, top, 850, 812);
			bottom = tmpBottom;
			// The interval is clamped to the region's extent [u(), w()].
			if (bottom < u())
				bottom = u();
			if (top > w())
				top = w();
			
			// The first segment creates the list, so an empty list never needs a search.
			if (G == null)
			{
				G = new Cf();
				o = new KNJ(this, edge, coord, bottom, top);
				G.Add(o);
				return ;
			}
			
			r = false;
			nextLink = G.M;
			// This is a sorted insert. The new segment goes before the first segment with a larger
			// coordinate. At an equal coordinate, segments of other edges are passed over, and a
			// segment of the same edge ends the search without adding anything.
			while (nextLink != null && ! r)
			{
				KNJ lastConsumedLineSegment = (KNJ) nextLink.V;
				double current = lastConsumedLineSegment.V;
				if (current < coord)
				{
					nextLink = G.q(nextLink);
				}
				else if (current != coord)
				{
					o = new KNJ(this, edge, coord, bottom, top);
					nextLink = G.U(o, nextLink);
					r = true;
				}
				else if (lastConsumedLineSegment.A == edge)
				{
					r = true;
				}
				else
				{
					nextLink = G.q(nextLink);
				}
			}
			
			// The coordinate is not smaller than any stored one, so the segment is appended at the
			// end, which keeps the list sorted.
			if (! r)
			{
				o = new KNJ(this, edge, coord, bottom, top);
				G.Add(o);
			}
		}

		/// <summary>Prints this region and its segments.</summary>
		public void C()
		{
			if (G != null)
			{
				zo.O(844, 863).WriteLine(UK.w<object, object>("rp = ", this, 'π', 961));
				Co iterator = G.n();
				while (iterator.g)
				{
					CVa.f<string, TextWriter>(zo.O(635, 616), UK.w<object, object>("  reg seg = ", (KNJ) iterator.T, '\u0015', 20), 442, 'ǐ');
					iterator.e();
				}
			}
		}

	    /// <summary>Returns an iterator for this regions segments.</summary>
		/// <returns> The iterator.
		/// </returns>
		public Co S()
		{
			if (G != null)
				return G.n();
			else
			{
				return null;
			}
		}
		
		/// <summary>Removes the first segment at the given coordinate that touches the lower (primary)
		/// or upper boundary of this region.
		/// </summary>
		public void Pb(double coord, bool primary)
		{
			if (G != null)
			{
				// Only the first matching segment is removed. The boundary check compares h with
				// u() for the primary orientation and Q with w() otherwise.
				Co iterator = G.n();
				double uBound = u();
				double tBound = w();
				bool remove = false;
				while (iterator.g && ! remove)
				{
					KNJ cAux = (KNJ) iterator.T;
					bool keep = (primary)?(cAux.h == uBound):(cAux.Q == tBound);
					if (keep && coord == cAux.V)
					{
						G.RemoveAt(iterator);
						remove = true;
					}
					iterator.e();
				}
			}
		}
		
		/// <summary>Removes the first segment of the given edge at the given coordinate that touches
		/// the lower (primary) or upper boundary of this region.
		/// </summary>
		public void tA(YC edge, double min, bool primary)
		{
			if (G != null)
			{
				// A match needs the same edge, the same coordinate and contact with the chosen
				// boundary, and only the first match is removed.
				Co iterator = G.n();
				double uBound = u();
				double tBound = w();
				bool remove = false;
				while (iterator.g && ! remove)
				{
					KNJ cAux = (KNJ) iterator.T;
					bool keep = (primary)?(cAux.h == uBound):(cAux.Q == tBound);
					if (keep && edge == cAux.A && min == cAux.V)
					{
						G.RemoveAt(iterator);
						remove = true;
					}
					iterator.e();
				}
			}
		}
		
		/// <summary>Releases the given segment.</summary>
		public void b(KNJ segment)
		{
			if (G != null)
			{
				bool remove = false;
				Co iterator = G.n();
				while (iterator.g && ! remove)
				{
					KNJ cAux = (KNJ) iterator.T;
					// Segments are matched by reference, not by equal values.
					if (cAux == segment)
					{
						G.RemoveAt(iterator);
						remove = true;
					}
					iterator.e();
				}
			}
		}
		
		/// <summary>Returns the first segment of the given edge that touches the lower (primary)
		/// or upper boundary of this region, if there is one.
		/// </summary>
		public KNJ Pb(YC edge, bool primary)
		{
			// The search stops at the first segment of the edge that touches the chosen boundary,
			// and the list is not changed.
			if (G != null)
			{
				KNJ retVal = null;
				bool remove = false;
				Co iterator = G.n();
				double uBound = u();
				double tBound = w();
				while (iterator.g && ! remove)
				{
					KNJ cAux = (KNJ) iterator.T;
					bool keep = (primary)?(cAux.h == uBound):(cAux.Q == tBound);
					if (keep && edge == cAux.A)
					{
						retVal = cAux;
						remove = true;
					}
					iterator.e();
				}
				return retVal;
			}
			
			return null;
		}
		
		/// <summary>Returns the last segment that belongs to the given edge, if there is one.</summary>
		public KNJ a(YC edge)
		{
			if (G != null)
			{
				KNJ returnMe = null;
				Co iterator = G.n();
				// The whole list is scanned, so the last segment of the edge in coordinate order
				// wins.
				while (iterator.g)
				{
					KNJ cAux = (KNJ) iterator.T;
					if (edge == cAux.A)
					{
						returnMe = cAux;
					}
					iterator.e();
				}
				
				return returnMe;
			}
			return null;
		}
		
		/// <summary>Replaces the given segment by one that spans the extent of the given end points,
		/// clipped to this region.
		/// </summary>
		public void tA(KNJ segment, CG thisEdgeSource, CG thisEdgeTarget)
		{
			if (G != null)
			{
				double thisMin;
				double thisMax;
				if (ye)
				{
					thisMin = zG.B(thisEdgeSource.at, thisEdgeTarget.at, 346, 265);
					thisMax = CCU.KbW.J(thisEdgeSource.at, thisEdgeTarget.at, 17, 111);
				}
				else
				{
					thisMin = zG.B(thisEdgeSource.ar, thisEdgeTarget.ar, 104, 59);
					thisMax = CCU.KbW.J(thisEdgeSource.ar, thisEdgeTarget.ar, 155, 229);
				}
				// The new extent is clamped to the region's [u(), w()].
				thisMin = CCU.KbW.J(thisMin, u(), 301, 339);
				thisMax = zG.B(thisMax, w(), 234, 185);
				// The coordinate V is kept, so the replacement takes the same list slot without
				// breaking the sort order.
				KNJ followUpSeg = new KNJ(this, segment.A, segment.V, thisMin, thisMax);
				bool removed = false;
				CW elem = G.M;
				while (elem != null && ! removed)
				{
					// The old segment is found by reference and replaced in place.
					if (elem.V == segment)
					{
						elem.V = followUpSeg;
						removed = true;
					}
					else
					{
						elem = G.q(elem);
					}
				}
			}
		}
		
		/// <summary>Moves the given segment to the given coordinate, keeping the segments sorted by coordinate.</summary>
		public void Pb(KNJ segment, double min)
		{
			// Nothing moves when there is no list, when the target lies outside [z(), q()], or
			// when the segment already has that coordinate.
			if (G == null || min < z() || min > q() || min == segment.V)
				return ;
			
			CW elem;
			double oCoord;
			bool inserted = false;
			
			// The segment moves to a lower coordinate, so it is inserted at its new place first.
			// Its old entry lies further on, so the removal search continues from there.
			if (min < segment.V)
			{
				elem = G.M;
				while (elem != null && ! inserted)
				{
					KNJ comp = (KNJ) elem.V;
					oCoord = comp.V;
					if (oCoord < min)
					{
						elem = G.q(elem);
					}
					else if (oCoord != min)
					{
						segment.R(min);
						G.U(segment, elem);
						inserted = true;
					}
					else if (comp.A == segment.A)
					{
						inserted = true;
					}
					else
					{
						elem = G.q(elem);
					}
				}
				
				// This loop removes the segment's old entry, found by reference further on.
				inserted = false;
				while (elem != null && ! inserted)
				{
					if (elem.V == segment)
					{
						G.g(elem);
						inserted = true;
					}
					else
					{
						elem = G.q(elem);
					}
				}
			}
			else
			{
				// The segment moves to a higher coordinate, so its old entry is removed first. The
				// insert search then continues from that point, since the new place lies after it.
				elem = G.M;
				while (elem != null && ! inserted)
				{
					if (elem.V == segment)
					{
						G.g(elem);
						inserted = true;
					}
					else
					{
						elem = G.q(elem);
					}
				}
				
				inserted = false;
				while (elem != null && ! inserted)
				{
					KNJ comp = (KNJ) elem.V;
					oCoord = comp.V;
					if (oCoord < min)
					{
						elem = G.q(elem);
					}
					else if (oCoord != min)
					{
						segment.R(min);
						elem = G.U(segment, elem);
						inserted = true;
					}
					else if (comp.A == segment.A)
					{
						inserted = true;
					}
					else
					{
						elem = G.q(elem);
					}
				}
				
				// No larger coordinate was found, so the segment is appended at the end of the
				// list.
				if (! inserted)
				{
					segment.R(min);
					G.Add(segment);
				}
			}
		}
		
		/// <summary>Returns the lower boundary of this interval.</summary>
		/// <returns> The lower boundary.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			// A missing or empty list gives NaN. Otherwise the sort order makes the first entry
			// the smallest coordinate.
			if (G == null || G.e)
				return System.Double.NaN;
			else
			{
				KNJ first = (KNJ) G.h;
				return first.V;
			}
		}
		
		
		/// <summary>Returns the upper boundary of this interval.</summary>
		/// <returns> The upper boundary.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			// A missing or empty list gives NaN. Otherwise the last entry holds the largest
			// coordinate.
			if (G == null || G.e)
				return System.Double.NaN;
			else
			{
				KNJ last = (KNJ) G.V;
				return last.V;
			}
		}
		
		/// <summary>Returns the number of estimated coordinates.</summary>
		/// <returns> Number of estimated coords
		/// </returns>
		public int d(bool primary)
		{
			// Index 0 holds the primary orientation and index 1 the secondary one.
			int pos = ((primary)?0:1);
			return (N[pos] == null)?0:N[pos].o;
		}
		
		/// <summary>Creates a new coordinate entry.</summary>
		/// <returns> The new coordinate entry.
		/// </returns>
		public KNb tA(double coord, double length, bool primary)
		{
			// Entries are appended in call order and are not sorted by coordinate.
			int pos = ((primary)?0:1);
			if (N[pos] == null)
			{
				N[pos] = new Cf();
			}
			KNb nC = new KNb(this, coord, length);
			N[pos].Add(nC);
			return nC;
		}
		
		/// <summary>Removes, from each list of estimated coordinates, the first entry with the given coordinate.</summary>
		public void a(double coord)
		{
			// In each of the two lists, at most the first entry with exactly this coordinate is
			// removed.
			for (int i = 0; i < 2; i++)
			{
				if (N[i] != null)
				{
					Co iterator = N[i].n();
					while (iterator.g)
					{
						KNb nC = (KNb) iterator.T;
						if (coord != nC.q)
						{
							iterator.e();
						}
						else
						{
							N[i].RemoveAt(iterator);
							break;
						}
					}
				}
			}
		}
		
		/// <summary>Returns the list of estimated coord infos.</summary>
		/// <returns> The list of estimated coord infos.
		/// </returns>
		public Cf c(bool primary)
		{
			int pos = ((primary)?0:1);
			return N[pos];
		}
		
		/// <summary>Prints some debugging information.</summary>
		public void a(bool primary)
		{
			CVa.f<string, TextWriter>(zo.O(104, 123), "____DEBUG_printEstCoordsSpaceInfos()", 114, '\u0018');
			int pos = ((primary)?0:1);
			if (N[pos] == null)
			{
				CVa.f<string, TextWriter>(zo.O(922, 905), UK.a<object, object, object>("  no estimated coords[", pos, "] available", 'ǵ', 500), 656, '˺');
			}
			else
			{
				zo.O(730, 713).WriteLine("  estimated coords[" + pos + "] = " + N[pos]);
			}
		}
		
		/// <summary>Returns whether this region is a primary routing orientation region.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool d()
		{
			return primaryRegion;
		}
		
		/// <summary>Sets whether this region is a primary routing orientation region.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void e(bool primaryRegion)
		{
			this.primaryRegion = primaryRegion;
		}
		
		/// <summary>Clears the estimated coordinates of the given orientation.</summary>
		public void b(bool primary)
		{
			int pos = ((primary)?0:1);
			if (N[pos] != null)
			{
				N[pos].Clear();
			}
		}
		
		/// <summary>Adds the part of the given crossing segment that lies within this region
		/// to the crossing segments, unless its edge already has one at that coordinate.
		/// </summary>
		public void a(KNJ segment)
		{
			// The segment's coordinate must lie within [u(), w()], and its interval must overlap
			// (z(), q()) with more than a touching end.
			if (segment.V < u() || segment.V > w())
				return ;
			if (segment.Q <= z() || segment.h >= q())
				return ;
			
			// The stored interval is clipped to the region along the z()/q() axis.
			double from = CCU.KbW.J(z(), segment.h, 852, 810);
			double to = zG.B(q(), segment.Q, 475, 392);
			KNJ o;
			
			// The ownership flag is set only when this region creates the list, so U clears only
			// lists it owns.
			if (u == null)
			{
				u = new Cf();
				o = new KNJ(this, segment.A, segment.V, from, to);
				u.Add(o);
				ownsCrossingSegments = true;
				return ;
			}
			
			bool done = false;
			CW link = u.M;
			// This is the same sorted, duplicate-free insert that O uses for the routed segments.
			while (link != null && ! done)
			{
				KNJ current = (KNJ) link.V;
				if (current.V < segment.V)
				{
					link = u.q(link);
				}
				else if (current.V != segment.V)
				{
					o = new KNJ(this, segment.A, segment.V, from, to);
					link = u.U(o, link);
					done = true;
				}
				else if (current.A == segment.A)
				{
					done = true;
				}
				else
				{
					link = u.q(link);
				}
			}
			
			if (! done)
			{
				o = new KNJ(this, segment.A, segment.V, from, to);
				u.Add(o);
			}
		}
		
		/// <summary>Returns whether a crossing segment of another edge at the given coordinate
		/// covers the given position.
		/// </summary>
		public bool tA(double position, double coord, YC edge)
		{
			if (u == null)
				return false;
			
			bool stop = false;
			bool occupied = false;
			Co iterator = u.n();
			while (iterator.g && ! stop)
			{
				KNJ cAux = (KNJ) iterator.T;
				// Segments of the given edge itself never count as occupying, and the bounds test
				// includes both ends.
				if (cAux.V == coord && cAux.A != edge)
				{
					if (position >= cAux.h && position <= cAux.Q)
					{
						stop = true;
						occupied = true;
					}
				}
				else if (cAux.V > coord)
				{
					stop = true;
				}
				iterator.e();
			}
			return occupied;
		}
		
		/// <summary>Clears the crossing segments if this region created their list.</summary>
		public void U()
		{
			// A list that this region did not create is left untouched.
			if (u != null && ownsCrossingSegments)
			{
				u.Clear();
			}
		}
		
		/// <summary>Returns the number of distinct segment coordinates, or the cached number if known.</summary>
		public int Pb(YM firstMap, YM secondMap)
		{
			if (trackCount != - 1)
				return trackCount;
			if (G == null)
				return 0;
			
			int count = 0;
			// The starting value lies below z(), so the first segment is always counted. Equal
			// coordinates count once, so coordinates 2, 2, 5 give 2.
			double last = z() - 1d;
			Co iterator = G.n();
			while (iterator.g)
			{
				KNJ cAux = (KNJ) iterator.T;
				if (cAux.V > last)
				{
					count++;
					last = cAux.V;
				}
				iterator.e();
			}
			return count;
		}
		
		internal static ushort j(int value, char first, char second)
		{
			ushort result = 0;
			ushort fallback = 0;
			int round = 0;
			int state = 1;
			char[] table1 = Hf.Yv.Nv;
			char[] table2 = lV.KKx.Nd;
			int[] table3 = CYG.NI;
			char[] table4 = dM.J;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 5:
						return result;
					case 1:
						state = (((second ^ first) - 87 ^ round) == 0) ? table2[21] - 23317 : table2[417] - 2017;
						break;
					case 3:
						result = fallback;
						state = 10;
						break;
					case 4:
						state = table4[251] - 1986;
						break;
					case 6:
						state = table3[323] - 59613;
						break;
					case 7:
						fallback = 0;
						result = fallback;
						state = 10;
						break;
					case 8:
					case 9:
						result = System.Convert.ToUInt16(value);
						state = 10;
						break;
					case 10:
						round++;
						state = ((second * second + second) % 2 == 0) ? 5 : 6;
						break;
					case 11:
						round = 0;
						state = 1;
						break;
					default:
						state = table1[299] - 59622;
						break;
				}
			}
		}
		
		/// <summary>Nested Type: A estimated coordinate and length info.</summary>
		internal sealed class KNb
		{
			private void  InitBlock(CVd enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			/// <summary>Constructs an entry.</summary>
			public KNb(CVd enclosingInstance, double coord, double length)
			{
				InitBlock(enclosingInstance);
				q = coord;
				j = length;
			}
			private CVd enclosingInstance;
			/// <summary>The estimated coordinate.</summary>
			public double q;
			/// <summary>The length of the area.</summary>
			public double j;
			public Ya r;
			public bool Q;
            internal static char[] E;
			/// <summary>Returns the string representation.</summary>
			/// <returns> the string representation
			/// </returns>
			public override System.String ToString()
			{
				return zY.t(new object[]{"c=", q, "/l=", j}, 130, 220);
			}
		}
		
		/// <summary>Nested Type: An entry in CVd (describing a routed edge)</summary>
		internal sealed class KNJ
		{
			/// <summary>The edge.</summary>
			public readonly YC A;
			/// <summary>The coordinate (i.e. x or y) depending on the primary/secondary orientation.</summary>
			public double V;
			/// <summary>The area at the lower or left border.</summary>
			public readonly double h;
			/// <summary>The area at the upper or right border.</summary>
			public readonly double Q;
			/// <summary> The advice list for row [column] with respect to this lineSegment.</summary>
			public Cx M;
			private readonly CVd bth;
			
			/// <summary>Constructor.</summary>
			public KNJ(CVd bth, YC edge, double coordinateValue, double fromValue, double toValue)
			{
				this.bth = bth;
				A = edge;
				V = coordinateValue;
				// The two bounds are computed from fromValue and toValue in either order before
				// being stored as h and Q.
				double mi = CCU.KbW.J(fromValue, toValue, 814, 848);
				double ma = zG.B(fromValue, toValue, 628, 551);
				h = ma;
				Q = mi;
			}


		    /// <summary>
		    /// Only the coordinate changes, and Pb(KNJ, double) calls this before placing the
		    /// segment at its new sorted position.
		    /// </summary>
		    internal void R(double coordinateValue)
			{
				V = coordinateValue;
			}
			
			/// <summary>Returns the Entry list.</summary>
			/// <returns> The Entry list.
			/// </returns >
			[System.Runtime.CompilerServices.SpecialName]
			public Cx a()
			{
				return M;
			}
			
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(Cx value)
			{
				M = value;
			}
			/// <summary>Returns the string representation.</summary>
			public override System.String ToString()
			{
				System.Object[] temp_object = new System.Object[]{"[e=", A, "; coord=", V, "; from=", h, "; to=", Q, "]"};
				return zY.t(temp_object, 852, 778);
			}

		}
	}
}
