/*
 * Checks chat text against a static list of prohibited words without regard to case, using
 * Knuth–Morris–Pratt search, and can mask each match with asterisks. Both public methods first
 * load the input into the shared _sb buffer and a lowercased copy in lowerText. They then run one
 * KMP pass per listed word. The private helpers match against lowerText and write stars into _sb,
 * so they rely on that loading step.
 */
using System;
using System.Text;

public class ProhibitedWordTable {
    /// <summary>
    /// Filled from outside; while null, no checking happens, and null or empty entries are skipped
    /// by the helpers.
    /// </summary>
    public static string[] prohibitedChatWords;
    /// <summary>
    /// Keeps the text in its original case; censoring overwrites matched characters in place, so
    /// its length stays the same.
    /// </summary>
    private static StringBuilder _sb;
    /// <summary>
    /// Matching reads only this lowercased copy, so detection ignores case.
    /// </summary>
    private static string lowerText;
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ProhibitedWordTable()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static ProhibitedWordTable() {
        _sb = new StringBuilder(string.Empty);
        lowerText = string.Empty;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool isContainProhibitedWord(string text) {
	    // This check comes before text is read, so a null text throws at text.Length only when the
	    // list is set.
	    if (prohibitedChatWords == null)
	    {
		    return false;
	    }
	    int textLength = text.Length;
	    _sb.Remove(0, _sb.Length);
	    lowerText = string.Empty;
	    _sb.Append(text);
	    lowerText = _sb.ToString().ToLower();

	    int wordCount = prohibitedChatWords.Length;
	    for (int wordIndex = 0; wordIndex < wordCount; ++wordIndex)
	    {
		    // Returns at the first word found, so later words are not searched.
		    if (kmp_isContainWord(textLength, prohibitedChatWords[wordIndex]))
		    {
			    return true;
		    }
	    }
	    return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static bool kmp_isContainWord(int textLength, object pattern)
    {
        if (string.IsNullOrEmpty((string) pattern))
        {
            return false;
        }
        pattern = ((string) pattern).ToLower();
        int[] prefix = computePrefixFunction(pattern);
        int patternLength = ((string) pattern).Length;
        int matched = 0;
        int textIndex = 0;
        while (textIndex < textLength)
        {
            // On a mismatch this falls back through the prefix table instead of moving textIndex
            // back, so each text character is read once per word.
            while (matched > 0 && lowerText[textIndex] != ((string) pattern)[matched])
            {
                matched = prefix[matched - 1];
            }
            if (lowerText[textIndex] == ((string) pattern)[matched])
            {
                if (matched == patternLength - 1)
                {
                    return true;
                }
                ++matched;
            }
            ++textIndex;
        }
        return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string censorProhibitedChatWord(string text) {
	    if (prohibitedChatWords == null)
	    {
		    // A null list yields an empty string, not the input text.
		    return string.Empty;
	    }
	    int textLength = text.Length;
	    _sb.Remove(0, _sb.Length);
	    lowerText = string.Empty;
	    _sb.Append(text);
	    lowerText = _sb.ToString().ToLower();

	    int wordCount = prohibitedChatWords.Length;
	    for (int wordIndex = 0; wordIndex < wordCount; ++wordIndex)
	    {
		    kmp_searchAndReplace(textLength, prohibitedChatWords[wordIndex]);
	    }
	    // Every match of every word is starred; all other characters keep their original case.
	    text = _sb.ToString();
	    return text;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void kmp_searchAndReplace(int textLength, object pattern) {
	    if (string.IsNullOrEmpty((string) pattern))
	    {
		    return;
	    }
	    pattern = ((string) pattern).ToLower();
	    int[] prefix = computePrefixFunction(pattern);
	    int patternLength = ((string) pattern).Length;
	    int matched = 0;
	    int textIndex = 0;
	    while (textIndex < textLength)
	    {
		    while (matched > 0 && lowerText[textIndex] != ((string) pattern)[matched])
		    {
			    matched = prefix[matched - 1];
		    }
		    if (lowerText[textIndex] == ((string) pattern)[matched])
		    {
			    if (matched == patternLength - 1)
			    {
				    replaceWord(patternLength, textIndex);
				    // Setting matched to prefix[matched] rather than 0 keeps overlapping matches;
				    // for example, pattern "aa" in "aaa" stars indices 0–1 and then 1–2, giving
				    // "***".
				    matched = prefix[matched];
			    }
			    else
			    {
				    ++matched;
			    }
		    }
		    ++textIndex;
	    }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void replaceWord(int patternLength, int patternIndex)
    {
        // patternIndex is the last index of the match, so this stars from there backwards; for
        // example, "ab" in "abcab" stars 1 and 0, then 4 and 3, giving "**c**".
        for (int offset = 0; offset < patternLength; ++offset)
        {
            _sb[patternIndex - offset] = '*';
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static int[] computePrefixFunction(object pattern) {
	    int patternLength = ((string) pattern).Length;
	    int[] prefix = new int[patternLength];
	    int matched = 0;
	    prefix[0] = 0;
	    for (int index = 1; index < patternLength; ++index)
	    {
		    while (matched > 0 && ((string) pattern)[index] != ((string) pattern)[matched])
		    {
			    matched = prefix[matched - 1];
		    }
		    if (((string) pattern)[index] == ((string) pattern)[matched])
		    {
			    prefix[index] = matched = matched + 1;
		    }
	    }
	    return prefix;
    }
}
