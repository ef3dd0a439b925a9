/*
 * Resolves arbitrary node and edge objects to eP and Dz of the layouter's current graph, and from
 * there to their layout states. Every lookup reads p.ac() again, so results follow the current
 * layout and are null when there is none. eV and eG skip resolution for elements already in that
 * graph.
 */
using System;

namespace S
{
	internal sealed class Dev : DeX
	{
		public Dev(DDX layouter)
		{
			p = layouter;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public wC a()
		{
			Def layout = p.ac();
			if (layout == null)
			{
				return null;
			}
			return (wC)(object)layout.@do();
		}

		public eP Cp(object node)
		{
			if (node == null)
			{
				// A null argument throws, whereas a missing graph only yields null.
				throw new System.ArgumentNullException("Node must not be null");
			}
			wC graph = a();
			if (graph == null)
			{
				return null;
			}
			return graph.J(node);
		}

		public Dz H(object edge)
		{
			if (edge == null)
			{
				throw new System.ArgumentNullException("Edge must not be null");
			}
			wC graph = a();
			if (graph == null)
			{
				return null;
			}
			return graph.E(edge);
		}

		public DDj Cp(eP node)
		{
			eP resolved = Cp((object)node);
			// A node with no E, or a NullReferenceException from Al, yields null instead of an
			// exception.
			if (resolved != null && resolved.E != null)
			{
				Def layout = p.ac();
				try
				{
					return layout.Al(resolved);
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}

		public DeC Cp(Dz edge)
		{
			Dz resolved = H(edge);
			if (resolved != null && resolved.A != null)
			{
				Def layout = p.ac();
				try
				{
					return layout.Au(resolved);
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}

		public override DDK.NdL eG(DDK data, object element)
		{
			Dz edge;
			// An element counts as already resolved only when its A is the same object as a();
			// anything else goes through H, which may throw on null.
			if (element is Dz && (object)((Dz)element).A == (object)a())
			{
				edge = (Dz)element;
			}
			else
			{
				edge = H(element);
			}
			if (edge == null)
			{
				return null;
			}
			return data.Aj(edge);
		}

		public override DDK.NXz eV(DDK data, object element)
		{
			eP node;
			if (element is eP && (object)((eP)element).E == (object)a())
			{
				node = (eP)element;
			}
			else
			{
				node = Cp(element);
			}
			if (node == null)
			{
				return null;
			}
			return data.Aj(node);
		}
	}
}
