/// <summary>
/// Stand-in for the obfuscator's string table, which is not in the repository: it decodes
/// nothing and returns a placeholder made from its argument, so e.a(36651) gives "e.a(36651)".
/// </summary>
public static class e
{
    public static string a(int id)
    {
        return "e.a(" + id + ")";
    }
}
