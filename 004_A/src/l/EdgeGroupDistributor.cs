/*
 * Hands the groups that the constructor's map holds for a node on to its replacement nodes in x,
 * or to v.f in DM, which walks every graph node. Both reset X, skip nodes without groups, store in
 * X the Q of the first port of the first grouped node that has ports, and call context.b last.
 */
#pragma warning disable
namespace l
{
	using System;

	/// <summary>
	/// Distributes the edge groups stored for a node among the nodes that replace it.
	/// </summary>
	internal sealed class EdgeGroupDistributor : zf
	{
		public EdgeGroupDistributor(Ds groupMap)
		{
			D = groupMap;
		}

		public void E(niK context, DD data)
		{
		}

		public override void DM(niK context, DD data, int level)
		{
			bra = context;
			U = level;
			brb = (pn)context.k();
			b = brb.EX();
			X = null;
			brb.X(zn.bqy, (DD)b);
			for (Di cursor = brb.EC(); cursor.r; cursor.e())
			{
				Dp node = cursor.T;
				DB groups = (DB)D.l(node);
				if (groups == null || groups.Count <= 0)
					continue;
				v.f(groups);
				if (X != null)
					continue;
				Up[] ports = brb.na(node);
				if (ports != null && ports.Length > 0)
					X = ports[0].Q;
			}
			context.b(this);
			R = new Bi();
		}

		public void x(niC split, niK context, DD data, De nodes)
		{
			bra = context;
			brb = (pn)context.k();
			b = brb.EX();
			X = null;
			brb.X(zn.bqy, (DD)b);
			for (Di cursor = nodes.u(); cursor.r; cursor.e())
			{
				Dp node = cursor.T;
				DB groups = (DB)D.l(node);
				if (groups == null || groups.Empty)
					continue;
				De replacements = split.F(node);
				if (replacements != null)
				{
					// Replacements that split.OJ rejects are dropped only when split.Ts holds for
					// the node, and the array built next reflects that removal.
					if (split.Ts(node))
						RemoveRejectedNodes(replacements, split);
					DistributeGroups(node, replacements.h());
				}
				if (X == null)
				{
					Up[] ports = brb.na(node);
					if (ports != null && ports.Length > 0)
						X = ports[0].Q;
				}
			}
			context.b(this);
		}

		private void RemoveRejectedNodes(De nodes, niC split)
		{
			for (Di cursor = nodes.u(); cursor.r; cursor.e())
			{
				if (split.OJ(cursor.T))
					nodes.RemoveAt(cursor);
			}
		}

		/// <summary>
		/// Assigns the groups of the node to the first, middle and last of the given nodes by their side.
		/// </summary>
		private void DistributeGroups(Dp node, Dp[] targets)
		{
			DB groups = (DB)D.l(node);
			if (groups == null || groups.Empty || targets.Length == 0)
				return;
			// A single target takes the node's whole group collection unchanged.
			if (targets.Length == 1)
			{
				D.U(targets[0], groups);
				return;
			}
			DB first = new DB();
			DB middle = new DB();
			DB last = new DB();
			DV iterator = groups.n();
			while (iterator.J)
			{
				OK group = (OK)iterator.i();
				// Side 1 goes to the first target, side 2 to the last, and any other side to the
				// middle.
				sbyte side = (sbyte)group.q.P;
				if (side == 1)
					first.Add(group);
				else if (side == 2)
					last.Add(group);
				else
					middle.Add(group);
			}
			// With two targets, the middle and last groups are merged onto the second target.
			if (targets.Length == 2)
			{
				D.U(targets[0], first);
				middle.f(last);
				D.U(targets[1], middle);
				return;
			}
			D.U(targets[0], first);
			D.U(targets[targets.Length - 1], last);
			// (Length + 1) / 2 - 1 picks the middle target: 3 or 4 targets give index 1, and 5
			// give 2. It is never 0 or Length - 1, so no target gets two lists.
			D.U(targets[(targets.Length + 1) / 2 - 1], middle);
		}
	}
}
#pragma warning restore
