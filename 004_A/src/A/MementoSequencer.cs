/*
 * Wraps another sequencer stage so that a layer order computed once can be replayed later. When
 * enabled and a memento exists, IZ rebuilds the layers from the stored per-node positions.
 * Otherwise it runs the wrapped stage and pairs each node's id with its index inside its layer.
 * Ids come from the mapper passed to Init, so Init must come before IZ. CleanUp drops the stage,
 * the mapper and the memento. ApplyMemento and StoreMemento move the memento into and out of an
 * IVC under one fixed key.
 */
using System;
using System.Collections;

namespace A {
	/// <summary>
	/// A mementoizing sequencer stage.
	/// </summary>
	internal class MementoSequencer : FNE {
		private FNE sequencer;
		private OBE coreIdMapper;

		[Serializable]
		internal class SequencerMemento {
			internal IVC positions = new VAC();
		}

		internal SequencerMemento memento;

		private bool enabled;

		private IComparer mementoComparer;

		public MementoSequencer() {
			// The comparer keeps a reference to this instance and reads memento only when it
			// compares, so it always uses whichever memento is current.
			this.mementoComparer = new MementoComparer(this);
		}

		/// <summary>
		/// Sets the sequenced stage and the id mapper.
		/// </summary>
		internal virtual void Init(FNE sequencer, OBE mapper) {
			this.sequencer = sequencer;
			this.coreIdMapper = mapper;
		}

		public virtual void ApplyMemento(object memento) {// import
			if (!(memento is IVC)) {
				throw new ArgumentException("Unknown memento type!");
			} else {
				IVC storage = (IVC)memento;
				this.memento = (SequencerMemento)storage.M(
						"y.layout.hierarchic.MementoSequencer.SequencerMemento");
			}
		}

		public virtual void StoreMemento(object memento) {// export
			if (!(memento is IVC)) {
				throw new ArgumentException("Unknown memento type!");
			} else {
				IVC storage = (IVC)memento;
				storage.D("y.layout.hierarchic.MementoSequencer.SequencerMemento",
						this.memento);
			}
		}

		public virtual VSE[] IZ(FZE graph, IEE layerIndices, int layerCount) {
			// Replay needs both a memento and the enabled flag; with the flag off, an existing
			// memento is only recorded into.
			if (memento != null && enabled) { //memento exists
				return sequenceMemento(graph, layerIndices, layerCount);
			} else { //no memento or disabled -> run the core sequencer
				if (memento == null) {
					// An existing memento is reused, and entries from earlier runs are not cleared
					// here.
					memento = new SequencerMemento();
				}
				VSE[] layers = sequencer.IZ(graph, layerIndices, layerCount);
				//Store the Id's in the memento
				IVC m = memento.positions;
				for (int i = 0; i < layers.Length; i++) {
					// Positions restart at 0 in every layer, so a layer a, b, c gives 0, 1, 2;
					// they only order nodes within one layer.
					int pos = 0;
					for (QEE cell = layers[i].LE; cell != null; cell = cell.T()) {
						m.D(getNodeId(cell.K), pos);
						pos++;
					}
				}
				return layers;
			}
		}

		private VSE[] sequenceMemento(FZE graph, IEE layerIndices, int layerCount) {
			VSE[] res = new VSE[layerCount];
			for (int i = res.Length - 1; i >= 0; i--) {
				res[i] = new VSE();
			}

			IVC m = memento.positions;

			for (REE nc = graph.IS(); nc.O; nc.G()) {
				KSE node = nc.RE;
				object id = getNodeId(node);
				object seqNr = m.M(id);

				// Every node in the graph needs an entry from an earlier recording run, or replay
				// stops with an exception.
				if (seqNr == null) {
					throw new InvalidOperationException("No memento stored for " + id);
				} else {
					res[layerIndices.J(node)].M(node);
				}
			}

			for (int i = 0; i < res.Length; i++) {
				VSE layer = res[i];
				if (layer.Count > 0) {
					/* nodes sorted by mementoed sequence number */
					layer.XE(mementoComparer);
				}
			}

			// Empty layers are dropped, so with layerCount 4 and nothing in layer 2 the result has
			// 3 layers and the later ones shift down.
			DBE resList = new IES(res.Length);
			for (int i = 0; i < res.Length; i++) {
				VSE layer = res[i];
				if (layer.Count > 0) {
					resList.M(layer);
				}
			}
			return (VSE[])((DES)resList).GE(new VSE[resList.Count]);
		}

		internal object getNodeId(object node) {
			object id = coreIdMapper.Q(node);
			if (id == null)
				throw new ArgumentException("No Id stored for " + node);
			return id;
		}

		public virtual void SetEnabled(bool enabled) {
			this.enabled = enabled;
		}

		public virtual void CleanUp() {
			this.sequencer = null;
			this.coreIdMapper = null;
			this.memento = null;
		}

		/// <summary>
		/// A comparator that sorts by the sequenced positions.
		/// </summary>
		internal sealed class MementoComparer : IComparer {
			private readonly MementoSequencer outerInstance;

			internal MementoComparer(MementoSequencer outerInstance) {
				this.outerInstance = outerInstance;
			}

			public int Compare(object o1, object o2) {
				// Both nodes need a mapped id, or getNodeId throws, and a stored value that casts
				// to IConvertible.
				return TLE.I(MAC.P((IConvertible)outerInstance.memento.positions.M(outerInstance.getNodeId(o1))),
					MAC.P((IConvertible)outerInstance.memento.positions.M(outerInstance.getNodeId(o2))));
			}
		}
	}
}
