/*
 * Moves and splits per-node edge lists kept in the data handle Q so that they end up on cluster
 * nodes. PUS runs Preprocess before the base PE step; for each marked node, Preprocess merges that
 * node's list into its cluster node's list and clears the node's own entry. TUS has two entry
 * points, NE and S. Each creates a fresh M through Z.XS, registers it with Z.LC under NUS.F, sets
 * D from the first node whose Z.MC array is non-empty, and then calls context.P. S also hands each
 * node's list to the nodes returned by graphAccess.D, using AssignEdges. LUS orders list entries
 * by the same three end types that AssignEdges uses.
 */
using System;
using System.Collections;
namespace A
{
	/// <summary>
	/// Internal class to package clustering of nodes.
	/// </summary>
	internal class PUS : NUS
	{
		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		public PUS() : base()
		{
			//nothing to do
		}
		
		/// <summary>
		/// Preprocess runs before base.PE, so the edge lists have already been moved when the base
		/// step starts. U is reset only after the base step returns.
		/// </summary>
		public override void PE()
		{
			//perform preprocessing steps
			Preprocess();
			base.PE();
			U = false;
		}
		
		/// <summary>
		/// Moves the edge lists of marked nodes to their cluster nodes.
		/// </summary>
		protected virtual void Preprocess()
		{
			// markArray is indexed by each node's U value, and only marked nodes have their lists
			// moved.
			bool[] markArray = V.BE();
			YBE itNode = Z.ZS();
			while (itNode.O)
			{
				ABE pNode = itNode.PE;
				if (markArray[pNode.U])
				{
					ABE clusterNode = I.Q(V.D(pNode));
					if (V.Q(clusterNode))
						clusterNode = V.D(clusterNode);
					if (V.Q(pNode))
						pNode = V.D(pNode);
					IES nodeEdges = (IES) Q.Q(pNode);
					IES clusterEdges = (IES) Q.Q(clusterNode);
					// The node's entry is cleared before the cluster's entry is written. When both
					// resolve to the same node, the merged list is what remains stored.
					Q.H(pNode, null);
					if (clusterEdges != null && nodeEdges != null)
					{
						// This test uses the node as iterated, not the one resolved through V.D.
						// It decides whether the cluster's list object or the node's list object
						// is kept and stored.
						if (V.Q(itNode.PE))
						{
							clusterEdges.D(nodeEdges);
							Q.H(clusterNode, clusterEdges);
						}
						else
						{
							nodeEdges.D(clusterEdges);
							Q.H(clusterNode, nodeEdges);
						}
					}
					else if (clusterEdges != null)
					{
						Q.H(clusterNode, clusterEdges);
					}
					else if (nodeEdges != null)
					{
						Q.H(clusterNode, nodeEdges);
					}
				}
				itNode.G();
			}
		}
	}
	
	internal class TUS : PUS
	{
		public TUS(XBE dataHandle) : base()
		{
			this.Q = dataHandle;
		}
		
		public override void NE(AGS context, OBE parameter, int dataCookie)
		{
			
			this.I = context;
			this.O = dataCookie;
			this.Z = ((FZE) context.Q());
			M = Z.XS();
			D = null;
			
			Z.LC(NUS.F, M);
			//iterate all nodes
			YBE itNode = Z.ZS();
			while (itNode.O)
			{
				ABE realNode = itNode.PE;
				IES edges = (IES) Q.Q(realNode);
				// Nodes with no list, or with a count of zero or less, are skipped before W.D, so
				// W only receives non-empty lists.
				if (edges == null || edges.Count <= 0)
				{
					itNode.G();
					continue;
				}
				W.D((DES) edges);
				// Once D is set, later nodes still pass through W.D but no longer query Z.MC. D
				// therefore comes from the first node, in iteration order, whose reduced array is
				// non-empty.
				if (D != null)
				{
					itNode.G();
					continue;
				}
				UQE[] reducedNodes = Z.MC(realNode);
				if (reducedNodes == null)
				{
					itNode.G();
					continue;
				}
				if (reducedNodes.Length > 0)
					D = reducedNodes[0].V;
				
				itNode.G();
			}
			//inform context on registered algorithm
			context.P(this);
			G = new GQE();
		}
		
		public virtual void S(GUS graphAccess, AGS context, OBE parameter, UBE nodes)
		{
			this.I = context;
			//cast context to concrete interface
			this.Z = ((FZE) context.Q());
			
			// Any M left from an earlier NE or S call is passed to Z.EC before a new one is
			// created and registered.
			if (M != null)
			{
				Z.EC(M);
			}
			M = Z.XS();
			D = null;
			Z.LC(NUS.F, M);
			
			//iterate all nodes
			YBE itNode = nodes.DS();
			while (itNode.O)
			{
				ABE aNode = itNode.PE;
				
				IES edges = (IES) Q.Q(aNode);
				if (edges == null || edges.get_G())
				{
					itNode.G();
					continue;
				}
				UBE temp = graphAccess.D(aNode);
				if (temp != null)
				{
					// The targets are filtered only when graphAccess.F reports it for this node,
					// and always before they are turned into an array.
					if (graphAccess.F(aNode))
						FilterNodes(temp, graphAccess);
					AssignEdges(aNode, temp.YS());
				}
				if (D == null)
				{
					UQE[] reducedNodes = Z.MC(aNode);
					if (reducedNodes != null && reducedNodes.Length > 0)
						D = reducedNodes[0].V;
				}
				itNode.G();
			}
			
			//inform context on registered algorithm
			context.P(this);
			
			return ;
		}
		
		private void  FilterNodes(UBE nodes, GUS graphAccess)
		{
			YBE itNode = nodes.DS();
			while (itNode.O)
			{
				ABE aNode = itNode.PE;
				if (graphAccess.SE(aNode))
				{
					nodes.DE(itNode);
				}
				itNode.G();
			}
		}
		
		
		/// <summary>
		/// Distributes the edges stored for source among the target nodes.
		/// </summary>
		private void  AssignEdges(ABE source, ABE[] target)
		{
			IES sourceEdges = (IES) Q.Q(source);
			if (sourceEdges == null || sourceEdges.get_G())
			{
				return ;
			}
			if (target.Length == 0)
			{
				//ignore call
				return ;
			}
			else if (target.Length == 1)
			{
				// A single target receives the source's list object itself rather than a new list.
				Q.H(target[0], sourceEdges);
				return ;
			}
			IES firstEdges = new IES();
			IES middleEdges = new IES();
			IES lastEdges = new IES();
			HG handle = sourceEdges.HE();
			while (handle.I)
			{
				ZDE entry = (ZDE) handle.Z();
				// Entries are split by end type: 1 goes to the first target, 2 goes to the last
				// target, and any other value goes to the middle target.
				sbyte endType = (sbyte) entry.Q.U;
				if (endType == 1)
					firstEdges.M(entry);
				else if (endType == 2)
					lastEdges.M(entry);
				else
					middleEdges.M(entry);
			}
			// With exactly two targets, the middle and last groups are combined and share
			// target[1].
			if (target.Length == 2)
			{
				Q.H(target[0], firstEdges);
				middleEdges.D(lastEdges);
				Q.H(target[1], middleEdges);
			}
			else
			{
				ABE first = target[0];
				ABE last = target[target.Length - 1];
				// Picks the lower middle: 3 targets give index 1, 4 give 1, and 5 give 2. Targets
				// other than the first, middle and last keep whatever they held before.
				int middleIndex = (target.Length + 1) / 2 - 1;
				ABE middle = target[middleIndex];
				Q.H(first, firstEdges);
				Q.H(last, lastEdges);
				Q.H(middle, middleEdges);
			}
		}
		
		/// <summary>
		/// Internal class as comparator for DataMap entries
		/// </summary>
		internal class LUS : System.Collections.IComparer
		{
			public LUS() : base()
			{
				//nothing to do
			}
			private const int RankLow = 0;
			private const int RankMiddle = 1;
			private const int RankHigh = 2;
			
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				ZDE entry1 = (ZDE) o1;
				ZDE entry2 = (ZDE) o2;
				int val1 = Rank((sbyte) entry1.Q.U);
				int val2 = Rank((sbyte) entry2.Q.U);
				if (val1 < val2) 
					return - 1;
				
				if (val1 > val2) 
					return 1;
				
				
				return 0;
			}
			/// <summary>
			/// The ranks follow the AssignEdges split, so sorting puts end type 1 first, end type 2
			/// last, and all other types between them.
			/// </summary>
			private int Rank(int type)
			{
				switch (type)
				{
					
					case 1: 
						return 0;
					
					case 2: 
						return 2;
					
					default: 
						return 1;
					
				}
			}
		}
	}
}
