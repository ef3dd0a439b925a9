/*
 * Keeps per-node constraint records in a map that the constructor registers on the graph under
 * OFX.R. S removes that registration and drops the map, so no creation method may run after it.
 * Each creation method builds a CAY with a fixed kind (1, -1, 0, 2 or -2), adds it to the node's
 * MRX and returns it.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace A
{
	
	
	internal class YAY : HFX
	{
		public virtual System.Object U
		{
			get
			{
				return dataMap;
			}
			
		}
		
		private Graph graph;
		private XXX dataMap;
		
		public YAY(Graph graph)
		{
			this.graph = graph;
			dataMap = GZW.G();
			// A null graph is accepted; the map then works locally but is never registered.
			if (graph != null)
				graph.SW(OFX.R, LKW.U(dataMap));
		}
		
		public virtual void  S()
		{
			if (graph != null)
			{
				graph.HW(OFX.R);
				graph = null;
			}
			dataMap = null;
		}
		
		public virtual SFX H(System.Object reference, System.Object node)
		{
			// Without an explicit value, kind 1 uses primary value 1; the O overloads default the
			// same way with kind -1.
			CAY constraint = new CAY(1, reference, 1);
			AddConstraint(node, constraint);
			return constraint;
		}
		
		public virtual SFX H(System.Object reference, System.Object node, int primaryValue)
		{
			CAY constraint = new CAY(1, reference, primaryValue);
			AddConstraint(node, constraint);
			return constraint;
		}
		
		public virtual SFX H(System.Object reference, System.Object node, int primaryValue, int secondaryValue)
		{
			CAY constraint = new CAY(1, reference, primaryValue, secondaryValue);
			AddConstraint(node, constraint);
			return constraint;
		}
		
		public virtual SFX O(System.Object reference, System.Object node)
		{
			CAY constraint = new CAY(-1, reference, 1);
			AddConstraint(node, constraint);
			return constraint;
		}
		
		public virtual SFX O(System.Object reference, System.Object node, int primaryValue)
		{
			CAY constraint = new CAY(-1, reference, primaryValue);
			AddConstraint(node, constraint);
			return constraint;
		}
		
		public virtual SFX O(System.Object reference, System.Object node, int primaryValue, int secondaryValue)
		{
			CAY constraint = new CAY(-1, reference, primaryValue, secondaryValue);
			AddConstraint(node, constraint);
			return constraint;
		}
		
		public virtual SFX G(System.Object reference, System.Object node)
		{
			CAY constraint = new CAY(0, reference, 0);
			AddConstraint(node, constraint);
			return constraint;
		}
		
		public virtual SFX L(System.Object node)
		{
			// L and F take no reference node, so their CAY gets null and the value 0.
			CAY constraint = new CAY(2, null, 0);
			AddConstraint(node, constraint);
			return constraint;
		}
		
		public virtual SFX F(System.Object node)
		{
			CAY constraint = new CAY(-2, null, 0);
			AddConstraint(node, constraint);
			return constraint;
		}
		
		public virtual void  P(System.Object node)
		{
			// Replaces the node's MRX with null, dropping all its constraints; a later
			// AddConstraint starts a fresh MRX.
			dataMap.Z(node, null);
		}
		
		private void  AddConstraint(System.Object node, CAY constraint)
		{
			// Repeated calls for one node append to the same MRX, which is created on first use.
			MRX memento = (MRX)dataMap.T(node);
			if (memento == null)
			{
				memento = new MRX();
				dataMap.Z(node, memento);
			}
			memento.I(constraint);
		}
	}
}
