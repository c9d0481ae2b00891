/*
 * Joins space-separated words into camel case: empty words from repeated spaces are dropped, the
 * first kept word gets a lowercase first letter, and later words get an uppercase first letter.
 * The rest of each word is unchanged, so "Hello big World" becomes "helloBigWorld" and "  Sound
 * FX" becomes "soundFX".
 */
using System.Text;

public static class StringExt {
    public static string ToCamelCase( this string input ) {
        var words = input.Split(' ');
        var sb = new StringBuilder();
        for ( var i = 0 ; i < words.Length ; i++ ) {
            if (words[i].Length == 0) {
                continue;
            }
            var firstLetter = words[i].Substring(0,1);
            var remainder = words[i].Substring(1,words[i].Length - 1);
            if(sb.Length > 0){
                sb.Append( firstLetter.ToUpper() + remainder );
            }else{
                sb.Append( firstLetter.ToLower() + remainder );
            }
        }
        return sb.ToString();
    }
}
