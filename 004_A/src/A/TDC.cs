/*
 * Provides factories for OBE data providers: array-backed maps indexed by an edge's or node's U, a
 * map that returns one constant for every item, maps that answer an edge query with a node map's
 * value at one end of the edge, and a map that negates a boolean map. LDC temporarily replaces
 * data providers on a graph and later puts the previous ones back.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class TDC
	{
		public TDC()
		{
		}
		
		public static OBE S(double[] d)
		{
			// Only the passed array is set, so the other typed getters have no array to read.
			return new EdgeArrayMap(d, null, null, null);
		}
		
		public static OBE S(int[] d)
		{
			return new EdgeArrayMap(null, d, null, null);
		}
		
		public static OBE S(bool[] d)
		{
			return new EdgeArrayMap(null, null, d, null);
		}
		
		public static OBE S(object[] d)
		{
			return new EdgeArrayMap(null, null, null, d);
		}
		
		public static OBE S(double[] d, int[] i, bool[] b, object[] o)
		{
			return new EdgeArrayMap(d, i, b, o);
		}
		
		public static OBE P(double[] nodeValues)
		{
			return new NodeArrayMap(nodeValues, null, null, null);
		}
		
		public static OBE P(int[] nodeValues)
		{
			return new NodeArrayMap(null, nodeValues, null, null);
		}
		
		public static OBE P(bool[] nodeValues)
		{
			return new NodeArrayMap(null, null, nodeValues, null);
		}
		
		public static OBE P(object[] nodeValues)
		{
			return new NodeArrayMap(null, null, null, nodeValues);
		}
		
		public static OBE P(double[] d, int[] i, bool[] b, object[] o)
		{
			return new NodeArrayMap(d, i, b, o);
		}
		
		public static OBE L(object constant)
		{
			return new ConstantMap(constant);
		}
		
		public static OBE T(OBE nodeMap)
		{
			return new EndNodeMap(nodeMap, true);
		}
		
		public static OBE R(OBE nodeMap)
		{
			return new EndNodeMap(nodeMap, false);
		}
		
		public static OBE K(OBE edgeMap)
		{
			return new NegatedMap(edgeMap);
		}
		
		/// <summary>
		/// Each getter casts the item to ABE and indexes with its U, so the arrays must cover every
		/// edge U. D, J, M and Q read the double, int, bool and object arrays.
		/// </summary>
		internal class EdgeArrayMap : OBE
		{
			
			internal double[] doubleValues;
			
			
			internal int[] intValues;
			
			
			internal bool[] boolValues;
			
			
			internal object[] objectValues;
			
			internal EdgeArrayMap(double[] doubles, int[] ints, bool[] bools, object[] objects)
			{
				doubleValues = doubles;
				intValues = ints;
				boolValues = bools;
				objectValues = objects;
			}
			
			public virtual double D(object item)
			{
				return doubleValues[((ABE)item).U];
			}
			
			public virtual int J(object item)
			{
				return intValues[((ABE)item).U];
			}
			
			public virtual bool M(object item)
			{
				return boolValues[((ABE)item).U];
			}
			
			public virtual object Q(object item)
			{
				return objectValues[((ABE)item).U];
			}
		}
		
		internal class ConstantMap : PO
		{
			
			private object constant;
			
			internal ConstantMap(object value)
			{
				constant = value;
			}
			
			public override object Q(object item)
			{
				return constant;
			}
			
			/// <summary>
			/// Numeric and boolean reads convert the constant through MAC helpers, so the constant
			/// must implement IConvertible.
			/// </summary>
			public override double D(object item)
			{
				return MAC.V((System.IConvertible) constant);
			}
			
			public override int J(object item)
			{
				return MAC.P((System.IConvertible) constant);
			}
			
			/// <summary>
			/// The constant is cast to bool? first, so it must be a boolean.
			/// </summary>
			public override bool M(object item)
			{
				return MAC.R((System.IConvertible) ((System.Boolean?) constant));
			}
		}
		
		/// <summary>
		/// Works like EdgeArrayMap, but each item is cast to a KSE node.
		/// </summary>
		internal class NodeArrayMap : OBE
		{
			
			internal double[] doubleValues;
			
			
			internal int[] intValues;
			
			
			internal bool[] boolValues;
			
			
			internal object[] objectValues;
			
			internal NodeArrayMap(double[] doubles, int[] ints, bool[] bools, object[] objects)
			{
				doubleValues = doubles;
				intValues = ints;
				boolValues = bools;
				objectValues = objects;
			}
			
			public virtual double D(object item)
			{
				return doubleValues[((KSE)item).U];
			}
			
			public virtual int J(object item)
			{
				return intValues[((KSE)item).U];
			}
			
			public virtual bool M(object item)
			{
				return boolValues[((KSE)item).U];
			}
			
			public virtual object Q(object item)
			{
				return objectValues[((KSE)item).U];
			}
		}
		
		internal class NegatedMap : PO
		{
			
			internal OBE map;
			
			internal NegatedMap(OBE source)
			{
				map = source;
			}
			
			public override bool M(object item)
			{
				return !map.M(item);
			}
		}
		
		/// <summary>
		/// useSource picks the O end of the edge (T factory) or the G end (R factory); for example,
		/// R over a node map gives each edge the value of its G node.
		/// </summary>
		internal class EndNodeMap : OBE
		{
			
			internal OBE map;
			
			internal bool useSource;
			
			internal EndNodeMap(OBE source, bool atSource)
			{
				map = source;
				useSource = atSource;
			}
			
			public virtual object Q(object item)
			{
				OBE nodeMap = map;
				
				KSE node;
				if (!useSource)
				{
					node = ((ABE) item).G;
				}
				else
				{
					node = ((ABE) item).O;
				}
				return nodeMap.Q(node);
			}
			
			public virtual bool M(object item)
			{
				OBE nodeMap = map;
				
				KSE node;
				if (!useSource)
				{
					node = ((ABE) item).G;
				}
				else
				{
					node = ((ABE) item).O;
				}
				return nodeMap.M(node);
			}
			
			public virtual int J(object item)
			{
				OBE nodeMap = map;
				
				KSE node;
				if (!useSource)
				{
					node = ((ABE) item).G;
				}
				else
				{
					node = ((ABE) item).O;
				}
				return nodeMap.J(node);
			}
			
			public virtual double D(object item)
			{
				OBE nodeMap = map;
				
				KSE node;
				if (!useSource)
				{
					node = ((ABE) item).G;
				}
				else
				{
					node = ((ABE) item).O;
				}
				return nodeMap.D(node);
			}
		}
		
		public class LDC
		{
			private readonly zaldaNia.jalsaTro.Algorithms.Graph graph;
			internal MBE entries;
			
			public LDC(zaldaNia.jalsaTro.Algorithms.Graph graph)
			{
				this.graph = graph;
				entries = new MBE();
			}
			
			/// <summary>
			/// Records the key together with the provider currently registered for it, which may be
			/// null, before registering map.
			/// </summary>
			public virtual void L(object key, OBE map)
			{
				entries.M((object) new Entry(key, graph.RE(key)));
				graph.LC(key, map);
			}
			
			/// <summary>
			/// Restores the keys in the order they were recorded: each key's provider is removed
			/// and the saved one is re-registered if there was one. The record list is then
			/// emptied, so T can be called again.
			/// </summary>
			public virtual void T()
			{
				HG a = entries.HE();
				// Z both returns the entry and advances the cursor, which is what ends the loop.
				while (a.I)
				{
					Entry n = (Entry) a.Z();
					graph.TC(n.key);
					if (n.provider != null)
					{
						graph.LC(n.key, n.provider);
					}
				}
				entries.Clear();
			}
			
			internal class Entry
			{
				
				internal object key;
				
				
				internal OBE provider;
				
				internal Entry(object key, OBE provider)
				{
					this.key = key;
					this.provider = provider;
				}
			}
		}
	}
}
