/*
 * Adapts between two iteration styles: JU iterators, which expose the current item through SE,
 * advance with G and report remaining items with O, and HG cursors, which hand out items through Z
 * and report I. CollectionIterator wraps the HG cursor that a DES collection returns from HE and
 * adds one item of lookahead. EdgeCursor and NodeCursor only cast that item. ForwardCursor and
 * BackwardCursor turn a JU back into an HG, and ConcatIterator chains two JUs into one sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace A
{
	public sealed class GMC
	{
		private class CollectionIterator : JU
		{
			
			private DES collection;
			
			
			private HG cursor;
			
			
			private bool peeked;
			
			
			private object peekedValue;
			
			public CollectionIterator(DES nodes)
			{
				collection = nodes;
				BE();
			}
			
			/// <summary>
			/// Pulls at most one item from cursor per step, so repeated reads of SE return the same
			/// item until G clears peeked.
			/// </summary>
			private object Peek()
			{
				if (peeked)
				{
					return peekedValue;
				}
				peeked = true;
				return peekedValue = cursor.Z();
			}
			
			public virtual object SE => Peek();
			
			public virtual void G()
			{
				Peek();
				peeked = false;
			}
			
			/// <summary>
			/// A cached item still counts as remaining even when cursor itself is exhausted.
			/// </summary>
			public virtual bool O => peeked || cursor.I;
			
			public virtual void W()
			{
				throw new System.NotSupportedException("Not supported (Iterator-backed!)");
			}
			
			public virtual int CE => collection.Count;

			public virtual void BE()
			{
				cursor = collection.HE();
				peeked = false;
			}
			
			public virtual void EE()
			{
				throw new System.NotSupportedException("Not supported (Iterator-backed)!");
			}
			
			/// <summary>
			/// Advances and wraps to a fresh cursor at the end, so the iterator cycles; an empty
			/// collection stays exhausted after the reset.
			/// </summary>
			public virtual void LE()
			{
				G();
				if (!O)
				{
					BE();
				}
			}
			
			public virtual void TE()
			{
				throw new System.NotSupportedException("Not supported (Iterator-backed!)");
			}
		}
		
		private sealed class EdgeCursor : CollectionIterator, YBE
		{
			public EdgeCursor(DES elements) : base(elements)
			{
			}
			public ABE PE => (ABE) SE;
		}
		
		private sealed class NodeCursor : CollectionIterator, REE
		{
			public NodeCursor(DES nodes) : base(nodes)
			{
			}
			public KSE RE => (KSE) SE;
		}
		
		private sealed class ForwardCursor : HG
		{
			private readonly JU iterator;

			public ForwardCursor(JU jIterator)
			{
				iterator = jIterator;
			}
			
			public bool I => iterator.O;

			public object Z()
			{
				if (iterator.O)
				{
					object o = iterator.SE;
					iterator.G();
					return o;
				}
				throw new System.InvalidOperationException();
			}

			public void Q()
			{
				throw new System.NotSupportedException("Removal not supported in Cursors!");
			}
		}
		
		private sealed class BackwardCursor : HG
		{
			private readonly JU iterator;

			public BackwardCursor(JU jIterator)
			{
				iterator = jIterator;
				// Moves the wrapped iterator to its end first, so that Z walks the items in
				// reverse through W.
				iterator.EE();
			}
			
			public bool I => iterator.O;

			public object Z()
			{
				if (iterator.O)
				{
					object o = iterator.SE;
					iterator.W();
					return o;
				}
				throw new System.InvalidOperationException();
			}

			public void Q()
			{
				throw new System.NotSupportedException("Removal not supported in Cursors!");
			}
		}
		
		
		private GMC()
		{
		}

		/// <summary>
		/// Copies from the iterator's current position to its end, starting at index 0. A null
		/// target gets a new array sized by CE, while a supplied array must hold every remaining
		/// item.
		/// </summary>
		public static object[] S(JU iterator, object[] target)
		{
			if (target == null)
			{
				target = new object[iterator.CE];
			}
			int index = 0;
			while (iterator.O)
			{
				target[index] = iterator.SE;
				index++;
				iterator.G();
			}
			return target;
		}

		public static JU P(DES col)
		{
			return new CollectionIterator(PAC.S((object) col));
		}

		public static JU P<S>(ICollection<S> enumCollection)
		{
			return new CollectionIterator(PAC.S((object) enumCollection));
		}

		public static YBE L(DES edges)
		{
			return new EdgeCursor(edges);
		}

		public static REE T(DES nodes)
		{
			return new NodeCursor(nodes);
		}

		public static HG R(JU jIterator)
		{
			return new ForwardCursor(jIterator);
		}

		public static HG K(JU jIterator)
		{
			return new BackwardCursor(jIterator);
		}

		public static JU F(JU i1, JU i2)
		{
			return new ConcatIterator(i1, i2);
		}

		private class ConcatIterator : JU
		{
			private readonly JU first;
			private readonly JU second;
			private JU current;

			public ConcatIterator(JU i1, JU i2)
			{
				first = i1;
				second = i2;
				BE();
			}
			
			public virtual void BE()
			{
				first.BE();
				second.BE();
				if (first.O)
				{
					current = first;
					return;
				}
				current = second;
			}
			
			public virtual void EE()
			{
				first.EE();
				second.EE();
				if (second.O)
				{
					current = second;
					return;
				}
				current = first;
			}
			
			/// <summary>
			/// Switches from first to second only when first runs out, so O turns false only once
			/// second is also done. For example, with 2 items in first and 1 in second, the second
			/// G moves current to second.
			/// </summary>
			public virtual void G()
			{
				current.G();
				if (!current.O)
				{
					if ((object) current == (object) first)
					{
						current = second;
					}
				}
			}
			
			public virtual void W()
			{
				current.W();
				if (!current.O)
				{
					if ((object) current == (object) second)
					{
						current = first;
					}
				}
			}
			
			public virtual bool O => current.O;

			/// <summary>
			/// Cyclic forward step that restarts at the beginning after the last item of second; S
			/// does the same backwards through EE.
			/// </summary>
			public virtual void P()
			{
				G();
				if (!O)
				{
					BE();
				}
			}

			public virtual void S()
			{
				W();
				if (!O)
				{
					EE();
				}
			}
			
			public virtual object SE => current.SE;

			public virtual int CE => first.CE + second.CE;
		}
	}
}
