/*
 * Maps a three-letter language code to a numeric id; unmatched codes, null included, fall back to
 * 1, like "swe".
 */
namespace Core.DL
{
  public static class LanguageMapper
  {
    public static string CurrentLanguage { get; set; }

    public static int GetLanguageId(string iso3)
    {
      return (iso3 == "cro") ? 0 :
                     (iso3 == "swe") ? 1 :
                     (iso3 == "eng") ? 2 :
                     (iso3 == "nor") ? 4 : 1;
    }
  }
}
