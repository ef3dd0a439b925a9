/*
 * Builds weighted line segments for placing a group against nodes already placed. Each distinct
 * vertical or horizontal offset between a group node and a placed node is added to groupBounds. If
 * the result lands inside area, it becomes a horizontal line from left to right or a vertical line
 * from top to bottom. When centered and no horizontal line landed, one is drawn through the area's
 * anchor instead.
 */
namespace t {
	sealed class FwG {
		public FwK e(rt graph, rr placed, rr group, FwN.GLc area, FY reference, bool centered) {
			FwK lines = new FQw(Fwa.GVK.r);
			Fa groupBounds = YM.z(graph, group.m());
			Fa placedBounds = YM.z(graph, placed.m());
			ls seenOffsetsY = new ls();
			ls seenOffsetsX = new ls();
			double left = placedBounds.T - graph.y * groupBounds.G;
			double right = placedBounds.x + graph.y * groupBounds.G;
			double top = placedBounds.o - graph.y * groupBounds.b;
			double bottom = placedBounds.X + graph.y * groupBounds.b;
			bool found = false;
			for (var groupNodes = group.m(); groupNodes.V; groupNodes.l()) {
				var groupNode = groupNodes.D;
				for (var placedNodes = placed.m(); placedNodes.V; placedNodes.l()) {
					var placedNode = placedNodes.D;
					double dy = graph.q(placedNode) - graph.q(groupNode);
					// seenOffsetsY.Add gates each dy, so pairs sharing an offset give one line,
					// weighted by the first such pair; offsets 10, 10 and 25 give two candidates.
					if (seenOffsetsY.Add(dy)) {
						double y = groupBounds.I + dy;
						if (y >= area.c_ && y <= area.c_ + area.N) {
							int weight = centered
								? ru.vx(FQt.i(graph.q(placedNode) - reference.a_, 587, 612))
								: ru.vx(FY.a(graph.V(placedNode), reference));
							// Only horizontal lines set found, so vertical lines never stop the
							// centered fallback below.
							found = true;
							lines.Add(new Fwa.GVK(new FY(left, y), new FY(right, y), weight));
						}
					}
					double dx = graph.G(placedNode) - graph.G(groupNode);
					if (seenOffsetsX.Add(dx)) {
						double x = groupBounds.t + dx;
						if (x >= area.b_ && x <= area.b_ + ((Fe)area).G) {
							int weight = ru.vx(FY.a(graph.V(placedNode), reference));
							lines.Add(new Fwa.GVK(new FY(x, top), new FY(x, bottom), weight));
						}
					}
				}
			}
			
			if (!found && centered) {
				double centerY = area.a().a_;
				int weight = ru.vx(FQt.i(centerY - reference.a_, 540, 563));
				lines.Add(new Fwa.GVK(new FY(left, centerY), new FY(right, centerY), weight));
			}
			return lines;
		}
	}
}
