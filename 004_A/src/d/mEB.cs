namespace d
{
	using System;

	/// <summary>
	/// This is the common base class for nodes and belts.
	/// 
	/// It contains the members and methods which are common for both, nodes and belts.
	/// Both kinds of objects represent part of the planarity embedding, and are linked
	/// together in order to form a doubly linked, circular adjacency list (or belt adjacency
	/// list, resp.).
	/// </summary>
	internal abstract class mEB
	{
		/// <summary>
		/// doubly linked, circular adjacency list (or belt adjacency list resp.) </summary>
		internal mED R;

		/// <returns> the number of the belt or node (that was appointed on creation) </returns>
		internal abstract string Cs();

		/// <returns> the number of the belt or node </returns>
		internal abstract int Ck();

		/// <returns> the node this object belongs to </returns>
		internal abstract mEV Cq();

		internal mEB()
		{
			// Every node and belt starts with an empty list, so R is never null once construction
			// is done.
			R = new mED();
		}

		/// <returns> the adjacency list as string </returns>
		internal virtual string B()
		{
			return "" + R;
		}

		/// <returns> doubly linked edge-list. Elements are Objects (mostly Edges) or subclasses ShortcutEdge </returns>
		internal virtual mED Q()
		{
			return R;
		}

		/// <param name="oldObject"> entity at one end of the list </param>
		/// <returns> the entity at the opposite end of the list </returns>
		internal virtual mEE HJ(mEE oldObject)
		{
			return R.Hs(oldObject);
		}

		/// <returns> first element of the doubly linked, circular list </returns>
		internal virtual mEE w()
		{
			return R.ih();
		}


		/// <returns> last element of the doubly linked, circular list </returns>
		internal virtual mEE I()
		{
			return R.ig();
		}

		/// <param name="listEnd"> 0 returns first element, 1 returns last one </param>
		/// <returns> the element at the given end of the list </returns>
		internal virtual mEE B(int listEnd)
		{
			if (listEnd == 0)
			{
				return R.ih();
			}
			else
			{
				return R.ig();
			}
		}

		/// <param name="enteringEntity"> entity at one end of the list </param>
		/// <param name="isHeadOfLink"> value returned if the list does not have two distinct ends </param>
		/// <returns> 0 if the entity is the first element of the list, 1 if it is the last one </returns>
		internal virtual int Cu(mEE enteringEntity, int isHeadOfLink)
		{
			// The two ends are only told apart when the list's first and last elements differ;
			// otherwise the caller's default end is returned.
			if (R.QQ())
			{
				if (R.ih() == enteringEntity)
				{
					return 0;
				}
				if (R.ig() == enteringEntity)
				{
					return 1;
				}

				// An entity that has two distinct ends but matches neither of them is not attached
				// to this object.
				throw new System.Exception("Edge " + enteringEntity + " not adjacent to the node" + this + "!");
			}

			return isHeadOfLink;
		}

		/// <returns> the element next to the first or last element of the edge list,
		/// if that end element contains edges </returns>
		internal virtual mEE A()
		{
			// The first end is checked before the last end, so when both ends hold edges the first
			// end wins.
			if (R.ih().Yp())
			{
				// Takes the element next to the first link, which after r() is no longer in the
				// list.
				return R.iB().r().I();
			}
			if (R.ig().Yp())
			{
				return R.iN().r().I();
			}
			return null;
		}

		/// <returns> current object's edge-list's type of object (node=false;belt=true)
		///  </returns>
		internal virtual bool y()
		{
			return R.QQ();
		}

		/// <summary>
		/// inserts the link element at the end of the list </summary>
		/// <param name="newLink"> must be a description-element (like ShortcutHead or -tail) </param>
		internal virtual mEy HX(mEE newLink)
		{
			return R.HD(newLink);
		}

		/// <summary>
		/// inserts the link element at the front of the list </summary>
		internal virtual mEy HV(mEE newLink)
		{
			return R.Hu(newLink);
		}

		/// <summary>
		/// Reconnects the exterior of a virtual edge that causes
		/// a SPC triple to attach properly.
		/// See SPC_II_0 and SPC_II_2 </summary>
		/// <param name="listend"> determines at which end the polygon belongs to the virtual edge </param>
		internal virtual void L(int listend)
		{
			mEB n;
			mEE edge;

			// listend picks the end (0 first, 1 last), and that end must hold an edge without
			// edges, such as a mEh shortcut.
			if (listend == 0 && R.ih().CZ())
			{
				n = R.ih().Ha(this);
				edge = R.iB().r().I(); // point to other virtual edge containing polygon
			}
			else if (listend == 1 && R.ig().CZ())
			{
				n = R.ig().Ha(this);
				edge = R.iN().r().I(); // point to other virtual edge containing polygon
			}
			else
			{
				throw new Exception("Couldn't find any Shortcut-Edge!");
			}

			// Drops the matching end link at the far object so the shortcut edge is attached only
			// once.
			if (n.w() == edge)
			{
				n.Q().iB().r();
				return;
			}
			if (n.I() == edge)
			{
				n.Q().iN().r();
			}
		}

		/// <summary>
		/// Inserts newLink at the front or at the end of the edge-list, depending on
		/// which end holds oldLink. </summary>
		/// <param name="newLink"> new link to be inserted into the edge_list </param>
		/// <param name="oldLink"> link at one end of the edge_list </param>
		internal virtual void TZ(mEE newLink, mEE oldLink, int listend)
		{
			if (R.ih() == oldLink)
			{
				// A list with two distinct ends always inserts at the front when oldLink is first;
				// only otherwise does listend choose the end.
				if (this.y())
				{
					HV(newLink);
					return;
				}

				if (listend == 0)
				{
					HV(newLink);
					return;
				}

				HX(newLink);
				return;
			}
			else if (R.ig() == oldLink)
			{
				HX(newLink);
				return;
			}

			throw new Exception("Edge was not found!");
		}

		/// <summary>
		/// Deletes the given element, or the neighbour of the first or last element of the doubly linked, circular list
		/// </summary>
		internal virtual void Hm(mEE edge)
		{
			// An end element is removed by unlinking its end link directly; any other element
			// needs a linear search in Hk.
			if (R.ih() == edge)
			{
				R.iB().r();
				return;
			}
			else if (R.ig() == edge)
			{
				R.iN().r();
				return;
			}

			R.Hk(edge);
		}

		/// <returns> true if this is a shortcut edge, false otherwise </returns>
		internal virtual bool Ca()
		{
			return false;
		}
	}
}
