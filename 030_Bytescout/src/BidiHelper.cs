using System;
using System.Text;

/*
 * Helper class for right to left text.
 */
internal class BidiHelper
{
  /*
   * Used in analyzing script types.
   */
  public enum ScriptKind {
    Unknown,
    Generic,
    Hebrew
  }


  /*
   * Check which right to left script the first word
   * that has one belongs to
   */
  public static ScriptKind ClassifyScript(string text)
  {
    String separators = RemoveFormatCharacters(text);
    String[] words = text.Split((separators.ToCharArray()), StringSplitOptions.RemoveEmptyEntries);
    for (int index = 0; index < words.Length; index++)
    {
      if ((!words[index].Equals(String.Empty)) && (cjy.ahve(words[index][0]))) return ScriptKind.Generic;
      if ((!words[index].Equals(String.Empty)) && (HebrewShaper.IsHebrewRelated(words[index][0]))) return ScriptKind.Hebrew;
    }
    return ScriptKind.Unknown;
  }

  /*
   * Shape every word of the string
   */
  public static string ConvertWords(string text, bool morph)
  {
    string separators = RemoveFormatCharacters(text);
    string[] words = text.Split((separators.ToCharArray()), StringSplitOptions.RemoveEmptyEntries);
    string result = text;
    for (int index = 0; index < words.Length; index++)
    {
      String converted = NormalizeHebrewWord(words[index]);
      result = ReplaceFirst(result, words[index], converted);
    }
    return result;
  }

  /**
   * Update the string by replacing the first occurrence
   * of a sub string with a new string value.
   */
  public static String ReplaceFirst(String text, String oldValue,
                   String newValue)
  {
    int i = text.IndexOf(oldValue);
    int position = i;
    int length = oldValue.Length;
    text = text.Substring(0, position)
      + newValue + text.Substring(position + length);
    return text;
  }

  /*
   * Reverse each run of word characters together with
   * the character that ends it
   */
  public static string ReverseWordRuns(string text)
  {
    String run = string.Empty;
    int start = -1;
    for (int index = 0; index < text.Length; index++)
    {
      if (string.IsNullOrEmpty(run))
      {
        if (IsWordCharacter(text[index]))
        {
          run += text[index];
          start = index;
        }
        continue;
      }
      else
      {
        if (IsWordCharacter(text[index]))
        {
          run += text[index];
        }
        else
        {
          run += text[index];
          run = ReverseString(run);
          text = text.Substring(0, start) + run + text.Substring(start + run.Length);
          run = string.Empty;
          start = -1;
        }
      }
    }
    return text;
  }

  /*
   * Shape a word if its first character
   * belongs to a right to left script
   */
  public static String NormalizeHebrewWord(string word)
  {
    if (word.Length == 0) return word;
    char first = word[0];
    string shaped;
    if (!(HebrewShaper.IsHebrewRelated(first) || cjy.ahve(first))) return (word);
    if (HebrewShaper.IsHebrewRelated(first)) shaped = ShapeByKind(word, ScriptKind.Hebrew);
    else shaped = ShapeByKind(word, ScriptKind.Generic);
    // If they are the same, then just return!
    if (shaped.Equals(word)) return (word);

    String original = word.Normalize(NormalizationForm.FormKD);
    String result = shaped.Normalize(NormalizationForm.FormKD);
    if (!(result == original)) return (word);
    return shaped;
  }

  /*
   * Reverse the string
   */
  public static String ReverseString(String text)
  {
    char[] chars = text.ToCharArray();
    Array.Reverse(chars);
    return new String(chars);
  }

  /*
   * Reverse the string, keeping runs of digits in their order
   */
  public static String ReverseNonDigitRuns(String text)
  {
    StringBuilder result = new StringBuilder(text.Length);
    String digits = string.Empty;
    for (int index = text.Length - 1; index >= 0; index--)
    {
      if (char.IsDigit(text[index]))
        digits = text[index] + digits;
      else
      {
        if (digits != string.Empty)
        {
          result.Append(digits);
          digits = string.Empty;
        }
        result.Append(text[index]);
      }
    }
    if (digits != string.Empty)
      result.Append(digits);
    digits = string.Empty;
    return (result.ToString());
  }

  /*
   * Checks for right to left word characters
   */
  public static bool IsWordCharacter(char ch)
  {
    if (HebrewShaper.IsHebrewMark(ch))
      return true;
    if (HebrewShaper.IsHebrewPoint(ch))
      return true;
    if (cjy.ahvc(ch) || cjy.ahvb(ch) || cjy.ahuz(ch))
      return true;
    if (cjy.ahva(ch))
      return true;
    return false;
  }

  /*
   * Changes a string based on the knowledge of spelling
   * in different scripts.
   */
  public static String ShapeByKind(string text, ScriptKind kind)
  {
    if (text.Contains("™"))
    {
      throw new ArgumentException("Not supported");
    }
    char[] shaped = new char[text.Length];
    int length = 0;
    switch (kind)
    {
      case ScriptKind.Hebrew:
        length = HebrewShaper.ShapeAndReverse(text.ToCharArray(), 0, text.Length, shaped, 0, 0, 0);
        break;

      case ScriptKind.Generic:
        length = cjy.ahvn(text.ToCharArray(), 0, text.Length,
            shaped, 0, 0, 0);
        break;
    }
    return new String(shaped, 0, length);
  }

  /*
   * Collect the whitespace, punctuation, separator and
   * right-to-left mark characters of a string
   */
  public static string RemoveFormatCharacters(string text)
  {
    StringBuilder result = new StringBuilder(text.Length);
    for (int index = 0; index < text.Length; index++)
    {
      char ch = text[index];
      if (char.IsWhiteSpace(ch) || char.IsPunctuation(ch)
        || char.IsSeparator(ch) || 0x200F == ch)
        result.Append(ch);
    }
    return (result.ToString());
  }

  /**
   * Remove all right to left word characters
   */
  public static string RemoveWordCharacters(string text)
  {
    char[] kept;
    int count;
    kept = new char[text.Length];
    count = 0;
    for (int index = 0; index < text.Length; index++)
    {
      if (IsWordCharacter(text[index])) continue;
      kept[count] = text[index];
      count++;
    }
    return new String(kept, 0, count);
  }

  /*
   * Count the number of right to left word characters.
   */
  public static int CountWordRuns(string text) {
    int count = 0;
    for (int index = 0; index < text.Length; index++)
    {
      if (!IsWordCharacter(text[index])) continue;
      else
        count += 1;
    }

    return count;
  }

  /*
   * Test if the string has right to left word characters
   */
  public static bool ContainsWordCharacter(string text)
  {
    for (int index = 0; index < text.Length; index++)
    {
      if (IsWordCharacter(text[index]))
        return true;
    }
    return false;
  }
}
