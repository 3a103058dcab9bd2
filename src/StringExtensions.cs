using System.Globalization;
using System.Linq;
using System.Text;

public static class StringExtensions
{
    /// <summary>
    /// Strips accents, so that "É" becomes "E".
    /// </summary>
    public static string RemoveDiacritics(this string text) =>
        new string(text.Normalize(NormalizationForm.FormD)
            .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
            .ToArray()).Normalize(NormalizationForm.FormC);
}
