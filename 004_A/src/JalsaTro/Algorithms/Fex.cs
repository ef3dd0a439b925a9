/*
 * Moves groups of graph items to spots where their rasterized footprint does not collide with the
 * footprints of the other groups. Each group becomes a TdK whose items are drawn into a Tdr bit
 * grid at gridSize resolution. A second grid holds the items of every other group, and the group's
 * grid is shifted ring by ring around its current cell until TryOffset accepts a spot, optionally
 * only at points on supplied horizontal or vertical lines or at their crossings. An accepted
 * shift, counted in cells in the grid's cnd and w, is scaled by gridSize and applied to the items
 * through Tdj.f. The J and Q entry points set startTime and P first, and the searches stop early
 * once Q() reports that maximumDuration has passed since startTime.
 */
using System;
using System.Text;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace JalsaTro.Algorithms
{
  internal sealed partial class Fex
  {
    /// <summary>
    /// Graph being laid out. Each entry point sets it, and Tdj and CreateGrid read item layouts
    /// from it.
    /// </summary>
    private uM P;
    /// <summary>
    /// When set, an area never causes an early return before a search, overlap minimisation is off,
    /// PlaceComponent retries once without the area's radius limit and obstacle filter after a
    /// failure, and Q skips AlignWithArea.
    /// </summary>
    private bool strictAreaMode;
    /// <summary>
    /// Created at the start of an entry point only when graph.xB(Av.B) is non-null, then released
    /// through b() and cleared at the end of that call.
    /// </summary>
    private Jg graphHelper;
    private bool ignoreNodes;
    private bool ignoreEdges;
    /// <summary>
    /// Value of ui.l() taken when an entry point starts; Q() measures the time budget from it.
    /// </summary>
    private long startTime;
    /// <summary>
    /// When set, J adds a horizontal and a vertical line through the center of each group placed
    /// earlier whose center lies within 500 of the current group's bounds.
    /// </summary>
    private bool useAlignmentLines;

    /// <summary>
    /// The accessor pairs below read and write the settings declared near the end of the class.
    /// Overloads that share a name differ only in parameter type: d() reads keepGaps, while d(int)
    /// writes maximumDistance and d(bool) writes ignoreNodes.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public bool d()
    {
      return keepGaps;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void e(bool value)
    {
      keepGaps = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool k()
    {
      return adaptiveGridSize;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void c(bool value)
    {
      adaptiveGridSize = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool m()
    {
      return useAlignmentLines;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void f(bool value)
    {
      useAlignmentLines = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int j()
    {
      return maximumDistance;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void d(int value)
    {
      maximumDistance = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool f()
    {
      return alignmentEnabled;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void b(bool value)
    {
      alignmentEnabled = value;
    }

    /// <summary>
    /// ignoreLabels governs items of kinds 2 and 3 (Tdj.a()). It defaults to true, so those items
    /// stay out of every grid unless it is cleared.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public bool b()
    {
      return ignoreLabels;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void h(bool value)
    {
      ignoreLabels = value;
    }

    /// <summary>
    /// maximumDuration is compared with ui.l() - startTime in Q().
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public long c()
    {
      return maximumDuration;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(long value)
    {
      maximumDuration = value;
    }

    /// <summary>
    /// ignoreNodes governs kind 0 items.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public bool o()
    {
      return ignoreNodes;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void d(bool value)
    {
      ignoreNodes = value;
    }

    /// <summary>
    /// ignoreEdges governs kind 1 items.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public bool g()
    {
      return ignoreEdges;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(bool value)
    {
      ignoreEdges = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int n()
    {
      return componentSpacing;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(int value)
    {
      componentSpacing = value;
    }

    /// <summary>
    /// searchStep is in layout coordinates; it is divided by gridSize before it is used as the ring
    /// step.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int l()
    {
      return searchStep;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void b(int value)
    {
      searchStep = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool i()
    {
      return strictAreaMode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void g(bool value)
    {
      strictAreaMode = value;
    }

    /// <summary>
    /// maximumSearchRadius is int.MaxValue by default, which switches off the radius limit in
    /// GetSearchRadius and SplitLines.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int e()
    {
      return maximumSearchRadius;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void c(int value)
    {
      maximumSearchRadius = value;
    }

    /// <summary>
    /// gridSize is the cell size that turns coordinates into grid columns and rows. The placement
    /// methods overwrite it for the duration of a search.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public double a()
    {
      return gridSize;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(double value)
    {
      gridSize = value;
    }

    /// <summary>
    /// Converts maximumSearchRadius from coordinates to cells, leaving int.MaxValue untouched so an
    /// unlimited radius stays unlimited. With an area, the result is further combined with area.s()
    /// through Jg.D. Example: a radius of 300 with gridSize 10 starts from 300 / 10 = 30 before
    /// FWi.j and ui.wf.
    /// </summary>
    private int GetSearchRadius(FeO area)
    {
      int limit = maximumSearchRadius == int.MaxValue ? int.MaxValue : ui.wf(FWi.j(maximumSearchRadius / gridSize, 'ˊ', 699));
      int radius = limit;
      if (area != null) {
        radius = Jg.D(radius, area.s(), 36, 94);
      }
      return radius;
    }

    /// <summary>
    /// Builds a node-to-id map for the other J overload. Each node of components[i] maps to that
    /// component's uu, and each node in no component maps to the shared "fixed component" string.
    /// That string is also passed as fixedId, so those leftover nodes form one group, and the other
    /// overload sets its fixed flag by comparing ids through Fcr.T. The map comes from graph.OK()
    /// and is handed to graph.ww once placement ends.
    /// </summary>
    public void J(uM graph, uu[] components, us areas, us lines)
    {
      uc componentIds = graph.OK();
      string fixedId = "fixed component";
      for (int i = 0; i < components.Length; i++) {
        uu nodes = components[i];
        for (uY cursor = nodes.v(); cursor.l; cursor.D()) {
          uA node = cursor.t;
          componentIds.S(node, nodes);
        }
      }
      for (uY cursor = graph.OF(); cursor.l; cursor.D()) {
        uA node = cursor.t;
        // Nodes outside every component get the fixed id, so the other overload never meets a node
        // without an id.
        if (componentIds.U(node) == null) {
          componentIds.S(node, fixedId);
        }
      }
      this.J(graph, (Fs)componentIds, fixedId, areas, lines);
      graph.ww(componentIds);
    }

    /// <summary>
    /// Groups nodes by component id, wraps each group in a TdK stored in H, then places each
    /// non-fixed group in first-seen order while the time budget lasts. areas and lines are looked
    /// up by component id. A group without lines goes straight to PlaceComponent. Otherwise
    /// PlaceAlongLines runs first, and PlaceComponent is the fallback when it returns null. Groups
    /// placed earlier act as obstacles for later ones, because CollectObstacles reads their items
    /// from H after they have moved.
    /// </summary>
    public void J(uM graph, Fs componentIds, object fixedId, us areas, us lines)
    {
      startTime = ui.l();
      P = graph;
      if (graph.xB(Av.B) != null) {
        graphHelper = new Jg(graph);
      }
      Ft ids = new Ft();
      Yg nodesById = new Yg();
      for (uY cursor = graph.OF(); cursor.l; cursor.D()) {
        uA node = cursor.t;
        object id = componentIds.U(node);
        if (id == null) {
          // A node with no id stops the whole run before any group is moved.
          throw new System.Exception("found node without component id");
        }
        // ids records the first-seen order, which becomes the placement order; nodesById collects
        // each id's nodes.
        if (!nodesById.xk(id)) {
          uu nodes = new uu();
          nodes.Add(node);
          nodesById.W(id, nodes);
          ids.Add(id);
        } else {
          ((uu)nodesById.xq(id)).Add(node);
        }
      }
      H = new Ft();
      for (Fp cursor = ids.o(); cursor.l; cursor.D()) {
        object id = cursor.C;
        uu nodes = (uu)nodesById.xq(id);
        // The fixed flag is the Fcr.T result for this id and fixedId; no item data is passed.
        H.Add(new Fex.TdK(this, id, nodes, Fcr.T<object, object>(id, fixedId, 382, 270), null));
      }
      // Nothing is placed when ignoreEdges, ignoreLabels and ignoreNodes are all set, because
      // every grid would then be empty.
      if (!g() || !b() || !o()) {
        Ft placedCenters = new Ft();
        for (Fp cursor = H.o(); cursor.l; cursor.D()) {
          Fex.TdK component = (Fex.TdK)cursor.C;
          // Fixed groups are skipped. Once Q() reports the budget spent, every remaining group is
          // skipped too, although the loop still runs to its end.
          if (component.b() || !Q()) {
            continue;
          }
          // A null collection or a missing entry gives null. Missing lines select PlaceComponent,
          // and a missing area means no area limit.
          Fep componentLines = lines == null ? null : (Fep)lines.xq(component.a());
          FeO area = areas == null ? null : (FeO)areas.xq(component.a());
          if (componentLines == null) {
            PlaceComponent(component, area);
          } else {
            Fb bounds = component.d();
            // The added lines go into the caller's componentLines collection and remain there
            // after this call.
            if (useAlignmentLines) {
              AddAlignmentLines(bounds, componentLines, placedCenters);
            }
            Fex.TEZ placement = PlaceAlongLines(component, area, componentLines, false);
            if (placement == null) {
              PlaceComponent(component, area);
            } else if (alignmentEnabled) {
              AlignToLines(component, placement);
            }
          }
          // The center is taken after placement, so later groups align to where this group ended
          // up, not where it started.
          Fb box = component.d();
          Fc center = new Fc(box.cm + 0.5 * box.j, box.cn + 0.5 * box.v);
          placedCenters.Add(center);
        }
      }
      if (graphHelper != null) {
        graphHelper.b();
        graphHelper = null;
      }
    }

    /// <summary>
    /// Places one component against every node that isFixed marks. Two TdKs go into H: the movable
    /// component, whose uu serves as its own id, and a fixed group of the nodes for which isFixed.r
    /// is true. Only the first is searched; the second only serves as obstacles. When lines is null
    /// or its t flag is set, a plain PlaceComponent search runs. markedLinesOnly limits the line
    /// search to lines whose u flag is set.
    /// </summary>
    public void Q(uM graph, Fs isFixed, Fs itemData, uu component, FeO area, Fep lines, bool markedLinesOnly)
    {
      startTime = ui.l();
      P = graph;
      if (graph.xB(Av.B) != null) {
        graphHelper = new Jg(graph);
      }
      H = new Ft();
      H.Add(new Fex.TdK(this, component, component, false, itemData));
      uu fixedNodes = new uu();
      for (uY cursor = graph.OF(); cursor.l; cursor.D()) {
        uA node = cursor.t;
        if (isFixed.r(node)) {
          fixedNodes.Add(node);
        }
      }
      H.Add(new Fex.TdK(this, fixedNodes, fixedNodes, true, itemData));
      if (!g() || !b() || !o()) {
        for (Fp cursor = H.o(); cursor.l; cursor.D()) {
          Fex.TdK current = (Fex.TdK)cursor.C;
          if (current.b() || !Q()) {
            continue;
          }
          if (lines == null || lines.t) {
            PlaceComponent(current, area);
          } else {
            Fex.TEZ placement = PlaceAlongLines(current, area, lines, markedLinesOnly);
            if (placement == null) {
              PlaceComponent(current, area);
            } else if (alignmentEnabled) {
              AlignToLines(current, placement);
            }
          }
          // AlignWithArea then pulls the component toward the area's bounds, but only when
          // alignment is enabled and strictAreaMode is off.
          if (alignmentEnabled && !strictAreaMode) {
            AlignWithArea(current, area);
          }
        }
      }
      if (graphHelper != null) {
        graphHelper.b();
        graphHelper = null;
      }
    }

    /// <summary>
    /// For each earlier center within 500 of bounds (X gives 0 when the center is inside), adds a
    /// horizontal and a vertical TdQ through it, each 10000 long, with a priority derived from the
    /// distance by ui.wf. Example: a center at (300, 80) that lies 120 from bounds yields segments
    /// from (-4700, 80) to (5300, 80) and from (300, -4920) to (300, 5080).
    /// </summary>
    private void AddAlignmentLines(Fb bounds, Fep lines, Ft centers)
    {
      for (Fp cursor = centers.o(); cursor.l; cursor.D()) {
        Fc center = (Fc)cursor.C;
        double distance = X(bounds, center);
        if (distance < 500d) {
          lines.Add(new Fex.TdQ(new Fc(center.az - 5000d, center.ba), new Fc(center.az + 5000d, center.ba), ui.wf(distance)));
          lines.Add(new Fex.TdQ(new Fc(center.az, center.ba - 5000d), new Fc(center.az, center.ba + 5000d), ui.wf(distance)));
        }
      }
    }

    /// <summary>
    /// Hands CandidateComparer to candidates.e, for lists of TEZ placements.
    /// </summary>
    internal void b(Ft candidates)
    {
      candidates.e(new Fex.CandidateComparer());
    }

    /// <summary>
    /// Distance from point to the rectangle's outline, or 0 when bounds.l reports the point inside.
    /// The corners come from bounds.f and bounds.w, with the Fq extent l used horizontally and D
    /// vertically. Each side becomes an Fn whose distance comes from s, folded into a running value
    /// that starts at double.MaxValue.
    /// </summary>
    internal static double X(Fb bounds, Fc point)
    {
      if (bounds.l(point.az, point.ba)) {
        return 0d;
      }

      Fc topLeft = new Fc(bounds.f, bounds.w);
      Fc bottomLeft = new Fc(topLeft.az, topLeft.ba + ((Fq)bounds).D);
      Fc bottomRight = new Fc(bottomLeft.az + ((Fq)bounds).l, bottomLeft.ba);
      Fc topRight = new Fc(bottomRight.az, topLeft.ba);
      double distance = double.MaxValue;
      Fn left = new Fn(topLeft, bottomLeft);
      distance = Fec.O(distance, s(left, point), 'κ', 930);
      Fn right = new Fn(topRight, bottomRight);
      distance = Fec.O(distance, s(right, point), ']', 69);
      Fn top = new Fn(topLeft, topRight);
      distance = Fec.O(distance, s(top, point), 'Ϻ', 994);
      Fn bottom = new Fn(bottomLeft, bottomRight);
      distance = System.Math.Min(distance, s(bottom, point));
      return distance;
    }

    /// <summary>
    /// Grid placement moves a component only in whole cells, so its center can miss the line by
    /// part of a cell. This snaps the center onto each line's unscaled coordinates, which TdQ.b()
    /// keeps. A vertical source line shifts only x and a horizontal one only y, so an intersection
    /// placement, made of one line of each kind, fixes both axes. Example: a vertical line at x =
    /// 300 and a center at x = 287 shift the component by 13.
    /// </summary>
    private void AlignToLines(Fex.TdK component, Fex.TEZ placement)
    {
      Fb bounds = component.d();
      Fc center = new Fc(bounds.cm + 0.5 * bounds.j, bounds.cn + 0.5 * bounds.v);
      if (placement.M.t) {
        return;
      }
      for (Fp cursor = placement.M.o(); cursor.l; cursor.D()) {
        Fex.TdQ line = (Fex.TdQ)cursor.C;
        Fn source = line.b();
        if (source.N.a_ == source.v.a_) {
          component.O(source.N.a_ - center.a_, 0d);
        } else {
          component.O(0d, source.N.Q - center.Q);
        }
      }
    }

    /// <summary>
    /// Moves a component that areaBounds.L does not report as inside the area's bounds, one axis at
    /// a time. If the area is narrower than the component, the component is centered on the area's
    /// center. Otherwise it is shifted just far enough to bring the protruding edge inside. Example
    /// on x: an area from 0 to 100 and a component from 90 to 130; the area is wider, and its left
    /// edge 0 is not right of 90, but its right edge 100 is left of 130, so the component moves by
    /// -30 to span 60 to 100.
    /// </summary>
    private void AlignWithArea(Fex.TdK component, FeO area)
    {
      if (area == null || area.cnf == null || area.j) {
        return;
      }
      Fb areaBounds = area.cnf;
      Fc areaCenter = new Fc(areaBounds.cm + 0.5 * areaBounds.j, areaBounds.cn + 0.5 * areaBounds.v);
      Fb bounds = component.d();
      Fc center = new Fc(bounds.cm + 0.5 * bounds.j, bounds.cn + 0.5 * bounds.v);
      if (areaBounds.L(bounds)) {
        return;
      }
      if (((Fq)areaBounds).l < ((Fq)bounds).l) {
        component.O(areaCenter.az - center.az, 0d);
      } else if (areaBounds.cm > bounds.cm) {
        component.O(areaBounds.cm - bounds.cm, 0d);
      } else if (areaBounds.cm + areaBounds.j < bounds.cm + bounds.j) {
        component.O(areaBounds.cm + areaBounds.j - bounds.cm - bounds.j, 0d);
      }
      if (((Fq)areaBounds).D < ((Fq)bounds).D) {
        component.O(0d, areaCenter.ba - center.ba);
      } else if (areaBounds.cn > bounds.cn) {
        component.O(0d, areaBounds.cn - bounds.cn);
      } else if (areaBounds.cn + areaBounds.v < bounds.cn + bounds.v) {
        component.O(0d, areaBounds.cn + areaBounds.v - bounds.cn - bounds.v);
      }
    }

    /// <summary>
    /// Distance from point to segment, computed on vectors relative to the segment start. The first
    /// dot product tells whether the point projects before the start. The second is taken after
    /// pointX and pointY become the vector from the point to the end, and tells whether it projects
    /// past the end. In both of those cases projection stays 0 and squared is the squared distance
    /// to that endpoint. Otherwise squared is the squared perpendicular distance.
    /// </summary>
    internal static double s(Fn segment, Fc point)
    {
      double startX = segment.N.az;
      double endX = segment.v.az;
      double startY = segment.N.ba;
      double endY = segment.v.ba;
      double pointX = point.a_;
      double pointY = point.Q;
      endX -= startX;
      endY -= startY;
      pointX -= startX;
      pointY -= startY;
      double projection = 0d;

      // Example with segment (0,0)-(10,0): point (4,3) gives dot 40, then vector (6,-3) and dot
      // 60, so projection is 3600 / 100 = 36 and squared is 45 - 36 = 9. Point (-2,3) gives dot
      // -20 and squared 13 to the start. Point (12,3) gives dot 120, then vector (-2,-3) and dot
      // -20, so squared is 13 to the end.
      double dot = pointX * endX + pointY * endY;
      if (dot > 0d) {
        pointX = endX - pointX;
        pointY = endY - pointY;
        dot = pointX * endX + pointY * endY;
        if (dot <= 0d) {
          projection = 0d;
        } else {
          projection = dot * dot / (endX * endX + endY * endY);
        }
      }
      double squared = pointX * pointX + pointY * pointY - projection;
      // Rounding can push the difference slightly below zero for points on the line; such values
      // are clamped to 0.
      if (squared < 0d) {
        return 0d;
      }
      return Feg.J(squared, 'ų', 272);
    }

    /// <summary>
    /// True while ui.l() has advanced less than maximumDuration past startTime. The placement loops
    /// stop or skip work once this turns false.
    /// </summary>
    internal bool Q()
    {
      return ui.l() - startTime < maximumDuration;
    }

    /// <summary>
    /// Spans the bounding boxes of the other groups in H, adds the component's own width and
    /// height, and divides by CoordinateLimit to get a cell size. PlaceComponent takes the larger
    /// of this value and gridSize, so a wider spread of groups can force coarser cells.
    /// </summary>
    private int GetSearchExtent(Fex.TdK component)
    {
      double minX = double.MaxValue;
      double minY = double.MaxValue;
      double maxX = double.MinValue;
      double maxY = double.MinValue;
      for (Fp cursor = H.o(); cursor.l; cursor.D()) {
        Fex.TdK other = (Fex.TdK)cursor.C;
        if (other == component) {
          continue;
        }
        Fb bounds = other.d();
        minX = Fec.O(minX, bounds.cm, '˝', 709);
        minY = Fec.O(minY, bounds.cn, 'ġ', 313);
        maxX = Fxi.K(maxX, bounds.cm + bounds.j, 722, '˞');
        maxY = Fxi.K(maxY, bounds.cn + bounds.v, 859, '͗');
      }
      Fb own = component.d();
      double width = maxX - minX + own.j;
      double height = maxY - minY + own.v;
      double ratio = Fxi.K(width / CoordinateLimit, height / CoordinateLimit, 487, 'ǫ');
      return ui.wf(System.Math.Floor(System.Math.Max(5d * ratio + width / CoordinateLimit, 5d * ratio + height / CoordinateLimit)));
    }

    /// <summary>
    /// Tries to place the component so its center cell lies on one of the lines or at one of their
    /// intersections. Obstacles come from every other group with no area filter. The component's
    /// own grid pads its nodes by componentSpacing, plus one more cell when alignment follows.
    /// Tdr.M then searches rings around the center cell. The result is the chosen TEZ, after the
    /// component has moved by the cell shift times gridSize, or null; null sends the caller to
    /// PlaceComponent.
    /// </summary>
    private Fex.TEZ PlaceAlongLines(Fex.TdK component, FeO area, Fep lines, bool markedLinesOnly)
    {
      Fb bounds = component.d();
      double savedGridSize = gridSize;
      if (adaptiveGridSize) {
        // The adaptive cell size grows with the padded component area. Example: bounds 100 wide
        // and 50 high with spacing 15 give (50 + 30) * (100 + 30) / 150 = 69.33 before Feg.J and
        // Al.x. gridSize is restored at the end of the method.
        gridSize = ui.wf(Al.x(Feg.J((((Fq)bounds).D + 2 * componentSpacing) * (((Fq)bounds).l + 2 * componentSpacing) / 150d, '»', 216), 261, 364));
      }
      gridSize = Fxi.K(gridSize, GetSearchExtent(component), 270, 'Ă');
      if (area != null) {
        // area.f receives the bounds and cell size first. When neither strictAreaMode nor area.j
        // is set and area.Q() is true, the line search is skipped and null is returned.
        area.f(bounds, gridSize);
        if (!strictAreaMode && !area.j && area.Q()) {
          return null;
        }
      }
      Fc center = new Fc(bounds.cm + 0.5 * bounds.j, bounds.cn + 0.5 * bounds.v);
      Ft obstacles = CollectObstacles(null, component);
      Fex.Tdr obstacleGrid = CreateGrid(obstacles, 0d);
      Ft items = CollectItems(component);
      double spacing = componentSpacing;
      // The extra cell of padding applies only when lines.t is false and alignment is on, because
      // AlignToLines later moves the component off its grid position.
      double padding = !lines.t && alignmentEnabled ? gridSize : 0d;
      double totalPadding = spacing + padding;
      Fex.Tdr grid = CreateGrid(items, totalPadding);
      // The center is expressed in cell coordinates, the frame in which Tdr positions its grids.
      int centerX = ui.wf(FWi.j(center.az / gridSize, 'ȋ', 634));
      int centerY = ui.wf(FWi.j(center.ba / gridSize, 'Ã', 178));
      // The ring step in cells comes from searchStep; for example, searchStep 10 with gridSize 5
      // starts from 2.
      int step = ui.wf(Fxi.K(1d, Al.x(searchStep / gridSize, 696, 721), 346, 'Ŗ'));
      int radius = GetSearchRadius(area);
      // candidateLines[0] holds the lines reachable within the search radius; candidateLines[1]
      // holds those within maximumDistance, which supply the intersections.
      Ft[] candidateLines = SplitLines(radius, lines, centerX, centerY);
      Ft intersections = FindIntersections(candidateLines[1]);
      bool minimizeOverlaps;
      // With minimisation on, TryOffset counts overlapping cells and remembers the least-overlap
      // shift. It is off when the area must be respected, on for grids under 150 cells (for
      // example 10 by 12 = 120), and otherwise follows adaptiveGridSize.
      if (strictAreaMode || (area != null && area.j)) {
        minimizeOverlaps = false;
      } else if (grid.cna * grid.cnb < 150) {
        minimizeOverlaps = true;
      } else {
        minimizeOverlaps = adaptiveGridSize;
      }
      Fex.TEZ placement = grid.M(obstacleGrid, centerX, centerY, step, radius, minimizeOverlaps, area, candidateLines[0], intersections, markedLinesOnly);
      if (placement != null) {
        // cnd and w hold the grid's total committed shift in cells, including the initial move
        // onto centerX and centerY.
        component.O(grid.l() * gridSize, grid.K() * gridSize);
      }
      if (adaptiveGridSize) {
        gridSize = savedGridSize;
      }
      return placement;
    }

    /// <summary>
    /// Scales each axis-parallel line to cell coordinates with N and sorts it into two lists. [0]
    /// gets lines whose cell box comes within radius of the center on both axes, or every line when
    /// radius is int.MaxValue. [1] gets lines within maximumDistance / gridSize cells, e.g. 200 /
    /// 10 = 20 before rounding. A line can land in both lists or in neither. Only the first 99
    /// vertical and first 99 horizontal lines are kept, because each counter rises before the &lt;
    /// 100 test. A diagonal line throws.
    /// </summary>
    private Ft[] SplitLines(int radius, Fep lines, int centerX, int centerY)
    {
      Ft[] result = new Ft[2];
      result[0] = new Ft();
      result[1] = new Ft();
      int horizontalCount = 0;
      int verticalCount = 0;
      up cursor = ((un)lines).x();
      while (cursor.J) {
        Fn line = (Fn)cursor.M();
        bool accepted;
        if (line.N.a_ == line.v.a_) {
          verticalCount++;
          accepted = verticalCount < 100;
        } else if (line.N.Q == line.v.Q) {
          horizontalCount++;
          accepted = horizontalCount < 100;
        } else {
          throw new System.Exception("found non horizontal/vertical line segment!");
        }
        if (!accepted) {
          continue;
        }
        Fex.TdQ scaled = N(line, gridSize);
        double minX = Fec.O(scaled.N.az, scaled.v.az, 'ʦ', 702);
        double maxX = Fxi.K(scaled.N.az, scaled.v.az, 951, 'λ');
        double minY = Fec.O(scaled.N.ba, scaled.v.ba, ',', 52);
        double maxY = Fxi.K(scaled.N.ba, scaled.v.ba, 645, 'ʉ');
        bool outsideRadius = radius < int.MaxValue
          && (centerX - radius > maxX || centerX + radius < minX || centerY - radius > maxY || centerY + radius < minY);
        if (!outsideRadius) {
          result[0].Add(scaled);
        }
        double reach = FWi.j(maximumDistance / gridSize, '5', 68);
        bool outsideReach = centerX - reach > maxX || centerX + reach < minX || centerY - reach > maxY || centerY + reach < minY;
        if (!outsideReach) {
          result[1].Add(scaled);
        }
      }
      return result;
    }

    /// <summary>
    /// Hands the lines and a TdO collector to Fh.l. Each pair passed to TdO.I that has a crossing
    /// point becomes a TEZ, and the collected list is returned.
    /// </summary>
    private Ft FindIntersections(Ft lines)
    {
      Fex.TdO collector = new Fex.TdO();
      Fh.l(lines, collector);
      return collector.a();
    }

    /// <summary>
    /// Searches rings around the component's center cell for a shift where its grid, with nodes
    /// padded by componentSpacing, clears the grid of the other groups' items. With an area, only
    /// obstacles that touch the area's bounds count, and candidate centers must pass area.a. If
    /// that fails in strict or area.j mode, the search repeats once with no radius limit, all
    /// obstacles, area.a(false) set during the search, and no minimisation. Returns whether the
    /// component moved.
    /// </summary>
    private bool PlaceComponent(Fex.TdK component, FeO area)
    {
      double savedGridSize = gridSize;
      Fb bounds = component.d();
      if (adaptiveGridSize) {
        gridSize = ui.wf(Al.x(Feg.J((((Fq)bounds).D + 2 * componentSpacing) * (((Fq)bounds).l + 2 * componentSpacing) / 150d, 'i', 10), 54, 95));
      }
      // Math.Max makes GetSearchExtent a lower bound for the cell size.
      gridSize = System.Math.Max(gridSize, (double)GetSearchExtent(component));
      if (area != null) {
        area.f(bounds, gridSize);
        if (!strictAreaMode && !area.j && area.Q()) {
          return false;
        }
      }
      Fc center = new Fc(bounds.cm + 0.5 * bounds.j, bounds.cn + 0.5 * bounds.v);
      Ft obstacles = CollectObstacles(area, component);
      Fex.Tdr obstacleGrid = CreateGrid(obstacles, 0d);
      Ft items = CollectItems(component);
      Fex.Tdr grid = CreateGrid(items, componentSpacing);
      int centerX = ui.wf(FWi.j(center.az / gridSize, 'ͻ', 778));
      int centerY = ui.wf(FWi.j(center.ba / gridSize, 'ɷ', 518));
      int step = ui.wf(Fxi.K(1d, Al.x(searchStep / gridSize, 606, 567), 82, '^'));
      int radius = GetSearchRadius(area);
      bool minimizeOverlaps;
      if (strictAreaMode || (area != null && area.j)) {
        minimizeOverlaps = false;
      } else if (grid.cna * grid.cnb < 150) {
        minimizeOverlaps = true;
      } else {
        minimizeOverlaps = adaptiveGridSize;
      }
      // The result is false both when nothing fits and when radius 0 already fits; only an actual
      // move gives true.
      bool placed = grid.M(obstacleGrid, centerX, centerY, step, radius, area, minimizeOverlaps);
      if (placed) {
        component.O(grid.l() * gridSize, grid.K() * gridSize);
      } else if (area != null && (strictAreaMode || area.j)) {
        radius = GetSearchRadius(null);
        obstacles = CollectObstacles(null, component);
        obstacleGrid = CreateGrid(obstacles, 0d);
        area.a(false);
        placed = grid.M(obstacleGrid, centerX, centerY, step, radius, area, false);
        area.a(true);
        if (placed) {
          component.O(grid.l() * gridSize, grid.K() * gridSize);
        }
      }
      if (adaptiveGridSize) {
        gridSize = savedGridSize;
      }
      return placed;
    }

    /// <summary>
    /// Maps a line's endpoints into cell coordinates with FWi.j and ui.wf. The original line is
    /// kept as the source for AlignToLines, along with its priority, or 100 when the line is not a
    /// TdQ. Example: with cellSize 10, a line from (35, 120) to (35, 480) starts from x 3.5 and y
    /// 12 to 48 before rounding.
    /// </summary>
    internal static Fex.TdQ N(Fn line, double cellSize)
    {
      int priority = line is Fex.TdQ ? ((Fex.TdQ)line).a() : 100;
      Fc start = line.N;
      Fc end = line.v;
      Fc scaledStart = new Fc((double)ui.wf(FWi.j(start.az / cellSize, '͔', 805)), (double)ui.wf(FWi.j(start.ba / cellSize, 'ϖ', 935)));
      Fc scaledEnd = new Fc((double)ui.wf(FWi.j(end.az / cellSize, 'ς', 947)), (double)ui.wf(FWi.j(end.ba / cellSize, 'ʾ', 719)));
      return new Fex.TdQ(scaledStart, scaledEnd, priority, line);
    }

    /// <summary>
    /// Gathers the items of every other group in H, fixed groups included, using the same kind
    /// rules as CollectItems. When the area's cnf bounds are set, only items for which
    /// item.K(bounds) is true are kept.
    /// </summary>
    private Ft CollectObstacles(FeO area, Fex.TdK component)
    {
      Ft result = new Ft();
      Fb bounds = area == null ? null : area.cnf;
      for (Fp cursor = H.o(); cursor.l; cursor.D()) {
        Fex.TdK other = (Fex.TdK)cursor.C;
        if (other == component) {
          continue;
        }
        for (Fp items = other.c().o(); items.l; items.D()) {
          Fex.Tdj item = (Fex.Tdj)items.C;
          bool included;
          // Kinds 2 and 3 count unless ignoreLabels is set, kind 1 unless ignoreEdges is set, and
          // kind 0 unless ignoreNodes is set; any other kind is never included.
          if (!b() && item.a()) {
            included = true;
          } else if (!g() && item.cmy == 1) {
            included = true;
          } else {
            included = !o() && item.cmy == 0;
          }
          if (included && (bounds == null || item.K(bounds))) {
            result.Add(item);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the component's own items, filtered by the same kind rules as CollectObstacles.
    /// </summary>
    private Ft CollectItems(Fex.TdK component)
    {
      Ft result = new Ft();
      for (Fp cursor = component.c().o(); cursor.l; cursor.D()) {
        Fex.Tdj item = (Fex.Tdj)cursor.C;
        bool included;
        if (!b() && item.a()) {
          included = true;
        } else if (!g() && item.cmy == 1) {
          included = true;
        } else {
          included = !o() && item.cmy == 0;
        }
        if (included) {
          result.Add(item);
        }
      }
      return result;
    }

    /// <summary>
    /// Rasterizes items into a new Tdr at gridSize resolution in two passes. The first pass finds
    /// the range of cells the items cover. The second marks cells, tracing each kind 1 segment with
    /// J and filling the box of every other item. Only kind 0 items get padding, added on every
    /// side. Unless keepGaps is set, Tdr.J then fills each cell that lies between set cells in both
    /// its row and its column.
    /// </summary>
    private Fex.Tdr CreateGrid(Ft items, double padding)
    {
      int minX = int.MaxValue;
      int maxX = int.MinValue;
      int minY = int.MaxValue;
      int maxY = int.MinValue;
      Fv.Tb rect = new Fv.Tb();
      for (Fp cursor = items.o(); cursor.l; cursor.D()) {
        Fex.Tdj item = (Fex.Tdj)cursor.C;
        if (item.cmy == 1) {
          ux edgeLayout = P.R((Fz)item.M);
          for (FO segments = edgeLayout.H(); segments.l; segments.D()) {
            Fn segment = segments.R;
            minX = Jg.D(minX, ui.wf(FWi.j(segment.N.az / gridSize, 'Ϲ', 904)), 334, 308);
            maxX = FYb.l(maxX, ui.wf(FWi.j(segment.N.az / gridSize, '\n', 123)), 421, 447);
            minY = Jg.D(minY, ui.wf(FWi.j(segment.N.ba / gridSize, 'Ȕ', 613)), 241, 139);
            maxY = FYb.l(maxY, ui.wf(FWi.j(segment.N.ba / gridSize, '̾', 847)), 745, 755);
            minX = Jg.D(minX, ui.wf(FWi.j(segment.v.az / gridSize, 'Ũ', 281)), 546, 600);
            maxX = FYb.l(maxX, ui.wf(FWi.j(segment.v.az / gridSize, 'ͩ', 792)), 58, 32);
            minY = Jg.D(minY, ui.wf(FWi.j(segment.v.ba / gridSize, 't', 5)), 384, 506);
            maxY = FYb.l(maxY, ui.wf(FWi.j(segment.v.ba / gridSize, 'ξ', 975)), 419, 441);
          }
        } else if (padding > 0d && item.cmy == 0) {
          Fb box = item.get_BoundingBox();
          rect.p(box.f - padding, box.w - padding, ((Fq)box).l + 2d * padding, ((Fq)box).D + 2d * padding);
          minX = Jg.D(ui.wf(FWi.j(rect.N / gridSize, '\u008E', 255)), minX, 219, 161);
          minY = Jg.D(ui.wf(FWi.j(rect.v / gridSize, 'Ή', 1016)), minY, 896, 1018);
          maxX = FYb.l(ui.wf(FWi.j((rect.N + rect.bz) / gridSize, 'Ȩ', 601)), maxX, 606, 580);
          maxY = System.Math.Max(ui.wf(FWi.j((rect.v + rect.P) / gridSize, 'θ', 969)), maxY);
        } else {
          Fb box = item.get_BoundingBox();
          rect.p(box.f, box.w, ((Fq)box).l, ((Fq)box).D);
          minX = Jg.D(ui.wf(FWi.j(rect.N / gridSize, '·', 198)), minX, 662, 748);
          minY = Jg.D(ui.wf(FWi.j(rect.v / gridSize, 'ƚ', 491)), minY, 217, 163);
          maxX = FYb.l(ui.wf(FWi.j((rect.N + rect.bz) / gridSize, '̸', 841)), maxX, 1023, 997);
          maxY = FYb.l(ui.wf(FWi.j((rect.v + rect.P) / gridSize, 'f', 23)), maxY, 742, 764);
        }
      }
      // Leaves two spare cells on each side of the covered range.
      minX -= 2;
      minY -= 2;
      maxX += 2;
      maxY += 2;
      // The grid's top-left cell sits at (minX, minY), so grid cells share the absolute cell
      // coordinates used by the search centers.
      Fex.Tdr grid = new Fex.Tdr(this, minX, minY, maxX - minX, maxY - minY);
      for (Fp cursor = items.o(); cursor.l; cursor.D()) {
        Fex.Tdj item = (Fex.Tdj)cursor.C;
        if (item.cmy == 1) {
          ux edgeLayout = P.R((Fz)item.M);
          for (FO segments = edgeLayout.H(); segments.l; segments.D()) {
            Fn segment = segments.R;
            J(grid, segment.N.az, segment.N.ba, segment.v.az, segment.v.ba, gridSize);
          }
        } else if (padding > 0d && item.cmy == 0) {
          Fb box = item.get_BoundingBox();
          rect.p(box.f - padding, box.w - padding, ((Fq)box).l + 2d * padding, ((Fq)box).D + 2d * padding);
          // The box end becomes an exclusive end cell by adding 1. Example: with gridSize 10, a
          // node box from x 12 to 38 with padding 15 becomes -3 to 53, so it covers columns
          // floor(-0.3) = -1 up to floor(5.3) + 1 = 6, exclusive.
          grid.Q(ui.wf(System.Math.Floor(rect.N / gridSize)), ui.wf(System.Math.Floor(rect.v / gridSize)), 1 + ui.wf(System.Math.Floor((rect.N + rect.bz) / gridSize)), 1 + ui.wf(System.Math.Floor((rect.v + rect.P) / gridSize)));
        } else {
          Fb box = item.get_BoundingBox();
          rect.p(box.f, box.w, ((Fq)box).l, ((Fq)box).D);
          grid.Q(ui.wf(FWi.j(rect.N / gridSize, 'ɓ', 546)), ui.wf(FWi.j(rect.v / gridSize, 'ś', 298)), 1 + ui.wf(FWi.j((rect.N + rect.bz) / gridSize, 'ʙ', 744)), 1 + ui.wf(FWi.j((rect.v + rect.P) / gridSize, 'Ƽ', 461)));
        }
      }
      if (!keepGaps) {
        grid.J();
      }
      return grid;
    }

    /// <summary>
    /// Marks the cells that the segment from (x1, y1) to (x2, y2) passes through. Segments inside
    /// one column or one row, or with an axis difference under the tolerance, fill that single
    /// column or row directly. Other segments step along their longer axis one cell at a time,
    /// marking the cell at the entry coordinate and, if different, the cell where the line leaves,
    /// then the end cells. Marking outside the grid makes Tdr.s throw IndexOutOfRangeException.
    /// </summary>
    internal static void J(Fex.Tdr grid, double x1, double y1, double x2, double y2, double cellSize)
    {
      double dx = x2 - x1;
      double dy = y2 - y1;
      // The tolerance shrinks by a factor of 10 for each decimal digit of 1 +
      // ui.wf(ui.l(cellSize)). For a value of 11 the loop runs twice and gives 0.001; Fec.O with
      // 1e-05 is applied afterwards.
      double epsilonX = 0.1;
      if (cellSize > 1d) {
        int digits = 1 + ui.wf(ui.l(cellSize));
        while (digits > 0) {
          epsilonX /= 10d;
          digits /= 10;
        }
      }
      epsilonX = Fec.O(epsilonX, 1e-05, 'ʜ', 644);
      // epsilonY repeats the epsilonX computation.
      double epsilonY = 0.1;
      if (cellSize > 1d) {
        int digits = 1 + ui.wf(ui.l(cellSize));
        while (digits > 0) {
          epsilonY /= 10d;
          digits /= 10;
        }
      }
      epsilonY = Fec.O(epsilonY, 1e-05, 'ǋ', 467);
      int startColumn = ui.wf(FWi.j(x1 / cellSize, '\u0018', 105));
      int startRow = ui.wf(FWi.j(y1 / cellSize, 'Ȉ', 633));
      int endColumn = ui.wf(FWi.j(x2 / cellSize, 'Ȇ', 631));
      int endRow = ui.wf(FWi.j(y2 / cellSize, 'ν', 972));
      int columnSpan = endColumn - startColumn;
      int rowSpan = endRow - startRow;
      if (columnSpan == 0 || FYd.Q(dx, 543, 'ɦ') < epsilonX) {
        grid.Q(startColumn, Jg.D(startRow, endRow, 56, 66), startColumn + 1, FYb.l(startRow, endRow, 896, 922) + 1);
        return;
      }
      if (rowSpan == 0 || FYd.Q(dy, 759, 'ʎ') < epsilonY) {
        grid.Q(Jg.D(startColumn, endColumn, 408, 482), startRow, FYb.l(startColumn, endColumn, 236, 246) + 1, startRow + 1);
        return;
      }
      // In the x-major case, columns are walked from the left end, so a segment drawn right to
      // left is walked from its end point instead.
      if (FYd.Q(dx, 782, 'ͷ') > FYd.Q(dy, 534, 'ɯ')) {
        if (startColumn <= endColumn) {
          double slope = dy / dx;
          double currentY = y1;
          // nextY is the y where the line reaches the next column boundary; stepY is the change in
          // y across one full column.
          double nextY = ((FWi.j(x1 / cellSize, 'ρ', 944) + 1d) * cellSize - x1) * slope + y1;
          double stepY = cellSize * slope;
          for (int column = startColumn; column < endColumn; column++) {
            int row = ui.wf(FWi.j(currentY / cellSize, 'Â', 179));
            int nextRow = ui.wf(FWi.j(nextY / cellSize, '\u001E', 111));
            grid.s(column, row, true);
            if (row != nextRow) {
              grid.s(column, nextRow, true);
            }
            currentY = nextY;
            nextY += stepY;
          }
          // The loop stops before the last column, so the cell holding the final y and the
          // endpoint cell are marked here, since rounding can make them differ.
          int lastRow = ui.wf(FWi.j(currentY / cellSize, 'Ŷ', 263));
          grid.s(endColumn, lastRow, true);
          if (lastRow != endRow) {
            grid.s(endColumn, endRow, true);
          }
        } else {
          double slope = dy / dx;
          double currentY = y2;
          double nextY = ((FWi.j(x2 / cellSize, 'ϩ', 920) + 1d) * cellSize - x2) * slope + y2;
          double stepY = cellSize * slope;
          for (int column = endColumn; column < startColumn; column++) {
            int row = ui.wf(FWi.j(currentY / cellSize, 'è', 153));
            int nextRow = ui.wf(FWi.j(nextY / cellSize, 'Ď', 383));
            grid.s(column, row, true);
            if (row != nextRow && column < startColumn) {
              grid.s(column, nextRow, true);
            }
            currentY = nextY;
            nextY += stepY;
          }
          int lastRow = ui.wf(FWi.j(currentY / cellSize, 'ǀ', 433));
          grid.s(startColumn, lastRow, true);
          if (lastRow != startRow) {
            grid.s(startColumn, startRow, true);
          }
        }
      } else {
        if (startRow <= endRow) {
          double slope = dx / dy;
          double currentX = x1;
          // Example: cellSize 10, from (5, 5) to (20, 35): the slope is 15 / 30 = 0.5, and nextX =
          // ((0 + 1) * 10 - 5) * 0.5 + 5 = 7.5 at the first row boundary, growing by 5 per row.
          double nextX = ((System.Math.Floor(y1 / cellSize) + 1d) * cellSize - y1) * slope + x1;
          double stepX = cellSize * slope;
          for (int row = startRow; row < endRow; row++) {
            int column = ui.wf(FWi.j(currentX / cellSize, 'ʳ', 706));
            int nextColumn = ui.wf(FWi.j(nextX / cellSize, 'ǻ', 394));
            grid.s(column, row, true);
            if (column != nextColumn) {
              grid.s(nextColumn, row, true);
            }
            currentX = nextX;
            nextX += stepX;
          }
          int lastColumn = ui.wf(FWi.j(currentX / cellSize, '\u0014', 101));
          grid.s(lastColumn, endRow, true);
          if (lastColumn != endColumn) {
            grid.s(endColumn, endRow, true);
          }
        } else {
          double slope = dx / dy;
          double currentX = x2;
          double nextX = ((FWi.j(y2 / cellSize, 'ͧ', 790) + 1d) * cellSize - y2) * slope + x2;
          double stepX = cellSize * slope;
          for (int row = endRow; row < startRow; row++) {
            int column = ui.wf(System.Math.Floor(currentX / cellSize));
            int nextColumn = ui.wf(System.Math.Floor(nextX / cellSize));
            grid.s(column, row, true);
            if (column != nextColumn) {
              grid.s(nextColumn, row, true);
            }
            currentX = nextX;
            nextX += stepX;
          }
          int lastColumn = ui.wf(FWi.j(currentX / cellSize, 'ř', 296));
          grid.s(lastColumn, startRow, true);
          if (lastColumn != startColumn) {
            grid.s(startColumn, startRow, true);
          }
        }
      }
    }

    private double gridSize = 10d;
    /// <summary>
    /// int.MaxValue means no radius limit.
    /// </summary>
    private int maximumSearchRadius = 2147483647;
    private int searchStep = 10;
    /// <summary>
    /// componentSpacing is the padding around nodes in the component's own grid, and it also enters
    /// the adaptive cell size.
    /// </summary>
    private int componentSpacing = 15;
    /// <summary>
    /// maximumDistance is in coordinates. It limits which lines feed intersections and how far an
    /// intersection may lie from the center.
    /// </summary>
    private int maximumDistance = 200;
    private bool ignoreLabels = true;
    private long maximumDuration = 1000L;

    /// <summary>
    /// Enables AlignToLines, the extra cell of padding in line searches, and AlignWithArea in Q.
    /// </summary>
    private bool alignmentEnabled = true;

    /// <summary>
    /// When set, gridSize is recomputed per component from its size, and minimisation is on for
    /// grids of 150 cells or more.
    /// </summary>
    private bool adaptiveGridSize = true;

    /// <summary>
    /// When false, CreateGrid fills the cells enclosed by the marked ones.
    /// </summary>
    private bool keepGaps = true;

    /// <summary>
    /// Computed once from 2.147483647e+09 through Feg.J and FWi.j; GetSearchExtent divides extents
    /// by it.
    /// </summary>
    private static readonly int CoordinateLimit = ui.wf(FWi.j(Feg.J(2.147483647e+09, 'İ', 339), 'ĸ', 329));

    /// <summary>
    /// Orders TEZ placements by their line count M.l, then by priority w. The first comparison
    /// takes its arguments in reverse order, so the two keys sort in opposite directions.
    /// </summary>
    private sealed class CandidateComparer : System.Collections.IComparer
    {
      public int Compare(object first, object second)
      {
        int result = Fr.j(((Fex.TEZ)second).M.l, ((Fex.TEZ)first).M.l);
        if (result != 0) {
          return result;
        }

        return Fr.j(((Fex.TEZ)first).w, ((Fex.TEZ)second).w);
      }
    }

    internal sealed partial class TEZ
    {

      /// <summary>
      /// Column of the point, taken from point.az through ui.wf.
      /// </summary>
      internal readonly int I;

      /// <summary>
      /// Row of the point, taken from point.ba through ui.wf.
      /// </summary>
      internal readonly int G;

      /// <summary>
      /// Priority of the point; for an intersection, TdO sets it to the sum of both lines'
      /// priorities.
      /// </summary>
      internal readonly int w;

      /// <summary>
      /// M holds the lines the point lies on: one for a point on a line, two for an intersection.
      /// AlignToLines reads them back.
      /// </summary>
      private TEZ(Fc point, int priority)
      {
        I = ui.wf(point.az);
        G = ui.wf(point.ba);
        w = priority;
        M = new Ft();
      }

      internal TEZ(Fc point, int priority, Fex.TdQ line) : this(point, priority)
      {
        M.Add(line);
      }

      internal TEZ(Fc point, int priority, Fex.TdQ first, Fex.TdQ second) : this(point, priority)
      {
        M.Add(first);
        M.Add(second);
      }
    }

    /// <summary>
    /// A segment that carries a priority and, when built by N, the unscaled line it came from.
    /// LineComparer sorts lower priority values first.
    /// </summary>
    internal sealed class TdQ : Fn
    {
      private readonly int priority;
      private readonly Fn source;

      internal TdQ(Fc start, Fc end, int priority) : base(start, end)
      {
        source = null;
        this.priority = priority;
      }

      internal TdQ(Fc start, Fc end, int priority, Fn source) : base(start, end)
      {
        this.priority = priority;
        this.source = source;
      }
      /// <summary>
      /// Horizontal means equal start and end y, so a zero-length segment also counts.
      /// </summary>
      public override bool IsHorizontal {
        get {
          return this.N.ba == v.ba;
        }
      }

      [System.Runtime.CompilerServices.SpecialName]
      public int a()
      {
        return priority;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public Fn b()
      {
        return source;
      }

      public override string ToString()
      {
        object[] parts = new object[5];
        parts[0] = this.N;
        parts[1] = " ";
        parts[2] = v;
        parts[3] = " priority: ";
        parts[4] = priority;
        return Fcu.t(parts, 'Ȕ', 602);
      }

      /// <summary>
      /// Two TdQs are equal when they share runtime type, priority and both endpoints. source is
      /// ignored, as in GetHashCode.
      /// </summary>
      public override bool Equals(object other)
      {
        if ((object)this == other) {
          return true;
        }
        if (other == null || (object)pY.W<object>(this, 715, 'ʜ') != (object)other.GetType()) {
          return false;
        }
        Fex.TdQ line = (Fex.TdQ)other;
        if (priority != line.priority) {
          return false;
        }
        return Fcr.T<object, object>(this.N, line.N, 698, 714) && Fcr.T<object, object>(v, line.v, 312, 328);
      }

      /// <summary>
      /// Combines priority and both endpoints with the factor 31, using the same fields as Equals.
      /// </summary>
      public override int GetHashCode()
      {
        int hash = priority;
        hash = 31 * hash + Fxc.M<object>(this.N, 938, 914);
        hash = 31 * hash + Fxc.M<object>(v, 676, 668);
        return hash;
      }

      internal static readonly System.Collections.IComparer T = new Fex.LineComparer();
    }

    /// <summary>
    /// Orders TEZ placements by their distance from center in bands 50 / gridSize cells wide (5
    /// cells at gridSize 10), nearer band first, then by M.l reversed and w, as CandidateComparer
    /// does. Without a center every distance is 0, so only the later keys decide.
    /// </summary>
    internal sealed class TdT : System.Collections.IComparer, Fr.TP
    {
      private Fc center;

      private readonly Fex owner;

      internal TdT(Fex owner)
      {
        this.owner = owner;
        center = null;
      }

      internal TdT(Fex owner, double x, double y)
      {
        this.owner = owner;
        center = new Fc(x, y);
      }

      public int Compare(object first, object second)
      {
        double bandSize = 50d / owner.gridSize;
        Fex.TEZ firstPlacement = (Fex.TEZ)first;
        Fex.TEZ secondPlacement = (Fex.TEZ)second;
        double firstDistance = center != null ? Fc.h(center.az, center.ba, firstPlacement.I, firstPlacement.G) : 0d;
        double secondDistance = center != null ? Fc.h(center.az, center.ba, secondPlacement.I, secondPlacement.G) : 0d;
        int firstBand = ui.wf(FWi.j(firstDistance / bandSize, 'ĩ', 344));
        int secondBand = ui.wf(FWi.j(secondDistance / bandSize, 'ȩ', 600));
        if (firstBand < secondBand) {
          return -1;
        }
        if (firstBand > secondBand) {
          return 1;
        }
        int result = Fr.j(secondPlacement.M.l, firstPlacement.M.l);
        if (result != 0) {
          return result;
        }
        return Fr.j(firstPlacement.w, secondPlacement.w);
      }
    }

    internal sealed partial class TdO : Fh.Tg
    {
      /// <summary>
      /// Receives a pair of TdQs. When Fn.f returns a non-null point, records it as a TEZ whose
      /// priority is the sum of both lines' priorities, e.g. 3 + 100 = 103.
      /// </summary>
      public void I(object first, object second)
      {
        Fex.TdQ firstLine = (Fex.TdQ)first;
        Fex.TdQ secondLine = (Fex.TdQ)second;
        int priority = firstLine.a() + secondLine.a();
        Fc point = Fn.f((Fn)firstLine, (Fn)secondLine);
        if (point != null) {
          D.Add(new Fex.TEZ(point, priority, firstLine, secondLine));
        }
      }

      [System.Runtime.CompilerServices.SpecialName]
      public Ft a()
      {
        return D;
      }


      public TdO()
      {
        D = new Ft();
      }
    }

    /// <summary>
    /// Puts lines with u set before the others, then sorts by ascending priority; lines equal on
    /// both keys compare as 0.
    /// </summary>
    private sealed class LineComparer : System.Collections.IComparer
    {
      public int Compare(object first, object second)
      {
        Fex.TdQ firstLine = (Fex.TdQ)first;
        Fex.TdQ secondLine = (Fex.TdQ)second;
        if (firstLine.u && !secondLine.u) {
          return -1;
        }
        if (!firstLine.u && secondLine.u) {
          return 1;
        }
        int firstPriority = firstLine.a();
        int secondPriority = secondLine.a();
        if (firstPriority < secondPriority) {
          return -1;
        }
        if (firstPriority > secondPriority) {
          return 1;
        }
        return 0;
      }
    }

    internal sealed partial class TdK
    {
      /// <summary>
      /// u is the fixed flag; fixed groups are never searched, only used as obstacles.
      /// </summary>
      private bool u;
      private object cmx;

      private readonly Fex j;

      /// <summary>
      /// Marks each node of the group in a fresh map from Yv.w(), then passes that map and data to
      /// f.
      /// </summary>
      internal TdK(Fex owner, object id, uu nodes, bool isFixed, Fs data)
      {
        j = owner;
        cmx = id;
        L = nodes;
        u = isFixed;
        uc included = Yv.w();
        uY cursor = nodes.v();
        while (true) {
          if (!cursor.l) {
            break;
          }
          uA node = cursor.t;
          included.o(node, true);
          cursor.D();
        }
        f(included, data);
      }

      /// <summary>
      /// Moves every item in J by (dx, dy) in layout coordinates; a zero shift returns at once.
      /// </summary>
      public void O(double dx, double dy)
      {
        if (dx == 0d && dy == 0d) {
          return;
        }
        for (Fp cursor = J.o(); cursor.l; cursor.D()) {
          Fex.Tdj item = (Fex.Tdj)cursor.C;
          item.f(dx, dy);
        }
      }

      /// <summary>
      /// The bounding box over all item boxes is recomputed on every call, so it follows moves made
      /// through O.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public Fb d()
      {
        double minX = double.MaxValue;
        double minY = double.MaxValue;
        double maxX = double.MinValue;
        double maxY = double.MinValue;
        Fp cursor = J.o();
        while (true) {
          if (!cursor.l) {
            break;
          }
          Fex.Tdj item = (Fex.Tdj)cursor.C;
          Fb box = item.get_BoundingBox();
          minX = Fec.O(minX, box.cm, 'ƈ', 400);
          minY = Fec.O(minY, box.cn, 'Ě', 258);
          maxX = Fxi.K(maxX, box.cm + box.j, 53, '9');
          maxY = Fxi.K(maxY, box.cn + box.v, 828, '̰');
          cursor.D();
        }
        return new Fb(minX, minY, maxX - minX, maxY - minY);
      }

      [System.Runtime.CompilerServices.SpecialName]
      public object a()
      {
        return cmx;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public bool b()
      {
        return u;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public uu e()
      {
        return L;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public Ft c()
      {
        return J;
      }
    }

    internal sealed partial class Tdj : Fd
    {

      /// <summary>
      /// Kind 0 items hold a uA and kind 1 items an Fz.
      /// </summary>
      internal object M;

      internal object Q;

      /// <summary>
      /// The item kind: 0 is governed by ignoreNodes, 1 by ignoreEdges, and 2 and 3 by
      /// ignoreLabels.
      /// </summary>
      internal sbyte cmy;

      private readonly Fex cmz;

      internal Tdj(Fex owner, object item, object data, sbyte kind)
      {
        cmz = owner;
        M = item;
        Q = data;
        cmy = kind;
      }

      [System.Runtime.CompilerServices.SpecialName]
      public bool a()
      {
        return cmy == 2 || cmy == 3;
      }

      /// <summary>
      /// Kind 1 builds offset copies of the points from P.H(M).E() and hands them to P.F. Kind 0
      /// offsets the Fc from P.b and hands it to P.m. Kinds 2 and 3 are not moved here.
      /// </summary>
      public void f(double dx, double dy)
      {
        if (cmy == 1) {
          ux edgeLayout = cmz.P.H((Fz)M);
          Ft points = new Ft();
          for (FK cursor = edgeLayout.E(); cursor.l; cursor.D()) {
            Fc point = cursor.P;
            points.Add(new Fc(point.az + dx, point.ba + dy));
          }
          cmz.P.F((Fz)M, points);
        } else if (cmy == 0) {
          Fc position = cmz.P.b((uA)M);
          cmz.P.m((uA)M, new Fc(position.az + dx, position.ba + dy));
        }
      }

      /// <summary>
      /// For kind 1, returns true as soon as segment.q(bounds) holds for a segment from P.R; other
      /// kinds test their bounding box with Fb.D.
      /// </summary>
      public bool K(Fb bounds)
      {
        if (cmy == 1) {
          ux edgeLayout = cmz.P.R((Fz)M);
          for (FO cursor = edgeLayout.H(); cursor.l; cursor.D()) {
            Fn segment = cursor.R;
            if (segment.q(bounds)) {
              return true;
            }
          }
          return false;
        }
        return Fb.D(bounds, get_BoundingBox());
      }
    }

    /// <summary>
    /// A bit grid with absolute cell origin (cnc, n) and size cna by cnb, stored row-major in
    /// cells. Moving the grid changes only the origin, while cnd and w add up every committed move
    /// so callers can turn them into a layout shift.
    /// </summary>
    internal sealed class Tdr
    {

      internal int cna;

      internal int cnb;

      internal int cnc;

      internal int n;

      internal int cnd;

      internal int w;

      private su cells;

      /// <summary>
      /// Lowest overlap TryOffset has seen since the last search reset; its offset is kept in
      /// bestShiftX and bestShiftY.
      /// </summary>
      private int bestOverlap;

      private int bestShiftX;

      private int bestShiftY;

      private readonly Fex owner;

      internal Tdr(Fex algorithm, int left, int top, int width, int height)
      {
        owner = algorithm;
        cna = width;
        cnb = height;
        cnc = left;
        cnd = 0;
        n = top;
        w = 0;
        cells = new su(width * height);
      }

      internal int l()
      {
        return cnd;
      }

      internal int K()
      {
        return w;
      }

      /// <summary>
      /// Fills rows startRow to endRow - 1, each from startColumn up to, but not including,
      /// endColumn.
      /// </summary>
      internal void Q(int startColumn, int startRow, int endColumn, int endRow)
      {
        int row = startRow;
        while (true) {
          if (row >= endRow) {
            break;
          }
          s(startColumn, endColumn, row, true);
          row++;
        }
      }

      /// <summary>
      /// Fills a cell when it lies between set cells both in its row and in its column, working
      /// from per-row and per-column minimum and maximum set positions. Example: a row with set
      /// cells at columns 2 and 6, where columns 3 to 5 each have set cells above and below it,
      /// gets columns 2 to 6 filled. A column with nothing on both sides of the row ends the run.
      /// </summary>
      internal void J()
      {
        int[] rowMin = new int[cnb];
        int[] rowMax = new int[cnb];
        int[] columnMin = new int[cna];
        int[] columnMax = new int[cna];
        for (int i = 0; i < rowMin.Length; i++) {
          rowMin[i] = cna;
          rowMax[i] = -1;
        }
        for (int i = 0; i < columnMin.Length; i++) {
          columnMin[i] = cnb;
          columnMax[i] = -1;
        }
        // The loop visits the indices returned by cells.H until it gives a negative value.
        for (int index = cells.H(0); index >= 0; index = cells.H(index + 1)) {
          int column = index % cna;
          int row = index / cna;
          rowMin[row] = Jg.D(rowMin[row], column, 62, 68);
          columnMin[column] = Jg.D(columnMin[column], row, 305, 331);
          rowMax[row] = FYb.l(rowMax[row], column, 356, 382);
          columnMax[column] = FYb.l(columnMax[column], row, 159, 133);
        }
        int offset = 0;
        for (int row = 0; row < cnb; row++) {
          for (int column = rowMin[row]; column < rowMax[row]; column++) {
            if (columnMin[column] > row || columnMax[column] < row) {
              continue;
            }
            int end = column + 1;
            while (columnMin[end] <= row && columnMax[end] >= row) {
              end++;
            }
            cells.Q(offset + column, offset + end);
          }
          offset += cna;
        }
      }

      /// <summary>
      /// Line-restricted search. The grid is centered on (centerX, centerY), then for growing radii
      /// the other M is asked for a free spot on the lines at that distance. A found spot can be
      /// swapped for an intersection that TdT orders before it and that lies within the Fxi.K bound
      /// of maximumDistance / gridSize and the found distance, or within 15 / gridSize cells of the
      /// spot. Returns null when nothing is found, when time runs out, or when the spot is at
      /// radius 0.
      /// </summary>
      internal Fex.TEZ M(Fex.Tdr obstacles, int centerX, int centerY, int step, int maximumRadius, bool minimizeOverlaps, FeO area, Ft lines, Ft intersections, bool markedLinesOnly)
      {
        bestOverlap = int.MaxValue;
        bestShiftX = 0;
        bestShiftY = 0;
        int currentX = cnc + cna / 2;
        int currentY = n + cnb / 2;
        // d moves the grid and its committed shift so that its middle cell sits on the target
        // center.
        d(centerX - currentX, centerY - currentY);
        currentX = cnc + cna / 2;
        currentY = n + cnb / 2;
        Fex.TEZ found = null;
        for (int radius = 0; radius < maximumRadius; radius += step) {
          if (!owner.Q()) {
            break;
          }
          found = M(obstacles, radius, area, lines, minimizeOverlaps, markedLinesOnly);
          if (found == null) {
            continue;
          }
          double distance = Feg.J((currentX - found.I) * (currentX - found.I) + (currentY - found.G) * (currentY - found.G), '͎', 813);
          if (intersections != null && !intersections.t) {
            // Undoes the move TryOffset made for found, so intersections are tried from the
            // centered position; if none succeeds, the move is reapplied below.
            int shiftX = currentX - found.I;
            int shiftY = currentY - found.G;
            cnc += shiftX;
            n += shiftY;
            cnd += shiftX;
            w += shiftY;
            System.Collections.IComparer comparer = new Fex.TdT(owner, currentX, currentY);
            intersections.e(comparer);
            for (Fp cursor = intersections.o(); cursor.l; cursor.D()) {
              Fex.TEZ candidate = (Fex.TEZ)cursor.C;
              if (comparer.Compare(candidate, found) >= 0) {
                continue;
              }
              if (Fc.h(currentX, currentY, candidate.I, candidate.G) < Fxi.K(owner.maximumDistance / owner.gridSize, distance, 988, 'ϐ')
                  || Fc.h(found.I, found.G, candidate.I, candidate.G) < 15d / owner.gridSize) {
                if (TryOffset(obstacles, candidate.I - currentX, candidate.G - currentY, area, minimizeOverlaps)) {
                  return candidate;
                }
              }
            }
            cnc -= shiftX;
            n -= shiftY;
            cnd -= shiftX;
            w -= shiftY;
          }
          if (radius == 0) {
            return null;
          }
          return found;
        }
        // Reaching here means no radius returned a spot, so found is null; with minimisation the
        // grid still takes the least-overlap shift.
        if (!minimizeOverlaps) {
          return null;
        }
        cnc += bestShiftX;
        n += bestShiftY;
        cnd += bestShiftX;
        w += bestShiftY;
        return found;
      }

      /// <summary>
      /// Ring search without lines: centers the grid, then tries each ring through Q. Returns false
      /// when radius 0 already fits and true after a move. With minimisation, it also returns true
      /// after applying the least-overlap shift when no ring fits or time runs out.
      /// </summary>
      internal bool M(Fex.Tdr obstacles, int centerX, int centerY, int step, int maximumRadius, FeO area, bool minimizeOverlaps)
      {
        bestOverlap = int.MaxValue;
        bestShiftX = 0;
        bestShiftY = 0;
        int currentX = cnc + cna / 2;
        int currentY = n + cnb / 2;
        d(centerX - currentX, centerY - currentY);
        for (int radius = 0; radius < maximumRadius; radius += step) {
          if (!owner.Q()) {
            break;
          }
          if (Q(obstacles, 0, 0, radius, area, minimizeOverlaps)) {
            return radius != 0;
          }
        }
        if (!minimizeOverlaps) {
          return false;
        }
        cnc += bestShiftX;
        n += bestShiftY;
        cnd += bestShiftX;
        w += bestShiftY;
        return true;
      }

      /// <summary>
      /// Candidate spots for one radius. At radius 0, only the center cell is tried, for each line
      /// whose N accepts it. Otherwise circle.DM is called with a horizontal line's y and circle.N
      /// with a vertical line's x. Points that the line's N accepts become candidates, which are
      /// ordered by TdT without a center, so by line count and priority only. The first candidate
      /// that TryOffset accepts wins.
      /// </summary>
      internal Fex.TEZ M(Fex.Tdr obstacles, int radius, FeO area, Ft lines, bool minimizeOverlaps, bool markedLinesOnly)
      {
        int centerX = cnc + cna / 2;
        int centerY = n + cnb / 2;
        if (radius == 0) {
          for (Fp cursor = lines.o(); cursor.l; cursor.D()) {
            Fex.TdQ line = (Fex.TdQ)cursor.C;
            if (markedLinesOnly && !line.u) {
              continue;
            }
            Fc center = new Fc((double)centerX, (double)centerY);
            if (line.N(center) && TryOffset(obstacles, 0, 0, area, minimizeOverlaps)) {
              return new Fex.TEZ(center, line.a(), line);
            }
          }
          return null;
        }
        FuO circle = new FuO(new Fc((double)centerX, (double)centerY), radius);
        Ft candidates = new Ft();
        for (Fp cursor = lines.o(); cursor.l; cursor.D()) {
          Fex.TdQ line = (Fex.TdQ)cursor.C;
          if (markedLinesOnly && !line.u) {
            continue;
          }
          Fc[] points;
          if (line.N.a_ != line.v.a_) {
            points = circle.DM(line.N.Q);
          } else {
            points = circle.N(line.N.a_);
          }
          if (points == null) {
            continue;
          }
          for (int i = 0; i < points.Length; i++) {
            if (line.N(points[i])) {
              candidates.Add(new Fex.TEZ(points[i], line.a(), line));
            }
          }
        }
        System.Collections.IComparer comparer = new Fex.TdT(owner);
        candidates.e(comparer);
        for (Fp cursor = candidates.o(); cursor.l; cursor.D()) {
          Fex.TEZ candidate = (Fex.TEZ)cursor.C;
          if (TryOffset(obstacles, candidate.I - centerX, candidate.G - centerY, area, minimizeOverlaps)) {
            return candidate;
          }
        }
        return null;
      }

      /// <summary>
      /// Tries the eight symmetric offsets of each point of a discrete circle around (offsetX,
      /// offsetY), walking one octant with an integer error term. Example, radius 2: error starts
      /// at limit 4, so the first step tries (±2, 0) and (0, ±2). Error then becomes 2, with major
      /// 1 and minor 1, giving (±1, ±1). Next, error 5 and minor 2 end the walk.
      /// </summary>
      internal bool Q(Fex.Tdr obstacles, int offsetX, int offsetY, int radius, FeO area, bool minimizeOverlaps)
      {
        if (radius == 0) {
          return TryOffset(obstacles, offsetX, offsetY, area, minimizeOverlaps);
        }
        int major = radius;
        int minor = 0;
        int limit = radius * radius;
        int error = limit;
        while (major >= minor) {
          if (TryOffset(obstacles, offsetX + major, offsetY + minor, area, minimizeOverlaps)) {
            return true;
          }
          if (TryOffset(obstacles, offsetX + major, offsetY - minor, area, minimizeOverlaps)) {
            return true;
          }
          if (TryOffset(obstacles, offsetX - major, offsetY + minor, area, minimizeOverlaps)) {
            return true;
          }
          if (TryOffset(obstacles, offsetX - major, offsetY - minor, area, minimizeOverlaps)) {
            return true;
          }
          if (TryOffset(obstacles, offsetX + minor, offsetY + major, area, minimizeOverlaps)) {
            return true;
          }
          if (TryOffset(obstacles, offsetX + minor, offsetY - major, area, minimizeOverlaps)) {
            return true;
          }
          if (TryOffset(obstacles, offsetX - minor, offsetY + major, area, minimizeOverlaps)) {
            return true;
          }
          if (TryOffset(obstacles, offsetX - minor, offsetY - major, area, minimizeOverlaps)) {
            return true;
          }
          if (error >= limit) {
            error += 2 - 2 * major + 2 * minor;
            major--;
            minor++;
          } else {
            error += 1 + 2 * minor;
            minor++;
          }
        }
        return false;
      }

      /// <summary>
      /// Shifts the grid by (dx, dy) cells if its center then passes area.a and the grid is clear
      /// of obstacles. Without minimisation, the clearance test is TryMove. With it, CountOverlaps
      /// counts shared cells, the lowest count and its offset are remembered, and only a count of 0
      /// commits. A commit adds the offset to cnd and w; a rejection restores the origin.
      /// </summary>
      private bool TryOffset(Fex.Tdr obstacles, int dx, int dy, FeO area, bool minimizeOverlaps)
      {
        Fc center = new Fc(dx + cnc + cna * 0.5, dy + n + cnb * 0.5);
        if (area != null && !area.a(center)) {
          return false;
        }
        if (!minimizeOverlaps) {
          return TryMove(obstacles, dx, dy);
        }
        cnc += dx;
        n += dy;
        int overlap = CountOverlaps(obstacles);
        if (overlap < bestOverlap) {
          bestOverlap = overlap;
          bestShiftX = dx;
          bestShiftY = dy;
        }
        if (overlap == 0) {
          cnd += dx;
          w += dy;
          return true;
        }
        cnc -= dx;
        n -= dy;
        return false;
      }

      /// <summary>
      /// Commits the move only when H finds no set cell shared with obstacles.
      /// </summary>
      private bool TryMove(Fex.Tdr obstacles, int dx, int dy)
      {
        cnc += dx;
        n += dy;
        if (!H(obstacles)) {
          cnd += dx;
          w += dy;
          return true;
        }

        cnc -= dx;
        n -= dy;
        return false;
      }

      /// <summary>
      /// Counts the cells set in both grids within the rectangle both grids cover, checking cell by
      /// cell through t.
      /// </summary>
      private int CountOverlaps(Fex.Tdr other)
      {
        int left = FYb.l(cnc, other.cnc, 655, 661);
        int right = Jg.D(cnc + cna, other.cnc + other.cna, 222, 164);
        int top = FYb.l(n, other.n, 625, 619);
        int bottom = Jg.D(n + cnb, other.n + other.cnb, 46, 84);
        int count = 0;
        for (int column = left; column < right; column++) {
          for (int row = top; row < bottom; row++) {
            if (t(column, row) && other.t(column, row)) {
              count++;
            }
          }
        }
        return count;
      }

      /// <summary>
      /// Reads the cell at absolute (column, row); positions outside the grid read as clear.
      /// </summary>
      public bool t(int column, int row)
      {
        if (column < cnc || column >= cnc + cna || row < n || row >= n + cnb) {
          return false;
        }
        int index = (row - n) * cna + column - cnc;
        return cells.w(index);
      }

      /// <summary>
      /// Sets or clears one cell at absolute coordinates; unlike t, it throws for positions outside
      /// the grid.
      /// </summary>
      public void s(int column, int row, bool value)
      {
        if (column < cnc || column >= cnc + cna || row < n || row >= n + cnb) {
          throw new System.IndexOutOfRangeException();
        }
        int index = (row - n) * cna + column - cnc;
        if (value) {
          cells.v(index);
        } else {
          cells.J(index);
        }
      }

      public void s(int startColumn, int endColumn, int row, bool value)
      {
        // The end column is exclusive (last cell + 1), so it may equal the grid's right edge.
        if (startColumn < cnc || endColumn > cnc + cna || row < n || row >= n + cnb) {
          throw new System.IndexOutOfRangeException();
        }
        int from = (row - n) * cna + startColumn - cnc;
        int to = (row - n) * cna + endColumn - cnc;
        if (value) {
          cells.Q(from, to);
        } else {
          cells.E(from, to);
        }
      }

      /// <summary>
      /// Moves the grid and counts the move as part of the committed shift.
      /// </summary>
      public void d(int dx, int dy)
      {
        cnc += dx;
        n += dy;
        cnd += dx;
        w += dy;
      }

      /// <summary>
      /// Overlap test that skips clear cells. After a bounding check, it walks the set cells of
      /// both grids inside their common window in row-major order. Each step advances the grid that
      /// is behind to the other's position, and it returns true as soon as both land on the same
      /// cell.
      /// </summary>
      public bool H(Fex.Tdr other)
      {
        if (other.cnc >= cnc + cna || other.n >= n + cnb || other.cnc + other.cna <= cnc || other.n + other.cnb <= n) {
          return false;
        }
        Fex.Tdr first = this;
        Fex.Tdr second = other;
        int left = FYb.l(first.cnc, second.cnc, 54, 44);
        int right = Jg.D(first.cnc + first.cna, second.cnc + second.cna, 754, 648);
        int top = FYb.l(first.n, second.n, 465, 459);
        int bottom = FYb.l(first.n + first.cnb, second.n + second.cnb, 550, 572);
        if (left >= right || top >= bottom) {
          return false;
        }
        int firstIndex = first.s(left, top, left, top, right, bottom);
        int secondIndex = second.s(left, top, left, top, right, bottom);
        while (firstIndex >= 0 && secondIndex >= 0) {
          int firstColumn = firstIndex % first.cna + first.cnc;
          int secondColumn = secondIndex % second.cna + second.cnc;
          int firstRow = firstIndex / first.cna + first.n;
          int secondRow = secondIndex / second.cna + second.n;
          if (firstRow != secondRow) {
            if (firstRow >= secondRow) {
              secondIndex = second.s(firstColumn, firstRow, left, top, right, bottom);
            } else {
              firstIndex = first.s(secondColumn, secondRow, left, top, right, bottom);
            }
          } else {
            if (firstColumn == secondColumn) {
              return true;
            }
            if (firstColumn >= secondColumn) {
              secondIndex = second.s(firstColumn, firstRow, left, top, right, bottom);
            } else {
              firstIndex = first.s(secondColumn, secondRow, left, top, right, bottom);
            }
          }
        }
        return false;
      }

      /// <summary>
      /// Returns this grid's local index of the first set cell at or after absolute (column, row)
      /// that lies inside the window, or -1. A position outside the window moves to the window's
      /// left column in the same row, or to the start of the next row, before each cells.H lookup.
      /// </summary>
      public int s(int column, int row, int left, int top, int right, int bottom)
      {
        int index = column - cnc + (row - n) * cna;
        left -= cnc;
        right -= cnc;
        top -= n;
        bottom -= n;
        bool inside = index >= 0
          && index % cna >= left && index % cna < right
          && index / cna >= top && index / cna < bottom;
        while (true) {
          if (!inside) {
            if (index % cna >= left) {
              index += cna - index % cna;
            } else {
              index += left - index % cna;
            }
          }
          index = cells.H(index);
          if (index < 0) {
            return -1;
          }
          inside = index % cna >= left && index % cna < right
            && index / cna >= top && index / cna < bottom;
          if (inside) {
            return index;
          }
        }
      }

      /// <summary>
      /// np.l receives '#' for set cells, '.' for clear ones and '\n' after each row. The result
      /// follows an x and y header giving the grid origin.
      /// </summary>
      public override string ToString()
      {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(cna * cnb + cnb + 1);
        int index = 0;
        for (int row = 0; row < cnb; row++) {
          for (int column = 0; column < cna; column++) {
            if (!cells.w(index)) {
              np.l<System.Text.StringBuilder>(builder, '.', 'W', 119);
            } else {
              np.l<System.Text.StringBuilder>(builder, '#', 'R', 114);
            }
            index++;
          }
          np.l<System.Text.StringBuilder>(builder, '\n', 'ċ', 299);
        }
        object[] parts = new object[6];
        parts[0] = "x: ";
        parts[1] = cnc;
        parts[2] = " y: ";
        parts[3] = n;
        parts[4] = "\n";
        parts[5] = builder.ToString();
        return string.Concat(parts);
      }
    }
  }
}
