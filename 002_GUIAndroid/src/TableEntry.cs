/// <summary>
/// Per-symbol entry; the inflater stores each symbol's code length in Value.
/// </summary>
internal struct TableEntry
{
	public int Bits;
	public int Value;
}
