/*
 * Supports edge paths and ports around nodes. LeU orders the edges at one node by the direction of
 * the path segments next to that node, then by how far the next bend lies from the node. LeT
 * extends Mh with a list of registered YnS segments and two lists of estimated coordinates, one
 * for each end. Lek and Lec order Ma chains and edges by distance, Ler is an interval event
 * identified by its id, and Lej counts how many edges use each port of a node. LeY, Lev and LeP
 * are Bk lookups backed by a BT map, each accepting only one key type.
 */
namespace i
{
	using System;
	using System.IO;
	using System.Collections;

	/// <summary>
	/// Orders edges that meet at owner, using each edge's point path from model.uV. It reads the
	/// path from the owner end: from the first point when owner is the edge's e, otherwise from the
	/// last point backwards.
	/// </summary>
	sealed class LeU : IComparer
	{
		internal BI model;
		internal NF owner;
		public LeU(BI model, NF owner)
		{
			this.model = model;
			this.owner = owner;
		}
		public int Compare(System.Object a, System.Object b)
		{
			int k, i;
			double sourceDist, targetDist;

            Lz srcEdge = (Lz)a;
            Lz tgtEdge = (Lz)b;
			// Reference comparisons, so an edge is treated as starting at owner only when its e is
			// that very object.
			bool s = (object) owner == (object) srcEdge.e;
			bool t = (object) owner == (object) tgtEdge.e;
			LF srcPs = model.uV(srcEdge);
			k = srcPs.B;
			bool sBS = k == 2;
			// Example: a four-point path with s false reads points 3, 2 and then 1. Paths need at
			// least two points.
			i = s?0:k - 1;
			LO srcPAt = (LO) srcPs.fr(i);
			i += s?1:- 1;
			LO srcPNext = (LO) srcPs.fr(i);
			// A two-point path (sBS) has no third point, so sSV stays false for it.
			bool sSH = IsHorizontal(srcPAt, srcPNext);
			bool sSV = false;
			LO srcPPrev;
			if (!sBS)
			{
				i += s?1:- 1;
				srcPPrev = (LO) srcPs.fr(i);
				// sSV depends on which side of the second point the third point lies, on the axis
				// that IsVertical picks.
				sSV = IsVertical(srcPAt, srcPNext, srcPPrev);
			}
			
			LF tgtPs = model.uV(tgtEdge);
            i = tgtPs.B;
			bool tBS = i == 2;
			i = t?0:i - 1;
			LO tgtPAt = (LO) tgtPs.fr(i);
			i += t?1:- 1;
			LO tgtPNext = (LO) tgtPs.fr(i);
			bool tSH = IsHorizontal(tgtPAt, tgtPNext);
			bool tSV = false;
			if (!tBS)
			{
				i += t?1:- 1;
				LO tgtPPrev = (LO) tgtPs.fr(i);
                tSV = IsVertical(tgtPAt, tgtPNext, tgtPPrev);
            }

			// Two single-segment edges are ordered only when both have the same orientation. Then
			// a horizontal segment is ranked by bc and a vertical one by bi at the owner end.
			// Different orientations count as equal.
			if (sBS && tBS)
			{
				if (sSH != tSH)
				{
					return 0;
				}
				double sS = sSH?srcPAt.bc:srcPAt.bi;
				double tS = tSH?tgtPAt.bc:tgtPAt.bi;
				if (sS < tS)
				{
					return - 1;
				}
				else if (sS > tS)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			// A single-segment edge comes before a multi-segment one, unless the other edge's sSV
			// is true.
			if (sBS)
			{
				if (!tSV)
				{
					return - 1;
				}
				else
				{
					return 1;
				}
			}
			if (tBS)
			{
				if (!sSV)
				{
					return 1;
				}
				else
				{
					return - 1;
				}
			}
			// For two multi-segment edges, an edge with sSV set comes first.
			if (sSV && !tSV)
			{
				return - 1;
			}
			if (!sSV)
			{
				if (tSV)
				{
					return 1;
				}
			}
			sourceDist = ComputeDist(srcPNext, sSH);
			targetDist = ComputeDist(tgtPNext, tSH);
			// When both have sSV set, the edge whose next point is nearer comes first. When
			// neither has it, the farther one comes first.
			if (sSV)
			{				
				if (sourceDist < targetDist)
				{
					return - 1;
				}
				else if (sourceDist > targetDist)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			if (targetDist < sourceDist)
			{
				return - 1;
			}
			else if (targetDist > sourceDist)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
		/// <summary>
		/// For a horizontal first segment, the distance is taken along bi from model.d(owner);
		/// otherwise it is the absolute bc offset from model.y(owner).
		/// </summary>
		private double ComputeDist(LO p, bool isSH)
		{
            if (isSH)
            {
                return Lwc.Y(p.bi - model.d(owner), 823, 869);
            }
            else
            {
                return System.Math.Abs(p.bc - model.y(owner));
            }
		}
		/// <summary>
		/// Picks the dominant axis of p→p1 and then tests whether p2's coordinate on the other axis
		/// is at or below p1's.
		/// </summary>
		private bool IsVertical(LO p, LO p1, LO p2)
		{
			if (Lwc.Y(p.bc - p1.bc, 294, 372) < Lwc.Y(p.bi - p1.bi, 913, 963))
			{
				return p2.bc <= p1.bc;
			}
			else
			{
				return p2.bi <= p1.bi;
			}
		}
		/// <summary>
		/// True when the absolute bi difference exceeds the Lwc.Y value of the bc difference.
		/// </summary>
		private bool IsHorizontal(LO p, LO p1)
		{
            return Lwc.Y(p.bc - p1.bc, 482, 432) < System.Math.Abs(p.bi - p1.bi);
		}
	}
	/// <summary>
	/// Bk lookup that accepts only NF keys. Values are stored with w and read back with N.
	/// </summary>
	sealed class LeY:Bk
	{
		private BT map;
		public LeY()
		{
			this.map = new BT();
		}
		public override bool kb(object a)
		{
			if (a is NF)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		public override object N(object a)
		{
			return this.map.kM(a);
		}
		public  void  w(NF a, object b)
		{
			this.map.O(a, b);
		}
	}
	/// <summary>
	/// Y holds the registered YnS segments. l[0] holds the estimates for the start end and l[1]
	/// those for the end end, each list created on first use. segmentCount at -1 means the count is
	/// computed on demand.
	/// </summary>
	sealed class LeT:Mh
	{
		private bool marked;
		private bool clearsSegments;
		private int segmentCount;
		public LeT(double p1, double p2, double p3, double p4, bool flag):base(p1, p2, p3, p4, flag)
		{
			segmentCount = - 1;
			l = new LF[2];
		}
		public void  B()
		{
			if (this.Y != null)
			{
				Bz.a('\u0282', 658).WriteLine(Leh.Q<object, object>("rp = ", this, 273, '\u0107'));
				for (LY cur = this.Y.p(); cur.D; cur.Ph())
				{
					PN.A<string, System.IO.TextWriter>(Bz.a('\u031F', 783), Leh.Q<object, object>("  reg seg = ", (LeT.YnS) cur.X, 232, '\u00FE'), 158, 163);
				}
			}
		}
		public LY J()
		{
			if (this.Y != null)
			{
				return this.Y.p();
			}
			return null;
		}
		/// <summary>
		/// Removes at most one segment: the first one that touches the chosen end (u equals w() or
		/// cga equals u()) and whose S equals coord. The method then returns.
		/// </summary>
		public void  PV(double coord, bool atStart)
		{
			if (this.Y != null)
			{
				double start = u();
				double end = w();
				bool deleted = false;
				LY cur = this.Y.p();
				for (; cur.D; cur.Ph())
				{
					LeT.YnS current = (LeT.YnS) cur.X;
					if ((!atStart && current.u == end) || (atStart && current.cga == start))
					{
						if (coord == current.S)
						{
							this.Y.RemoveAt(cur);
							deleted = true;
						}
						else
						{
							continue;
						}
					}
					if (deleted)
					{
						return ;
					}
				}
			}
		}
		/// <summary>
		/// Like PV(coord, atStart), but the segment must also belong to edge e. The loop stops
		/// after the first removal.
		/// </summary>
		public void  Vh(Lz e, double coord, bool atStart)
		{
			if (this.Y != null)
			{
				double start = u();
				double end = w();
				bool deleted = false;
				LY cur = this.Y.p();
				for (; cur.D; cur.Ph())
				{
					LeT.YnS current = (LeT.YnS) cur.X;
					if ((object) e == (object) current.p && coord == current.S && ((atStart && current.cga == start) || (!atStart && current.u == end)))
					{
						this.Y.RemoveAt(cur);
						deleted = true;
					}
					if (deleted)
					{
						break;
					}
				}
			}
		}
		public void  b(LeT.YnS segment)
		{
			if (this.Y != null)
			{
				bool deleted = false;
				LY cur = this.Y.p();
				for (; cur.D; cur.Ph())
				{
					if (deleted)
					{
						break;
					}
					// Matched by reference. Only the first occurrence is removed.
					if ((object) segment == (object) cur.X)
					{
						this.Y.RemoveAt(cur);
						deleted = true;
					}
				}
			}
		}
		/// <summary>
		/// Finds without removing anything: it returns the first segment of e that touches the
		/// chosen end, or null.
		/// </summary>
		public LeT.YnS PV(Lz e, bool atStart)
		{
			if (this.Y != null)
			{
				LeT.YnS found = null;
				double start = u();
				double end = w();
				bool deleted = false;
				LY cur = this.Y.p();
				for (; cur.D; cur.Ph())
				{
					LeT.YnS current = (LeT.YnS) cur.X;
					if ((!atStart && current.u == end) || (atStart && current.cga == start))
					{
						if ((object) e == (object) current.p)
						{
							found = current;
							deleted = true;
						}
						else
						{
							continue;
						}
					}
					if (deleted)
					{
						break;
					}
				}
				return found;
			}
			return null;
		}
		/// <summary>
		/// Keeps overwriting found, so the last segment of e in list order is returned. It returns
		/// null when there is none.
		/// </summary>
		public LeT.YnS a(Lz e)
		{
			if (this.Y != null)
			{
				LeT.YnS found = null;
				u();
				w();
				LY cur = this.Y.p();
				while (cur.D)
				{
					LeT.YnS current = (LeT.YnS) cur.X;
					if ((object) e == (object) current.p)
					{
						found = current;
					}
					cur.Ph();
				}
				return found;
			}
			return null;
		}
		/// <summary>
		/// Yields NaN when Y is null or empty.
		/// </summary>
		public double f()
		{
			if (this.Y != null)
			{
				if (!this.Y.H)
				{
					LeT.YnS first = (LeT.YnS) this.Y.m;
					return first.S;
				}
			}
			return System.Double.NaN;
		}
		public int d(bool atStart)
		{
			int location;
			if (!atStart)
			{
				location = 1;
			}
			else
			{
				location = 0;
			}
			if (this.l[location] != null)
			{
				return this.l[location].B;
			}
			return 0;
		}
		/// <summary>
		/// Creates the list for that end when it is first needed, then appends the estimate and
		/// returns it so the caller can set M and A.
		/// </summary>
		public Ynk Vh(double coord, double length, bool atStart)
		{
			int location;
			if (!atStart)
			{
				location = 1;
			}
			else
			{
				location = 0;
			}
			if (this.l[location] == null)
			{
				this.l[location] = new LF();
			}
			Ynk largr = new Ynk(coord, length);
			this.l[location].Add(largr);
			return largr;
		}
		/// <summary>
		/// Removes the first estimate whose O equals coord, separately from each end's list.
		/// </summary>
		public void  a(double coord)
		{
			for (int location = 0; location < 2; ++location)
			{
				if (this.l[location] != null)
				{
					for (LY cur = this.l[location].p(); cur.D; cur.Ph())
					{
						Ynk current = (Ynk) cur.X;
						if (coord == current.O)
						{
							this.l[location].RemoveAt(cur);
							break;
						}
					}
				}
			}
		}
		/// <summary>
		/// May return null if no estimate was ever added for that end.
		/// </summary>
		public LF c(bool atStart)
		{
			int location;
			if (!atStart)
			{
				location = 1;
			}
			else
			{
				location = 0;
			}
			return this.l[location];
		}
		public void  a(bool atStart)
		{
			PN.A<string, System.IO.TextWriter>(Bz.a('\u02B7', 679), "____DEBUG_printEstCoordsSpaceInfos()", 498, 463);
			int location;
			if (!atStart)
			{
				location = 1;
			}
			else
			{
				location = 0;
			}
			if (this.l[location] != null)
			{
				Bz.a('\u0280', 656).WriteLine("  estimated coords[" + location + "] = " + this.l[location]);
			}
			else
			{
				PN.A<string, System.IO.TextWriter>(Bz.a('\u027E', 622), cO.YYQ.O<object, object, object>("  no estimated coords[", location, "] available", 790, '\u035D'), 548, 537);
			}
		}
		public bool d()
		{
			return this.marked;
		}
		public void  e(bool value)
		{
			this.marked = value;
		}
		public void  b(bool atStart)
		{
			int location;
			if (!atStart)
			{
				location = 1;
			}
			else
			{
				location = 0;
			}
			if (this.l[location] != null)
			{
				this.l[location].Clear();
			}
		}
		/// <summary>
		/// True when a segment in s at the same S but on another edge covers coord, with both ends
		/// of [cga, u] included. The scan stops at the first entry with a larger S, so entries
		/// after it are never checked.
		/// </summary>
		public bool Vh(double coord, double segmentCoord, Lz ignored)
		{
			if (this.s != null)
			{
				bool done = false;
				bool found = false;
				for (LY cur = this.s.p(); cur.D; cur.Ph())
				{
					LeT.YnS segment = (LeT.YnS) cur.X;
					if (segment.S == segmentCoord && (object) segment.p != (object) ignored && coord >= segment.cga && coord <= segment.u)
					{
						done = true;
						found = true;
					}
					else if (segment.S > segmentCoord)
					{
						done = true;
					}
					if (done)
					{
						break;
					}
				}
				return found;
			}
			return false;
		}
		/// <summary>
		/// Clears s only when clearsSegments is set.
		/// </summary>
		public void  N()
		{
			if (this.s != null)
			{
				if (this.clearsSegments)
				{
					this.s.Clear();
				}
			}
		}
		/// <summary>
		/// Counts the distinct S values in Y when they rise in list order. Example: with z() = 5
		/// and S values 5, 5, 7, oldBC starts at 4, and the count is 1 after the first 5 and 2
		/// after the 7.
		/// </summary>
		public int PV(Lh first, Lh second)
		{
			if (this.segmentCount == - 1)
			{
				int i = 0;
				if (this.Y == null)
				{
					return i;
				}
				double oldBC = z() - 1.0D;
				for (LY cur = this.Y.p(); cur.D; cur.Ph())
				{
					LeT.YnS segment = (LeT.YnS) cur.X;
					if (segment.S > oldBC)
					{
						i++;
						oldBC = segment.S;
					}
				}
				return i;
			}
			else
			{
				return this.segmentCount;
			}
		}
		/// <summary>
		/// An estimated coordinate O with a length Y, plus an NF and a flag for callers to fill in.
		/// </summary>
		internal sealed class Ynk
		{
			internal Ynk(double coord, double length)
			{
				this.O = coord;
				this.Y = length;
			}
			public override System.String ToString()
			{
				System.String result;
				result = LMF.YLb.R(new object[] { "c=", this.O, "/l=", this.Y }, '\u03A4', 908);
				return result;
			}


			public double O;
			public double Y;
			public NF M;
			public bool A;
		}
		/// <summary>
		/// Part of edge p at coordinate S, spanning the interval cga..u built from from and to.
		/// Only S can change after construction.
		/// </summary>
		internal sealed class YnS 
		{
			public readonly Lz p;
			public double S;
			public readonly double cga;
			public readonly double u;
			public LT r;
			internal YnS(Lz e, double coord, double from, double to)
			{
				this.p = e;
				this.S = coord;
				double upper = cP.M(from, to, 332, '\u0114');
				this.cga = OL.wi.P(from, to, 132, 212);
				this.u = upper;
			}
			internal void  w(double coord)
			{
				this.S = coord;
			}
			public LT a()
			{
				return this.r;
			}
			public void  a(LT value)
			{
				this.r = value;
			}
			public override System.String ToString()
			{
				return LMF.YLb.R(new object[] { "[e=", this.p, "; coord=", this.S, "; from=", this.cga, "; to=", this.u, "]" }, '\u016A', 322);
			}
		}
	}
	/// <summary>
	/// Bk lookup that accepts only LT keys, filled through H.
	/// </summary>
	sealed class Lev:Bk
	{
		private BT map;
		public Lev()
		{
			this.map = new BT();
		}
		public override bool kb(object a)
		{
			if (a is LT)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		public override object N(object a)
		{
			return this.map.kM(a);
		}
		public  void  H(LT a, object b)
		{
			this.map.O(a, b);
		}
	}
	/// <summary>
	/// Orders Ma chains by the Lwc.Y distance from the reference point boundsBL. The distance uses
	/// s() against bc when aa() is true, and r() against bi otherwise. a replaces the reference so
	/// the same comparer can be reused.
	/// </summary>
	sealed class Lek:IComparer
	{
		public Lek(LO b)
		{
			this.boundsBL = b;
		}
		public void  a(LO b)
		{
			this.boundsBL = b;
		}
		public int Compare(System.Object b, System.Object c)
		{
		    Ma chain1 = (Ma) b;
			Ma chain2 = (Ma) c;
			// Null chains sort before non-null ones, and two nulls are equal.
			if (chain1 != null)
			{
				if (chain2 != null)
				{
                    double chainDist1;
                    double chainDist2;
					if (chain1.aa())
					{
						chainDist1 = Lwc.Y(chain1.s() - boundsBL.bc, 1009, 931);
					}
					else
					{
						chainDist1 = Lwc.Y(chain1.r() - boundsBL.bi, 598, 516);
					}
					if (chain2.aa())
					{
						chainDist2 = Lwc.Y(chain2.s() - boundsBL.bc, 405, 455);
					}
					else
					{
						chainDist2 = Lwc.Y(chain2.r() - boundsBL.bi, 920, 970);
					}
					return (chainDist1 < chainDist2?- 1:(chainDist1 > chainDist2?1:0));
				}
				else
				{
					return 1;
				}
			}
			if (chain2 != null)
			{
				return - 1;
			}
			else
			{
				return 0;
			}
		}
		
		private LO boundsBL;
	}
	/// <summary>
	/// Orders edges in ascending order of h. That value is read from the MP.St entry that refDist
	/// holds for each edge's node on the far side from owner.
	/// </summary>
	sealed class Lec:IComparer
	{
		private NF owner;
		private Lh refDist;
		public int Compare(System.Object a, System.Object b)
		{
			Lz e1 = (Lz) a;
			Lz e2 = (Lz) b;
			NF opponent1 = e1.C(owner);
			NF opponent2 = e2.C(owner);
			MP.St En1 = (MP.St) refDist.N(opponent1);
			MP.St En2 = (MP.St) refDist.N(opponent2);
			double En1Dist = ((MP.Sm)En1.e()).h;
			double En2Dist = ((MP.Sm)En2.e()).h;
			if (En1Dist < En2Dist)
			{
				return -1;
			}
			else if (En1Dist > En2Dist)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
		public Lec(NF a, Lh b)
		{
			this.owner = a;
			this.refDist = b;
		}
	}
	sealed partial class Ler
	{
		private double position;
		private double low;
		private double high;
		private sbyte kind;
		private long id;
		private object data;
		public Ler(double position, double low, double high, sbyte kind, long id)
		{
			this.position = position;
			this.low = low;
			this.high = high;
			this.kind = kind;
			this.id = id;
			this.F = new LF();
			this.O = new LF();
		}
		/// <summary>
		/// Equality uses only id, so two events with the same id match even when their positions
		/// differ.
		/// </summary>
		public  override bool Equals(System.Object other)
		{
			if (other is Ler)
			{
				return ((Ler) other).id == this.id;
			}
			else
			{
				return false;
			}
		}
		public  override int GetHashCode()
		{
			// Folds the high 32 bits into the low ones. Example: id 0x100000002 gives 0x100000003,
			// truncated to 3.
			return (int) (this.id ^ (System.Int64) ((System.UInt64) this.id >> 32));
		}
		public  void  IR(bool first, Ler c)
		{
			if (first)
			{
				this.F.Add(c);
			}
			else
			{
				this.O.Add(c);
			}
		}
		public  void  IR(bool first, Ma m)
		{
			if (first)
			{
				this.F.Add(m);
			}
			else
			{
				this.O.Add(m);
			}
		}
		public object c()
		{
			return this.data;
		}
		public void  a(object value)
		{
			this.data = value;
		}
		public double d()
		{
			return this.position;
		}
		public double b()
		{
			return this.low;
		}
		public double f()
		{
			return this.high;
		}
		public sbyte a()
		{
			return this.kind;
		}
		public long e()
		{
			return this.id;
		}
		public override System.String ToString()
		{
			System.String result;
			// A kind of 8 prints as OPEN; every other kind prints as CLOSE.
			result = LMF.YLb.R(new object[] { (this.kind == 8)?"OPEN;":"CLOSE;", this.position, ";[", this.low, "..", this.high, "];#", this.id }, '\u02D6', 766);
			return result;
		}
	}
	/// <summary>
	/// Bk lookup that accepts only Ler keys, filled through d.
	/// </summary>
	sealed class LeP : Bk
	{
		private BT map;
		public LeP()
		{
			this.map = new BT();
		}
		public override bool kb(object a)
		{
			if (a is Ler)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		public override object N(object a)
		{
			return this.map.kM(a);
		}
		public  void  d(Ler a, object b)
		{
			this.map.O(a, b);
		}
	}
	/// <summary>
	/// Counts how many edges each port of a node already uses and splits the node's ports into
	/// those with room left and those that are full.
	/// </summary>
	sealed class Lej
	{
		/// <summary>
		/// Returns ports with no count yet, or whose Q is above their count. This is the complement
		/// of a().
		/// </summary>
		public  BN b()
		{
			BM listR = new BM();
			if (this.ports != null)
			{
				BB ri = this.ports.N;
				while (ri.l)
				{
					OM.bC portInfo = (OM.bC) ri.u();
					Ow q = portInfo.J;
					System.Int32? eIndex = (System.Int32?) this.polyEdgeCntList.kM(q);
					if (!eIndex.HasValue || portInfo.Q > NP.C((System.IConvertible) eIndex))
					{
						listR.Add(q);
					}
				}
			}
			return listR;
		}
		/// <summary>
		/// Returns ports whose count has reached or passed Q.
		/// </summary>
		public  BN a()
		{
			BM listR = new BM();
			if (this.ports != null)
			{
				BB ri = this.ports.N;
				while (ri.l)
				{
					OM.bC portInfo = (OM.bC) ri.u();
					Ow q = portInfo.J;
					System.Int32? eIndex = (System.Int32?) this.polyEdgeCntList.kM(q);
					if (eIndex.HasValue && portInfo.Q <= NP.C((System.IConvertible) eIndex))
					{
						listR.Add(q);
					}
				}
			}
			return listR;
		}
		/// <summary>
		/// The first call for a port stores 1, and each later call adds one.
		/// </summary>
		public void  WA(Ow q)
		{
			if (this.polyEdgeCntList.kk(q))
			{
				System.Int32? count = (System.Int32?) this.polyEdgeCntList.kM(q);
                this.polyEdgeCntList.O(q, NP.C((System.IConvertible) count) + 1);
			}
			else
			{
				this.polyEdgeCntList.O(q, 1);
			}
		}
		private Lej(OM ports)
		{
			this.ports = ports;
			this.polyEdgeCntList = new BT();
		}
		/// <summary>
		/// Reuses the instance cached under DpKey on node.y if there is one. Otherwise it builds an
		/// instance from the node's OM port data and stores it back when a DpKey provider exists.
		/// It returns null when the node has no port data.
		/// </summary>
		public static Lej Wu(NF node)
		{
			BY infoProvider = (BY) node.y.PW(DpKey);
			Lej arInfo;
			if (infoProvider != null)
			{
				arInfo = (Lej) ((Lh) infoProvider).N(node);
			}
			else
			{
				arInfo = null;
			}
			if (arInfo == null)
			{
				Lh portsProvider = node.y.PW(OM.W);
				if (portsProvider != null)
				{
					OM dpOS = (OM) portsProvider.N(node);
					if (dpOS != null)
					{
						arInfo = new Lej(dpOS);
						if (infoProvider != null)
						{
							((Bv) infoProvider).N(node, arInfo);
						}
					}
				}
			}
			return arInfo;
		}
		/// <summary>
		/// Maps each Ow port to its edge count as a boxed int.
		/// </summary>
		private readonly BU polyEdgeCntList;
		internal static readonly object DpKey = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";

		private OM ports;
	}
}
