using System;
using System.Collections.Generic;
using YDimension = zaldaNia.Algorithms.Geometry.YDimension;
using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
using Rectangle2D = zaldaNia.Algorithms.Geometry.Rectangle2D;
using Edge = zaldaNia.Algorithms.Edge;
using EdgeList = zaldaNia.Algorithms.EdgeList;
using IEdgeCursor = zaldaNia.Algorithms.IEdgeCursor;
using IDataProvider = zaldaNia.Algorithms.IDataProvider;
using INodeCursor = zaldaNia.Algorithms.INodeCursor;
using INodeMap = zaldaNia.Algorithms.INodeMap;
using InvalidGraphStructureException = zaldaNia.Algorithms.InvalidGraphStructureException;
using Node = zaldaNia.Algorithms.Node;
using Trees = zaldaNia.Algorithms.Trees;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// A tree layout algorithm for undirected trees and trees with directed edges.
	/// </summary>
	/// <remarks>
	/// Directed edges are considered to have the semantics parent to child.  
	/// </remarks>
	/// <seealso cref="AspectRatioNodePlacer"/>
	/// <seealso cref="DefaultNodePlacer"/>
	public class AspectRatioTreeLayout : MultiStageLayout
	{
		/// <summary>
		/// Node data provider key for a user defined aspect ratio of a subtree layout.
		/// </summary>
		/// <remarks>
		/// Valid values are positive double values which
		/// are used to overwrite the aspect ratio for a given subtree.
		/// </remarks>
		/// <see cref="AspectRatio"/>
		public static readonly zaldaNia.Algorithms.NodeDpKey<double> SubtreeAspectRatioDpKey = new zaldaNia.Algorithms.NodeDpKey<double>(typeof(AspectRatioTreeLayout), "SubtreeAspectRatioDpKey");
		
		/// <summary> Node key for data provider for setting the root placement strategy for a local root.
		/// </summary>
		/// <seealso cref="RootPlacement">
		/// </seealso>
		public static readonly zaldaNia.Algorithms.NodeDpKey<RootPlacement> RootPlacementDpKey = new zaldaNia.Algorithms.NodeDpKey<RootPlacement>(typeof(AspectRatioTreeLayout), "RootPlacementDpKey");
		
		/// <summary> Node key for data provider for setting the routing policy for the children of a local root
		/// node.
		/// </summary>
		/// <seealso cref="SubtreeArrangement">
		/// </seealso>
		public static readonly zaldaNia.Algorithms.NodeDpKey<SubtreeArrangement> SubtreeRoutingPolicyDpKey = new zaldaNia.Algorithms.NodeDpKey<SubtreeArrangement>(typeof(AspectRatioTreeLayout), "SubtreeRoutingPolicyDpKey");
		
		/// <summary> Node data provider key for marking the root of the tree.
		/// A true value for a node declares it as potential root; the first
		/// such node is used as root.
		/// </summary>
		public static readonly zaldaNia.Algorithms.NodeDpKey<bool> SelectedRootDpKey = TreeLayout.SelectedRootDpKey;

		/// <summary>
		/// Sets the preferred minimal horizontal distance between two nodes on the same level.
		/// </summary>
		/// <value>The horizontal distance.</value>
		/// <remarks>This method throws an <see cref="ArgumentException"/>  if the given double is negative.</remarks>
		public virtual double HorizontalDistance
		{
			get
			{
				return horizontalDistance;
			}
			set
			{
				if (value < 0)
					throw new ArgumentException();
				horizontalDistance = value;
			}
		}

		
		/// <summary>
		/// Sets the preferred minimal vertical distance between two nodes on the same level.
		/// </summary>
		/// <value>The vertical distance.</value>
		/// <remarks>This method throws an <see cref="ArgumentException"/>  if the given double is negative.</remarks>
		public virtual double VerticalDistance
		{
			get
			{
				return verticalDistance;
			}
			set
			{
				if (value < 0)
					throw new ArgumentException();
				verticalDistance = value;
			}
		}

		/// <summary>
		/// Sets whether the component layout stage is enabled.
		/// </summary>
		/// <value><c>true</c> if component layout should be enabled; otherwise, <c>false</c>.</value>
		/// <seealso cref="MultiStageLayout.ComponentLayoutEnabled" />
		public override bool ComponentLayoutEnabled
		{
			set
			{
				base.ComponentLayoutEnabled = value;
			}
		}

		/// <summary>
		/// Sets whether the hide groups stage is enabled.
		/// </summary>
		/// <value><c>true</c> if hiding group nodes should be enabled; otherwise, <c>false</c>.</value>
		/// <seealso cref="MultiStageLayout.HideGroupsStageEnabled" />
		public override bool HideGroupsStageEnabled
		{
			set
			{
				base.HideGroupsStageEnabled = value;
			}
		}

		/// <summary>
		/// Sets whether the layout should place edges with the same source and target.
		/// </summary>
		/// <value><c>true</c> if self loop routing should be enabled; otherwise, <c>false</c>.</value>
		/// <seealso cref="MultiStageLayout.SelfLoopRouterEnabled" />
		public override bool SelfLoopRouterEnabled
		{
			set
			{
				base.SelfLoopRouterEnabled = value;
			}
		}

		/// <summary>
		/// Sets whether the parallel edge router stage is enabled. 
		/// </summary>
		/// <value><c>true</c> if parallel edge routing should be enabled; otherwise, <c>false</c>.</value>
		/// <seealso cref="MultiStageLayout.ParallelEdgeRouterEnabled" />
		public override bool ParallelEdgeRouterEnabled
		{
			set
			{
				base.ParallelEdgeRouterEnabled = value;
			}
		}

		/// <summary>
		/// Performs the layout on the given graph.
		/// </summary>
		public override void ApplyLayoutCore(LayoutGraph graph)
		{
			// Rejects anything that is not a tree before any state is changed.
			if (!Trees.IsTree(graph))
				throw new InvalidGraphStructureException("Graph is not a tree");

			// Existing bends are reset because every edge is rerouted from scratch.
			LayoutGraphUtilities.ResetPaths(graph, true);

			this.graph = graph;
			Node root = null;
			IDataProvider selectedRoot = graph.GetDataProvider(SelectedRootDpKey);
			if (selectedRoot != null)
			{
				INodeCursor nc = graph.GetNodeCursor();
				while (nc.Ok)
				{
					Node node = nc.Node;
					if (selectedRoot.GetBool(node))
					{
						root = node;
						break;
					}
					nc.Next();
				}
			}
			if (root == null)
				root = Trees.GetRoot(graph);
			
			EdgeList reversedEdges;

			// Orients every edge away from the root. The returned edges are flipped back, with
			// their layouts, after placement so that callers keep their edge directions.
			reversedEdges = Trees.DirectTree(graph, root);
			lspecificInfo = new TreeNodeInfo(graph, root);
			
			// The per node info map lives only for this pass and is disposed before the edges are
			// restored.
			infoMap = graph.CreateNodeMap();
			// Sizes are computed bottom up first, because placement reads every subtree's size and
			// offsets.
			SetNodeSizeInfo(root);
			SetPositions(root); 
			graph.DisposeNodeMap(infoMap);

			while (!reversedEdges.IsEmpty())
			{
				Edge edge = reversedEdges.PopEdge();
				LayoutGraphUtilities.ReverseEdgeLayout(graph.GetLayout(edge));
				graph.ReverseEdge(edge);
			}
			LayoutGraphUtilities.RemoveDuplicateBends(graph);
		}

		/// <summary>
		/// Calculates aspect ratio for subtree rooted at localRoot.
		/// </summary>
		protected virtual double GetAspectRatio(Node localRoot)
		{
			IDataProvider provider = graph.GetDataProvider(SubtreeAspectRatioDpKey);
			if (provider == null)
				return this.AspectRatio;
			object value = provider.Get(localRoot);
			// Values that are not IConvertible fall back to the global ratio. A zero or negative
			// value read from the provider is not checked here.
			if (value is IConvertible)
				return LangSupport.ConvertToDouble((IConvertible) value);
			return this.AspectRatio;
		}


		/// <summary>
		/// Recursively sizes the subtree rooted at node. Children are sized before
		/// arrangeSuccessorsInRow, which reads their info and also writes rowCount into this node's
		/// info.
		/// </summary>
		private SubtreeLayoutInfo SetNodeSizeInfo(Node node)
		{
			SubtreeLayoutInfo info = new SubtreeLayoutInfo();
			infoMap.Set(node, info);
			if (lspecificInfo.IsLeaf(node))
			{
				info.subtreeWidth = graph.GetWidth(node);
				info.subtreeHeight = graph.GetHeight(node);
			} 
			else
			{
				RootPlacement placement = GetRootPlacement(node);
				SubtreeArrangement arrangement = GetSubtreeArrangement(node);
				YDimension successorDim = null;
				INodeCursor succCur = node.GetSuccessorCursor();
				while (succCur.Ok)
				{
					Node succNode = succCur.Node;
					SetNodeSizeInfo(succNode);
					succCur.Next();
				}
				// Must run after the children loop; it also sets info.rowCount, which the check
				// below depends on.
				successorDim = arrangeSuccessorsInRow(node, GetAspectRatio(node));
				if (RootPlacement.Top.Equals(placement))
				{
					info.subtreeHeight = graph.GetHeight(node) + 2*bendDistance + successorDim.Height;
					info.subtreeWidth = System.Math.Max(graph.GetWidth(node), successorDim.Width);
				} 
				else
				{
					double nodewidth = graph.GetWidth(node);
					double nodeheight = graph.GetHeight(node);

					// Compares the area with children below the root against the area with
					// children beside it. Corner placement picks the smaller one.
					double horizPlacementDim = System.Math.Max(nodewidth, successorDim.Width + 2*bendDistance) *
						(nodeheight + successorDim.Height + 2*bendDistance);
					double sideBySitePlacementDim = (nodewidth + 2*bendDistance + successorDim.Width) *
						System.Math.Max(nodeheight, successorDim.Height + 2*bendDistance);
					double dimx;
					double dimy;
					// A single row under a non-horizontal arrangement uses the vertical spacing
					// instead of two bend distances. SetPositions repeats this test and must stay
					// in step with it.
					if (info.rowCount <= 1 && !SubtreeArrangement.Horizontal.Equals(arrangement))
					{
						dimy = verticalDistance + successorDim.Height;
					} 
					else
					{
						dimy = 2*bendDistance + successorDim.Height;
					}
					// When the bend distance is not below the node width, the children are
					// indented past the whole node instead of two bend distances. SetPositions
					// uses the same rule.
					if (bendDistance < nodewidth)
					{
						dimx = System.Math.Max(nodewidth, successorDim.Width + 2*bendDistance);
					} 
					else
					{
						dimx = System.Math.Max(nodewidth, successorDim.Width + bendDistance + nodewidth);
					}
					if (RootPlacement.Corner.Equals(placement))
					{
						if (horizPlacementDim < sideBySitePlacementDim)
						{
							// place children under node, but make sure not to take the space to the right of the root
							dimy += nodeheight;
							if (bendDistance < nodewidth)
							{
								dimx = System.Math.Max(nodewidth, successorDim.Width + 2*bendDistance);
							} 
							else
							{
								dimx = System.Math.Max(nodewidth, successorDim.Width + bendDistance + nodewidth);
							}
						} 
						else
						{
							info.isSideAligned = true;
							// place children to the right of node
							dimy = System.Math.Max(dimy, nodeheight);
							dimx = nodewidth + successorDim.Width + 2*bendDistance;
						}
					} 
					else if (RootPlacement.CornerSide.Equals(placement))
					{
						info.isSideAligned = true;
						// place children to the right of node
						dimy = System.Math.Max(dimy, nodeheight);
						dimx = nodewidth + successorDim.Width + 2*bendDistance;
					} 
					else
					{
						dimy += nodeheight;
						if (bendDistance < nodewidth)
						{
							dimx = System.Math.Max(nodewidth, successorDim.Width + 2*bendDistance);
						} 
						else
						{
							dimx = System.Math.Max(nodewidth, successorDim.Width + bendDistance + nodewidth);
						}
					}
					info.subtreeWidth = dimx;
					info.subtreeHeight = dimy;
				}
				info.extent = successorDim;
			}
			return info;
		}

		/// <summary>
		/// Arrange the already dimensioned successor's in a row.
		/// </summary>
		/// <returns> the dimension of the successor's arrangement.
		/// </returns>
		private YDimension arrangeSuccessorsInRow(Node node, double aspectRatio)
		{
			double hBendDist = horizontalDistance;
			double vBendDist = verticalDistance;
			SubtreeArrangement arrangement = GetSubtreeArrangement(node);

			Rectangle2D[] baseDims = new Rectangle2D[node.OutDegree];
			Rectangle2D boundingBox = new Rectangle2D();
			int rows;
			int idx = 0;
			INodeCursor successors = new zaldaNia.Algorithms.NodeList(GetSuccessors(node)).Nodes();
			if (SubtreeArrangement.Horizontal.Equals(arrangement))
			{
				// A horizontal arrangement needs room for the horizontal bend above each child, so
				// a bend distance is added to the vertical gap.
				vBendDist += bendDistance;
				INodeCursor sizeCursor = successors;
				while (sizeCursor.Ok)
				{
					Node succNode = sizeCursor.Node;
					SubtreeLayoutInfo info = (SubtreeLayoutInfo) infoMap.Get(succNode);
					baseDims[idx++] = new Rectangle2D(0, 0, info.subtreeWidth + hBendDist, info.subtreeHeight + vBendDist);
					sizeCursor.Next();
				}
				rows = LayoutGraphUtilities.ArrangeRectangleRows(baseDims, boundingBox, aspectRatio, RowAlignment.Leading);
				idx = 0;
				successors.ToFirst();
				INodeCursor offsetCursor = successors;
				while (offsetCursor.Ok)
				{
					Node succNode = offsetCursor.Node;
					SubtreeLayoutInfo info = (SubtreeLayoutInfo) infoMap.Get(succNode);
					Rectangle2D dims = baseDims[idx++];
					info.offsetX = dims.left;
					info.offsetY = dims.top;
					offsetCursor.Next();
				}
			} 
			else 
			{
				hBendDist += bendDistance;
				INodeCursor sizeCursor = successors;
				while (sizeCursor.Ok)
				{
					Node succNode = sizeCursor.Node;
					SubtreeLayoutInfo info = (SubtreeLayoutInfo) infoMap.Get(succNode);
					// Swapped so the packer lays out columns; the bounding box and offsets are
					// swapped back below.
					baseDims[idx++] = new Rectangle2D(0, 0, info.subtreeHeight + vBendDist, info.subtreeWidth + hBendDist);
					sizeCursor.Next();
				}
				rows = LayoutGraphUtilities.ArrangeRectangleRows(baseDims, boundingBox, 1.0d / aspectRatio, RowAlignment.Leading);
				boundingBox.SetFrame(boundingBox.Y, boundingBox.X, boundingBox.Height, boundingBox.Width);
				idx = 0;
				successors.ToFirst();
				INodeCursor offsetCursor = successors;
				while (offsetCursor.Ok)
				{
					Node succNode = offsetCursor.Node;
					SubtreeLayoutInfo info = (SubtreeLayoutInfo) infoMap.Get(succNode);
					Rectangle2D dims = baseDims[idx++];
					info.offsetX = dims.top;
					info.offsetY = dims.left;
					offsetCursor.Next();
				}
			}
			((SubtreeLayoutInfo) infoMap.Get(node)).rowCount = rows;
			// Subtracts the spacing that pads the last box. Example: two 50 wide boxes with 10
			// spacing pack to 120, and removing 10 gives 110.
			return new YDimension(boundingBox.Width - boundingBox.X - hBendDist, boundingBox.Height - boundingBox.Y - vBendDist);
		}

		/// <summary>
		/// Gets the successors of the given local root. The successors can be arranged in a custom manner.
		/// </summary>
		/// <remarks>
		/// This method is used internally to retrieve the successors of a local root for the arrangement step.
		///  Subclasses may override this method to customize the order of the successors and hence their arrangement.
		/// </remarks>
		/// <param name="localRoot">the local root</param>
		/// <returns>a cursor over the nodes of the local root's successors</returns>
		protected virtual INodeCursor GetSuccessors(Node localRoot)
		{
			// Sorting changes the graph's out edge order itself, so SetPositions later walks the
			// edges in the sorted order.
			if (comparer != null)
			{
				localRoot.SortOutEdges(comparer);
			}
			return localRoot.GetSuccessorCursor();
		}


		/// <summary>
		/// Gets or sets the comparer that is used internally to sort the outgoing edges of local roots.
		/// </summary>
		/// <value>The comparer.</value>
		/// <remarks>
		/// You can use this to determine how the successors are sorted. This sorting influences the order in which the 
		/// successors are arranged around their predecessor and consequently the geometry of the final drawing.
		/// </remarks>
		public virtual IComparer<object> Comparer
		{
			get
			{
				return comparer;
			}
			set
			{
				comparer = value;
			}
		}
		/// <summary>
		/// Places the children of node at base position plus stored offsets, then recurses into
		/// them before routing each edge, so a child's location is final when its bends are built.
		/// </summary>
		private void SetPositions(Node node)
		{
			SubtreeLayoutInfo info = (SubtreeLayoutInfo) infoMap.Get(node);
			RootPlacement placement = GetRootPlacement(node);
			SubtreeArrangement arrangement = GetSubtreeArrangement(node);
			double posx;
			double posy;
			if (RootPlacement.Top.Equals(placement))
			{
				posy = graph.GetY(node) + graph.GetHeight(node) + 2*bendDistance;
				posx = graph.GetCenterX(node) - (info.extent != null ? info.extent.Width/2 : 0);
			} 
			else
			{
				double nodeWidth = graph.GetWidth(node);
				if (info.isSideAligned)
				{
					// Must stay in step with the width and height rules in SetNodeSizeInfo, or the
					// children drift out of the space they were given.
					if (info.rowCount <= 1 && !SubtreeArrangement.Horizontal.Equals(arrangement))
					{
						posy = graph.GetY(node) + verticalDistance;
					} 
					else 
					{
						posy = graph.GetY(node) + 2*bendDistance;
					}
					posx = graph.GetX(node) + nodeWidth + 2*bendDistance;
				} 
				else 
				{
					if (info.rowCount <= 1 && !SubtreeArrangement.Horizontal.Equals(arrangement))
					{
						posy = graph.GetY(node) + graph.GetHeight(node) + verticalDistance;
					} 
					else 
					{
						posy = graph.GetY(node) + graph.GetHeight(node) + 2*bendDistance;
					}
					if (bendDistance < nodeWidth)
					{
						posx = graph.GetX(node) + 2*bendDistance;
					} 
					else 
					{
						posx = graph.GetX(node) + bendDistance + nodeWidth;
					}
				}
			}

			IEdgeCursor outEdges = node.GetOutEdgeCursor(null);
			while (outEdges.Ok)
			{
				Edge edge = outEdges.Edge;
				Node succ = edge.Target;
				SubtreeLayoutInfo childInfo = (SubtreeLayoutInfo) infoMap.Get(succ);
				// A top placed child is centred in its subtree's box, as SetNodeSizeInfo sized it and
				// as its own children are placed around its centre.
				double centring = RootPlacement.Top.Equals(GetRootPlacement(succ)) ? (childInfo.subtreeWidth - graph.GetWidth(succ)) / 2 : 0;
				graph.SetLocation(succ, posx + childInfo.offsetX + centring, posy + childInfo.offsetY);
				if (!lspecificInfo.IsLeaf(succ))
				{
					SetPositions(succ);
				}
				// Write the line information.
				IEdgeLayout edgeLayout = graph.GetLayout(edge);
				edgeLayout.ClearPoints();
				CreateBends(edgeLayout, node, succ, placement, arrangement);
				outEdges.Next();
			}
		}

		/// <summary>
		/// Adds the bends of the edge between the local root and one of its children.
		/// </summary>
		/// <remarks>
		/// This method is used internally by the layout algorithm to route the edges to the subtrees.
		/// Subclasses may override this method to customize the edge routing.
		/// </remarks>
		/// <param name="edgeLayout">the layout of the edge</param>
		/// <param name="localRoot">the local root</param>
		/// <param name="child">the child of the local root</param>
		/// <param name="rootPlacement">the root placement of the local root</param>
		/// <param name="routingPolicy">the subtree arrangement scheme of the local root's children</param>
		protected virtual void CreateBends(IEdgeLayout edgeLayout, Node localRoot, Node child, RootPlacement rootPlacement, SubtreeArrangement routingPolicy)
		{
			SubtreeLayoutInfo info = (SubtreeLayoutInfo)infoMap.Get(localRoot);
			double nodeWidth = graph.GetWidth(localRoot);
			double nodeHeight = graph.GetHeight(localRoot);
			if (RootPlacement.Top.Equals(rootPlacement))
			{
				double midX = graph.GetCenterX(localRoot);
				double posy = graph.GetY(localRoot) + nodeHeight + bendDistance;
				edgeLayout.AddPoint(midX, posy);
				SubtreeArrangement horizontal = zaldaNia.Layout.Tree.SubtreeArrangement.Horizontal;
				if (horizontal.Equals(routingPolicy))
				{
					double midY = graph.GetY(child) - bendDistance;
					edgeLayout.AddPoint(midX, midY);
					edgeLayout.AddPoint(graph.GetCenterX(child), midY);
				} 
				else 
				{
					double childSideX;
					// The vertical leg runs beside the child, on the side that faces the root's
					// centre.
					if (graph.GetCenterX(child) < midX)
					{
						childSideX = graph.GetX(child) + graph.GetWidth(child) + bendDistance;
					} 
					else 
					{
						childSideX = graph.GetX(child) - bendDistance;
					}
					edgeLayout.AddPoint(childSideX, posy);
					edgeLayout.AddPoint(childSideX, graph.GetCenterY(child));
				}
			} 
			else 
			{
				double posx;
				double posy;
				if (info.isSideAligned)
				{
					// The source point is relative to the node centre. A side aligned root leaves
					// from its right side, source offset below its top edge.
					edgeLayout.SourcePoint = new YPoint(0, - nodeHeight/2 + sourceOffset);
					posx = graph.GetX(localRoot) + nodeWidth + bendDistance;
					posy = graph.GetY(localRoot) + sourceOffset;
				} 
				else 
				{
					// A root with children below leaves from its bottom, source offset right of
					// its left edge.
					edgeLayout.SourcePoint = new YPoint(- nodeWidth/2 + sourceOffset, 0);
					posx = graph.GetX(localRoot) + sourceOffset;
					posy = graph.GetY(localRoot) + nodeHeight + bendDistance;
				}
				edgeLayout.AddPoint(posx, posy);
				SubtreeArrangement horizontal = zaldaNia.Layout.Tree.SubtreeArrangement.Horizontal;
				if (horizontal.Equals(routingPolicy))
				{
					double midy = graph.GetY(child) - bendDistance;
					edgeLayout.AddPoint(posx, midy);
					edgeLayout.AddPoint(graph.GetCenterX(child), midy);
				} 
				else 
				{
					double midx = graph.GetX(child) - bendDistance;
					edgeLayout.AddPoint(midx, posy);
					edgeLayout.AddPoint(midx, graph.GetCenterY(child));
				}
			}
		}
		
		protected virtual SubtreeArrangement GetSubtreeArrangement(System.Object localRoot)
		{
			IDataProvider provider = graph.GetDataProvider(SubtreeRoutingPolicyDpKey);
		
			if (provider == null)
				return this.SubtreeArrangement;
		
			// A null per node value falls back to the layout wide setting.
			object value = provider.Get(localRoot);
			if (value != null)
				return (SubtreeArrangement) value;
			return this.SubtreeArrangement;
		}

		protected virtual RootPlacement GetRootPlacement(System.Object localRoot)
		{
			IDataProvider provider = graph.GetDataProvider(RootPlacementDpKey);
		
			if (provider == null)
				return this.RootPlacement;
		
			object value = provider.Get(localRoot);
			if (value != null)
				return (RootPlacement) value;
			return this.RootPlacement;
		}

		/// <summary>
		/// Gets or sets the preferred ratio between width and height for the overall tree drawing.
		/// </summary>
		/// <value>The aspect ratio.</value>
		/// <exception cref="ArgumentException">is thrown if the given double is less than or equal to 0.</exception>
		public virtual double AspectRatio
		{
			get
			{
				return aspectRatio;
			}
			set
			{
				if (value <= 0)
					throw new ArgumentException();
				aspectRatio = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the root placement.
		/// </summary>
		/// <value>The root placement.</value>
		/// <see cref="RootPlacement"/>
		public virtual RootPlacement RootPlacement
		{
			get
			{
				return rootPlacement;
			}
			set
			{
				rootPlacement = value;
			}
		}
		

		/// <summary>
		/// Gets or sets the subtree arrangement.
		/// </summary>
		/// <value>The subtree arrangement.</value>
		/// <see cref="SubtreeArrangement"/>
		public virtual SubtreeArrangement SubtreeArrangement
		{
			get
			{
				return subtreeArrangement;
			}
			set
			{
				subtreeArrangement = value;
			}
		}
		
		/// <summary>
		/// Sets the distance the bend of an edge from the root of a subtree.
		/// </summary>
		/// <value>The bend distance.</value>
		/// <remarks>Throws an <see cref="ArgumentException"/> if the given double is negative.</remarks>
		public virtual double BendDistance
		{
			get
			{
				return bendDistance;
			}
			set
			{
				if (value < 0)
					throw new ArgumentException();
				bendDistance = value;
			}
		}

		private INodeMap infoMap;
		private TreeNodeInfo lspecificInfo;
		protected LayoutGraph graph;
		private RootPlacement rootPlacement;
		private SubtreeArrangement subtreeArrangement;
		internal IComparer<object> comparer;
		private double horizontalDistance = 10.0;
		private double verticalDistance = 10.0;
		private double sourceOffset = 5.0;
		private double aspectRatio = 1.41;
		private double bendDistance = 20.0;

		/// <summary>
		/// Creates default instance.
		/// </summary>
		public AspectRatioTreeLayout()
		{
			rootPlacement = zaldaNia.Layout.Tree.RootPlacement.Corner;
			subtreeArrangement = zaldaNia.Layout.Tree.SubtreeArrangement.Horizontal;
			// Empty group nodes are kept by the hide groups stage for this layout.
			ILayoutStage stage = HideGroupsStage;
			if (stage is zaldaNia.Layout.Grouping.HideGroupsStage)
			{
				((zaldaNia.Layout.Grouping.HideGroupsStage) stage).HidingEmptyGroupNodes = false;
			}
		}
		
		internal sealed class SubtreeLayoutInfo
		{
			internal double subtreeWidth;
			internal double subtreeHeight;
			internal double offsetX;
			internal double offsetY;
			
			internal YDimension extent;
			
			//Tells how many rows were drawn for the successors
			internal int rowCount;
			
			internal bool isSideAligned = false;
		}
	}
}
