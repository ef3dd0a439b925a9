using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Analysis
{
    /// <summary>
    /// Computes strongly connected components of a graph.
    /// </summary>
    public sealed class StronglyConnectedComponents
    {
        /// <summary>
        /// Computes the {@linkplain Result results} for the given <paramref name="graph"/>.
        /// </summary>
        /// <remarks>
        /// This method does not change the input <paramref name="graph"/>.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:zaldaNia.Analysis.StronglyConnectedComponents"/> if an exception with a
        /// public message is thrown during the algorithm execution.
        /// </exception>
        [NotNull]
        public Result Run([NotNull] IGraph graph)
        {
            // Both entry points share RunInternal, so the synchronous and asynchronous results are
            // built the same way and wrap failures in the same InvalidOperationException.
            return RunInternal(graph);
        }

        /// <summary>
        /// Asynchronously computes the {@linkplain Result results} for the given <paramref name="graph"/>.
        /// </summary>
        /// <remarks>
        /// This method does not change the input <paramref name="graph"/>.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:zaldaNia.Analysis.StronglyConnectedComponents"/> if an exception with a
        /// public message is thrown during the algorithm execution.
        /// </exception>
        [NotNull]
        public Task<Result> RunAsync([NotNull] IGraph graph)
        {
            // The graph is captured by the lambda and read on the worker task, so the caller
            // should not modify it until the task completes.
            return TaskUtilities.TaskFromResult(() => RunInternal(graph));
        }

        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:zaldaNia.Analysis.StronglyConnectedComponents"/> if an exception with a
        /// public message is thrown during the algorithm execution.
        /// </exception>
        private static Result RunInternal(IGraph igraph)
        {
            try
            {
                // The adapter mirrors the input graph as a separate structure the algorithm runs
                // on; the input graph itself is only read.
                var telriVanAdapter = new TelriVanAdapter(igraph);
                // Each array entry lists the nodes of one component, and its array index becomes
                // that component's id in NodeComponentIds.
                var nodeListArray = GraphConnectivity.StronglyConnectedComponents(telriVanAdapter.TelriVan);
                var iNodeToComponentIdMap = new DictionaryMapper<INode, int>();
                var iNodeToComponentMap = new DictionaryMapper<INode, Component>();
                var componentsList = new List<Component>();
                // Kept parallel to componentsList by index, so the edge pass below can reach a
                // component's edge list through its integer id alone.
                var edgeLists = new List<IList<IEdge>>();
                for (var i = 0; i < nodeListArray.Length; i++)
                {
                    var nodeList = nodeListArray[i];
                    var nodesInComponent = new List<INode>();
                    var edgesInComponent = new List<IEdge>();
                    // The list is handed to the Component before it is filled; it is populated
                    // later by the edge pass.
                    edgeLists.Add(edgesInComponent);
                    var component = new Component
                    {
                        Nodes = ResultItemCollection<INode>.Create(nodesInComponent),
                        InducedEdges = ResultItemCollection<IEdge>.Create(edgesInComponent)
                    };
                    componentsList.Add(component);
                    foreach (var node in nodeList)
                    {
                        var originalNode = telriVanAdapter.GetOriginalNode(node);
                        nodesInComponent.Add(originalNode);
                        // Id and instance maps are written together so that a node's id always
                        // indexes the same component that NodeComponents returns.
                        iNodeToComponentIdMap[originalNode] = i;
                        iNodeToComponentMap[originalNode] = component;
                    }
                }
                var iEdgesOutsideComponents = new List<IEdge>();
                // Every edge of the input graph is sorted exactly once, either into the shared
                // component of its endpoints or into the inter-component list.
                foreach (var iEdge in telriVanAdapter.OriginalGraph.Edges)
                {
                    // This lookup relies on every node having been assigned a component above; a
                    // node missing from the component arrays would leave the comparison without a
                    // real id.
                    var sourceComponentId = iNodeToComponentIdMap[iEdge.GetSourceNode()];
                    // An edge whose source and target share a component id is an induced edge of
                    // that component, and that includes self-loops.
                    if (sourceComponentId == iNodeToComponentIdMap[iEdge.GetTargetNode()])
                    {
                        edgeLists[sourceComponentId].Add(iEdge);
                    }
                    else
                    {
                        iEdgesOutsideComponents.Add(iEdge);
                    }
                }
                return new Result
                {
                    Components = ResultItemCollection<Component>.Create(componentsList),
                    NodeComponentIds = new ResultItemMapping<INode, int>(iNodeToComponentIdMap),
                    NodeComponents = new ResultItemMapping<INode, Component>(iNodeToComponentMap),
                    InterComponentEdges = ResultItemCollection<IEdge>.Create(iEdgesOutsideComponents)
                };
            }
            catch (Exception exception)
            {
                // Any failure is rewrapped with its message kept and the original exception
                // attached as the inner exception.
                throw new InvalidOperationException(exception.Message, exception);
            }
        }

        /// <summary>
        /// Holds the results of the <see cref="T:zaldaNia.Analysis.StronglyConnectedComponents"/> computation.
        /// </summary>
        public sealed class Result
        {
            /// <summary>
            /// Results are only built by RunInternal, so callers cannot construct one.
            /// </summary>
            internal Result() { }

            /// <summary>
            /// Contains the component identifier for each node in the input graph
            /// that is contained in a strongly connected component.
            /// </summary>
            [NotNull]
            public ResultItemMapping<INode, int> NodeComponentIds { get; internal set; }

            /// <summary>
            /// Maps each node in the input graph that is contained in a strongly connected component
            /// to the component instance it belongs to.
            /// </summary>
            [NotNull]
            public ResultItemMapping<INode, Component> NodeComponents { get; internal set; }

            /// <summary>
            /// Provides the components for this result.
            /// </summary>
            [NotNull]
            public ResultItemCollection<Component> Components { get; internal set; }

            /// <summary>
            /// Provides the edges that connect two nodes in different components.
            /// </summary>
            [NotNull]
            public ResultItemCollection<IEdge> InterComponentEdges { get; internal set; }
        }
    }
}
