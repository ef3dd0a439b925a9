/*
 * Holds one segment of a label box: its constraint node, an index, a forward or backward kind, its
 * two neighbouring segments and the nodes it covers. It also carries layer, cost and ordering
 * values that other stages read and write. The sweep and rankers in this document rely on Previous
 * and Next, FirstNode and LastNode, Layer and the two costs.
 */
using System.Text;
using zaldaNia.Algorithms;

internal class ShapeSegment
{
  public const short KindForward = 0;
  public const short KindBackward = 1;
  private Node sourceNode;
  private Node targetNode;
  private int index;
  private int layer;
  private short kind;
  private int order;
  private int position;
  private int leftCost;
  private int rightCost;
  private ShapeSegment previous;
  private ShapeSegment next;
  private YList nodes;

  /// <summary>
  /// Only source, index and kind are set here. Target, neighbours, layer, costs, order and position
  /// keep their defaults (null or 0) until assigned.
  /// </summary>
  public ShapeSegment(Node source, int index, short kind)
  {
    this.sourceNode = source;
    this.index = index;
    this.kind = kind;
    this.nodes = new YList();
  }

  /// <summary>
  /// Nodes keep insertion order, which FirstNode and LastNode read.
  /// </summary>
  public virtual void AddNode(Node node)
  {
    this.nodes.Add(node);
  }

  public virtual Node TargetNode
  {
    get
    {
      return this.targetNode;
    }
    set
    {
      this.targetNode = value;
    }
  }

  /// <summary>
  /// Other code in this document uses a partner segment's SourceNode as that segment's node in the
  /// constraint graph.
  /// </summary>
  public virtual Node SourceNode
  {
    get
    {
      return this.sourceNode;
    }
  }

  public virtual int Index
  {
    get
    {
      return this.index;
    }
  }

  public virtual short Kind
  {
    get
    {
      return this.kind;
    }
  }

  public virtual bool IsBackward
  {
    get
    {
      return this.kind == KindBackward;
    }
  }

  public virtual bool IsForward
  {
    get
    {
      return this.kind == KindForward;
    }
  }

  /// <summary>
  /// The sweep reads the neighbours' layers as this segment's start and end, so both must be set
  /// before a sweep.
  /// </summary>
  public virtual void SetNeighbors(ShapeSegment previous, ShapeSegment next)
  {
    this.previous = previous;
    this.next = next;
  }

  public virtual ShapeSegment Previous
  {
    get
    {
      return this.previous;
    }
  }

  public virtual ShapeSegment Next
  {
    get
    {
      return this.next;
    }
  }

  public virtual Node FirstNode
  {
    get
    {
      return (Node) this.nodes.First;
    }
  }

  public virtual Node LastNode
  {
    get
    {
      return (Node) this.nodes.Last;
    }
  }

  public virtual YList Nodes
  {
    get
    {
      return this.nodes;
    }
  }

  /// <summary>
  /// The rankers write this value. The sweep orders active segments by it and compares neighbours
  /// on it.
  /// </summary>
  public virtual int Layer
  {
    get
    {
      return this.layer;
    }
    set
    {
      this.layer = value;
    }
  }

  public override string ToString()
  {
    StringBuilder stringBuilder = new StringBuilder();
    string separator = string.Empty;
    IToggleable iterator = this.nodes.GetForwardIterator();
    while (iterator.IsEnabled())
    {
      stringBuilder.Append(separator);
      stringBuilder.Append(iterator.GetValue());
      separator = "-";
    }
    return stringBuilder.ToString();
  }

  public virtual int Order
  {
    get
    {
      return this.order;
    }
    set
    {
      this.order = value;
    }
  }

  public virtual int Position
  {
    get
    {
      return this.position;
    }
    set
    {
      this.position = value;
    }
  }

  /// <summary>
  /// This cost and RightCost are added to a separation distance on the facing sides when two
  /// segments share no neighbour.
  /// </summary>
  public virtual int LeftCost
  {
    get
    {
      return this.leftCost;
    }
    set
    {
      this.leftCost = value;
    }
  }

  public virtual int RightCost
  {
    get
    {
      return this.rightCost;
    }
    set
    {
      this.rightCost = value;
    }
  }

  /// <summary>
  /// Returned as a double; the step test compares it with 2.0.
  /// </summary>
  public virtual double NodeCount
  {
    get
    {
      return (double) this.nodes.Count;
    }
  }
}
