/*
 * Keeps a fixed set of characters that names may not contain. Offers a check that reports the
 * first such character found in a name, and a way to get the whole set as one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelbeRio.ViewModel
{
    public class UnSupportChar
    {
        public static string GetUnsupportCharString()
        {
            string retString = "";
            foreach(char a in UnsupportCharSet)
            {
                retString += a;
            }
            return retString;
        }

        /// <summary>
        /// customName must not be null. When nothing matches, unSupportChar keeps the value it came
        /// in with.
        /// </summary>
        public static bool HasUnsupportChar(string customName, ref char unSupportChar)
        {    
            int len = customName.Length;
            for (int i = 0; i < len; i++)
            {
                char aChar = customName[i];
                if (UnsupportCharSet.Contains(aChar))
                {
                    unSupportChar = aChar;
                    return true;
                }
            }
            return false;

        }

        private static HashSet<char> UnsupportCharSet = new HashSet<char>()
        {
            '\\', '<', '>', '/', '"', '?', ':', ';', '*', '|', ',', '，', '=', '\'', '"', '.'
        };
    }
}
