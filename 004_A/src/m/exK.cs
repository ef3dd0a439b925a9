/*
 * Holds a list of edges together with an integer level and a nullable limit that starts at 10, all
 * set through the a overloads. ToString writes each edge followed by a space, then "=", the level,
 * and the limit in square brackets.
 */
namespace m
{
	internal sealed class exK
	{
		private Ws edges;

        private int level;
		private int? limit;

		public exK()
		{
			limit = 10;
			edges = new Ws();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int? b()
		{
			return limit;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int? value)
		{
			limit = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return level;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			level = value;
		}
		
		public void a(Wv edge)
		{
			edges.Add(edge);
		}
		
		public Wm r()
		{
			return edges.m();
		}
		
		/// <summary>
		/// Returns edges.u minus 2, so 5 gives 3, and a list with fewer than two entries gives a
		/// negative number.
		/// </summary>
		public int o()
		{
			return edges.u - 2;
		}

        public override string ToString()
        {
            string text = string.Empty;
            for(Wm it = r(); it.Q; it.L())
            {
				text = eLf.RcF.D<object, object, object>(text, it.M, " ", 494, 454);
			}
				
			object prefix = text;
			object[] array = new object[6];
			array[0] = prefix;
			array[1] = "=";
            array[2] = level;
            array[3] = "[";
            array[4] = limit;
            array[5] = "]";
            text = Jy.E(array, '\u0325', '\u034F');
            return text;
        }
    }
}
