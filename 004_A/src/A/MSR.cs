using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	
	/// <summary> Assigns the nodes to layers according to their current vertical extent. The
	/// nodes are sorted by their upper boundary; a node starts a new layer if it lies
	/// completely below the current layer, otherwise it joins the current layer.
	/// </summary>
	public class MSR:USR, ISR
	{
		public MSR()
		{
		}
		/// <summary> Gets or sets the factor applied to the node height when computing the
		/// vertical extent of a node.
		/// </summary>
		virtual public double LC
		{
			get
			{
				return spacingFactor;
			}
			
			set
			{
				// Negative values are rejected; the same rule holds for the size limits below.
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				this.spacingFactor = value;
			}
			
		}
		/// <summary> Gets or sets the maximal vertical extent of a node.
		/// </summary>
		virtual public double SC
		{
			get
			{
				return maxSize;
			}
			
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				this.maxSize = value;
			}
			
		}
		/// <summary> Gets or sets the minimal vertical extent of a node.
		/// </summary>
		virtual public double UC
		{
			get
			{
				return minSize;
			}
			
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				this.minSize = value;
			}
			
		}
		/// <summary> Gets or sets the space added above and below each node.
		/// </summary>
		virtual public double WC
		{
			get
			{
				return nodeEndSpace;
			}
			
			set
			{
				nodeEndSpace = value;
			}
			
		}
		private double nodeEndSpace = 0.0;
		private double minSize = 0.0;
		private double spacingFactor = 1.0;
		private double maxSize = System.Double.MaxValue;
		
		public virtual int AC(JCR layout, KRR seq, YXR levelIndex)
		{
			// An empty graph has no layers.
			if (layout.SA)
			{
				return 0;
			}

			// Prepare for the start ordering
			VAR[] nodes = layout.OA();
			JCR graph = layout;
			
			// Sort nodes by their upper boundary
			MWR.T(nodes, new WSR(this, graph));
			
			// Now arrange the nodes
			
			// determine start position
			int currentLevel = 0;						// Index of current level
			double lowerBoundary = calcBottomSpaceNeeded(layout, nodes[0]);
			seq.P(nodes[0], currentLevel);	// We now start a new layer
			for (int i = 1; i < nodes.Length; i++)
			{
				VAR currentNode = nodes[i];  // Assign node i to current node
				
				// Get the bounds for current node
				double tempDouble = calcTopSpaceNeeded(layout, currentNode);
				double upperBoundary = calcBottomSpaceNeeded(layout, currentNode);
				
				// Check if we are still in the same layer
				if (tempDouble > lowerBoundary)
				{
					// We got a new layer
					currentLevel++;					// increment level counter
					lowerBoundary = upperBoundary;		// Assign new bottom boundary
				}
				else if (upperBoundary > lowerBoundary)
				{
					// We are still in the same layer, which grows downwards
					lowerBoundary = upperBoundary;
				}
				seq.P(currentNode, currentLevel);
			}
			
			levelIndex.RA(NSR.L(layout, seq));
			
			// Levels are counted from zero, so the layer count is one more.
			return currentLevel + 1;
		}
		/// <summary> Calculates the upper boundary of the vertical extent of a node.</summary>
		protected virtual double calcTopSpaceNeeded(JCR layout, VAR node)
		{
			JGR nL = layout.KL(node);
			// The extent is the scaled height plus space at both ends, clamped to the size limits,
			// and centered on the node; e.g. a height of 20 with factor 1 and end space 5 gives
			// 30, so the top lies 5 above the node.
			double tempDouble = System.Math.Max( minSize, System.Math.Min(maxSize, 2 * nodeEndSpace + nL.V * spacingFactor));
			return nL.M + 0.5 * (nL.V - tempDouble);
		}
		
		/// <summary> Calculates the lower boundary of the vertical extent of a node.</summary>
		protected virtual double calcBottomSpaceNeeded(JCR layout, VAR node)
		{
			JGR nL = layout.KL(node);
			double tempDouble = System.Math.Max( this.minSize, System.Math.Min(this.maxSize, 2 * this.nodeEndSpace + nL.V * this.spacingFactor));
			return nL.M + 0.5 * (nL.V + tempDouble);
		}
		
		public virtual void VC(JCR layout, HTR nodeMap, ETR result)
		{
			(new VOR(this)).VC(layout, nodeMap, result);
		}

		private class WSR: System.Collections.IComparer
		{
			private JCR layout;
			private System.Object enclosing_instance;
			public WSR(System.Object enclosing_instance, JCR layout)
			{
				InitBlock(enclosing_instance);
				this.layout = layout;
			}
			private void  InitBlock(System.Object enclosing_instance)
			{
				this.enclosing_instance = enclosing_instance;
			}
			public virtual int Compare(System.Object a, System.Object b)
			{
				// Two nodes with equal top boundaries are compared as equal.
				return MWR.J(((MSR) enclosing_instance).calcTopSpaceNeeded(layout, (VAR) a), ((MSR) enclosing_instance).calcTopSpaceNeeded(layout, (VAR) b));
			}
		}
	}
}
