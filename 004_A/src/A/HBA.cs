using System;
using System.Collections.Generic;

namespace A
{
	/// <summary>
	/// This Class is containing a Segment/Linear Structure. It keeps the nodes as
	/// well as the type of the structure ( vertical/horizontal ).
	/// </summary>
    internal class HBA
	{
        public const short bck = 0;
        public const short bcl = 1; 
        private VAR centerNode;
        private VAR dependencyNode;
		/// <summary>
		/// Index of the segment in the dependency matrix and in the mark arrays, so it must be less
		/// than the number of segments of its decomposition.
		/// </summary>
		private int binNumber;
		private short rc;
        private HBA s;
        private HBA e;

        /// <summary>
        /// The nodes are in insertion order; the first and last entries are the ends of the
        /// segment.
        /// </summary>
        private FXR nodes; //is more memory intensive than for example
        //using a SLinked List, but makes calculation runtime more effective
        private int pCoord;
        private int npcNumber;
        private int pcNumber;

		/// <summary>  LineSpringEntity is constructed as an intelligent Line 
		/// 
		/// </summary>
        /// <param name="R">center node
		/// </param>
        /// <param name="L">bin number
		/// </param>
        /// <param name="S">line type
		/// </param>
    public HBA(VAR R, int L, short S)
    {
        centerNode = R; //art center node
        this.binNumber = L; //bin Number (in the Tree)
        this.rc = S;
        nodes = new FXR();
    }

		/// <summary> 
		/// Method to insert a node into line
		/// </summary>
		/// <param name="R">Node to insert</param>
        
    public virtual void L(VAR R)
    {
        nodes.K(R);
    }

		/// <summary> Gets the corresponding node
		/// 
		/// </summary>
		/// <returns> the node corresponding to the line
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
        public virtual VAR K()
        {
            return dependencyNode;
        }

		/// <summary> Sets the corresponding node
		/// 
		/// </summary>
		/// <param name="R">the node corresponding to the line
		/// </param>
		[System.Runtime.CompilerServices.SpecialName]
        public virtual void R(VAR R)
        {
            dependencyNode = R;
        }

		/// <summary> Gets the corresponding layout node
		/// 
		/// </summary>
		/// <returns> the node corresponding to the line
		/// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual VAR M()
        {
            return centerNode;
        }

		/// <summary> Gets the branch number in the Tree
		/// 
		/// </summary>
		/// <returns> the node in the tree which corresponds to the line
		/// </returns>
        public virtual int S()
        {
            return binNumber;
        }

		/// <summary>
		/// Method to get vertical or Horizontal LineSprings
		/// </summary>
		/// <returns> the rc
		/// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual short I()
        {
            return rc;
        }


		/// <summary> 
		/// Method to know if LineSpring is horizontal
		/// </summary>
		/// <returns> true if horizontal
		/// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool L()
        {
            // Returns true only for rc 1 and G() only for rc 0; any other value makes both false.
            return rc == 1;
        }

		/// <summary> 
		/// Method to know if LineSpring is vertical
		/// </summary>
		/// <returns> true if vertical
		/// </returns>

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool G()
        {
            return rc == 0;

        }

		/// <summary> 
		/// Method to set the start and end nodes of the lineSpring
		/// these are part of the dependency graph, they must be set
		/// in the beginning in order to make it possible to distinguish
		/// the given data from the lines of the dependency graph
		/// </summary>
		/// <param name="R">start</param>
		/// <param name="L">end</param>

        public virtual void R(HBA R, HBA L)
        {
            // The segments of the other decomposition through the first and the last node; both
            // are null until they are set.
            s = R;
            e = L;

        }

		/// <summary> 
		/// Method to get the start of the lineSpring
		/// </summary>

        [System.Runtime.CompilerServices.SpecialName]
        public virtual HBA J()
        {
            return s;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual HBA U()
        {
            return e;
        }

		/// <summary> 
		/// Method to get the first node of the line
		/// </summary>
		/// <returns> corresponding node (edge array in the hypergraph)</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual VAR W()
        {
            // Taken from the first entry of the node list.
            return (VAR)nodes.H;
        }

		/// <summary> 
		/// Method to get the last node of the line
		/// </summary>
		/// <returns> corresponding node (edge array in the hypergraph)</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual VAR T()
        {
            return (VAR) nodes.LR;
        }

		/// <summary> 
		/// Method to get all nodes of the line
		/// </summary>
		/// <returns> the nodes of the line
		/// </returns>

        [System.Runtime.CompilerServices.SpecialName]
        public virtual FXR F()
        {
            return nodes;
        }

		/// <summary> Gets the position of the line
		/// 
		/// </summary>
		/// <returns> the position of the line (coordinate in paper plane)
		/// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int O()
        {
            // Used as the sweep position and in the edge length sums, and set from the flow duals.
            return pCoord;
        }

		/// <summary> Sets the position of the line
		/// 
		/// </summary>
		/// <param name="R">sets position of a line
		/// </param>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void S(int R)
        {
            pCoord = R;
        }

		/// <summary> Gets a Textual representation of the object
		/// 
		/// </summary>
		/// <returns> a string representation of the line
		/// </returns>
        public override String ToString()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            String sep = String.Empty;
            QE it = nodes.YR();
            while (it.J)
            {
                text.Append(sep);
                text.Append(it.T());
                sep = "-";
            }
            return text.ToString();
        }

		/// <summary>  Gets the corresponding L number for a certain vertical Line 
		/// 
		/// </summary>
		/// <returns> the number
		/// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int R()
        {
            return npcNumber;
        }

		/// <summary> Sets the corresponding L number for a certain vertical Line 
		/// 
		/// </summary>
		/// <param name="R">sets the number
		/// </param>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void R(int R)
        {
            npcNumber = R;
        }

		/// <summary>  Gets the corresponding number for a certain horizontal Line 
		/// 
		/// </summary>
		/// <returns> the number
		/// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int V()
        {
            return pcNumber;
        }

		/// <summary> Sets the corresponding  number for a certain horizontal Line 
		/// 
		/// </summary>
		/// <param name="R">sets the number
		/// </param>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void L(int R)
        {
            pcNumber = R;
        }

	}
}
