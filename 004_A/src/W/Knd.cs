/*
 * Knv counts, for each port, how many times w was called for it, and splits the owner's port
 * entries into those still below their limit D and those that have reached it. Knd is an interval
 * event at a coordinate, spanning from..to, with a kind, a numeric id and two lists of linked
 * items. Equality and hashing depend only on the id.
 */
using System;


#pragma warning disable 1591

namespace W {
	internal sealed class Knv {
		internal static readonly System.Object C = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
		
		private readonly sg counts;
		
		private iM owner;
		
		private Knv(iM node) {
			owner = node;
			counts = new cK();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public sl b() {
			su result = new su();
			if (owner != null) {
				sB cursor = owner.O;
				while (cursor.g) {
					iM.pU entry = (iM.pU) cursor.Y();
					iB port = entry.c;
					System.Nullable<int> count = (System.Nullable<int>) counts.HG(port);
					if (!count.HasValue || entry.D > sf.v((System.IConvertible) count)) {
						result.Add(port);
					}
				}
			}
			return result;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public sl a() {
			su result = new su();
			if (owner != null) {
				sB cursor = owner.O;
				while (cursor.g) {
					iM.pU entry = (iM.pU) cursor.Y();
					iB port = entry.c;
					System.Nullable<int> count = (System.Nullable<int>) counts.HG(port);
					if (count.HasValue && entry.D <= sf.v((System.IConvertible) count)) {
						result.Add(port);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// The first call for a port stores 1, and each later call adds one to the stored count.
		/// </summary>
		public void w(iB port) {
			if (counts.HR(port)) {
				System.Nullable<int> count = (System.Nullable<int>) counts.HG(port);
				counts.D(port, sf.v((System.IConvertible) count) + 1);
				return;
			}
			counts.D(port, 1);
		}
	}
	
	internal sealed partial class Knd {
		private double coord;
		
		private double from;
		
		private double to;
		
		private sbyte kind;
		
		private long id;
		
		private System.Object data;
		
		public Knd(double coordinate, double lower, double upper, sbyte eventKind, long number) {
			coord = coordinate;
			from = lower;
			to = upper;
			kind = eventKind;
			id = number;
			t = new KY();
			E = new KY();
		}
		
		/// <summary>
		/// Two events with the same id are equal even when their coordinates differ.
		/// </summary>
		public override bool Equals(System.Object other) {
			return other is Knd && ((Knd) other).id == id;
		}
		
		public override int GetHashCode() {
			// The upper 32 bits of id are folded into the lower 32 bits. For example, with id =
			// 2^32 + 2 the upper half is 1, so the XOR ends in 3 and the hash is 3.
			return (int) (id ^ (long) ((ulong) id >> 32));
		}
		
		/// <summary>
		/// true adds to list t and false to list E. The eK overload uses the same two lists.
		/// </summary>
		public void jU(bool first, Knd other) {
			if (first) {
				t.Add(other);
				return;
			}
			E.Add(other);
		}
		
		public void jU(bool first, eK other) {
			if (first) {
				t.Add(other);
				return;
			}
			E.Add(other);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public System.Object c() {
			return data;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(System.Object value) {
			data = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double d() {
			return coord;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double b() {
			return from;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double f() {
			return to;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public sbyte a() {
			return kind;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public long e() {
			return id;
		}
		
		public override string ToString() {
			System.Object[] parts = new System.Object[8];
			string label;
			// A kind of 8 prints as OPEN and any other value prints as CLOSE.
			if (kind == 8) {
				label = "OPEN;";
			} else {
				label = "CLOSE;";
			}
			parts[0] = label;
			parts[1] = coord;
			parts[2] = ";[";
			parts[3] = from;
			parts[4] = "..";
			parts[5] = to;
			parts[6] = "];#";
			parts[7] = id;
			return nu.Q(parts, 'Ι', 989);
		}
	}
}
