using System;
using zaldaNia.Algorithms;

  /**
   * A BucketPriorityQueue represents a collection of elements organized by mapping integer-valued keys
   * to lists of elements. Additionally, the elements are cross-listed in an ordered list and
   * associated with their key.
   * <p>
   * The nodes of a graph are represented by a BucketPriorityQueue where the keys stand for an (integer valued)
   * distance. Inserting a new node is equivalent to calculating its distance from the source and to
   * put it in the list associated with the calculated distance. Extracting the first node of the
   * ordered list is equivalent to extract the node with minimal distance. Later it may become necessary
   * to change the distance of a node. This corresponds to move it from the list it belongs to into
   * another list.
   * </p>
   */
  internal class BucketPriorityQueue : INodeStack {

    /**<summary>
    Map assigning a key to each node. This map must not be changed from outside because it is
    in sync with the other attributes of the collection (especially with the extended ordered list
    representation of all nodes in the collection).
    </summary>*/
    INodeMap nodeToKeyMap;

    /**<summary>
     If true, this collection has been constructed internally and creates and disposes the key map itself
     else this collection has been constructed from outside with a key generation unknown to the collection
     (may be computing intensive). This collection does not create a node map in this case, so management
     of this map is completely done from outside.
    </summary>*/
    bool createOwnNodeMap;

    /// <summary>
    /// An array assigning each key a list.
    /// </summary>
    YList[] keyToListMap;

    /**<summary>A doubly linked list containing all the elements of this collection
    which are also in the lists assigned to the different keys.</summary>
    */
    YList fifoList;

    /// <summary>
    /// The two cells are made once for each node and reused; adding and removing only relinks them,
    /// so no new cells are needed while the queue runs.
    /// </summary>
    internal class QueueEntry {
      internal ListCell bucketCell; //cell in the list of the node's key
      internal ListCell queueCell; //cell in the ordered list
      internal bool isQueued;  //object in this collection?

      internal QueueEntry(Node node, YList objectList) {
        bucketCell = null;
        queueCell = null;
        // The cells are created through a scratch list and then detached, leaving unlinked cells
        // that AddLastCell can take.
        queueCell = objectList.AddLast(node);
        bucketCell = objectList.AddLast(node);
        objectList.RemoveCell(queueCell);
        objectList.RemoveCell(bucketCell);
        objectList.Clear();
      }
    }

    //the informations attached to each node are comprehended in one array
    QueueEntry[] nodeinfo;

    //min stuff
    Node minimalNode;
    int minimum;

    /**<summary>
    The underlying graph.
    </summary>*/
    Graph graph;

    /**<summary>
    Creates a new <code>BucketPriorityQueue</code>.
    The number of keys (parameter <code>size</code>) must be specified in advance because the
    collection uses an integer-array internaly which can not be resized.
    </summary>
    @param G The underlying graph (keep). Each element put into this collection should belong to it.
    @param maxId Key of the last list contained in this collection.
    */
    public BucketPriorityQueue(Graph G, int maxId) {
      nodeToKeyMap = null;
      keyToListMap = null;
      fifoList = null;
      nodeinfo = null;
      minimalNode = null;
      INodeMap map = G.CreateNodeMap();
      Initialize(G, map, maxId);
      createOwnNodeMap = true;
    }

    /**
    * Simplified constructor.
    * @param G The graph providing the nodes used in the collection. All nodes of the collection <I>must</I> be contained in this graph.
    * @param K The DataProvider by which the nodes are assigned to their lists/distance.
    */
    public BucketPriorityQueue(Graph G, IDataProvider K) {
      nodeToKeyMap = null;
      keyToListMap = null;
      fifoList = null;
      nodeinfo = null;
      minimalNode = null;
      nodeToKeyMap = G.CreateNodeMap();
      int size = 0;

      INodeCursor nc = G.GetNodeCursor();
      while (nc.Ok) {
        // Starting from 0, negative keys never widen the range; they would fail in Assign.
        size = Math.Max(K.GetInt(nc.Node), size);
        nc.Next();
      }

      Initialize(G, nodeToKeyMap, size);

      // Uses the graph field that Initialize set just before.
      nc = graph.GetNodeCursor();
      while (nc.Ok) {
        Assign(nc.Node, K.GetInt(nc.Node));
        nc.Next();
      }

      // Here the map is created inside, so Reset will dispose of it.
      createOwnNodeMap = true;
    }

    /**
    * Constructor for referencing nodemaps. With this constructor the map already exists somewhere and is passen over.
    * This saves insertation time.
    * But be careful: All nodes must be contained in the map with correct values.
    */
    public BucketPriorityQueue(Graph G, INodeMap nodeToKeyMap, int maxId) {
      this.nodeToKeyMap = null;
      keyToListMap = null;
      fifoList = null;
      nodeinfo = null;
      minimalNode = null;
      Initialize(G, nodeToKeyMap, maxId);
      createOwnNodeMap = false;
    }

    /**
    * Sets all internal variables to  valid values.
    */
    void Initialize(Graph g, INodeMap nodeMap, int maximum) {
      graph = g;
      nodeToKeyMap = nodeMap;
      // Keys must lie in 0..maximum; a key outside that range fails with an index error on the
      // bucket array.
      keyToListMap = new YList[maximum + 1]; //range from 0 .. maximum
      minimalNode = null;

      fifoList = new YList();
      // Entries are indexed by node.Index, which assumes indices 0..NodeCount-1 that do not change
      // while the queue is in use.
      nodeinfo = new QueueEntry[graph.NodeCount];

      int index = 0;
      YList argh = new YList();
      INodeCursor nc = graph.GetNodeCursor();
      while (nc.Ok) {
        nodeinfo[index] = new QueueEntry(nc.Node, argh);
        index++; nc.Next();
      }
    }

    /**
    * Removes all mappings that have been made in this collection.
    */
    public virtual void Flush() {
      ICursor it = fifoList.Cursor();
      while (it.Ok) {
        Node node = (Node)it.Current;
        // Clears each queued node's whole bucket; clearing one that is already empty has no
        // effect.
        keyToListMap[nodeToKeyMap.GetInt(node)].Clear();
        nodeinfo[node.Index].isQueued = false;
        it.Next();
      }
      fifoList.Clear();
      minimalNode = null;
    }

    /**
     * @return <code>true</code> if this collection is empty, <code>false</code> otherwise.
     */
    public virtual bool IsReady() {
      return fifoList.Count == 0;
    }

    /**
     * @return <code>true</code> if object info is contained in this collection, <code>false</code> otherwise.
     */
    public virtual bool Contains(Node node) {
      return nodeinfo[node.Index].isQueued;
    }

    /**
     * Inserts a new object into this collection.
     * @param object The object which is inserted.
     * @param key The key in which list the object is inserted.
     */
    public virtual void Assign(Node node, int key) {
      int id = node.Index;
      nodeToKeyMap.SetInt(node, key);
      nodeinfo[id].isQueued = true;
      GetOrCreateBucket(key).AddLastCell(nodeinfo[id].bucketCell  );
      fifoList.AddLastCell(nodeinfo[id].queueCell);
      // Ties keep the earlier minimal node; a smaller key replaces it.
      if ((minimalNode == null) || (key < minimum)) {
        minimalNode = node;
        minimum = key;
      }
    }

    /**
     * Removes an object from this collection.
     * The object may be in any list of this collection.
     * With an additional computing effort the list finds its new minimum element.
     * @param object The object to temove.
     */
    public virtual void Remove(Node node) {
      int id = node.Index;
      nodeinfo[id].isQueued = false;
      int key = nodeToKeyMap.GetInt(node);
      keyToListMap[key].RemoveCell(nodeinfo[id].bucketCell);
      fifoList.RemoveCell(nodeinfo[id].queueCell);
      // The minimum only rises: no bucket below it holds nodes, so the search starts at the old
      // minimum.
      if (fifoList.Count > 0) {
        while (minimum < keyToListMap.Length
              && (keyToListMap[minimum] == null
              || keyToListMap[minimum].Count == 0))
        {
          minimum++;
        }
        // Does not check the upper bound; a non-empty fifoList guarantees a non-empty bucket at or
        // above minimum.
        minimalNode = (Node)keyToListMap[minimum].First;
        if (!nodeinfo[minimalNode.Index].isQueued) {
          throw new Exception("Consistency check failed: Tried to make " + minimalNode + " with " + minimum + " to new minimal node which is not part of the actual list !");
        }
      }
      else {
        minimalNode = null;
      }
    }

    /**
     * @return the node with the minimum key. The node is not removed by this operation.
     */
    public virtual Node Head() {
      return minimalNode;
    }

    /**
     * Moves the index of one object from one list to another.
     * @param object The object to be moved.
     * @param key The new index key. If this key does not contain a list a new list will be created.
     */
    public virtual void Push(Node node, int key) {

      // Only the bucket cell moves; insertion order in fifoList stays the same.
      YList old = keyToListMap[nodeToKeyMap.GetInt(node)];
      ListCell listCell = nodeinfo[node.Index].bucketCell;
      old.RemoveCell(listCell);
      GetOrCreateBucket(key).AddLastCell(listCell);
      nodeToKeyMap.SetInt(node, key);
      // Only lowering the key is handled; raising the minimal node's key would leave minimum out
      // of date, which is what RaisePriority is for.
      if (key < minimum) {
        minimalNode = node;
        minimum = key;
      }
    }

    /**
    * Moves an existing object info from one list to another.
    * If info is minimal in its list, then the next non-empty list provides the new minimum.
    * @param node The object to move.
    * @param key The list to move on.
    **/
    public virtual void RaisePriority(Node node, int key) {
      int oldKey = nodeToKeyMap.GetInt(node);
      YList old = keyToListMap[oldKey];
      ListCell listCell = nodeinfo[node.Index].bucketCell;
      old.RemoveCell(listCell);
      GetOrCreateBucket(key).AddLastCell(listCell);
      nodeToKeyMap.SetInt(node, key);
      if (node == minimalNode) {
        // Searches up from the old key, and the moved node is now in a higher bucket, so a
        // non-empty bucket is always found.
        while (old == null || old.IsEmpty()) {
          old = keyToListMap[++oldKey];
        }
        minimalNode = (Node)old.First;
        minimum = oldKey;
      }
    }

    /**
    * Moves an existing object from one list to another
    * if the new key differs from its current key.<br/>
    **/
    public virtual void UpdatePriority(Node node, int key) {
      int k = IndexOf(node);
      // Takes Push for a smaller key and RaisePriority for a larger one; an equal key does
      // nothing.
      if (key < k) {
        Push(node, key);
        return;
      }
      else if (key > k) {
        RaisePriority(node, key);
      }
      else return;
    }

    /**
     * Retrieves and removes the first element. In other words: extractMin.
     * @return The object removed.
     **/
    public virtual Node Pop() {
      // On an empty queue minimalNode is null and Remove throws when it reads node.Index.
      Node temp = minimalNode;
      Remove(temp);
      return temp;
    }

    /**
     * This method returns the key of the specified collection object.
     * @return This collection's mapping object's key.
     **/
    public virtual int IndexOf(Node node) {
      return nodeToKeyMap.GetInt(node);
    }

    /**
     * Frees the key map if this collection created it.
     */
    public virtual void Reset() {
      // A map passed in from outside is left for its owner to dispose of.
      if (createOwnNodeMap) {
        graph.DisposeNodeMap(nodeToKeyMap);
      }
    }

    /**
     * This internal method looks up the list to a specified key,
     * creating it if it does not exist.
     * @param key The key the associated list is to be looked up.
     * @return The list associated with <code>key</code> .
     **/
    protected virtual YList GetOrCreateBucket(int key) {
      if (keyToListMap[key] == null) {
        keyToListMap[key] = new YList();
      }
      return keyToListMap[key];
    }
  }
