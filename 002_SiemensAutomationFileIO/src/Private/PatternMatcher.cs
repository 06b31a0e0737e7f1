using System;
using System.Collections.Generic;

namespace Siemens.Automation.FileIO.Private
{
    /// <summary>
    ///     Tests an input string for its compliance to a defined pattern, wildcard-characters are supported
    ///     in the pattern to match any characters. The search is caseinsensitive
    /// </summary>
    internal static class PatternMatcher
    {
        /// <summary>
        /// Returns false for an empty list; stops at the first match.
        /// </summary>
        public static bool MatchesAny(IEnumerable<string> expressions, string input)
        {
            foreach (var expression in expressions)
            {
                if (Matches(expression, input))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true for an empty list; stops at the first expression that does not match.
        /// </summary>
        public static bool MatchesAll(IEnumerable<string> expressions, string input)
        {
            foreach (var expression in expressions)
            {
                if (!Matches(expression, input))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Wildcards: '*' any run, '?' one character, '&gt;' any run without a dot, '&lt;' and '"'
        /// dot-aware forms. The quick checks below run before the general matcher and decide alone
        /// whenever they apply.
        /// </summary>
        public static bool Matches(string expression, string input)
        {
            // If the expression or input are empty / null, return false. An empty input can never match an expression
            // and searching for violation/potential issues when using these parameters is unreasonable.
            if (ExprOrInputIsEmpty(input, expression))
            {
                return false;
            }
            // expression "*" as short cut for all possible matches
            if (MatchesAnyInput(expression))
            {
                return true;
            }

            // Use a faster algorithm if the expression matches the "EndsWith" pattern.
            // e. g. "*.gif"
            if (IsEndsWithExpr(expression) && expression.IndexOfAny(new[] { '?', '>', '<', '"' }, 1) == -1)
            {
                // Example: "*.gif" gives ".gif", matching "Logo.GIF".
                var checkExpr = expression.Substring(1);
                return input.EndsWith(checkExpr, StringComparison.OrdinalIgnoreCase);
            }

            // Use a faster algorithm if the expression matches the "StartsWith" pattern.
            // e. g. "abc*"
            if (IsStartsWithExpr(expression) && expression.IndexOfAny(new[] { '?', '>', '<', '"' }) == -1)
            {
                // Example: "abc*" gives "abc", matching "ABCdef"; a prefix holding other
                // wildcards is left to the general matcher.
                var checkExpr = expression.Substring(0, expression.Length - 1);
                return input.StartsWith(checkExpr, StringComparison.OrdinalIgnoreCase);
            }

            // The glob algorithm below is specialized to the slightly simpler case of
            // filesystem file names, which don't need to handle "\" or "[..]".
            // Conversion of characters has been moved before the algorithm loop to minimize the number of conversions.
            expression = expression.ToLowerInvariant();
            input = input.ToLowerInvariant();

            // Use a faster algorithm if the expression matches the "Contains" pattern.
            // e. g. "*abc*"
            if (IsContainsExpr(expression))
            {
                // Only the leading '*' is cut, so checkExpr keeps the trailing '*' and is searched
                // literally.
                var checkExpr = expression.Substring(1, expression.Length - 1);
                return input.Contains(checkExpr);
            }

            // Token encoding: even 2n means "at pattern position n", odd 2n+1 means "at n, past a
            // '*'"; expression.Length*2 is the accepting token. Example: "a?c" has an accepting
            // token of 6.
            char myChar = '\0';
            var myStack0 = new int[16];
            var myStack1 = new int[16];
            // Set to true once the input is used up; one more pass then runs with no character, so
            // trailing '*' can still reach the accepting token.
            var myInputEnded = false;
            myStack0[0] = 0;
            var myStackSize = 1;
            var myIndex = 0;
            var myMaximumToken = expression.Length * 2;

            while (!myInputEnded)
            {
                if (myIndex < input.Length)
                {
                    myChar = input[myIndex];
                    ++myIndex;
                }
                else
                {
                    myInputEnded = true;
                    // Tokens stay sorted, so if the last one already accepts, the match succeeds
                    // without the final pass.
                    if (myStack0[myStackSize - 1] == myMaximumToken)
                    {
                        break;
                    }
                }

                var i = 0; // for stack0
                var j = 0; // for stack1
                var k = 0; // at the end of stack0
                while (i < myStackSize)
                {
                    var myToken = myStack0[i];
                    ++i;
                    // An odd token resumes at the next position: (2n+1+1)/2 is n+1.
                    var n = (myToken + 1) / 2;
                    var l = 0;
                    while (true)
                    {
                        if (n == expression.Length)
                        {
                            break;
                        }
                        n = (n) + l;
                        myToken = n * 2;
                        if (n == expression.Length)
                        {
                            myStack1[j] = myMaximumToken;
                            ++j;
                            break;
                        }
                        var myPatternChar = expression[n];
                        l = 1;
                        // Each step adds at most two tokens, so both stacks are grown before index
                        // 16 could be passed.
                        if (j >= myStack1.Length - 2)
                        {
                            // Double the buffer size, making new arrays
                            var newLength = myStack1.Length * 2;
                            var tempArray = new int[newLength];
                            Array.Copy(myStack1, tempArray, myStack1.Length);
                            myStack1 = tempArray;
                            tempArray = new int[newLength];
                            Array.Copy(myStack0, tempArray, myStack0.Length);
                            myStack0 = tempArray;
                        }
                        if (myPatternChar == '*')
                        {
                            // '*' keeps both "stay on the star" and "move past it", so it can take
                            // zero or more characters.
                            myStack1[j] = myToken;
                            ++j;
                            myStack1[j] = myToken + 1;
                            ++j;
                            continue;
                        }

                        // Added to support '>' (zero or more characters but no dot)
                        if (myPatternChar == '>')
                        {
                            // Determine if there's a dot in the name at all (future or otherwise).
                            // Similar to '?', except not even at the end of the name if there's a dot
                            var dotSeen = false;
                            // A dot counts as part of the name only if another dot follows later
                            // in the input.
                            if ((!myInputEnded) && myChar == '.')
                            {
                                for (var scan = myIndex; scan < input.Length; scan++)
                                {
                                    var ch = input[scan];
                                    l = 1;
                                    if (ch == '.')
                                    {
                                        dotSeen = true;
                                        break;
                                    }
                                }
                            }
                            if (myInputEnded || myChar != '.' || dotSeen) // At end of string, or not a dot, or in middle of name; proceed as with '*'
                            {
                                myStack1[j] = myToken;
                                ++j;
                                myStack1[j] = myToken + 1;
                                ++j;
                            }
                            else // character is a dot and we're not at the end of the string; skip this character but remain here loking for more matches
                            {
                                // The last dot is not taken by '>': the token moves past the '>'
                                // and the dot must be matched by the rest of the pattern.
                                myStack1[j] = myToken + 1;
                                ++j;
                            }
                            continue;
                        }

                        // Every later branch advances the token past the current pattern
                        // character.
                        myToken += l * 2;
                        if (myPatternChar == '<')
                        {
                            if (myInputEnded)
                            {
                                continue;
                            }
                            if (myChar == '.')
                            {
                                continue;
                            }
                            myStack1[j] = myToken;
                            ++j;
                            break;
                        }
                        if (myPatternChar == '"')
                        {
                            if (myInputEnded)
                            {
                                continue;
                            }
                            if (myChar == '.')
                            {
                                myStack1[j] = myToken;
                                ++j;
                                break;
                            }
                        }
                        // With no input left, only '*', '>', '<' and '"' can advance; any other
                        // character ends this token.
                        if (myInputEnded)
                        {
                            break;
                        }
                        if (myPatternChar == '?')
                        {
                            myStack1[j] = myToken;
                            ++j;
                        }
                        else if (myPatternChar == myChar)
                        {
                            myStack1[j] = myToken;
                            ++j;
                        }
                        break;
                    }
                    // Skips source tokens that lie before tokens already added, so the next stack
                    // holds no duplicates.
                    if (i < myStackSize)
                    {
                        while (k < j)
                        {
                            while (i < myStackSize && myStack0[i] < myStack1[k])
                            {
                                ++i;
                            }
                            ++k;
                        }
                    }
                }
                // No token survived this character, so no match is possible.
                if (j == 0)
                {
                    return false;
                }

                // The stacks swap roles for the next character, reusing both arrays.
                var myArrayTemp = myStack0;
                myStack0 = myStack1;
                myStack1 = myArrayTemp;
                myStackSize = j;
            }
            // Matches only if the final pass reached the accepting token.
            var myLastToken = myStack0[myStackSize - 1];
            return myLastToken == myMaximumToken;
        }

        /// <summary>
        /// Determines if the expression matches the simple "Contains" pattern.
        /// e. g. "*abc*"
        /// </summary>
        /// <returns><c>true</c> if it is a simple "Contains" match pattern; otherwise, <c>false</c>.</returns>
        /// <param name="expression">Expression to check.</param>
        private static bool IsContainsExpr(string expression)
        {
            // Caller ensures expression is not empty, so indexing [0] is in range; it also holds
            // for a lone "*", which MatchesAnyInput handles first.
            return expression[0] == '*'
                && expression[expression.Length - 1] == '*'
                && expression.IndexOf('*', 0, expression.Length - 1) == -1;
        }

        /// <summary>
        /// Determines if the expression matches the simple "EndsWith" pattern.
        /// e. g. "*.gif"
        /// </summary>
        /// <returns><c>true</c> if it is a simple "EndsWith" match pattern; otherwise, <c>false</c>.</returns>
        /// <param name="expression">Expression to check.</param>
        private static bool IsEndsWithExpr(string expression)
        {
            // Checked before StartsWith, so "*abc*" is not an EndsWith match: its second '*' fails
            // IndexOf from 1.
            return expression[0] == '*'
                && expression.IndexOf('*', 1) == -1;
        }

        /// <summary>
        /// Determines if the expression matches the simple "StartsWith" pattern.
        /// e. g. "abc*"
        /// </summary>
        /// <returns><c>true</c> if it is a simple "StartsWith" match pattern; otherwise, <c>false</c>.</returns>
        /// <param name="expression">Expression to check.</param>
        private static bool IsStartsWithExpr(string expression)
        {
            return expression[expression.Length - 1] == '*'
                && expression.IndexOf('*', 0, expression.Length - 1) == -1;
        }

        private static bool MatchesAnyInput(string expression)
        {
            // "*.*" is treated as matching any name, even one without a dot.
            return expression.Equals("*") || expression.Equals("*.*");
        }

        private static bool ExprOrInputIsEmpty(string input, string expression)
        {
            return string.IsNullOrEmpty(input) || string.IsNullOrEmpty(expression);
        }
    }
}
