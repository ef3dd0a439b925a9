/*
 * Describes one path to find between a source and a target obstacle for an edge, with the edge's
 * layout descriptor and the port candidates at each end. The constructor builds a PortAssignment
 * from these, and it is refreshed whenever the candidates change. Setting a found path derives
 * edge cell infos, which RegisterEdgeCellInfo hands to the cells' segment managers.
 * DeregisterEdgeCellInfos removes the registrations but keeps them, so a later
 * RegisterEdgeCellInfo replays them instead of registering anew.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline {
	public class PathRequest {
		private Obstacle source;

		private Obstacle target;

		/// <summary>
		/// The edge's own end nodes; source and target may be set to other obstacles, which
		/// IsAtSourceNode and IsAtTargetNode detect by comparing obstacle data with these nodes.
		/// </summary>
		private readonly Node edgeSource;

		private readonly Node edgeTarget;

		private readonly EdgeLayoutDescriptor descriptor;

		private ICollection<object> sourcePortCandidates;

		private ICollection<object> targetPortCandidates;

		private PortAssignment portAssignment;

		private ContentEdgeInfo contentEdgeInfo;

		private Path foundPath;

		private IList<object> edgeCellInfos;

		/// <summary>
		/// Registrations taken back by DeregisterEdgeCellInfos; null until then, or when the graph
		/// held none for this request.
		/// </summary>
		private ObjectArrayList registrations;

		public virtual Obstacle Source => source;

		public virtual Obstacle Target => target;

		public virtual EdgeLayoutDescriptor Descriptor => descriptor;

		public virtual ICollection<object> SourcePortCandidates => sourcePortCandidates;

		public virtual ICollection<object> TargetPortCandidates => targetPortCandidates;

		public virtual Path FoundPath => foundPath;

		internal PathRequest(Obstacle source, Obstacle target, Node edgeSource, Node edgeTarget, EdgeLayoutDescriptor descriptor, ICollection<object> sourcePortCandidates, ICollection<object> targetPortCandidates) {
			this.source = source;
			this.target = target;
			this.edgeSource = edgeSource;
			this.edgeTarget = edgeTarget;
			this.descriptor = descriptor;
			this.sourcePortCandidates = sourcePortCandidates;
			this.targetPortCandidates = targetPortCandidates;
			UpdatePortAssignment();
		}

		internal virtual void SetSource(Obstacle obstacle) {
			source = obstacle;
		}

		internal virtual void SetTarget(Obstacle obstacle) {
			target = obstacle;
		}

		internal virtual Node GetEdgeSource() {
			return edgeSource;
		}

		internal virtual Node GetEdgeTarget() {
			return edgeTarget;
		}

		internal virtual void SetSourcePortCandidates(ICollection<object> candidates) {
			sourcePortCandidates = candidates;
			UpdatePortAssignment();
		}

		internal virtual void SetTargetPortCandidates(ICollection<object> candidates) {
			targetPortCandidates = candidates;
			UpdatePortAssignment();
		}

		internal virtual PortAssignment GetPortCandidateInfo() {
			return portAssignment;
		}

		/// <summary>
		/// A null path also drops the edge cell infos, so RegisterEdgeCellInfo then does nothing.
		/// </summary>
		internal virtual void SetFoundPath(Path foundPath) {
			this.foundPath = foundPath;
			edgeCellInfos = ((foundPath != null) ? EdgeInfo.CreateEdgeCellInfos(foundPath, this, portAssignment, null) : null);
		}

		internal virtual bool IsAtSourceNode() {
			return source.Data == edgeSource;
		}

		internal virtual bool IsAtTargetNode() {
			return target.Data == edgeTarget;
		}

		/// <summary>
		/// False whenever no content edge info is set.
		/// </summary>
		internal virtual bool IsDirectContentAtSource() {
			if (contentEdgeInfo != null) {
				return contentEdgeInfo.GetAnchorNode() == source.Data;
			}
			return false;
		}

		internal virtual bool IsDirectContentAtTarget() {
			if (contentEdgeInfo != null) {
				return contentEdgeInfo.GetAnchorNode() == target.Data;
			}
			return false;
		}

		internal virtual bool IsDirectContent() {
			if (!IsDirectContentAtSource()) {
				return IsDirectContentAtTarget();
			}
			return true;
		}

		internal virtual void SetContentEdgeInfo(ContentEdgeInfo contentEdgeInfo) {
			this.contentEdgeInfo = contentEdgeInfo;
		}

		internal virtual ContentEdgeInfo GetContentEdgeInfo() {
			return contentEdgeInfo;
		}

		/// <summary>
		/// Without saved registrations, each edge cell info is registered with its cell's segment
		/// manager; with them, each is re-registered and the list is stored back in the graph's map
		/// under this request.
		/// </summary>
		internal virtual void RegisterEdgeCellInfo(Graph graph) {
			if (edgeCellInfos == null) {
				return;
			}
			if (registrations == null) {
				IToggleable cursor = CollectionExtensions.AsIterator<object>(edgeCellInfos);
				while (cursor.IsEnabled()) {
					EdgeCellInfo edgeCellInfo = (EdgeCellInfo)cursor.GetValue();
					edgeCellInfo.Cell.GetCellEdgeSegmentManager().RegisterPathRequest(edgeCellInfo, this, graph);
				}
				return;
			}
			for (int i = 0; i < registrations.Count; i++) {
				(registrations[i] as CellSegmentManager.EdgeCellRegistration).Register();
			}
			(graph.GetDataProvider(EdgeRouter.registeredEdgeInfoKey) as IDataMap).Set(this, registrations);
		}

		/// <summary>
		/// Reads this request's registrations from the graph, unregisters each and clears the map
		/// entry, keeping the list in the field for the next RegisterEdgeCellInfo.
		/// </summary>
		internal virtual void DeregisterEdgeCellInfos(Graph graph) {
			IDataMap registrationMap = (IDataMap)graph.GetDataProvider(EdgeRouter.registeredEdgeInfoKey);
			registrations = (ObjectArrayList)registrationMap.Get(this);
			if (registrations != null) {
				for (int i = 0; i < registrations.Count; i++) {
					(registrations[i] as CellSegmentManager.EdgeCellRegistration).Unregister();
				}
				registrationMap.Set(this, null);
			}
		}

		/// <summary>
		/// The assignment object is created once and later reinitialized in place, so a reference
		/// from GetPortCandidateInfo stays current after the candidates change.
		/// </summary>
		private void UpdatePortAssignment() {
			if (portAssignment == null) {
				portAssignment = new PortAssignment(this);
			}
			else {
				portAssignment.InitializeFromRequest(this);
			}
		}
	}
}
