/// <summary>
/// Stand-in for the second obfuscator's string table, which is not in the repository: it decodes
/// nothing and gives its argument back as the key.
/// </summary>
public static class CObjSInTeEd
{
    public static T G<T>(string s)
    {
        return (T)(object)s;
    }
}
