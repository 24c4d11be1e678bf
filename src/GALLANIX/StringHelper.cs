using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GALLANIX
{
    public static class StringHelper
    {
        /// <summary>
        /// Returns an empty string in case of null argument.
        /// </summary>
        /// <param name="s">The string you want to check.</param>
        public static string EpmtyIfNull(string s)
        {
            if (s == null) { return string.Empty; }
            return s;
        }

        public static string RemoveWhitespace(this string input)
        {
            return new string(input.ToCharArray()
                .Where(c => !char.IsWhiteSpace(c))
                .ToArray());
        }

        /// <summary>
        /// Splits on single spaces only, so tabs do not separate words. Empty pieces from repeated
        /// spaces still count toward the two taken. Example: "New  York" gives only "N", because
        /// the second piece is empty and is dropped after Take(2).
        /// </summary>
        public static string GetFirstLetterOfFirstTwoWords(this string text)
        {
            return string.Join("", text.Split(' ').Take(2).Select(x => x.RemoveWhitespace()).Where(x => x.Length > 0).Select(x => x.Substring(0, 1)));
        }

        /// <summary>
        /// A string without a leading number gets int.MaxValue, so it sorts after every numbered
        /// string. Example: "12 Oak" gives (12, "Oak") and "Oak" gives (int.MaxValue, "Oak").
        /// </summary>
        public static (int, string) GetLeadingNumberAndTextSortKey(string input)
        {
            // Null and empty input get key 0, so they sort before every string without a number.
            if (string.IsNullOrEmpty(input))
            {
                return (0, string.Empty);
            }

            // Create a regex to find one or more digits at the start of the string
            Match match = Regex.Match(input.Trim(), @"^(\d+)");

            // If a match is found, extract it as a number
            if (match.Success)
            {
                // Parse the leading number
                int number = int.Parse(match.Groups[1].Value);

                // Extract the remaining part of the string
                string remainder = input.Trim().Substring(match.Length).Trim(); // Trim to remove leading whitespace

                Debug.Log($"Extracted number: {number}, remainder: '{remainder}'");
                return (number, remainder);
            }

            // No leading number found, return default values
            Debug.Log($"Extracted number: {0}, remainder: '{input.Trim()}'");
            return (int.MaxValue, input.Trim());
        }

    }


}
