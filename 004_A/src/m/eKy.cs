/*
 * Keeps a second graph linked to a storage structure (`_storage`) and maps between the two, so
 * that changes made to the storage can be mirrored here. The constructor takes the storage graph,
 * optionally applies an edge ordering, and creates four maps: faces to `WC` objects and back, and
 * edges to their partner edges and back. The lookup methods read these maps and refuse to run
 * until `_dualComputed` is set. `dR`, `dF`, `gR` and `gF` update the linked structure: they look
 * up the old elements through the maps, call `bpb` to build new ones, record them with `LinkFace`
 * and `LinkEdge`, and hand the old elements back to `bpb`. `BB` reorders each node's edges by
 * their position within faces, and `Re` clears the maps.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace m
{
	internal sealed partial class eKy : eLy, eKp
	{
		private Graph _graph;
		/// <summary>
		/// Filled by `LinkEdge` and keyed by the partner edge, so it inverts `_mapReverse`.
		/// </summary>
		private WO _mapIndex;
		private WO _mapReverse;
		/// <summary>
		/// Face to `WC`, written together with `_hashDual` in `LinkFace`, so the two stay inverse
		/// to each other.
		/// </summary>
		private TH _mapDual;
		private WR _hashDual;
		private bool _dualComputed;
		private eLy _storage;

		/// <summary>
		/// Internal constructor for a new structure sharing the same graph with a given graph.
		/// </summary>
		/// <param name="st">The original graph</param>
		public eKy(eLy st) : this(st, null) {}

		/// <summary>
		/// Internal constructor for a new structure sharing the same graph with a given graph.
		/// with a given edge ordering
		/// </summary>
		/// <param name="st">The original graph</param>
		/// <param name="edgeOrder">An ordering of the edges</param>
		public eKy(eLy st, Ws edgeOrder) : base(new Graph())
		{
			_storage = st;
			_graph = _storage.k();
			if (edgeOrder != null)
			{
				Wm genEdge = edgeOrder.m();
				while (genEdge.Q)
				{
					_graph.Py(genEdge.M);
					genEdge.L();
				}
			}
			// create empty maps and structures
			_mapDual = (new TO());
			// The maps are created only after the edge ordering has been applied to `_graph`
			// above, and before the second pass over the same ordering.
			_mapIndex = k().Vn();
			_mapReverse = TJ.r();
			_hashDual = k().VP();
			if (edgeOrder != null)
			{
				Wm orderedEdge = edgeOrder.m();
				while (orderedEdge.Q)
				{
					_graph.PB(orderedEdge.M);
					orderedEdge.L();
				}
			}
			Bh();
		}

		public void Y()
		{
			// Registration happens only when the storage is an `eKe`; for any other storage type
			// this method does nothing.
			if(_storage is eKe)
				((eKe)_storage).b(this);
		}

		public void A()
		{
			if(_storage is eKe)
				((eKe)_storage).a((eKp)this);
		}

		public exT a(WC node)
		{
			if (!_dualComputed) throw new Exception("Wrong execution order: call computeDualGraph() first!");
			return ((exT)_hashDual.U(node));
		}

		public WC a(exT face)
		{
			if (!_dualComputed) throw new Exception("Wrong execution order: call computeDualGraph() first!");
			return ((WC)_mapDual.Pz(face));
		}

		public Wv a(Wv node)
		{
			if (_dualComputed) return ((Wv)_mapIndex.U(node));
			else throw new Exception("Wrong execution order: call computeDualGraph() first!");
		}

		public Wv A(Wv node)
		{
			if (!_dualComputed) throw new Exception("Wrong execution order: call computeDualGraph() first!");
			return ((Wv)_mapReverse.U(node));
		}

		public void BB()
		{
			// One int slot per edge of `_graph`, holding that edge's position within the face
			// walked below.
			WO fmap = TJ.jj(new int[_graph.q]);
			base.A();
			exW fit = U();
			while (fit.Q)
			{
				exT face = fit.hd();
				Wm eit = face.w();
				int i = 0;
				while (eit.Q)
				{
					Wv v = (Wv)_mapIndex.U(eit.M);
					// `i` restarts at zero for each face, so the value stored is the edge's index
					// inside its own face, not a global count.
					fmap.L(_storage.MM(v), i++);
					eit.L();
				}
				fit.L();
			}
			WB nit = _graph.VD();
			while (nit.Q)
			{
				// The comparer sorts in descending order of the index stored in `fmap`.
				nit.f.Vb(new EdgeValueComparer(fmap));
				nit.L();
			}
		}
		
		public void dR(Wv nu, Wv[] nvp)
		{
			Wv nv0 = A(nu);
			// If `nu` has no linked partner edge there is nothing to split, and the method returns
			// without changing anything.
			if (nv0 == null)
				return;
			Wv nv1 = _storage.MM(nu);
			exT faceu = _storage.MK(nu);
			WC f0 = a(faceu);
			exT face1 = _storage.MK(nv1);
			WC f1 = a(face1);
			// These partners must be read before the reset below, because `A` reads `_mapReverse`,
			// and the reset clears it.
			Wv nvm = A(nv1);
			Wv nvPrev = nv0;
			Wv nvNext = nvm;
			for (int j = 0; j < nvp.Length; j++)
			{
				Wv nv = nvp[j];
				Wv nnu = _storage.MM(nv);

				// nvPrev and nvNext advance each round, so each new pair is placed next to the one
				// made before it.
				Wv nnv0 = bpb.y(f0, nvPrev, f1, null, Wa.H, Wa.H);
				Wv nnvm = bpb.y(f1, nvNext, f0, null, Wa.l, Wa.l);

				b(nnv0, nnvm);
				LinkEdge(nv, nnv0);
				LinkEdge(nnu, nnvm);

				nvPrev = nnv0;
				nvNext = nnvm;
			}

			// reset reverse edges
			_mapReverse.U(nu, null);
			// Both old edges lose their partner link, and the old partners are then passed to
			// `bpb.rq`.
			_mapReverse.U(nv1, null);

			bpb.rq(nv0);
			bpb.rq (nvm);

			BT();
		}

		public void dF(Wv[] nw, Wv nv)
		{
			Wv nnw = _storage.MM(nv);
			exT faceijv = _storage.MK(nv);
			WC fijv = a(faceijv);
			exT facejiw = _storage.MK(nnw);
			WC fjiw = a(facejiw);
			
			Wv nvwij = bpb.x(fijv, fjiw);
			Wv nvwji = bpb.x(fjiw, fijv);
			
			b(nvwij, nvwji);
			LinkEdge(nv, nvwij);
			LinkEdge(nnw, nvwji);

			for (int i=0; i<nw.Length; i++)
			{
				Wv nui = nw[i];
				Wv nnui = _storage.MM(nui);
				Wv nvui = A(nui);
				Wv nvuii = A(nnui);
				
				// reset reverse edges
				_mapReverse.U(nui, null);
				_mapReverse.U(nnui, null);
				
				bpb.rq(nvui);
				bpb.rq (nvuii);
			}

			BT();
		}

		public void gR(Wv nv, exT[] facesBefore, exT[] facesAfter)
		{
			Wv nuc = _storage.MM(nv);
			WC[] fib = new WC[facesBefore.Length];
			for (int i=0; i<facesBefore.Length; i++)
			{
				// The old `WC` objects are collected before any `LinkFace` call. If a face object
				// appears in both arrays, `LinkFace` would otherwise overwrite its entry first.
				fib[i] = (WC)_mapDual.Pz(facesBefore[i]);
			}
			WC[] fia = new WC[facesAfter.Length];
			for (int i = 0; i < facesAfter.Length; i++)
			{
				fia[i] = bpb.w();
				
				LinkFace(facesAfter[i], fia[i]);
			}
			Wv nicn0 = null, nicnm = null;
			for (int i = 0; i < facesAfter.Length; i++)
			{
				WC fi = fia[i];
				Wm nm = facesAfter[i].w();
				while (nm.Q)
				{
					Wv nmc = nm.M;
					// Only the edge `nv` and its partner `nuc` get new elements from `bpb.x`.
					// Every other edge of the face passes its existing partner to `bpb.v` with
					// `fi`.
					if (nmc == nv)
					{
						nicn0 = bpb.x(fi, (a(_storage.MK(nuc))));
					}
					else if (nmc == nuc)
					{
						nicnm = bpb.x(fi, (a(_storage.MK(nv))));
					}
					else
					{
						Wv nmr = _storage.MM(nm.M);
						Wv nvaa = A(nmc);
						Wv nvbb = A(nmr);
						// The two partners receive `fi` in opposite argument positions, matching
						// their opposite directions.
						bpb.v(nvaa, fi, nvaa.M);
						bpb.v(nvbb, nvbb.c, fi);
					}
					nm.L();
				}
			}
			b(nicn0, nicnm);
			LinkEdge(nv, nicn0);
			LinkEdge(nuc, nicnm);
			for (int i = 0; i < fib.Length; i++)
			{
				bpb.r((fib[i]));
			}

			BT();
		}

		public void gF(Wv nv, exT[] facesBefore, exT[] facesAfter)
		{
			WC[] fib = new WC[facesBefore.Length];
			for (int i=0; i<facesBefore.Length; i++)
			{
				fib[i] = (WC)_mapDual.Pz(facesBefore[i]);
			}
			WC[] fia = new WC[facesAfter.Length];
			for (int i = 0; i < facesAfter.Length; i++)
			{
				fia[i] = bpb.w();
				
				LinkFace(facesAfter[i], fia[i]);
			}

			// Unlike `gR`, no edge is treated specially here. Every edge of each new face updates
			// its existing partners.
			for (int ii= 0; ii<facesAfter.Length; ii++)
			{
				WC phicn = fia[ii];
				Wm nm = facesAfter[ii].w();
				while (nm.Q)
				{
					Wv nn = nm.M;
					Wv nnm = _storage.MM(nm.M);
					Wv nva = A(nn);
					Wv nvb = A(nnm);
					bpb.v(nva, phicn, nva.M);
					bpb.v(nvb, nvb.c, phicn);
					nm.L();
				}
			}
			for (int i = 0; i < fib.Length; i++)
			{
				bpb.r((fib[i]));	
			}			

			BT();
		}

		public override void Re()
		{
			base.Re();
			Graph G = k(); 
			// The base reset runs first, then the edge and face maps are released through the
			// graph, and the face-to-`WC` map is cleared.
			G.rD(_mapIndex);
			G.ra(_hashDual);
			_mapDual.gg();
		}
		
		private void LinkFace(exT face, WC fi)
		{
			_mapDual.V(face, fi);
			_hashDual.U(fi, face);
		}                       
		                                    
		private void LinkEdge(Wv edge, Wv edgerev)
		{
			// Writes both directions at once, so `a(Wv)` and `A(Wv)` remain inverses for every
			// linked pair.
			_mapIndex.U(edgerev, edge);
			_mapReverse.U(edge, edgerev);
		}

		protected void BT()
		{
		}   

		private sealed class EdgeValueComparer : System.Collections.IComparer 
		{
			private readonly WO _map;
			
			public EdgeValueComparer(WO map) 
			{
				_map = map;
			}
			

			public int Compare(object o1, object o2) 
			{
				Wv e1 = (Wv) o1;
				Wv e2 = (Wv) o2;

				int e1val = _map.L(e1);
				int e2val = _map.L(e2);
				
				if (e1val == e2val) 
				{
					return 0;
				}

				// With e1 = 0 and e2 = 2, this returns 1, so e2 sorts first; higher face positions
				// come earlier.
				return (e1val < e2val) ? 1 : -1;
			}
		}
	}
}
