/*
 * AIT exposes each node's layer number as a read/write view over two layer maps. LIT groups a
 * graph's nodes by the index nodeMap holds after ED.S, then runs a core layouter and an edge
 * router once per group. JIT holds layout options with range-checked setters. Each LIT run obtains
 * its own node map from the graph and releases it in a finally block.
 */
using System;

namespace A
{
	
	/// <summary>
	/// Data provider that returns for each node a view on the node's layer
	/// in the given layer maps.
	/// </summary>
	public class AIT : FD {
		/// <summary>
		/// Q reads through layerMap and writes through settableLayerMap for the current node.
		/// Either way it throws InvalidOperationException when node or the needed map is null, and
		/// Z tells whether a read would succeed.
		/// </summary>
		internal sealed class EIT : YIT {
			public int Q {
				get {
					if (node == null || owner.layerMap == null) throw new System.InvalidOperationException();
					return owner.layerMap.P(node);
				}
				set {
					if (node == null || owner.settableLayerMap == null) throw new System.InvalidOperationException();
					owner.settableLayerMap.J(node, value);
				}
			}
			
			public bool Z() {
				return null != node && null != owner.layerMap;
			}
			
			internal object node;
			private readonly AIT owner;
			
			internal EIT(AIT a) {
				owner = a;
			}
		}

		/// <summary>
		/// The BD, ZE and MD overloads pass one object as both maps, so it must be castable to CD
		/// and FD.
		/// </summary>
		public AIT(BD settableLayerMap):this((CD) settableLayerMap, (FD) settableLayerMap) {
		}
		
		public AIT(ZE settableLayerMap):this((CD) settableLayerMap, (FD) settableLayerMap) {
		}
		
		public AIT(MD settableLayerMap):this((CD) settableLayerMap, (FD) settableLayerMap) {
		}
		
		public AIT(CD settableLayerMap, FD layerMap) {
			constraint = new AIT.EIT(this);
			this.layerMap = layerMap;
			this.settableLayerMap = settableLayerMap;
		}
		
		/// <summary>
		/// Returns the one EIT created in the constructor after pointing it at node, so a view
		/// obtained earlier now follows the new node.
		/// </summary>
		public virtual object K(object node) {
			constraint.node = node;
			return constraint;
		}
		
		public virtual bool F(object node) {
			return false;
		}
		
		public virtual double M(object node) {
			return 0;
		}
		
		public virtual int P(object node) {
			return 0;
		}
		
		private FD layerMap;
		private CD settableLayerMap;
		private AIT.EIT constraint;
	}

	/// <summary>
	/// Runs the core layouter layer by layer and routes the edges after each pass.
	/// </summary>
	public class LIT:JL {
		public LIT(JL layouter):this(layouter, new LTT(), null) {
		}
		
		/// <summary>
		/// layouter and edgeRouter must not be null; a null comparator only makes ME leave the
		/// groups in the order they were filled.
		/// </summary>
		public LIT(JL layouter, ATT edgeRouter, System.Collections.IComparer comparator) {
			if (layouter == null) throw new System.ArgumentNullException();
			if (edgeRouter == null) throw new System.ArgumentNullException();
			this.comparator = comparator;
			this.edgeRouter = edgeRouter;
			this.layouter = layouter;
		}
		
		public virtual void KB(TWT graph, BIT labeling, CIT layererDescriptor) {
			JL layouter = VR;
			ATT edgeRouter = YE;
			ZE nodeMap = graph.VQ();
			try {
				int layerCount = ED.S((zaldaNia.jalsaTro.Algorithms.Graph) graph, nodeMap);
				// With a single group the core layouter runs once on the whole graph with the
				// original labeling, and the edge router is not called.
				if (layerCount == 1) {
					layouter.KB(graph, labeling, layererDescriptor);
					return;
				}
				
				// group nodes according to the layer they are present
				TA[] tmparray = new TA[layerCount];
				for (int i = 0; i < tmparray.Length; i++) {
					tmparray[i] = new TA();
				}
				
				// Each node's value in nodeMap indexes tmparray, so it must lie in [0, layerCount)
				// or IndexOutOfRangeException is thrown.
				for (JD nodeIt = graph.CQ(); nodeIt.L; nodeIt.J()) {
					tmparray[nodeMap.P(nodeIt.WT)].F(nodeIt.WT);
				}
				
				ME(tmparray, nodeMap);
				
				TKZ layerFilter = new TKZ(graph, nodeMap);
				
				// Each pass gets a fresh labeling from labeling.Z() for the core layouter, and the
				// edge router receives both that local order and the overall labeling. The
				// filter's layer object is looked up in nodeMap from a node of group i.
				for (int i = 0; i < layerCount; i++) {
					object layer = nodeMap.K(tmparray[i].LQ());
					layerFilter.K(layer);
					BIT localNodeOrder = labeling.Z();
					layouter.KB(graph, localNodeOrder, layererDescriptor);
					edgeRouter.T(graph, layererDescriptor, localNodeOrder, labeling);
				}
				
				layerFilter.J();
			}
			finally {			
				graph.TZ(nodeMap);
			}
		}
		
		/// <summary>
		/// Sorts the node lists of the layers with the comparator, if one is set.
		/// </summary>
		protected virtual void ME(TA[] nodesBySection, FD sectionMap)
		{
			if (PE != null)
			{
				LV.O(nodesBySection, PE);
			}
		}
		
		public virtual JL VR
		{
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();
				layouter = value;
			}
			
			get
			{
				return layouter;
			}
		}

		public virtual ATT YE
		{
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();
				edgeRouter = value;
			}
			
			get
			{
				return edgeRouter;
			}
		}

		public virtual System.Collections.IComparer PE
		{
			set
			{
				comparator = value;
			}
			
			get
			{
				return comparator;
			}
		}

		private System.Collections.IComparer comparator;
		private JL layouter;
		private ATT edgeRouter;
	}
	
	/// <summary>
	/// Options for the hierarchical layout.
	/// </summary>
	public class JIT
	{
        public JIT() {
            sideValues = new double[]{0.5, 0.5, 0.5, 0.5};
        }
		
		public virtual void  I(int side, double value)
		{
			sideValues[side] = value;
		}
		
		/// <summary>
		/// Sets the value for all four sides.
		/// </summary>
		public virtual double U
		{
			set
			{
				for (int i = 0; i < 4; i++)
					I(i, value);
			}
		}

		public virtual double H(int side)
		{
			return sideValues[side];
		}
		
		/// <summary>
		/// Values from the interval [0,1] may be used. The default is 0.5.
		/// </summary>
		public virtual double W
		{
			set
			{
				if (value < 0 || value > 1)
					throw new System.ArgumentException();
				ratio = value;
			}
			
			get
			{
				return ratio;
			}
		}

		public virtual BQT O
		{
			set
			{
				// Only enum values whose sbyte value is 0 to 3 are accepted, so 4 throws
				// ArgumentException; the default is 2.
				if (((sbyte) value) < 0)
					throw new System.ArgumentException();
				if (((sbyte) value) > 3)
					throw new System.ArgumentException();
				policy = (sbyte) value;
			}
			
			get
			{
				return (BQT) policy;
			}
		}

		public virtual double K
		{
			set
			{
				factor = value;
			}
			
			get
			{
				return factor;
			}
		}

		public virtual double F
		{
			set
			{
				weight = value;
			}
			
			get
			{
				return weight;
			}
		}

		private double[] sideValues;
		private double factor;
		private double ratio = 0.5;
		private sbyte policy = 2;
		private double weight = 5;
	}
}
