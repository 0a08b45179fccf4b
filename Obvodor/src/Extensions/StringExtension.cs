using System;
namespace Obvodor.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Lowers only the first character, so "Bible" gives "bible". Null, empty and one-character
        /// strings come back unchanged.
        /// </summary>
        public static string ToCamelCase(this string str)
        {
            if (!string.IsNullOrEmpty(str) && str.Length > 1)
            {
                return char.ToLowerInvariant(str[0]) + str.Substring(1);
            }
            return str;
        }

        /// <summary>
        /// Cuts to at most numChars characters, then back to the last space so no word is split.
        /// For example, "Hail holy queen" with 8 cuts to "Hail hol" and returns "Hail". If the cut
        /// holds no space, the cut itself is returned.
        /// </summary>
        public static string TrimToNearestWordFromCharLimit(this string input, int numChars)
        {
            if (input == null || input.Length <= numChars) return input;
            var s = input.Substring(0, numChars);
            var lastSpace = s.LastIndexOf(' ');
            if (lastSpace < 0) return s;
            return s.Substring(0, lastSpace);
        }

        public static string TrimToNearestWordWithinWindow(this string input, int startingIndex, int windowWordSize = 15)
        {
            return input;
        }

        /**
         * Fuzzily match pattern to string, something like sublime's go-plus.
         */
        public static bool FuzzyMatch(this string stringToSearch, string pattern)
        {
            var tIdx = 0; // Target index
            var pIdx = 0; // Pattern index
            var pLen = pattern.Length; // Pattern length
            var tLen = stringToSearch.Length; // String to match length

            // Run through the whole string to match (stringToSearch)
            while(pIdx != pLen && tIdx != tLen) {
                // Check to see if char matches
                if(char.ToLower(pattern[pIdx]) == char.ToLower(stringToSearch[tIdx])) {
                    // Pattern characters must appear in order but need not be adjacent, and case
                    // is ignored. For example, "gen" matches "Genesis" and also "Gospel of John".
                    pIdx++;
                }

                // The target always advances, so each target character can satisfy at most one
                // pattern character.
                tIdx++;
            }
            
            // Only return true if both strings are non-empty AND if we found the entire pattern!
            return (pLen != 0 && tLen != 0 && pIdx == pLen);
        }

        /**
        * Returns the index in which `this` and `other` differ in content.  If
        * `this` and `other` are the same, returns `-1`.  If they start or end
        * differently, returns `0` or `this.length`, respectively.  If `other` is
        * `null`, defaults to `""`.
        */
       public static int DiffersAtIndex(this string self, string other) {
          other = other ?? "";
          int i = 0, j=Math.Min(self.Length,other.Length);
          for ( ;
                i<j && self[i]==other[i];
                i++);
          // When one string is a prefix of the other, the shorter length is returned. For example,
          // "abc" against "abcd" gives 3.
          return (i!=j || self.Length!=other.Length) ? i : -1;
       }
    }
}
