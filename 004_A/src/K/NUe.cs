/*
 * Simplex compaction: a(NIU) fills temporary weight, length and position maps from the segments of
 * the data's graph, optionally runs an NUJ pass first, hands the maps to sx.U, then writes the
 * solved positions back to the segments before releasing every map it created.
 */
using System;

namespace K {
	sealed class NUe : NUY {
		private bool skipPreCompaction;
		public void sV(NUd layouter, NIU cData, NIU lc) {
			AL.H(this, 3, "Simplex Compaction");
			a(cData);
			a(lc);
		}
		public void a(bool value) {
			skipPreCompaction = value;
		}
		public void a(NIU data) {
			zaldaNia.jalsaTro.Algorithms.Graph graph = data.c();
			Ag weights = graph.wp(),
				lengths = graph.wp();
			AH positions = graph.wl(),
				lists = graph.wl();
			AU tmp = graph.wO();
			while (tmp.U) {
				lists.Q(tmp.I, new AI());
				tmp.u();
			}
			AN cur = graph.wT();
			while (cur.U) {
				lengths.n(cur.H, AM.DO(data.xI(cur.H)));
				weights.n(cur.H, data.M(cur.H));
				cur.u();
			}
			// The optional pre-compaction must run before positions are read, because positions
			// are taken from the segments after it.
			if (!skipPreCompaction) {
				NUJ ssp = new NUJ();
				ssp.P(data);
			}
			tmp = graph.wO();
			while (tmp.U) {
				positions.n(tmp.I, data.xI(tmp.I).k());
				tmp.u();
			}
			tmp = graph.wO();
			while (tmp.U) {
				AW item = tmp.I;
				NIW segment = data.xI(item);
				NIQ pt = data.xR(segment);
				if (pt != null && pt.k == segment) {
					Nz node = item.b(pt.A.f());
					// Overrides the weight from data.M with 20000 for the node reached through
					// pt.A, but only when pt's k is this same segment.
					weights.n(node, 20000);
				}
				tmp.u();
			}
			sx.U(graph, positions, (Nt) weights, (Nt) lengths);
			tmp = graph.wO();
			while (tmp.U) {
				NIW segment = data.xI(tmp.I);
				segment.c(positions.n(tmp.I));
				tmp.u();
			}
			graph.uK(positions);
			graph.uK(lists);
			graph.uv(weights);
			graph.uv(lengths);
		}
		internal static System.Reflection.ConstructorInfo A<T0>(T0 type, System.Type[] types, char key1, short key2) where T0 : System.Type {
			return type.GetConstructor(types);
		}
		internal static string L<T0>(T0 license, char key1, char key2) where T0 : System.ComponentModel.License {
			return license.LicenseKey;
		}
	}
}
