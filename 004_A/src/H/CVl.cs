/*
 * Maps Ya nodes to arbitrary values stored in a VE, accepting only Ya keys through tg.
 */
using System;
namespace H
{
	internal sealed class CVl:VW
	{
		private VE values;
		public CVl()
		{
			values = new VE();
		}
		public override bool tg(object arg0)
		{
			if (arg0 is Ya)
			{
				return true;
			}
			return false;
		}
		public override object D(Object key)
		{
			return values.tA(key);
		}
		public void M(Ya node, Object f)
		{
			values.Px(node,f);
		}
	}
}
