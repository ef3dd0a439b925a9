/*
 * Declares five interfaces and four enums with fixed underlying values; no implementations or
 * calls between them appear here.
 */
namespace A
{
    public interface YJG
    {
        void S(JBG S, RJG G);
        void G(JBG S, RJG G, OSG M);
        void M(JBG S, RJG G);
    }

    internal interface YLM : NCM
    {
        /// <summary>
        /// SpecialName marks this method as having a special meaning to compilers and tools.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void TG(BST S);
    }

    public interface YSG
    {
        object J(object S);
        int P(object S);
        double O(object S);
        bool Q(object S);
    }

    internal interface YSM
    {
        YSM H(YSM S);
        YSM F(YSM S);
        YSM V(YSM S);
        int J();
        YSM Q();
        int O(object S);
        double P();
    }

    public enum YTG
    {
        S = -1,
        G = 0,
        M = 1
    }

    /// <summary>
    /// Flags allows S and G to be combined: S | G gives 3, which has no named member of its own.
    /// </summary>
    [System.Flags]
    public enum ZDG : sbyte
    {
        S = 1,
        G = 2,
    }

    /// <summary>
    /// Apart from S and G, each value adds 16, 32 or 64 to 2 or 3. For example, H = 64 + 3 = 67. No
    /// Flags attribute is declared.
    /// </summary>
    public enum ZHG : sbyte
    {
        S = 0,
        G = 1,
        M = 18,
        T = 34,
        I = 66,
        W = 19,
        U = 35,
        H = 67,
    }

    public interface ZJG
    {
        VMG Z { get; }
        BZ SG(int S);
        BZ GG(int S, JPG G);
        DGG R { get; }
        int L();
        RHG MG { get; }
        object K { get; }
        VMG J { get; }
        OSG V { get; }
        int Q { get; }
        int P { get; }
        VMG O { get; }
        LJG D { get; }
        AJG.XFG U { get; }
        FQG F { get; }
        VOG H { get; }
    }

    internal enum ZMT : short
    {
        S = 0,
        G = 1,
    }
}
