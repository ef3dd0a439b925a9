/*
 * Collects layer constraints per node id in a hashed data map and exposes that map to the graph
 * under LayerConstraintsKeys.LayerConstraintsKey through a constant data provider, registered in
 * the constructor. Each Add...Constraint method builds a LayerConstraint from a direction code, a
 * reference id and a minimum distance. It appends that constraint to the YList kept for the
 * constrained node and returns it, so the caller can hold on to it. The Below methods pass 1,
 * Above -1, same layer 0, top 2 and bottom -2. Dispose unregisters the provider and drops the map,
 * and every later call then fails in CheckNotDisposed.
 */
using zaldaNia.Layout.Hierarchic;
internal class LayerConstraintFactory : zaldaNia.Layout.Hierarchic.ILayerConstraintFactory {
    private zaldaNia.Algorithms.Graph graph;
    private zaldaNia.Algorithms.IDataMap constraints;
    /// <summary>
    /// A null graph is accepted: the map is still created and filled, and Memento still returns it,
    /// but no data provider is registered and Dispose has nothing to remove.
    /// </summary>
    public LayerConstraintFactory(zaldaNia.Algorithms.Graph graph) {
        this.graph = graph;
        constraints = zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
        if (graph != null) {
            graph.AddDataProvider(LayerConstraintsKeys.LayerConstraintsKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(constraints));
        }
    }
    public virtual object Memento {
        get {
            return constraints;
        }
    }
    public virtual void Dispose() {
        if (graph != null) {
            graph.RemoveDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
            graph = null;
        }
        // Nulling the map is what marks the factory as disposed, because CheckNotDisposed tests
        // this field and not graph; a factory built with a null graph is therefore still usable
        // until Dispose.
        constraints = null;
    }
    private void CheckNotDisposed() {
        if (constraints == null) {
            throw new System.InvalidOperationException("method called after disposal of factory");
        }
    }
    public virtual zaldaNia.Layout.Hierarchic.ILayerConstraint AddPlaceNodeBelowConstraint(object referenceId, object belowId) {
        CheckNotDisposed();
        // The two-argument form fixes the minimum distance at 1 and uses the LayerConstraint
        // constructor that takes no weight.
        LayerConstraint constraint = new LayerConstraint(1, referenceId, 1);
        AddConstraint(belowId, constraint);
        return constraint;
    }
    /// <summary>
    /// When weight is omitted it defaults to 0; minDistance is passed through unchecked.
    /// </summary>
    public virtual zaldaNia.Layout.Hierarchic.ILayerConstraint AddPlaceNodeBelowConstraint(object referenceId, object belowId, int minDistance, int weight = 0) {
        CheckNotDisposed();
        LayerConstraint constraint = new LayerConstraint(1, referenceId, minDistance, weight);
        AddConstraint(belowId, constraint);
        return constraint;
    }
    public virtual zaldaNia.Layout.Hierarchic.ILayerConstraint AddPlaceNodeAboveConstraint(object referenceId, object aboveId) {
        CheckNotDisposed();
        LayerConstraint constraint = new LayerConstraint(-1, referenceId, 1);
        AddConstraint(aboveId, constraint);
        return constraint;
    }
    public virtual zaldaNia.Layout.Hierarchic.ILayerConstraint AddPlaceNodeAboveConstraint(object referenceId, object aboveId, int minDistance, int weight = 0) {
        CheckNotDisposed();
        LayerConstraint constraint = new LayerConstraint(-1, referenceId, minDistance, weight);
        AddConstraint(aboveId, constraint);
        return constraint;
    }
    public virtual zaldaNia.Layout.Hierarchic.ILayerConstraint AddPlaceNodeInSameLayerConstraint(object referenceId, object sameLayerId) {
        CheckNotDisposed();
        // A same-layer constraint uses distance 0, since both nodes end up in one layer.
        LayerConstraint constraint = new LayerConstraint(0, referenceId, 0);
        AddConstraint(sameLayerId, constraint);
        return constraint;
    }
    public virtual zaldaNia.Layout.Hierarchic.ILayerConstraint AddPlaceNodeAtTopConstraint(object nodeId) {
        CheckNotDisposed();
        // Top and bottom constraints have no reference node, so referenceId is null and the
        // distance is 0.
        LayerConstraint constraint = new LayerConstraint(2, null, 0);
        AddConstraint(nodeId, constraint);
        return constraint;
    }
    public virtual zaldaNia.Layout.Hierarchic.ILayerConstraint AddPlaceNodeAtBottomConstraint(object nodeId) {
        CheckNotDisposed();
        LayerConstraint constraint = new LayerConstraint(-2, null, 0);
        AddConstraint(nodeId, constraint);
        return constraint;
    }
    public virtual void RemoveConstraints(object nodeId) {
        CheckNotDisposed();
        // Setting the entry to null discards the node's whole constraint list at once; a later
        // AddConstraint for the node starts a fresh YList.
        constraints.Set(nodeId, null);
    }
    /// <summary>
    /// Creates the node's list on first use; constraints for one node accumulate in call order, and
    /// identical constraints are all kept.
    /// </summary>
    private void AddConstraint(object nodeId, LayerConstraint constraint) {
        zaldaNia.Algorithms.YList list = (zaldaNia.Algorithms.YList)constraints.Get(nodeId);
        if (list == null) {
            list = new zaldaNia.Algorithms.YList();
            constraints.Set(nodeId, list);
        }
        list.Add(constraint);
    }
}
