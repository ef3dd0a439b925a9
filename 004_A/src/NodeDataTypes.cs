/*
 * Holds the per-node records a hierarchic layout attaches to nodes. Each nested class reports a
 * NodeDataType, either fixed or stored, and where it has one, the node or edge it stands for.
 * NodeDataBase keeps the layer and index written through SetLayer and SetIndex. It gives every
 * other member a default that returns null, zero or the shared defaults, or throws
 * NotSupportedException, so subclasses override only what they actually store. Records that track
 * same-layer edges pair GetCell, which appends an edge and returns its list cell, with SetCell,
 * which removes such a cell. LabelNodeDataDecorator wraps another record and forwards placement
 * and group queries to it, while keeping its own type and border lines.
 */
using ILayer = zaldaNia.Layout.Hierarchic.ILayer;
using ILayers = zaldaNia.Layout.Hierarchic.ILayers;
using INodeData = zaldaNia.Layout.Hierarchic.INodeData;
using INodeLayout = zaldaNia.Layout.INodeLayout;
using NodeLayoutDescriptor = zaldaNia.Layout.Hierarchic.NodeLayoutDescriptor;
using SwimlaneDescriptor = zaldaNia.Layout.Hierarchic.SwimlaneDescriptor;
using IncrementalHint = zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHint;
using NodeDataType = zaldaNia.Layout.Hierarchic.NodeDataType;
using BorderLine = zaldaNia.Algorithms.Geometry.BorderLine;
using NodeHalo = zaldaNia.Layout.NodeHalo;
using YList = zaldaNia.Algorithms.YList;

#pragma warning disable yEx1004
/// <summary>
/// Serves only as a container for the nested record classes below.
/// </summary>
internal class NodeDataTypes
    #pragma warning restore yEx1004
{
    /// <summary>
    /// Private, so the container itself is never instantiated.
    /// </summary>
    private NodeDataTypes()
    {
        
    }

    /// <summary>
    /// Shared base for the record classes. It stores the layout descriptor, swimlane, owning group
    /// node, layer and index. Queries such as ParentGroupNode, GroupLayers, GroupId,
    /// FirstSameLayerEdgeCell and GetNormalizedBorderLine default to null, and SameLayerEdgeCount
    /// defaults to 0. AssociatedEdge, AssociatedNode, GetCell, SetCell and CreateBorderLine throw
    /// NotSupportedException unless a subclass overrides them.
    /// </summary>
    internal abstract class NodeDataBase : INodeData, INodeDataWriter
    {
        /// <summary>
        /// Null until SetLayer runs, and Layer reads its Index, so SetLayer must be called before
        /// Layer is read.
        /// </summary>
        internal ILayer currentLayer;
        /// <summary>
        /// Index within the layer, written by SetIndex and returned by Position; it starts at 0.
        /// </summary>
        internal int currentPosition;
        /// <summary>
        /// NormalNodeData and TypedNodeData take this from their caller; every other constructor in
        /// this file passes null, so NodeLayoutDescriptor returns null for those records.
        /// </summary>
        internal readonly NodeLayoutDescriptor layoutDescriptor;
        /// <summary>
        /// Unlike the descriptor, the lane can be replaced later through SetSwimlane.
        /// </summary>
        internal SwimlaneDescriptor swimLane;
        /// <summary>
        /// Set only through SetNode and returned by GroupNode; this is separate from
        /// ParentGroupNode, which the base always reports as null.
        /// </summary>
        internal zaldaNia.Algorithms.Node owningGroupNode;


        internal NodeDataBase(NodeLayoutDescriptor descriptor, SwimlaneDescriptor lane)
        {
            layoutDescriptor = descriptor;
            swimLane = lane;
        }
        
        /// <summary>
        /// Base records report the shared default hint; TypedNodeData and NormalNodeData override
        /// this with a stored hint.
        /// </summary>
        public virtual object IncrementalHint
        {
            get
            {
                return zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHint.DefaultHint;
            }
        }

        public SwimlaneDescriptor SwimLaneDescriptor
        {
            get
            {
                return swimLane;
            }
        }
        
        public NodeLayoutDescriptor NodeLayoutDescriptor
        {
            get
            {
                return layoutDescriptor;
            }
        }

        /// <summary>
        /// Records that stand for an edge override this; for the others, asking throws instead of
        /// returning null.
        /// </summary>
        public virtual zaldaNia.Algorithms.Edge AssociatedEdge
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public virtual zaldaNia.Algorithms.Node AssociatedNode
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public virtual int Layer
        {
            get
            {
                return currentLayer.Index;
            }
        }

        public virtual zaldaNia.Algorithms.Node ParentGroupNode
        {
            get
            {
                return null;
            }
        }

        public virtual int Position
        {
            get
            {
                return currentPosition;
            }
        }

        /// <summary>
        /// SetLayer and SetIndex are the writer side that Layer and Position read back; neither
        /// checks its argument.
        /// </summary>
        public virtual void SetLayer(ILayer layer)
        {
            currentLayer = layer;
        }

        public virtual void SetIndex(int index)
        {
            currentPosition = index;
        }

        public abstract NodeDataType Type
        {
            get;
        }

        public virtual ILayers GroupLayers
        {
            get
            {
                return null;
            }
        }
                
        public virtual object GroupId
        {
            get
            {
                return null;
            }
        }
    
        /// <summary>
        /// Returns whatever SetNode stored last, or null if SetNode was never called.
        /// </summary>
        public virtual zaldaNia.Algorithms.Node GroupNode
        {
            get
            {
                return owningGroupNode;
            }
        }
    
        public virtual void SetNode(zaldaNia.Algorithms.Node node)
        {
            owningGroupNode = node;
        }
    
        public virtual zaldaNia.Algorithms.ListCell FirstSameLayerEdgeCell
        {
            get
            {
                return null;
            }
        }
            
        /// <summary>
        /// In subclasses that keep same-layer edges, GetCell appends the edge and returns its list
        /// cell, and SetCell removes a cell obtained that way. Records without such a list throw
        /// here, while SameLayerEdgeCount and FirstSameLayerEdgeCell report 0 and null.
        /// </summary>
        public virtual zaldaNia.Algorithms.ListCell GetCell(zaldaNia.Algorithms.Edge edge)
        {
            throw new System.NotSupportedException();
        }
        
        public virtual void SetCell(zaldaNia.Algorithms.ListCell cell)
        {
            throw new System.NotSupportedException();
        }
        
        public virtual int SameLayerEdgeCount()
        {
            return 0;
        }

        /// <summary>
        /// Null means no border line exists; only records that cache lines override this.
        /// </summary>
        public virtual BorderLine GetNormalizedBorderLine(int side)
        {
            return null;
        }

        public virtual BorderLine CreateBorderLine(int side, INodeLayout nodeLayout)
        {
            throw new System.NotSupportedException();
        }

        public virtual void SetSwimlane(SwimlaneDescriptor lane)
        {
            swimLane = lane;
        }

        /// <summary>
        /// Records without their own halo report the shared zero halo.
        /// </summary>
        public virtual NodeHalo Halo()
        {
            return NodeHalo.ZeroHalo;
        }
    }

    #pragma warning disable yEx1004
    /// <summary>
    /// Record whose NodeDataType comes from a number chosen by the caller rather than fixed by the
    /// class; the stored sbyte is cast to NodeDataType on every read.
    /// </summary>
    internal class TypedNodeData : NodeDataTypes.NodeDataBase, INodeData, INodeDataWriter
    #pragma warning restore yEx1004
    {

        internal readonly sbyte dataType;
        internal readonly IncrementalHint hint;

    
        internal TypedNodeData(sbyte type, NodeLayoutDescriptor descriptor, SwimlaneDescriptor lane, IncrementalHint incrementalHint) : base (descriptor, lane)
        {
            dataType = type;
            // A null hint is replaced by the shared default, so IncrementalHint on this class
            // never returns null.
            hint = incrementalHint == null ? zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHint.DefaultHint : incrementalHint;
        }

        public override object IncrementalHint
        {
            get { return hint; }
        }

        public override NodeDataType Type
        {
            get
            {
                return (NodeDataType) dataType;
            }
        }
        
    }

    #pragma warning disable yEx1004
    /// <summary>
    /// Record for a node that keeps its own layout descriptor, hint and halo, plus two lazily
    /// created stores: a list of same-layer edges and four cached border lines.
    /// </summary>
    internal class NormalNodeData : NodeDataTypes.NodeDataBase, INodeData, INodeDataWriter
    #pragma warning restore yEx1004
    {
        /// <summary>
        /// Null until the first GetCell. Once created, the list is kept even after SetCell empties
        /// it, so SameLayerEdgeCount then reads the empty list's Count.
        /// </summary>
        internal YList sameLayerEdges;
        /// <summary>
        /// Indexed by side 0 to 3; the array is allocated on the first CreateBorderLine, and each
        /// slot is filled on the first request for that side.
        /// </summary>
        internal BorderLine[] borderLines;
        internal readonly IncrementalHint hint;
        internal readonly NodeHalo halo;

        internal NormalNodeData(NodeLayoutDescriptor descriptor, SwimlaneDescriptor lane, IncrementalHint incrementalHint, NodeHalo nodeHalo) : base (descriptor,lane)
        {
            hint = incrementalHint == null ? zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHint.DefaultHint : incrementalHint;
            // Stored as given; unlike the hint, a null halo is not replaced, so Halo returns
            // whatever was passed in.
            halo = nodeHalo;
        }
        
        public override object IncrementalHint
        {
            get { return hint; }
        }

        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.Normal;
            }
        }
        
        public override zaldaNia.Algorithms.ListCell FirstSameLayerEdgeCell
        {
            get
            {
                // No edge has been registered yet, so report no first cell rather than creating
                // the list.
                if (sameLayerEdges == null)
                {
                    return null;
                }
                return sameLayerEdges.FirstCell;
            }
        }
        
        /// <summary>
        /// Each call appends, so registering the same edge twice yields two cells and counts it
        /// twice.
        /// </summary>
        public override zaldaNia.Algorithms.ListCell GetCell(zaldaNia.Algorithms.Edge edge)
        {
            if (sameLayerEdges == null)
            {
                sameLayerEdges = new YList();
            }
            return sameLayerEdges.AddLast(edge);
        }
        
        public override void SetCell(zaldaNia.Algorithms.ListCell cell)
        {
            // The cell must come from GetCell on this record, which is also what guarantees the
            // list exists.
            sameLayerEdges.RemoveCell(cell);
        }
        
        public override int SameLayerEdgeCount()
        {
            if (sameLayerEdges == null)
            {
                return 0;
            }
            return sameLayerEdges.Count;
        }
        
        /// <summary>
        /// Builds the line for a side from the node's size on first request and caches it. Later
        /// calls return the cached line and ignore nodeLayout, so a size change after the first
        /// call is not reflected. side must be 0 to 3, otherwise the array access throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override BorderLine CreateBorderLine(int side, INodeLayout nodeLayout)
        {
            if (borderLines == null)
            {
                borderLines = new BorderLine[4];
            }
            if (borderLines[side] == null)
            {
                // Sides 0 and 2 span the width and sides 1 and 3 span the height. The third
                // argument is 0 for sides 0 and 3, the width for side 1 and the height for side 2.
                // For a 40 by 20 node: side 0 gives (0, 40, 0), side 1 (0, 20, 40), side 2 (0, 40,
                // 20), side 3 (0, 20, 0).
                switch (side)
                {
                    case 0:
                        borderLines[side] = new BorderLine(0, nodeLayout.Width, 0);
                        break;
                    case 1:
                        borderLines[side] = new BorderLine(0, nodeLayout.Height, nodeLayout.Width);
                        break;
                    case 2:
                        borderLines[side] = new BorderLine(0, nodeLayout.Width, nodeLayout.Height);
                        break;
                    case 3:
                        borderLines[side] = new BorderLine(0, nodeLayout.Height, 0);
                        break;
                }
            }
            return borderLines[side];
        }
        
        /// <summary>
        /// Read-only counterpart of CreateBorderLine: it returns the cached line without creating
        /// one, so it is null for any side not yet passed to CreateBorderLine.
        /// </summary>
        public override BorderLine GetNormalizedBorderLine(int side)
        {
            if (borderLines == null)
            {
                return null;
            }
            return borderLines[side];
        }

        public override NodeHalo Halo()
        {
            return halo;
        }
    }

    #pragma warning disable yEx1004
    /// <summary>
    /// Record carrying a node and an edge, reported through AssociatedNode and AssociatedEdge. It
    /// has no layout descriptor and no same-layer list, so GetCell and SetCell throw from the base.
    /// </summary>
    internal class SideProxyNodeData : NodeDataTypes.NodeDataBase, INodeData, INodeDataWriter
    #pragma warning restore yEx1004
    {
        internal zaldaNia.Algorithms.Node proxiedNode;
        internal zaldaNia.Algorithms.Edge proxiedEdge;

        internal SideProxyNodeData(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Edge edge, SwimlaneDescriptor lane) : base(null, lane)
        {
            proxiedNode = node;
            proxiedEdge = edge;
        }

        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.SideProxy;
            }
        }

        public override zaldaNia.Algorithms.Node AssociatedNode
        {
            get
            {
                return proxiedNode;
            }
        }

        public override zaldaNia.Algorithms.Edge AssociatedEdge
        {
            get
            {
                return proxiedEdge;
            }
        }
    }
    
    #pragma warning disable yEx1004
    /// <summary>
    /// Record tied to a single edge; AssociatedNode is not overridden and still throws.
    /// </summary>
    internal class BendNodeData : NodeDataTypes.NodeDataBase
    #pragma warning restore yEx1004
    {
        private zaldaNia.Algorithms.Edge edge;

        internal BendNodeData(zaldaNia.Algorithms.Edge bendEdge, SwimlaneDescriptor lane) : base(null, lane)
        {
            edge = bendEdge;
        }

        public override zaldaNia.Algorithms.Edge AssociatedEdge
        {
            get
            {
                return edge;
            }
        }
    
        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.Bend;
            }
        }

        /// <summary>
        /// Always returns null without consulting any list; GetCell from the base still throws for
        /// this record.
        /// </summary>
        public virtual YList GetSameLayerEdges()
        {
            return null;
        }
    }

    #pragma warning disable yEx1004
    /// <summary>
    /// Record tied to one edge that also keeps a side marker and its own same-layer edge list,
    /// dropping the list once its last cell is removed.
    /// </summary>
    internal class RecursiveEdgeDummyNodeData : NodeDataTypes.NodeDataBase
    #pragma warning restore yEx1004
    {
        /// <summary>
        /// Values meant for SetSide; the side field starts at 0, the same as SideTop, until SetSide
        /// is called.
        /// </summary>
        internal const sbyte SideTop = 0;
        internal const sbyte SideRight = 1;
        internal const sbyte SideBottom = 2;
        
        private zaldaNia.Algorithms.Edge edge;
        private YList sameLayerEdges;

        private sbyte side;

        internal RecursiveEdgeDummyNodeData(zaldaNia.Algorithms.Edge recursiveEdge, SwimlaneDescriptor lane) : base(null, lane)
        {
            edge = recursiveEdge;
        }
        
        public override zaldaNia.Algorithms.Edge AssociatedEdge
        {
            get
            {
                return edge;
            }
        }
        
        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.RecursiveEdgeDummy;
            }
        }
        
        public virtual sbyte GetSide()
        {
            return side;
        }

        /// <summary>
        /// Stores any sbyte without checking it against the three constants.
        /// </summary>
        public virtual void SetSide(sbyte value)
        {
            side = value;
        }

        public override zaldaNia.Algorithms.ListCell FirstSameLayerEdgeCell
        {
            get
            {
                if (sameLayerEdges == null)
                {
                    return null;
                }
                return sameLayerEdges.FirstCell;
            }
        }
        
        public override zaldaNia.Algorithms.ListCell GetCell(zaldaNia.Algorithms.Edge sameLayerEdge)
        {
            if (sameLayerEdges == null)
            {
                sameLayerEdges = new YList();
            }
            return sameLayerEdges.AddLast(sameLayerEdge);
        }
        
        /// <summary>
        /// Tolerates a missing list. Once the list becomes empty it is reset to null, so
        /// FirstSameLayerEdgeCell and SameLayerEdgeCount fall back to null and 0, and the next
        /// GetCell starts a new list.
        /// </summary>
        public override void SetCell(zaldaNia.Algorithms.ListCell cell)
        {
            if (sameLayerEdges != null)
            {
                sameLayerEdges.RemoveCell(cell);
                if (sameLayerEdges.IsEmpty())
                {
                    sameLayerEdges = null;
                }
            }
        }
        
        public override int SameLayerEdgeCount()
        {
            if (sameLayerEdges == null)
            {
                return 0;
            }
            return sameLayerEdges.Count;
        }
        
        /// <summary>
        /// Returns the live list, or null when no edge is registered; later GetCell and SetCell
        /// calls change what the caller holds.
        /// </summary>
        public virtual YList GetSameLayerEdgeList()
        {
            return sameLayerEdges;
        }
    }
    
    #pragma warning disable yEx1004
    /// <summary>
    /// Wraps another record. Layer, position, group, associated node or edge and same-layer queries
    /// are forwarded to it. Type, hint, layout descriptor, halo and border lines belong to the
    /// decorator. Writes of layer, index and cells also go to the wrapped record, which must
    /// implement INodeDataWriter or the casts throw InvalidCastException.
    /// </summary>
    internal sealed class LabelNodeDataDecorator : INodeData, INodeDataWriter
    #pragma warning restore yEx1004
    {
        
        internal readonly INodeData wrapped;
        /// <summary>
        /// Separate from any border lines of the wrapped record, so lines created here never appear
        /// in the wrapped record's cache, and the reverse holds too.
        /// </summary>
        internal BorderLine[] borderLines;

        internal LabelNodeDataDecorator(INodeData nodeData)
        {
            wrapped = nodeData;
        }

        public object IncrementalHint
        {
            get
            {
                // The wrapped record's hint is not forwarded.
                return zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHint.DefaultHint;
            }
        }

        public SwimlaneDescriptor SwimLaneDescriptor
        {
            get
            {
                return wrapped.SwimLaneDescriptor;
            }
        }

        public NodeLayoutDescriptor NodeLayoutDescriptor
        {
            get
            {
                // Always null, whatever descriptor the wrapped record has.
                return null;
            }
        }

        public INodeData GetWrapped()
        {
            return wrapped;
        }
        
        public zaldaNia.Algorithms.ListCell GetCell(zaldaNia.Algorithms.Edge edge)
        {
            return ((INodeDataWriter) wrapped).GetCell(edge);
        }
        
        public void SetCell(zaldaNia.Algorithms.ListCell cell)
        {
            ((INodeDataWriter) wrapped).SetCell(cell);
        }
        
        public NodeHalo Halo()
        {
            return NodeHalo.ZeroHalo;
        }
        
        /// <summary>
        /// Same lazy per-side cache and geometry as NormalNodeData.CreateBorderLine, built from the
        /// nodeLayout passed on the first call for each side; side must be 0 to 3.
        /// </summary>
        public BorderLine CreateBorderLine(int side, INodeLayout nodeLayout)
        {
            if (borderLines == null)
            {
                borderLines = new BorderLine[4];
            }
            if (borderLines[side] == null)
            {
                switch (side)
                {
                    case 0:
                        borderLines[side] = new BorderLine(0, nodeLayout.Width, 0);
                        break;
                    case 1:
                        borderLines[side] = new BorderLine(0, nodeLayout.Height, nodeLayout.Width);
                        break;
                    case 2:
                        borderLines[side] = new BorderLine(0, nodeLayout.Width, nodeLayout.Height);
                        break;
                    case 3:
                        borderLines[side] = new BorderLine(0, nodeLayout.Height, 0);
                        break;
                }
            }
            return borderLines[side];
        }
        public BorderLine GetNormalizedBorderLine(int side)
        {
            if (borderLines == null)
            {
                return null;
            }
            return borderLines[side];
        }
        
        public zaldaNia.Algorithms.Edge AssociatedEdge
        {
            get
            {
                return wrapped.AssociatedEdge;
            }
        }
        
        public zaldaNia.Algorithms.Node AssociatedNode
        {
            get
            {
                return wrapped.AssociatedNode;
            }
        }
        
        public zaldaNia.Algorithms.ListCell FirstSameLayerEdgeCell
        {
            get
            {
                return wrapped.FirstSameLayerEdgeCell;
            }
        }
    
        public object GroupId
        {
            get
            {
                return wrapped.GroupId;
            }
        }
        
        public zaldaNia.Algorithms.Node GroupNode
        {
            get
            {
                return wrapped.GroupNode;
            }
        }
        
        /// <summary>
        /// The group is read through the wrapped record, so setting it here is refused.
        /// </summary>
        public void SetNode(zaldaNia.Algorithms.Node node)
        {
            throw new System.NotSupportedException("group cannot be set");
        }
        
        public ILayers GroupLayers
        {
            get
            {
                return wrapped.GroupLayers;
            }
        }

        public int Layer
        {
            get
            {
                return wrapped.Layer;
            }
        }
    
        public zaldaNia.Algorithms.Node ParentGroupNode
        {
            get
            {
                return wrapped.ParentGroupNode;
            }
        }
    
        public int Position
        {
            get
            {
                return wrapped.Position;
            }
        }
        
        public NodeDataType Type
        {
            get
            {
                return NodeDataType.Label;
            }
        }
        
        public int SameLayerEdgeCount()
        {
            return wrapped.SameLayerEdgeCount();
        }
        
        /// <summary>
        /// Forwarded, so Layer and Position, which also read through the wrapped record, return
        /// what was written here.
        /// </summary>
        public void SetLayer(ILayer layer)
        {
            ((INodeDataWriter) wrapped).SetLayer(layer);
        }
        
        public void SetIndex(int index)
        {
            ((INodeDataWriter) wrapped).SetIndex(index);
        }
        
        public void SetSwimlane(SwimlaneDescriptor lane)
        {
            // The swimlane is read from the wrapped record, so it cannot be replaced through the
            // decorator.
            throw new System.NotSupportedException("swimlane cannot be set");
        }
    }
    
    #pragma warning disable yEx1004
    /// <summary>
    /// TypedNodeData with the fixed type number 11, no layout descriptor and the default hint, plus
    /// an edge array and two offsets.
    /// </summary>
    internal class BusNodeData : NodeDataTypes.TypedNodeData
    #pragma warning restore yEx1004
    {
        /// <summary>
        /// The caller's array reference is stored, so later changes to that array are visible
        /// through this field.
        /// </summary>
        internal readonly zaldaNia.Algorithms.Edge[] edges;
        internal readonly double secondOffset;
        internal readonly double firstOffset;

        internal BusNodeData(double first, double second, zaldaNia.Algorithms.Edge[] busEdges, SwimlaneDescriptor lane) : base (11, null, lane, null)
        {
            edges = busEdges;
            secondOffset = second;
            firstOffset = first;
        }
    }

    #pragma warning disable yEx1004
    /// <summary>
    /// Record tied to a node and an edge and created already placed in a layer. MarkAsSideDummy can
    /// switch its type number once. It keeps a same-layer edge list that is dropped when emptied.
    /// </summary>
    internal class EdgeDummyNodeData : NodeDataTypes.NodeDataBase
    #pragma warning restore yEx1004
    {
        internal YList sameLayerEdges;

        private readonly zaldaNia.Algorithms.Node node;
        private readonly zaldaNia.Algorithms.Edge edge;
    
        public override zaldaNia.Algorithms.ListCell FirstSameLayerEdgeCell
        {
            get
            {
                if (sameLayerEdges == null)
                {
                    return null;
                }
                return sameLayerEdges.FirstCell;
            }
        }
        
        public override zaldaNia.Algorithms.ListCell GetCell(zaldaNia.Algorithms.Edge sameLayerEdge)
        {
            if (sameLayerEdges == null)
            {
                sameLayerEdges = new YList();
            }
            return sameLayerEdges.AddLast(sameLayerEdge);
        }
        
        public override void SetCell(zaldaNia.Algorithms.ListCell cell)
        {
            // Unlike RecursiveEdgeDummyNodeData there is no null guard, so the cell must come from
            // GetCell on this record. After the last removal the list is reset, so a later GetCell
            // starts a new one.
            sameLayerEdges.RemoveCell(cell);
            if (sameLayerEdges.IsEmpty())
            {
                sameLayerEdges = null;
            }
        }
        
        public override int SameLayerEdgeCount()
        {
            if (sameLayerEdges == null)
            {
                return 0;
            }
            return sameLayerEdges.Count;
        }

        /// <summary>
        /// Field initializers run before the base constructor, so Type reads 15 from construction
        /// until MarkAsSideDummy sets 16; nothing here sets it back.
        /// </summary>
        private sbyte dataType = 15;
    
        internal EdgeDummyNodeData(SwimlaneDescriptor lane, zaldaNia.Algorithms.Node groupNode, ILayer layer, zaldaNia.Algorithms.Edge dummyEdge) : base(null, lane)
        {
            node = groupNode;
            edge = dummyEdge;

            // The same node is stored as the group node, so AssociatedNode and GroupNode both
            // return it. Calling SetLayer here lets Layer be read right away.
            SetNode(groupNode);
            SetLayer(layer);
        }

        internal virtual void MarkAsSideDummy()
        {
            dataType = 16;
        }
        
        public override zaldaNia.Algorithms.Edge AssociatedEdge
        {
            get
            {
                return edge;
            }
        }

        public override zaldaNia.Algorithms.Node AssociatedNode
        {
            get
            {
                return node;
            }
        }

        public override NodeDataType Type
        {
            get { return (NodeDataType) dataType; }
        }
        
    }


    #pragma warning disable yEx1004
    /// <summary>
    /// Record with a caller-chosen type number whose associated node is its group node; like
    /// EdgeDummyNodeData, it is placed in a layer at construction.
    /// </summary>
    internal class TypedGroupNodeData : NodeDataTypes.NodeDataBase, INodeData, INodeDataWriter
    #pragma warning restore yEx1004
    {
        private YList sameLayerEdges;
        internal sbyte dataType;


        internal TypedGroupNodeData(SwimlaneDescriptor lane, zaldaNia.Algorithms.Node groupNode, ILayer layer, sbyte type) : base (null, lane)
        {
            dataType = type;

            SetNode(groupNode);
            SetLayer(layer);
        }

        public override NodeDataType Type
        {
            get
            {
                return (NodeDataType) dataType;
            }
        }

        public override zaldaNia.Algorithms.Node AssociatedNode
        {
            get
            {
                // Reads GroupNode, so a later SetNode also changes what AssociatedNode returns.
                return GroupNode;
            }
        }

        public override zaldaNia.Algorithms.ListCell FirstSameLayerEdgeCell
        {
            get
            {
                if (sameLayerEdges == null)
                {
                    return null;
                }
                return sameLayerEdges.FirstCell;
            }
        }
        
        public override zaldaNia.Algorithms.ListCell GetCell(zaldaNia.Algorithms.Edge edge)
        {
            if (sameLayerEdges == null)
            {
                sameLayerEdges = new YList();
            }
            return sameLayerEdges.AddLast(edge);
        }
        
        public override void SetCell(zaldaNia.Algorithms.ListCell cell)
        {
            // The cell must come from GetCell on this record; the list is reset to null once
            // emptied.
            sameLayerEdges.RemoveCell(cell);
            if (sameLayerEdges.IsEmpty())
            {
                sameLayerEdges = null;
            }
        }
        
        public override int SameLayerEdgeCount()
        {
            if (sameLayerEdges == null)
            {
                return 0;
            }
            return sameLayerEdges.Count;
        }
    }
    
    #pragma warning disable yEx1004
    /// <summary>
    /// Same shape as SideProxyNodeData, with a node, an edge, no descriptor and no same-layer list;
    /// the two differ only in Type.
    /// </summary>
    internal class SameLayerSideProxyNodeData : NodeDataTypes.NodeDataBase, INodeData, INodeDataWriter
    #pragma warning restore yEx1004
    {

        internal zaldaNia.Algorithms.Node proxiedNode;
        internal  zaldaNia.Algorithms.Edge proxiedEdge;

        internal SameLayerSideProxyNodeData(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Edge edge, SwimlaneDescriptor lane) : base(null, lane)
        {
            proxiedNode = node;
            proxiedEdge = edge;
        }
        
        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.SameLayerSideProxy;
            }
        }

        public override zaldaNia.Algorithms.Node AssociatedNode
        {
            get
            {
                return proxiedNode;
            }
        }

        public override zaldaNia.Algorithms.Edge AssociatedEdge
        {
            get
            {
                return proxiedEdge;
            }
        }
    }
    
    #pragma warning disable yEx1004
    /// <summary>
    /// Record for one edge and one node that holds at most one same-layer edge, kept as a single
    /// cell rather than a list.
    /// </summary>
    internal class SourceBackLoopNodeData : NodeDataTypes.NodeDataBase, INodeData, INodeDataWriter
    #pragma warning restore yEx1004
    {
        internal zaldaNia.Algorithms.ListCell sameLayerEdgeCell;
        private zaldaNia.Algorithms.Node node;
    
        private zaldaNia.Algorithms.Edge edge;
    
        internal SourceBackLoopNodeData(zaldaNia.Algorithms.Edge loopEdge, zaldaNia.Algorithms.Node loopNode, SwimlaneDescriptor lane) : base(null, lane)
        {
            edge = loopEdge;
            node = loopNode;
        }
        
        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.SourceBackLoopProxy;
            }
        }

        public override zaldaNia.Algorithms.ListCell FirstSameLayerEdgeCell
        {
                get
                {
                    return sameLayerEdgeCell;
                }
        }
        
        /// <summary>
        /// The first call wraps the edge in a fresh one-element YList and keeps only its cell; a
        /// second call throws NotSupportedException. SetCell is not overridden, so removal throws
        /// from the base and the slot stays filled.
        /// </summary>
        public override zaldaNia.Algorithms.ListCell GetCell(zaldaNia.Algorithms.Edge sameLayerEdge)
        {
            if (sameLayerEdgeCell != null)
            {
                throw new System.NotSupportedException();
            }
            sameLayerEdgeCell = new YList().AddLast(sameLayerEdge);
            return sameLayerEdgeCell;
        }
        
        /// <summary>
        /// The count is 0 or 1, depending only on whether the cell slot is filled.
        /// </summary>
        public override int SameLayerEdgeCount()
        {
            if (sameLayerEdgeCell == null)
            {
                return 0;
            }
            return 1;
        }

        public override zaldaNia.Algorithms.Node AssociatedNode
        {
            get
            {
                return node;
            }
        }

        public override zaldaNia.Algorithms.Edge AssociatedEdge
        {
            get
            {
                return edge;
            }
        }
    }
    
    #pragma warning disable yEx1004
    /// <summary>
    /// Mirrors SourceBackLoopNodeData with its own Type: the same single-cell limit, and SetCell
    /// likewise throws from the base.
    /// </summary>
    internal class TargetBackLoopNodeData : NodeDataTypes.NodeDataBase, INodeData, INodeDataWriter
    #pragma warning restore yEx1004
    {
        internal zaldaNia.Algorithms.ListCell sameLayerEdgeCell;
        private zaldaNia.Algorithms.Node node;

        private zaldaNia.Algorithms.Edge edge;

        internal TargetBackLoopNodeData(zaldaNia.Algorithms.Edge loopEdge, zaldaNia.Algorithms.Node loopNode, SwimlaneDescriptor lane) : base(null, lane)
        {
            edge = loopEdge;
            node = loopNode;
        }
        
        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.TargetBackLoopProxy;
            }
        }

        public override zaldaNia.Algorithms.ListCell FirstSameLayerEdgeCell
        {
                get
                {
                    return sameLayerEdgeCell;
                }
        }
        
        public override zaldaNia.Algorithms.ListCell GetCell(zaldaNia.Algorithms.Edge sameLayerEdge)
        {
            if (sameLayerEdgeCell != null)
            {
                throw new System.NotSupportedException();
            }
            sameLayerEdgeCell = new YList().AddLast(sameLayerEdge);
            return sameLayerEdgeCell;
        }
        
        public override int SameLayerEdgeCount()
        {
            if (sameLayerEdgeCell == null)
            {
                return 0;
            }
            return 1;
        }

        public override zaldaNia.Algorithms.Node AssociatedNode
        {
            get
            {
                return node;
            }
        }

        public override zaldaNia.Algorithms.Edge AssociatedEdge
        {
            get { return edge; }
        }
    }
    
    #pragma warning disable yEx1004
    /// <summary>
    /// Record tied to one edge whose same-layer list is created eagerly in the constructor, so its
    /// queries need no null checks. Cells can be added, but SetCell is not overridden and throws
    /// from the base.
    /// </summary>
    internal class SameLayerCenterNodeData : NodeDataTypes.NodeDataBase, INodeData, INodeDataWriter
    #pragma warning restore yEx1004
    {

        private YList sameLayerEdges;

        private zaldaNia.Algorithms.Edge edge;

        internal SameLayerCenterNodeData(zaldaNia.Algorithms.Edge centerEdge, SwimlaneDescriptor lane)
            : base(null, lane)
        {
            sameLayerEdges = new YList();
            edge = centerEdge;
        }
        
        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.SameLayerCenterNode;
            }
        }

        public override zaldaNia.Algorithms.ListCell FirstSameLayerEdgeCell
        {
                get
                {
                    return sameLayerEdges.FirstCell;
                }
        }
        
        public override zaldaNia.Algorithms.ListCell GetCell(zaldaNia.Algorithms.Edge sameLayerEdge)
        {
            // Appends without limit; duplicates are kept as separate cells and counted.
            return sameLayerEdges.AddLast(sameLayerEdge);
        }
        
        public override int SameLayerEdgeCount()
        {
            return sameLayerEdges.Count;
        }

        public override zaldaNia.Algorithms.Edge AssociatedEdge
        {
            get
            {
                return edge;
            }
        }
    }
    
    #pragma warning disable yEx1004
    /// <summary>
    /// Record that carries only a group id, returned by GroupId; every other member uses the base
    /// defaults.
    /// </summary>
    internal class SourceGroupNodeData : NodeDataTypes.NodeDataBase
    #pragma warning restore yEx1004
    {
        private object groupId;


        internal SourceGroupNodeData(object id, SwimlaneDescriptor lane) : base(null, lane)
        {
            groupId = id;
        }

        public override object GroupId
        {
            get
            {
                return groupId;
            }
        }

        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.SourceGroupNode;
            }
        }
    }
    
    #pragma warning disable yEx1004
    /// <summary>
    /// Counterpart of SourceGroupNodeData with its own Type; the id is stored as given, null
    /// included.
    /// </summary>
    internal class TargetGroupNodeData : NodeDataTypes.NodeDataBase
    #pragma warning restore yEx1004
    {

        private object groupId;


        internal TargetGroupNodeData(object id, SwimlaneDescriptor lane) : base(null, lane)
        {
            groupId = id;
        }

        public override object GroupId
        {
            get{
                return groupId;
            }
        }

        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.TargetGroupNode;
            }
        }
    }
    
    #pragma warning disable yEx1004
    /// <summary>
    /// Record whose only data besides the lane is the node stored through SetNode, readable as
    /// GroupNode; AssociatedNode is not overridden and throws.
    /// </summary>
    internal class BusStructureNodeData : NodeDataTypes.NodeDataBase
    #pragma warning restore yEx1004
    {
        internal BusStructureNodeData(zaldaNia.Algorithms.Node node, SwimlaneDescriptor lane) : base(null, lane)
        {
            SetNode(node);
        }

        public override NodeDataType Type
        {
            get
            {
                return NodeDataType.BusStructureDummy;
            }
        }
    }


}
