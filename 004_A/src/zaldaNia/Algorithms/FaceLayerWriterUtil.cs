/*
 * Lays out a planar embedding's faces with the stored layerer, writes each layer index, files
 * every edge under its face list value's layer, then adds back the faces the layering gathered.
 */
using System;
using System.Collections;
namespace zaldaNia.Algorithms
{
	public class FaceLayerWriterUtil:FaceTraversalAdapter
	{
		virtual public FaceLayerer FaceLayerer
		{
			get
			{
				return m_faceLayerer;
			}
			set
			{
				if(value==null)
				{
					throw new ArgumentNullException();
				}
				m_faceLayerer = value;
			}
		}
		private FaceLayerer m_faceLayerer;
		
		
		
		public FaceLayerWriterUtil(FaceLayerer faceLayerer)
		{
			if(faceLayerer == null)
			{
				throw new ArgumentNullException();
			}
			this.m_faceLayerer = faceLayerer;
		}
		
		virtual public void  visitFace(GraphPlanarEmbedding pg,FaceStructure fs,FaceStructureOutput fo)
		{
			FaceData fd = new FaceData();
			FaceList faces = pg.getFaceList();
			// The returned count bounds the indices written next; a count of 3 writes 0, 1 and 2.
			int layerCount = m_faceLayerer.doLayering(pg,faces,fd);
			
			for(int i=0;i<layerCount;++i)
			{
				fs.writeInt(FaceLayererConstants.LAYER_INDEX,i);
			}
			int k;
			for(FeatureEnumerator fe = pg.edgeEnumerator();fe.ok();fe.next())
			{
				Edge currentEdge = (Edge) fe.item();
				// The edge's face list value serves as its layer number.
				k = faces.getValue(currentEdge);
				fs.getLayer(k).addEdge(currentEdge);
			}
			
			FaceNode fn = fd.faceList;
			while(fn != null)
			{
				pg.addFace((IEnumerator) fn.data);
				fn = fn.next();
			}
			// Recycled only after the edge loop has read its values.
			pg.recycle(faces);
		}
	}
}
