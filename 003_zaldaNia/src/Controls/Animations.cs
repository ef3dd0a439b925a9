using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Graph.LabelModels;
using zaldaNia.Graph.PortLocationModels;

namespace zaldaNia.Controls
{
  /// <summary>
  /// A change that a viewer shows step by step.
  /// </summary>
  public interface IAnimation
  {
    /// <summary>Prepares the animation; called once before the first <see cref="Animate"/>.</summary>
    void Initialize();

    /// <summary>Shows the state at <paramref name="time"/>, from 0 (start) to 1 (end).</summary>
    void Animate(double time);

    /// <summary>Ends the animation in its final state.</summary>
    void CleanUp();

    /// <summary>Gets how long the animation would like to take.</summary>
    TimeSpan PreferredDuration { get; }
  }

  /// <summary>
  /// Creates animations of graphs.
  /// </summary>
  public static class Animations
  {
    /// <summary>
    /// Returns an animation that moves the items of <paramref name="graph"/> from their current
    /// geometry to the one the mappers give: node bounds, bend points of edges, port locations and
    /// label places. Items the mappers give no value for keep their geometry. The mappers are read
    /// in <see cref="IAnimation.Initialize"/>, so they may be filled after this call.
    /// </summary>
    [NotNull]
    public static IAnimation CreateGraphAnimation([NotNull] IGraph graph,
                                                  [NotNull] IMapper<INode, IRectangle> nodeLayouts,
                                                  [NotNull] IMapper<IEdge, IPoint[]> edgeLayouts,
                                                  [NotNull] IMapper<IPort, IPortLocationModelParameter> portLayouts,
                                                  [NotNull] IMapper<ILabel, ILabelModelParameter> labelLayouts,
                                                  TimeSpan preferredDuration)
    {
      if (graph == null)
      {
        throw new ArgumentNullException("graph");
      }
      return new GraphAnimation(graph, nodeLayouts, edgeLayouts, portLayouts, labelLayouts, preferredDuration);
    }

    private sealed class GraphAnimation : IAnimation
    {
      private readonly IGraph graph;
      private readonly IMapper<INode, IRectangle> nodeLayouts;
      private readonly IMapper<IEdge, IPoint[]> edgeLayouts;
      private readonly IMapper<IPort, IPortLocationModelParameter> portLayouts;
      private readonly IMapper<ILabel, ILabelModelParameter> labelLayouts;
      private readonly TimeSpan preferredDuration;

      private readonly List<KeyValuePair<INode, RectD[]>> nodes = new List<KeyValuePair<INode, RectD[]>>();
      private readonly List<KeyValuePair<IEdge, PointD[][]>> edges = new List<KeyValuePair<IEdge, PointD[][]>>();
      private readonly List<KeyValuePair<IPort, PointD[]>> ports = new List<KeyValuePair<IPort, PointD[]>>();
      private readonly List<KeyValuePair<IPort, IPortLocationModelParameter>> portTargets = new List<KeyValuePair<IPort, IPortLocationModelParameter>>();
      private readonly List<KeyValuePair<ILabel, ILabelModelParameter>> labels = new List<KeyValuePair<ILabel, ILabelModelParameter>>();

      public GraphAnimation(IGraph graph, IMapper<INode, IRectangle> nodeLayouts, IMapper<IEdge, IPoint[]> edgeLayouts,
                            IMapper<IPort, IPortLocationModelParameter> portLayouts, IMapper<ILabel, ILabelModelParameter> labelLayouts,
                            TimeSpan preferredDuration)
      {
        this.graph = graph;
        this.nodeLayouts = nodeLayouts;
        this.edgeLayouts = edgeLayouts;
        this.portLayouts = portLayouts;
        this.labelLayouts = labelLayouts;
        this.preferredDuration = preferredDuration;
      }

      public TimeSpan PreferredDuration
      {
        get { return preferredDuration; }
      }

      public void Initialize()
      {
        nodes.Clear();
        edges.Clear();
        ports.Clear();
        portTargets.Clear();
        labels.Clear();
        var targetBounds = new Dictionary<INode, RectD>();
        foreach (INode node in graph.Nodes)
        {
          IRectangle target = nodeLayouts[node];
          if (target != null && node.Layout is IMutableRectangle)
          {
            targetBounds[node] = target.ToRectD();
            nodes.Add(new KeyValuePair<INode, RectD[]>(node, new[] { node.Layout.ToRectD(), target.ToRectD() }));
          }
        }
        foreach (IEdge edge in graph.Edges)
        {
          IPoint[] target = edgeLayouts[edge];
          if (target != null)
          {
            PointD[] start = edge.Bends.Select(b => b.Location.ToPointD()).ToArray();
            PointD[] end = target.Select(p => p.ToPointD()).ToArray();
            edges.Add(new KeyValuePair<IEdge, PointD[][]>(edge, new[] { start, end }));
          }
        }
        foreach (IPort port in graph.Ports)
        {
          IPortLocationModelParameter target = portLayouts[port];
          if (target != null)
          {
            ports.Add(new KeyValuePair<IPort, PointD[]>(port, new[] { port.GetLocation(), GetTargetLocation(port, target, targetBounds) }));
            portTargets.Add(new KeyValuePair<IPort, IPortLocationModelParameter>(port, target));
          }
        }
        foreach (ILabel label in graph.Nodes.SelectMany(n => n.Labels)
                                      .Concat(graph.Edges.SelectMany(e => e.Labels))
                                      .Concat(graph.Ports.SelectMany(p => p.Labels)))
        {
          ILabelModelParameter target = labelLayouts[label];
          if (target != null)
          {
            labels.Add(new KeyValuePair<ILabel, ILabelModelParameter>(label, target));
          }
        }
      }

      public void Animate(double time)
      {
        double t = Math.Max(0, Math.Min(1, time));
        foreach (var entry in nodes)
        {
          RectD a = entry.Value[0];
          RectD b = entry.Value[1];
          ((IMutableRectangle) entry.Key.Layout).Reshape(Mix(a.X, b.X, t), Mix(a.Y, b.Y, t), Mix(a.Width, b.Width, t), Mix(a.Height, b.Height, t));
        }
        foreach (var entry in edges)
        {
          PointD[] start = entry.Value[0];
          PointD[] end = entry.Value[1];
          IEdge edge = entry.Key;
          if (start.Length == end.Length)
          {
            for (int i = 0; i < end.Length && i < edge.Bends.Count; i++)
            {
              graph.SetBendLocation(edge.Bends[i], Mix(start[i], end[i], t));
            }
          }
          else if (edge.Bends.Count != end.Length)
          {
            // bends that appear or vanish cannot be moved; the edge takes its new path at once
            graph.ClearBends(edge);
            for (int i = 0; i < end.Length; i++)
            {
              graph.AddBend(edge, end[i], i);
            }
          }
        }
        foreach (var entry in ports)
        {
          IPort port = entry.Key;
          PointD location = Mix(entry.Value[0], entry.Value[1], t);
          graph.SetPortLocationParameter(port, port.LocationParameter.Model.CreateParameter(port.Owner, location));
        }
        if (t >= 1)
        {
          foreach (var entry in portTargets)
          {
            graph.SetPortLocationParameter(entry.Key, entry.Value);
          }
          foreach (var entry in labels)
          {
            graph.SetLabelLayoutParameter(entry.Key, entry.Value);
          }
        }
      }

      public void CleanUp()
      {
        Animate(1);
      }

      /// <summary>
      /// Where the target parameter puts the port once its node has its target bounds.
      /// </summary>
      private static PointD GetTargetLocation(IPort port, IPortLocationModelParameter target, Dictionary<INode, RectD> targetBounds)
      {
        var node = port.Owner as INode;
        RectD bounds;
        if (node != null && targetBounds.TryGetValue(node, out bounds))
        {
          var dummyNode = new SimpleNode { Layout = new MutableRectangle(bounds) };
          return target.Model.GetLocation(new SimplePort(dummyNode, target), target);
        }
        return target.Model.GetLocation(port, target);
      }

      private static double Mix(double a, double b, double t)
      {
        return a + (b - a) * t;
      }

      private static PointD Mix(PointD a, PointD b, double t)
      {
        return new PointD(Mix(a.X, b.X, t), Mix(a.Y, b.Y, t));
      }
    }
  }
}
