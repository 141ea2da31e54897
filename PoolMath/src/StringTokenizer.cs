using System;
using System.Collections.Generic;
using System.Linq;

namespace PoolMath
{
    /// <summary>
    /// Splits one delimited line into fields, using comma and tab unless other delimiters are
    /// given.
    /// </summary>
    public class StringTokenizer
    {
        public char[] Delimiters { get; private set; } = new char[] { ',', '\t' };

        public StringTokenizer()
        {

        }

        public StringTokenizer(char[] delimiters){
            this.Delimiters = delimiters;
        }

        // Splits the input into tokens, while respecting embedded quoted text
        public string[] Tokenize(string input)
        {
            var tokens = new List<string>();
            string currentToken = null;
            bool inQuote = false;
            Action<string> addToken = t =>
              {
                  // A doubled quote inside a field becomes one quote. A null token stays null.
                  var tok = t?.Replace("\"\"", "\"");
                  tokens.Add(tok);
              };

            char? previous = null;
            for (int i = 0; i < input.Length; i++)
            {
                char curr = input[i];
                // After the loop this holds the last character of the input, which the final check
                // needs.
                previous = curr;
                // get next (if around) current when iterating
                char? next = null;
                if (input.Length > i + 1)
                {
                    next = input[i + 1];
                }
                // get previous when iterating
                char? previousLoop = null;
                if (i - 1 >= 0)
                {
                    previousLoop = input[i - 1];
                }
                // get the last accepted//added current character when iterating
                char? previousCurrent = null;
                if (currentToken != null && currentToken.Length > 0)
                {
                    previousCurrent = currentToken[currentToken.Length - 1];
                }
                if (Delimiters.Contains(curr) && !inQuote)
                {
                    // A delimiter right after a closing quote adds nothing, because closing the
                    // quote already added the field. A delimiter at the very start adds a null
                    // first token, so ",a" gives [null, "a"], as "a,,b" gives a null middle token.
                    if(previousLoop != '"'){
                        addToken(currentToken);
                        currentToken = null;
                    }
                    continue;
                }
                else if (curr == '"')
                {
                    if (inQuote) // are we ending quotes
                    {
                        // A doubled quote is text, kept doubled for addToken and stepped over
                        // whole, so the quote after it can still end the field.
                        bool isDoubleNext = next != null && next.Equals('"');
                        if (isDoubleNext)
                        {
                            currentToken += "\"\"";
                            i++;
                            continue;
                        }
                        else
                        {
                            addToken(currentToken);
                            inQuote = false;
                            currentToken = null;
                            continue;
                        }
                    }
                    else if (previousLoop == null || Delimiters.Contains(previousLoop.Value))
                    {
                        inQuote = true; // beginning quotes, since previous is ,
                        continue;
                    }
                }
                if (currentToken == null)
                {
                    currentToken = curr + "";
                }
                else
                {
                    currentToken += curr;
                }
            }

            // A trailing delimiter adds a final null token: "a," gives ["a", null]. Empty input
            // gives an empty array, and null input throws.
            if (currentToken != null || (currentToken == null && previous != null && Delimiters.Contains(previous.Value)))
            {
                addToken(currentToken);
            }

            return tokens.ToArray();
        }
    }
}
