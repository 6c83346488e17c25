/// <summary>
/// Decoding-tree node, which is either a leaf holding a symbol or a branch, plus a pair of root
/// nodes.
/// </summary>
internal sealed class HuffmanNode {
	internal bool IsLeaf;
	internal ushort Value;
	internal HuffmanNode Left;
	internal HuffmanNode Right;
}

internal sealed class HuffmanTree {
	internal HuffmanNode Left;
	internal HuffmanNode Right;
}
