namespace d
{
	using System;

	using IR = zaldaNia.jalsaTro.Algorithms.IR;
	using RX = zaldaNia.jalsaTro.Algorithms.RX;
	using RN = zaldaNia.jalsaTro.Algorithms.RN;

	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	internal sealed class mEV : mEB
	{

		/// <summary>
		/// Some node of the planar representation of the graph </summary>
		private RX node; // corresp. orig. node

		/// <summary>
		/// number counter, used by algorithm embedPlanar() for traversing G </summary>
		private int number = -1;

		/// <summary>
		/// incident belts </summary>
		private mEJ belts;

		/// <summary>
		/// paths between u and y for all y in R_u other than a parent vertex </summary>
		private mQ backPaths;
		private mQ paths;

		/// <summary>
		/// Parent edge that actually links the brided blocks.
		/// The parentEdge is NOT contained in the children
		/// list.
		/// </summary>
		private mEE parentEdge;

		private mQ lowPaths;

		/// <summary>
		/// Both low points start at int.MaxValue, and the constructor then sets them to the node's
		/// own number.
		/// </summary>
		private int lowPoint1 = 2147483647;

		/// <summary>
		/// minimum number of all nodes connected to the current node u's child v by a back-edge </summary>
		private int lowPoint = 2147483647;

		/// <summary>
		/// bottom-up propagated values from children </summary>
		private mQ lowPoints;

		/// <summary>
		/// Constructor. belts is void at start </summary>
		internal mEV(RX node, int nr, mEE pE)
		{
			this.node = null;
			belts = new mEJ();
			paths = new mQ();
			lowPaths = new mQ();
			lowPoints = null;
			this.node = node;
			number = nr;
			// A node's low points start at its own number, so a node with no back-edges keeps
			// lowpoint equal to number.
			lowPoint = nr;
			lowPoint1 = nr;
			parentEdge = pE;
		}

		public override string ToString()
		{
			if (R != null)
			{
				return this.Ck() + ": " + R;
			}
			return Convert.ToString(this.Ck());
		}

		internal override string Cs()
		{
			return Convert.ToString(this.Ck());
		}

		internal override mEV Cq()
		{
			return this;
		}

		/// <returns> the belt list entry created at the end of the list </returns>
		internal mEN HZ(mEp tailEnd)
		{
			return belts.Di(tailEnd);
		}

		/// <returns> the belt list entry created at the front of the list </returns>
		internal mEN HJ(mEp headEnd)
		{
			return belts.DT(headEnd);
		}

		/// <returns> DLList of Belts (<belt_1,...,belt_k>  </returns>
		internal mEJ B()
		{
			return belts;
		}

		/// <returns> DLList of paths in the block </returns>
		internal mQ I()
		{
			return paths;
		}

		internal mEE TZ(mEp beltToInsert, int belt1, int belt2)
		{
			mEE shortcutEntry = beltToInsert.B(belt1);

			if (shortcutEntry == null)
			{
				Console.Out.WriteLine("Error!");
			}

			mEB ssE = shortcutEntry.Ha(beltToInsert);
			// The end of the belt-side list is found with the default belt1^1, used when that list
			// has no two distinct ends.
			int listend = ssE.Cu(shortcutEntry, belt1 ^ 1);
			mEE belt2Entry = B(belt2);

			mEB shortcutOutside = belt2Entry.Ha(this);
			// The extra element is taken off before merging and put back at the same end
			// afterwards, so mEO.I does not see it.
			mEE extraOutside = shortcutOutside.A();
			int listend4Edge = shortcutOutside.Cu(belt2Entry, belt2 ^ 1);

			// The new entry's edge count is the sum of both parts; for example a single shortcut
			// (1) and an mEh of 3 give 4.
			mEE newEntry = mEO.I(ssE, shortcutOutside, listend, listend4Edge, shortcutEntry.Yi() + belt2Entry.Yi());

			// reinsert ExtraOutSide
			if (extraOutside != null)
			{
				if (listend4Edge == 0)
				{
					shortcutOutside.HV(extraOutside);
				}
				else if (listend4Edge == 1)
				{
					shortcutOutside.HX(extraOutside);
				}
			}

			beltToInsert.B();
			// When both belt indices are equal, the belt is reversed before its list is spliced
			// in.
			if (belt1 == belt2)
			{
				beltToInsert.L();
			}

			// belt2 0 splices the belt's list at the front of this node's list, and any other
			// value at the back.
			if (belt2 == 0)
			{
				R.Hu(beltToInsert.Q());
			}
			else
			{
				R.HD(beltToInsert.Q());
			}

			return newEntry;
		}

		/// <summary>
		/// Adds a path to the back-edge paths stored in this node
		/// </summary>
		internal void Dp(mEp path)
		{
			if (backPaths == null)
			{
				backPaths = new mQ();
			}
			backPaths.Add(path);
		}

		/// <summary>
		/// terminates the back-edges</summary>
		internal void y()
		{
			if (backPaths != null)
			{
				IR it = backPaths.T();
				// Each back path's list is appended to this node, and then the path is deleted
				// from its start node's belt list.
				while (it.F)
				{
					mEp p = (mEp)it.J();
					R.HD(p.Q());
					p.B();
				}
			}
		}

		/// <returns> all back-edges connected to u </returns>
		internal mQ w()
		{
			return backPaths;
		}

		internal override int Ck()
		{
			return number;
		}

		/// <param name="parEdge"> edge pointing to a node's parent, must not be null </param>
		internal void Cu(int no, mEE parEdge)
		{
			number = no;
			lowPoint1 = no;
			lowPoint = no;
			parentEdge = parEdge;
		}

		/// <returns> the original node </returns>
		internal RX z()
		{
			return node;
		}

		/// <returns> the parent edge </returns>
		internal mEE KB()
		{
			return parentEdge;
		}

		/// <summary>
		/// Returns the node number of the parent node, or -1 if there is none
		/// </summary>
		internal int KK()
		{
			// A root node (no parent edge) gives -1.
			return parentEdge == null?-1 : parentEdge.Ha(this).Ck();
		}

		/// <summary>
		/// Used to find the minimum low point 1 values of vertices
		/// 'this' is connected with by an edge as well as to find the minimum
		/// low_point of the vertices the children of 'this' are connected with by a back-edge. </summary>
		internal void Hm(int i)
		{
			lowPoint1 = Bk.P(lowPoint1, i, 'Ɉ', 'ɟ');
			// lowPoint is kept no greater than lowPoint1.
			lowPoint = System.Math.Min(lowPoint1, lowPoint);
		}

		/// <summary>
		/// Updates low_point(u) with the given number.
		/// </summary>
		internal void HV(int number)
		{
			lowPoint = Bk.P(lowPoint, number, 'ǂ', 'Ǖ');
		}

		/// <returns> low_point(u) </returns>
		internal int KM()
		{
			return lowPoint;
		}

		/// <summary>
		/// Add to technical list of paths </summary>
		internal void Dp(mEE path)
		{
			paths.Q(path);
		}

		internal mQ Ks()
		{
			return lowPaths;
		}

		internal mEE KP() // default number = 0
		{
			return (mEE)paths.A;
		}

		internal void HZ(mEE path)
		{
			lowPaths.Q(path);
		}

		/// <returns> the number of the head end of the first path, or -1 if there is none </returns>
		internal int KO()
		{
			// An empty lowPaths gives -1 here and int.MaxValue in Kv, values that no real node
			// number can take.
			if (lowPaths.Y)
			{
				return -1;
			}
			return ((mEE)lowPaths.A).w().Ck();
		}

		/// <returns> the number of the head end of the last path, or int.MaxValue if there is none </returns>
		internal int Kv()
		{
			if (lowPaths.Y)
			{
				return int.MaxValue;
			}
			return ((mEE)lowPaths.k).w().Ck();
		}

		internal mEE KI()
		{
			if (lowPaths.Y)
			{
				return null;
			}
			// Unlike Kq, this removes the first path as well as returning it.
			mEE path = (mEE)lowPaths.h();
			return path;
		}

		internal mEE Kq()
		{
			if (lowPaths.Y)
			{
				return null;
			}

			return (mEE)lowPaths.A;
		}

		/// <param name="number"> int ordering number of current node u </param>
		/// <returns> true if low_point_1(u) is below number; otherwise whether the first belt
		/// exists and leads below number </returns>
		internal bool HJ(int number)
		{
			// When lowPoint1 is already below number, the belts are not looked at.
			if (lowPoint1 >= number)
			{
				if (belts.eC() == null)
				{
					return false;
				}
				return belts.eC().Db(number);
			}
			return true;
		}

		/// <returns> this is out_edge_dummy element of OUT for u </returns>
		internal bool Hm(mEp obj)
		{
			return belts.eC() == obj;
		}

		/// <returns> whether node n exists with getLocNum(n) = <code>number</code> </returns>
		internal bool HX(int number)
		{
			return (belts.eR() != null) && belts.eR().y(number); // element is a previously allocated node
		}

		/// <returns> whether node n exists with getLocNum(n) >= <code>number</code> </returns>
		internal bool HZ(int number)
		{
			// Either the last belt's end has lowpoint equal to number, or the first low path
			// starts at node number.
			return HX(number) || (KO() == number);
		}

		/// <returns> whether node n exists with getLocNum(n) < <code>number</code> </returns>
		internal bool Dp(int number)
		{
			return !HZ(number) && !HJ(number);
		}

		/// <summary>
		/// Keeps a list of those low points (that are propagated from children to parents)
		/// </summary>
		internal void Dp(RN low_point)
		{
			if (lowPoints == null)
			{
				lowPoints = new mQ();
			}
			lowPoints.Add(low_point);
		}

		/// <returns> list of those low_points that were cummulatively passed to the parent node </returns>
		internal mQ Ky()
		{
			return lowPoints;
		}

		/// <summary>
		/// sets the list of low_points that already have been released to the parent node
		/// </summary>
		internal void Dp(mQ g)
		{
			lowPoints = g;
		}
	}
}
