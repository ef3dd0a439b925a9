/*
 * Builds an Had tree from the Wq search of a graph, adding one tree node per child under its
 * parent's tree node.
 */
namespace E
{

	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	internal sealed class HaZ
	{

		public static Had B( Sk graph )
		{
			Wq search = new Wq( graph );
			Had tree = new Had( ( Graph )graph );

			// The two queues are filled and emptied in lockstep, so each dequeued graph node pairs
			// with its own tree node; only children where search.G holds are queued for expansion.
			ai nodes = new ai(), treeNodes = new ai();
			tree.JX( null );

			treeNodes.Z( tree.gy() );
			nodes.Z( search.l );

			while ( !nodes.g )
			{
				SN node = ( SN )nodes.u();
				Hay parent = ( Hay )treeNodes.u();

				So cursor = search.u( node ).D();
				for ( ; cursor.m; cursor.J() )
				{
					SN child = cursor.w;
					Hay childNode = tree.Q( parent, ( ai )null, child );
					parent.a( ( HaT )childNode );

					if ( search.G( child ) )
					{
						treeNodes.Z( childNode );
						nodes.Z( child );
					}
				}
			}

			search.fR();

			return tree;
		}
	}
}
