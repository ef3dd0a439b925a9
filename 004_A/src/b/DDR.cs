/*
 * VSm walks every node of a DMD and updates its data from a Ga grouping built over those nodes. It
 * does nothing when Ga.YR rejects the node set.
 */
using System;
using System.Text.RegularExpressions;

namespace B
{
	internal sealed class DDR : DDU
	{
		internal sealed class VSm : zz
		{
			public void WW(DMM context, DMD data)
			{
				wa nodes = data.@do();
				if (Ga.YR(nodes))
				{
					return;
				}
				Ga groups = new Ga(nodes);
				try
				{
					wU cursor = nodes.OT();
					while (cursor.C)
					{
						wG node = cursor.f;
						DMD.VGG nodeData = data.IJ(node);
						if (groups.P(node) && groups.E(node).C > 0)
						{
							nodeData.a(true);
						}
						if (groups.X(node) != groups.C)
						{
							nodeData.a(data.IW(groups.X(node)));
						}
						cursor.T();
					}
				}
				finally
				{
					// Runs even when a node update throws.
					groups.h();
				}
			}

			internal static string M<T0, T1, T2>(T1 input, T0 pattern, T2 replacement, char key, int seed) where T0 : class where T1 : class where T2 : class
			{
				// Each type argument is cast to string, so other types throw InvalidCastException.
				return Regex.Replace((string)(object)input, (string)(object)pattern, (string)(object)replacement);
			}
		}
	}
}
