using System;
using System.Collections;
using zaldaNia;
namespace A
{
	
	internal class OKC : System.Collections.IComparer
	{
		
		private const int OrphanScore = - 8;
		private const int CollisionScore = - 4;
		private const int NoCollisionScore = 0;
		
		// fields
		private FZE graph; //graph
		private KSE owner; //owner of labels to be evaluated
		
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="graph">Graph containing the labels to compare.</param>
		/// <param name="owner">Owner of the labels to compare.</param>
		public OKC(FZE graph, KSE owner)
		{
			this.graph = graph;
			this.owner = owner;
		}
		

		
		/// <summary>
		/// Defined by <see cref="System.Collections.IComparer"/> interface.
		/// </summary>
		/// <param name="o1">An object to be compared. It must be an edge.</param>
		/// <param name="o2">An object to be compared. It must be an edge.</param>
		/// <returns>Comparison result.</returns>
		public virtual int Compare(System.Object o1, System.Object o2)
		{
			// sourceLabel and targetLabel hold edge1's labels at the owner end and at the far end;
			// label1 and label2 do the same for edge2.
			RHE sourceLabel;
			RHE targetLabel;
			RHE label1;
			RHE label2;
			int score1 = 0;
			int score2 = 0;
			
			ABE edge1 = (ABE) o1;
			ABE edge2 = (ABE) o2;
			
			KSE labelOwner = owner;
			
			//label matching
			if (labelOwner == edge1.O)
			{
				sourceLabel = RHE.CE(this.graph, edge1);
				targetLabel = RHE.NE(this.graph, edge1);
			}
			else
			{
				sourceLabel = RHE.NE(this.graph, edge1);
				targetLabel = RHE.CE(this.graph, edge1);
			}
			if (labelOwner == edge2.O)
			{
				label1 = RHE.CE(this.graph, edge2);
				label2 = RHE.NE(this.graph, edge2);
			}
			else
			{
				label1 = RHE.NE(this.graph, edge2);
				label2 = RHE.CE(this.graph, edge2);
			}
			
			
			//compare the labels there is a label that IsOrphan, i.e. cannot be placed
			if (sourceLabel != null)
			{
				if (sourceLabel.D)
				{
					score1 = - 8; //make sure that edges with orphan labels are drawn first
				}
			}
			score1 += S(sourceLabel);
			// The owner-end score is multiplied by 3 before the far-end score is added, so it
			// dominates. Example: orphan plus collision gives (-8-4)*3 = -36.
			score1 *= 3;
			if (targetLabel != null)
			{
				if (targetLabel.D)
				{
					score1 += - 8; //make sure that edges with orphan labels are drawn first
				}
			}
			score1 += S(targetLabel);
			
			if (label1 != null)
			{
				if (label1.D)
				{
					score2 = - 8; //make sure that edges with orphan labels are drawn first
				}
			}
			score2 += S(label1);
			score2 *= 3;
			if (label2 != null)
			{
				if (label2.D)
				{
					// As in the other three branches, this adds to score2 and keeps its owner-end
					// part.
					score2 += - 8;
				}
			}
			score2 += S(label2);
			
			// Lower scores sort first, so edges with orphan or colliding labels come before the
			// others.
			if (score1 < score2)
				return - 1;
			else if (score1 > score2)
				return 1;
			
			return 0;
		}
		
		/// <summary>
		/// Setter method for labelOwner.
		/// </summary>
		/// <param name="value">New value to set for LabelOwner.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(KSE value)
		{
			owner = value;
		}
		
		/// <summary>
		/// Only J values 1, 2, 4 or 8 cost -4; any other value, or a null label, scores 0.
		/// </summary>
		private int S(RHE label)
		{
			int result = 0;
			
			if (label != null)
			{
				switch ((sbyte) label.J)
				{
					
					case 1: 
					case 2: 
					case 4: 
					case 8: 
					{
						result += - 4;
						break;
					}
					}
			}
			
			return result;
		}
	}
}
