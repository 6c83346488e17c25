/// <summary>
/// Stand-in for the obfuscator's string table, which is not in the repository: it decodes
/// nothing and returns a placeholder made from its argument, so b.a(12428) gives "b.a(12428)".
/// </summary>
public static class b
{
    public static string a(int id)
    {
        return "b.a(" + id + ")";
    }
}
