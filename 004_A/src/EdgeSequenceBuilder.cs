/*
 * Builds a min-cost flow network from the owning shape graph's nodes and faces, solves it, and
 * writes the flow back as a per-edge label of '>' and '<' characters and a per-edge angle value on
 * the OrthogonalShapeGraph. SetOwner has to run before Detach, because it supplies both the graph
 * and the layout context. Detach drives the work in a fixed order: BuildFlowNetwork fills the flow
 * maps and the two instance edge maps, and ComputeEdgeLabels then reads those maps to produce the
 * labels and the bend count. After that comes optional normalization, then AssignShapes, then
 * disposal of every temporary map. GetIndex reports the bend count left by the most recent run.
 */
using System;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class EdgeSequenceBuilder: IOwnedItem
{
    protected Graph workingGraph;
    protected OrthogonalShapeGraph layoutContext;

    public EdgeSequenceBuilder()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int GetIndex()
    {
        // Holds 0 until ComputeEdgeLabels has run; after that it is the halved character total of
        // the last run's labels.
        return bendCount;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetOwner(OrthogonalShapeGraph owner)
    {
        layoutContext = owner;
        // Detach and BuildFlowNetwork read the graph only through this field, so an owner must be
        // set before they run.
        workingGraph = layoutContext.GetGraph();
    }

    public virtual void Detach()
    {
        Graph algorithmGraph = new Graph();
        INodeMap supplyMap = algorithmGraph.CreateNodeMap();
        IEdgeMap costMap = algorithmGraph.CreateEdgeMap();
        IEdgeMap capacityMap = algorithmGraph.CreateEdgeMap();
        BuildFlowNetwork(algorithmGraph, supplyMap, costMap, capacityMap);
        // The labels go into a map on the working graph, not the flow graph, so they outlive the
        // flow network and can be passed to AssignShapes.
        IEdgeMap resultEdgeMap = workingGraph.CreateEdgeMap();
        ComputeEdgeLabels(algorithmGraph, supplyMap, costMap, capacityMap, resultEdgeMap);
        // When enabled, normalization sees an edge as flagged if it carries a non-empty label or
        // borders a face flagged by the node-faces provider.
        if (useEdgeLabels)
        {
            IDataProvider idataProvider = workingGraph.GetDataProvider(NodeFaceKeys.NodeFacesDpKey);
            PlanarEmbedding algorithmLayoutGraph = layoutContext.GetBaseGraph();
            OrthogonalNormalizer.Normalize(workingGraph, layoutContext, new EdgeLabelProvider(resultEdgeMap, idataProvider, algorithmLayoutGraph), null);
        }

        // The edge cursor's first edge serves as the reference edge, and it is given the Up
        // direction.
        layoutContext.AssignShapes(resultEdgeMap, workingGraph.GetEdgeCursor().Edge, OrthogonalDirection.Up);
        workingGraph.DisposeEdgeMap(resultEdgeMap);
        // BuildFlowNetwork creates these two instance maps, so they are disposed only here, after
        // ComputeEdgeLabels has finished reading them.
        workingGraph.DisposeEdgeMap(nodeFlowEdges);
        workingGraph.DisposeEdgeMap(faceFlowEdges);
        algorithmGraph.DisposeNodeMap(supplyMap);
        algorithmGraph.DisposeEdgeMap(costMap);
        algorithmGraph.DisposeEdgeMap(capacityMap);
    }

    private void BuildFlowNetwork(Graph flowGraph, INodeMap supplyMap, IEdgeMap costMap, IEdgeMap capacityMap)
    {
        // Serves as the capacity of every face-to-face edge whose target face is not flagged. For
        // example, 10 edges give a capacity of 40.
        int? maxCapacity = 4 * workingGraph.EdgeCount;
        Node source = flowGraph.CreateNode();
        Node sink = flowGraph.CreateNode();
        nodeFlowEdges = workingGraph.CreateEdgeMap();
        faceFlowEdges = workingGraph.CreateEdgeMap();
        INodeMap yModeling = workingGraph.CreateNodeMap();
        IBendDataProvider dictionary = layoutContext.GetIndexMap();
        IDataProvider idataProvider = workingGraph.GetDataProvider(NodeFaceKeys.NodeFacesDpKey);
        INodeCursor nodeCursor = workingGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            // Only nodes with in-degree below 4 get a flow node. For example, in-degree 1 gives a
            // supply edge of capacity 3 from the source, and nodes of degree 4 or more stay out of
            // the network.
            if (node.InDegree < 4)
            {
                Node nodeFlowNode = flowGraph.CreateNode();
                supplyMap.Set(nodeFlowNode, Zero);
                Edge supplyEdge = flowGraph.CreateEdge(source, nodeFlowNode);
                costMap.Set(supplyEdge, Zero);
                capacityMap.SetInt(supplyEdge, 4 - node.InDegree);
                yModeling.Set(node, nodeFlowNode);
            }

            nodeCursor.Next();
        }

        IBendCursor faceCursor = layoutContext.GetFaceCursor();
        while (faceCursor.Ok)
        {
            Face face = faceCursor.GetBend();
            Node faceNode = flowGraph.CreateNode();
            supplyMap.Set(faceNode, Zero);
            // An inner face with fewer than 4 edges draws from the source. A triangle, for
            // instance, gets a capacity of 1. Inner faces with exactly 4 edges get no source or
            // sink edge.
            if (face.GetEdgeCursor().Size < 4 && layoutContext.GetOuterFace() != face)
            {
                Edge demandEdge = flowGraph.CreateEdge(source, faceNode);
                costMap.Set(demandEdge, Zero);
                capacityMap.SetInt(demandEdge, 4 - face.GetEdgeCursor().Size);
            }

            // An inner face with more than 4 edges drains to the sink. For example, a face with 6
            // edges gets a capacity of 2.
            if (face.GetEdgeCursor().Size > 4 && layoutContext.GetOuterFace() != face)
            {
                Edge surplusEdge = flowGraph.CreateEdge(faceNode, sink);
                costMap.Set(surplusEdge, Zero);
                capacityMap.SetInt(surplusEdge, face.GetEdgeCursor().Size - 4);
            }

            // The outer face always drains to the sink with size + 4. For example, an outer face
            // with 5 edges gets a capacity of 9.
            if (layoutContext.GetOuterFace() == face)
            {
                Edge outerEdge = flowGraph.CreateEdge(faceNode, sink);
                costMap.Set(outerEdge, Zero);
                capacityMap.SetInt(outerEdge, face.GetEdgeCursor().Size + 4);
            }

            // This records the face-to-flow-node mapping that the second face pass reads back to
            // connect neighbouring faces.
            dictionary.SetBendData(face, faceNode);
            faceCursor.Next();
        }

        int totalSupply;
        IBendCursor adjacentFaceCursor = layoutContext.GetFaceCursor();
        while (adjacentFaceCursor.Ok)
        {
            Face face = adjacentFaceCursor.GetBend();
            Node faceNode = (Node) dictionary.Get(face);
            IEdgeCursor edgeCursor = face.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                // The neighbouring face is the face of this edge's dual edge. Each face edge
                // therefore yields a directed flow edge from its face toward that neighbour.
                Face dualFace = layoutContext.GetFaceOf(layoutContext.GetDualEdge(edge));
                Node dualFaceNode = (Node) dictionary.Get(dualFace);
                Edge faceEdge = flowGraph.CreateEdge(faceNode, dualFaceNode);
                // These face-to-face edges are the only ones with a non-zero cost, so the solver
                // minimises the total flow across faces, and that flow later becomes the label
                // characters.
                costMap.Set(faceEdge, UnitCost);
                faceFlowEdges.Set(edge, faceEdge);
                // Flow into a face flagged by the node-faces provider is blocked with capacity 0.
                if (idataProvider.GetBool(dualFace))
                {
                    capacityMap.Set(faceEdge, Zero);
                }
                else
                {
                    capacityMap.Set(faceEdge, maxCapacity);
                }

                // The lookup is null for sources with in-degree of 4 or more, and those edges get
                // no angle edge. ComputeEdgeLabels uses the same in-degree test before it reads
                // nodeFlowEdges.
                Node nodeFlowNode = (Node) yModeling.Get(edge.Source);
                if (nodeFlowNode != null)
                {
                    Edge angleEdge = flowGraph.CreateEdge(nodeFlowNode, faceNode);
                    costMap.Set(angleEdge, Zero);
                    capacityMap.Set(angleEdge, AngleCapacity);
                    nodeFlowEdges.Set(edge, angleEdge);
                }

                edgeCursor.Next();
            }

            adjacentFaceCursor.Next();
        }

        workingGraph.DisposeNodeMap(yModeling);

        // The total supply is the sum of the source's out-edge capacities. The sink gets its
        // negation, so the network is balanced.
        totalSupply = 0;
        IEdgeCursor outEdgeCursor = source.GetOutEdgeCursor(null);
        while (outEdgeCursor.Ok)
        {
            totalSupply += capacityMap.GetInt(outEdgeCursor.Edge);
            outEdgeCursor.Next();
        }

        supplyMap.SetInt(source, totalSupply);
        supplyMap.SetInt(sink, -totalSupply);
    }

    /// <summary>
    /// Absorbs floating-point error before flooring in AppendRepeated.
    /// </summary>
    private static double Epsilon = 0.001;
    private static readonly int? Zero = 0;
    private static readonly int? UnitCost = 1;
    private static readonly int? AngleCapacity = 3;

    private sealed class EdgeLabelProvider: DataProviderAdapter
    {
        private readonly IEdgeMap labelMap;
        private readonly IDataProvider nodeFaces;
        private readonly PlanarEmbedding embedding;

        public EdgeLabelProvider(IEdgeMap labels, IDataProvider faces, PlanarEmbedding planarEmbedding)
        {
            labelMap = labels;
            nodeFaces = faces;
            embedding = planarEmbedding;
        }

        /// <summary>
        /// Reads the label as a String and takes its length. Every edge of the working graph is
        /// given a label in ComputeEdgeLabels before this provider is built.
        /// </summary>
        public override bool GetBool(object dataHolder)
        {
            Edge edge = (Edge) dataHolder;
            return ((String) labelMap.Get(edge)).Length > 0 || nodeFaces.GetBool(embedding.GetFace(edge)) || nodeFaces.GetBool(embedding.GetFace(embedding.GetLinkedEdge(edge)));
        }
    }

    protected virtual void ComputeEdgeLabels(Graph flowGraph, INodeMap supplyMap, IEdgeMap costMap, IEdgeMap capacityMap, IEdgeMap labelMap)
    {
        // The count is reset here, so repeated runs do not add up.
        bendCount = 0;
        IEdgeMap flowMap = flowGraph.CreateEdgeMap();
        new MinCostFlowSolver().ComputeMinCostFlow(flowGraph, null, capacityMap, costMap, supplyMap, flowMap, null);
        {
            IEdgeCursor edgeCursor = workingGraph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                StringBuilder stringBuilder = new StringBuilder();
                // flow is the amount leaving this edge's face toward its neighbour, and dualFlow
                // is the amount on the dual edge's face edge.
                int flow = flowMap.GetInt(faceFlowEdges.Get(edge));
                int dualFlow = flowMap.GetInt(faceFlowEdges.Get(layoutContext.GetDualEdge(edge)));
                // Each unit of dualFlow adds a '>' and each unit of flow adds a '<'. For example,
                // dualFlow 2 and flow 1 give ">><" and add 3 to bendCount.
                AppendRepeated(stringBuilder, dualFlow, '>');
                AppendRepeated(stringBuilder, flow, '<');
                bendCount += stringBuilder.Length;
                labelMap.Set(edge, stringBuilder.ToString());
                // This matches BuildFlowNetwork, which made angle edges only for sources with
                // in-degree below 4. The angle is the angle-edge flow plus 1, so a flow of 0 to 3
                // gives an angle of 1 to 4. Edges from higher-degree sources are fixed at 1.
                if (edge.Source.InDegree < 4)
                {
                    int angleFlow = flowMap.GetInt(nodeFlowEdges.Get(edge));
                    layoutContext.SetEdgeAngle(edge, angleFlow + 1);
                }
                else
                {
                    layoutContext.SetEdgeAngle(edge, 1);
                }

                edgeCursor.Next();
            }

            // The loop counts an edge and its dual edge separately, and both labels are built from
            // the same two flow values, so halving leaves one count per pair.
            bendCount /= 2;
        }

        flowGraph.DisposeEdgeMap(flowMap);
    }

    private static void AppendRepeated(StringBuilder builder, double count, char symbol)
    {
        // For example, a count of 2 becomes floor(2.001) = 2 characters. A count of zero or less
        // appends nothing.
        int num = LangSupport.TruncateToInt(Math.Floor(count + EdgeSequenceBuilder.Epsilon));
        int j = 0;
        while (j < num)
        {
            builder.Append(symbol);
            j++;
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool GetUseEdgeLabels()
    {
        return useEdgeLabels;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetUseEdgeLabels(bool value)
    {
        useEdgeLabels = value;
    }

    /// <summary>
    /// Both maps are created in BuildFlowNetwork and disposed in Detach. They map each shape-graph
    /// edge to its face-to-face flow edge and its angle flow edge.
    /// </summary>
    private IEdgeMap faceFlowEdges;
    private IEdgeMap nodeFlowEdges;
    private int bendCount;
    private bool useEdgeLabels;
}
