/*
 * String parsing helpers: parseFloat throws on text double.Parse rejects, while parseDouble
 * returns the given default whenever TryParse fails.
 */
using System;

namespace jp.torlatix.app.eden.setting {
  public static class StringExtension {
    public static double parseFloat(this string text) {
      return double.Parse(text);
    }

    public static double parseDouble(this string text, double defaultValue) {
      double result;
      if (double.TryParse(text, out result)) {
        return result;
      }
      return defaultValue;
    }
  }
}
