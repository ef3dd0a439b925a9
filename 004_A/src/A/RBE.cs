using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{
	/// <summary>
	/// Copies the nodes and edges of a graph into another graph.
	/// <para>
	/// The creation of the new elements is delegated to a copy factory. Such a factory can be wrapped
	/// by factories that also copy the data associated with the original elements.
	/// </para>
	/// <para>
	/// Each instance can be used in multiple copy operations.
	/// </para>
	/// </summary>
	public class RBE
	{
		/// <summary>
		/// Creates a copier that uses the default copy factory.
		/// </summary>
		public RBE() 
		{
			df = new LEE();
		}

		/// <summary>
		/// Creates a copier that uses the specified copy factory to create new graph elements.
		/// </summary>
		public RBE(RBE.BBE copyFactory) 
		{
			if (null == copyFactory)
			{
				throw new System.ArgumentNullException("copyFactory");
			}
			df = copyFactory;
		}

		/// <summary>
		/// Specifies whether the values of the node maps of the source graph are copied.
		/// </summary>
		public virtual bool R 
		{
			get
			{
				return copyNodeMaps;
			}
			
			set
			{
				copyNodeMaps = value;
			}
			
		}

		/// <summary>
		/// Specifies whether the values of the edge maps of the source graph are copied.
		/// </summary>
		public virtual bool K 
		{
			get
			{
				return copyEdgeMaps;
			}
			
			set
			{
				copyEdgeMaps = value;
			}
			
		}

		/// <summary>
		/// Specifies whether the values of the data providers registered with the source graph are copied.
		/// </summary>
		public virtual bool F 
		{
			get
			{
				return copyDataProviders;
			}
			
			set
			{
				copyDataProviders = value;
			}
			
		}

		/// <summary>
		/// Copies all elements of the specified source graph into the target graph.
		/// </summary>
		/// <param name="source">the graph that contains the elements to duplicate
		/// </param>
		/// <param name="target">contains the duplicates of the source graph's elements
		/// </param>
		/// <returns> the list of the created nodes
		/// </returns>
		public virtual VSE V(Graph source, Graph target) 
		{
			return V(source, G(source), target);
		}

		/// <summary>
		/// This convenience method creates a duplicate of the source graph.
		/// </summary>
		/// <param name="source">the graph to be duplicated</param>
		/// <returns>the new graph that holds the copy</returns>
		public virtual Graph V(Graph source) 
		{
			return V(source, G(source));
		}

		/// <summary>
		/// Copies the specified nodes of the source graph, and the edges between them, into a new graph.
		/// </summary>
		/// <param name="source">the source graph</param>
		/// <param name="nodes">the nodes of the source graph to copy</param>
		/// <returns>the new graph that holds the copy</returns>
		public virtual Graph V(Graph source, REE nodes) 
		{
			// The decorated factory is built before the target graph exists, so a data map can
			// only be registered with the target in the pre-copy hook, which runs after the target
			// is created.
			RBE.BBE factory = Decorate(df, source);
			// The target comes from the decorated factory, whose Z passes through every wrapper to
			// the innermost factory.
			Graph target = Z(factory, source);
			CopyElements(factory, source, nodes, null, target);
			return target;
		}

		/// <summary>
		/// Gets and sets the copy factory that creates the new graph elements during the copy operation.
		/// </summary>
		public virtual RBE.BBE I
		{
			get{
				return df;
			}

			set
			{
				if (value == null) 
				{
					throw new System.ArgumentNullException();
				}
				df = value;
			}
			
		}

		private RBE.BBE df;
		private bool copyDataProviders;
		private bool copyNodeMaps;
		private bool copyEdgeMaps;
		
		/// <param name="factory">the copy factory used for the copy operation</param>
		/// <param name="source">the graph to copy</param>
		/// <returns>a new empty target graph for storing the copy of the input graph</returns>
		protected virtual Graph Z(RBE.BBE factory, Graph source) 
		{
			return factory.Z();
		}

		/// <summary>
		/// Wrapping order decides call order. With all three options on, the last data provider key
		/// is outermost, so its pre-copy hook runs first and its post-copy hook runs last. Node
		/// maps stay innermost.
		/// </summary>
		private RBE.BBE Decorate(RBE.BBE factory, Graph source)
		{
			if (copyNodeMaps)
			{
				factory = new RBE.NBE(factory);
			}
			if (copyEdgeMaps)
			{
				factory = new RBE.PBE(factory);
			}
			if (copyDataProviders)
			{
				// One wrapper is added per key registered with the source. With three keys, three
				// wrappers are stacked on the chosen factory.
				object[] keys = source.KE;
				for (int i = 0;i < keys.Length;i++)
				{
					object key = keys[i];
					factory = new RBE.LBE(factory, key);
				}
			}
			return factory;
		}

		/// <param name="source">the graph with elements to copy</param>
		/// <param name="nodes">the nodes to copy</param>
		/// <param name="target">the graph to contain the copy</param>
		public virtual VSE V(Graph source, REE nodes, Graph target)
		{
			return CopyElements(Decorate(df, source), source, nodes, null, target);
		}

		/// <param name="source">the graph with elements to copy</param>
		/// <param name="nodes">the nodes to copy</param>
		/// <param name="edges">the edges to copy</param>
		/// <param name="target">the graph to contain the copy</param>
		public virtual VSE V(Graph source, REE nodes, YBE edges, Graph target)
		{
			return CopyElements(Decorate(df, source), source, nodes, edges, target);
		}

		/// <summary>
		/// Nodes are always copied before edges, because an edge copy needs the copies of both of
		/// its end nodes.
		/// </summary>
		private VSE CopyElements(RBE.BBE factory, Graph source, REE nodes, YBE edges, Graph target)
		{
			Q(factory, source, target);
			VSE result = new VSE();

			IVC nodeCopies = O(); // copies for source nodes
			IVC edgeCopies = D(); // copies for source edges

			// When source and target are the same graph, each copy joins the node list being
			// walked, so a live cursor would also meet the copies and could keep going forever.
			if (source == target)
			{
				// iterate over a snapshot, since the copies are added to the same graph
				nodes = new VSE(nodes).OS();
			}

			while (nodes.O)
			{
				KSE origNode = nodes.RE;
				KSE copyNode = U(factory, target, origNode);
				nodeCopies.D(origNode, copyNode);
				result.M(copyNode);
				nodes.G();
			}

			YBE edgeCursor = edges != null ? edges : H(source);
			// Same reason as for the nodes: copying an edge into the source graph adds it to the
			// edge list under the cursor, so the loop walks a snapshot instead.
			if (source == target)
			{
				edgeCursor = new UBE(edgeCursor).DS();
			}

			while (edgeCursor.O)
			{
				ABE origEdge = edgeCursor.PE;
				KSE src = (KSE) nodeCopies.M(origEdge.O);
				KSE tgt = (KSE) nodeCopies.M(origEdge.G);
				// An edge is copied only when both of its end nodes were copied. Edges that leave
				// the chosen node set, or come from a caller's edge cursor with an uncopied end,
				// are skipped without error.
				if (src != null && tgt != null)
				{
					ABE copyEdge = J(factory, target, src, tgt, origEdge);
					// D is virtual and an override may return null, so edge copies are recorded
					// only when a map was provided. The post-copy hook then receives that null
					// map.
					if (edgeCopies != null)
					{
						edgeCopies.D(origEdge, copyEdge);
					}
				}
				edgeCursor.G();
			}

			// The post-copy hook runs after every element exists, so wrappers can rely on complete
			// node and edge mappings.
			M(factory, source, target, nodeCopies, edgeCopies);

			return result;
		}

		/// <summary>
		/// pre copy hook.
		/// </summary>
		protected virtual void Q(RBE.BBE factory, Graph source, Graph target)
		{
			factory.Q(source, target);
		}

		/// <summary>
		/// post copy hook.
		/// </summary>
		protected virtual void M(RBE.BBE factory, Graph source, Graph target, IVC nodeCopies, IVC edgeCopies)
		{
			factory.M(source, target, nodeCopies, edgeCopies);
		}

		/// <summary>
		/// This method provides the map used to store the mapping from
		/// original edges to their copies.
		/// </summary>
		/// <returns> an empty map</returns>
		protected virtual IVC D()
		{
			return new VAC();
		}

		protected virtual ABE J(RBE.BBE factory, Graph target, KSE source, KSE targetNode, ABE original)
		{
			return factory.I(target, source, targetNode, original);
		}

		/// <param name="source">the graph to handle its edge cursor</param>
		/// <returns> the cursor to get the edges from</returns>
		protected virtual YBE H(Graph source)
		{
			return source.ZS();
		}

		protected virtual KSE U(RBE.BBE factory, Graph target, KSE original)
		{
			return factory.V(target, original);
		}

		/// <summary>
		/// This method provides the map used to store the mapping from
		/// original nodes to their copies.
		/// </summary>
		/// <returns> an empty map</returns>
		protected virtual IVC O()
		{
			return new VAC();
		}
		
		/// <summary>
		/// This method provides the nodes of the source graph that should be copied.
		/// </summary>
		/// <param name="source">the graph to be duplicated</param>
		/// <returns>the cursor over the nodes to copy</returns>
		protected virtual REE G(Graph source)
		{
			return source.IS();
		}

		/// <summary>
		/// Base class for copy factories that delegate the creation of elements to another factory
		/// and get notified about each copied element.
		/// </summary>
		public abstract class EBE:RBE.BBE
		{
			private readonly RBE.BBE inner;

			/// <summary>
			/// Creates a copy factory that delegates the creation of the new graph structure to the given factory.
			/// </summary>
			/// <param name="delegatingFactory">the copy factory to be used internally for creation of the new graph structure</param>
			protected EBE(RBE.BBE delegatingFactory)
			{
				if (null == delegatingFactory)
				{
					throw new System.ArgumentNullException("delegatingFactory");
				}
				this.inner = delegatingFactory;
			}

			public virtual void Q(Graph source, Graph target)
			{
				// The wrapper's own pre hook runs before the inner factory's, while the post hook
				// below runs the inner factory first. The outermost wrapper therefore encloses all
				// others, like nested brackets.
				D(source, target);
				this.inner.Q(source, target);
			}

			public virtual void M(Graph source, Graph target, IVC nodeCopies, IVC edgeCopies)
			{
				this.inner.M(source, target, nodeCopies, edgeCopies);
				J(source, target, nodeCopies, edgeCopies);
			}

			public virtual KSE V(Graph target, KSE original)
			{
				// The inner factory creates the element and this wrapper is told afterwards, so
				// every layer sees the same copy. The notification is skipped when the original is
				// null.
				KSE copy = this.inner.V(target, original);
				if (original != null)
				{
					H(original, copy);
				}
				return copy;
			}

			public virtual Graph Z()
			{
				return inner.Z();
			}
			
			/// <summary>
			/// This hook method is called before the copy operation starts.
			/// </summary>
			/// <param name="source">the graph that contains the elements to be copied</param>
			/// <param name="target">the graph that contains the copies of the source graph's elements</param>
			protected virtual void D(Graph source, Graph target)
			{
			}

			/// <summary>
			/// This hook method is called after the copy operation.
			/// </summary>
			/// <param name="source">the graph that contains the elements to be copied</param>
			/// <param name="target">the graph that contains the copies of the source graph's elements</param>
			protected virtual void J(Graph source, Graph target, IVC nodeCopies, IVC edgeCopies)
			{
			}

			/// <summary>
			/// This hook method is called when a node has been copied.
			/// </summary>
			/// <param name="original">the original node</param>
			/// <param name="copy">the copy of the original node</param>
			protected virtual void H(KSE original, KSE copy)
			{
			}

			/// <summary>
			/// This hook method is called when an edge has been copied.
			/// </summary>
			/// <param name="original">the original edge</param>
			/// <param name="copy">the copy of the original edge</param>
			protected virtual void H(ABE original, ABE copy)
			{
			}

			public virtual ABE I(Graph target, KSE source, KSE targetNode, ABE original)
			{
				ABE copy = this.inner.I(target, source, targetNode, original);
				if (original != null)
				{
					H(original, copy);
				}
				return copy;
			}
		}

		/// <summary>
		/// Copy factory that copies the values of the data provider registered under a key with the source graph
		/// into a data map registered under the same key with the target graph.
		/// Subclasses provide the data map via <c>U</c>.
		/// </summary>
		public abstract class SBE:RBE.EBE
		{
			protected readonly object P;
			private WBE dataMap;

			/// <summary>
			/// Hook method.
			/// </summary>
			/// <param name="graph">the graph to work on</param>
			/// <returns>a new data map for storing the data</returns>
			protected abstract WBE U(Graph graph);
			
			protected SBE(RBE.BBE delegatingFactory, object key):base(delegatingFactory)
			{
				this.P = key;
			}

			protected override void D(Graph source, Graph target)
			{
				base.D(source, target);
				// reuse the data map registered with the target graph, otherwise register a new one
				object existing = target.RE(this.P);
				this.dataMap = existing as WBE;
				if (this.dataMap == null)
				{
					this.dataMap = U(target);
					if (existing == null || source != target)
					{
						target.LC(this.P, this.dataMap);
					}
				}
			}

			/// <param name="graph">the graph to work on</param>
			/// <returns>the data map holding the copied values</returns>
			protected virtual WBE O(Graph graph)
			{
				// O creates a map lazily only if the pre-copy hook never ran. Such a map is not
				// registered with any graph.
				if (this.dataMap == null)
				{
					this.dataMap = U(graph);
				}
				return this.dataMap;
			}
		}

		/// <summary>
		/// Implementation of a copy factory that copies the node values of a data provider.
		/// </summary>
		public class CBE:RBE.SBE
		{
			/// <summary>
			/// Creates a copy factory that copies the node values of a data provider.
			/// </summary>
			/// <param name="key">the data provider key</param>
			public CBE(RBE.BBE delegatingFactory, object key):base(delegatingFactory, key)
			{
			}

			protected override WBE U(Graph graph)
			{
				return graph.XS();
			}

			protected override void H(KSE original, KSE copy)
			{
				base.H(original, copy);
				OBE provider = original.H.RE(this.P);
				if (provider != null)
				{
					object value = G(this.P, original, copy, provider.Q(original));
					// The value is written even when it is null, unlike in LBE.
					O(copy.H).H(copy, value);
				}
			}

			protected virtual object G(object key, KSE original, KSE copy, object value)
			{
				return value;
			}
		}

		/// <summary>
		/// Implementation of a copy factory that copies the values of all node maps.
		/// </summary>
		public class NBE:RBE.EBE
		{
			private IEE[] sourceMaps;
			private IEE[] copyMaps;

			/// <summary>
			/// Creates a copy factory that copies the values of all node maps of the source graph.
			/// Any node map in the source graph will have a counterpart in the copy that maps the copies of the
			/// nodes to the same values as the original.
			/// </summary>
			public NBE(RBE.BBE delegatingFactory):base(delegatingFactory)
			{
			}

			protected override void D(Graph source, Graph target)
			{
				base.D(source, target);
				this.sourceMaps = source.NC;
				// One fresh node map is made in the target for each node map of the source, and
				// the two arrays share index order: copyMaps[i] receives the values of
				// sourceMaps[i].
				copyMaps = new IEE[this.sourceMaps.Length];
				for (int i = 0; i < this.sourceMaps.Length; i++)
				{
					copyMaps[i] = target.XS();
				}
			}

			protected override void H(KSE original, KSE copy)
			{
				base.H(original, copy);
				for (int i = 0; i < this.sourceMaps.Length; i++)
				{
					IEE sourceMap = this.sourceMaps[i];
					IEE copyMap = copyMaps[i];
					// Every copied node gets a value for every map, including the value returned
					// for nodes that have none set.
					object value = G(original, copy, sourceMap.Q(original));
					copyMap.H(copy, value);
				}
			}
			
			/// <summary>
			/// This method is called for each original/copy pair of node map values.
			/// </summary>
			/// <param name="original">an original node</param>
			/// <param name="copy">the copy of the original node</param>
			/// <param name="value">the value of the original node</param>
			/// <returns>the value to be attached to the copy node</returns>
			protected virtual object G(KSE original, KSE copy, object value)
			{
				return value;
			}
		}

		/// <summary>
		/// Implementation of a copy factory that copies the values of all edge maps.
		/// </summary>
		public class PBE:RBE.EBE
		{
			private XBE[] sourceMaps;
			private XBE[] copyMaps;

			/// <summary>
			/// Creates a copy factory that copies the values of all edge maps of the source graph.
			/// </summary>
			public PBE(RBE.BBE delegatingFactory):base(delegatingFactory)
			{
			}

			protected override void D(Graph source, Graph target)
			{
				base.D(source, target);
				this.sourceMaps = source.PC;
				// Same index pairing as in NBE: copyMaps[i] mirrors sourceMaps[i].
				copyMaps = new XBE[this.sourceMaps.Length];
				for (int i = 0;i < this.sourceMaps.Length;i++)
				{
					copyMaps[i] = target.BC();
				}
			}

			protected override void H(ABE original, ABE copy)
			{
				base.H(original, copy);
				for (int i = 0;i < this.sourceMaps.Length;i++)
				{
					XBE sourceMap = this.sourceMaps[i];
					XBE copyMap = copyMaps[i];
					object value = G(original, copy, sourceMap.Q(original));
					copyMap.H(copy, value);
				}
			}

			/// <summary>
			/// This method is called for each original/copy pair of edge map values.
			/// </summary>
			/// <param name="original">an original edge</param>
			/// <param name="copy">the copy of the original edge</param>
			/// <param name="value">the value of the original edge</param>
			/// <returns>the value to be attached to the copy edge</returns>
			protected virtual object G(ABE original, ABE copy, object value)
			{
				return value;
			}
		}

		/// <summary>
		/// Implementation of a copy factory that copies the node and edge values of a data provider.
		/// Values that are <c>null</c> are not copied.
		/// </summary>
		public class LBE:RBE.SBE
		{
			/// <summary>
			/// Creates a copy factory that copies the node and edge values of a data provider.
			/// </summary>
			/// <param name="key">the data provider key</param>
			public LBE(RBE.BBE delegatingFactory, object key):base(delegatingFactory, key)
			{
			}

			protected override WBE U(Graph graph)
			{
				return TJC.F();
			}

			protected override void H(KSE original, KSE copy)
			{
				base.H(original, copy);
				OBE provider = original.H.RE(this.P);
				if (provider != null)
				{
					object value = G(this.P, original, copy, provider.Q(original));
					// Null values are skipped, so the copy's map entry stays unset instead of
					// being set to null.
					if (null != value)
					{
						O(copy.H).H(copy, value);
					}
				}
			}
			
			protected override void H(ABE original, ABE copy)
			{
				base.H(original, copy);
				OBE provider = original.H.RE(this.P);
				if (provider != null)
				{
					object value = G(this.P, original, copy, provider.Q(original));
					if (null != value)
					{
						O(copy.H).H(copy, value);
					}
				}
			}
			
			protected virtual object G(object key, KSE original, KSE copy, object value)
			{
				return value;
			}
			
			protected virtual object G(object key, ABE original, ABE copy, object value)
			{
				return value;
			}
		}

		/// <summary>
		/// Implementation of a copy factory that copies the edge values of a data provider.
		/// </summary>
		public class TBE:RBE.SBE
		{
			/// <summary>
			/// Creates a copy factory that copies the edge values of a data provider.
			/// </summary>
			/// <param name="key">the data provider key</param>
			public TBE(RBE.BBE delegatingFactory, object key):base(delegatingFactory, key)
			{
			}

			protected override WBE U(Graph graph)
			{
				return graph.BC();
			}

			protected override void H(ABE original, ABE copy)
			{
				base.H(original, copy);
				OBE provider = original.H.RE(this.P);
				if (provider != null)
				{
					object value = provider.Q(original);
					// The hook G can rewrite the value before it is stored. Null is stored as is.
					O(copy.H).H(copy, G(this.P, original, copy, value));
				}
			}

			protected virtual object G(object key, ABE original, ABE copy, object value)
			{
				return value;
			}
		}

		/// <summary>
		/// Factory interface providing creation of new graph elements during the copy operation.
		/// </summary>
		public interface BBE
		{
			/// <summary>
			/// Creates the copy of a node.
			/// </summary>
			/// <param name="target">the graph to be the owner of the copied node</param>
			/// <param name="original">the original node to duplicate</param>
			/// <returns>the copy of the node</returns>
			KSE V(Graph target, KSE original);

			/// <summary>
			/// Creates the copy of an edge.
			/// </summary>
			/// <param name="target">the graph to be the owner of the copied edge</param>
			/// <param name="source">the source node of the copy</param>
			/// <param name="targetNode">the target node of the copy</param>
			/// <param name="original">the original edge to duplicate</param>
			/// <returns>the copy of the edge</returns>
			ABE I(Graph target, KSE source, KSE targetNode, ABE original);

			/// <summary>
			/// Provides the target graph to contain all new copies of graph elements.
			/// </summary>
			/// <returns>
			/// a new empty graph.
			/// </returns>
			Graph Z();

			/// <summary>
			/// Notification method that is called before the actual copy operation starts.
			/// </summary>
			void Q(Graph source, Graph target);

			/// <summary>
			/// Notification method that is called after the copy operation.
			/// </summary>
			/// <param name="nodeCopies">contains the mapping of original nodes to their copies</param>
			/// <param name="edgeCopies">contains the mapping of original edges to their copies</param>
			void M(Graph source, Graph target, IVC nodeCopies, IVC edgeCopies);
		}
	}
}
