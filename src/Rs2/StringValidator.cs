/*
 * Accepts only letters and digits for a nickname, returning '\0' for any other character; text and
 * pos are unused.
 */
using UnityEngine;

namespace Rs2
{
    public static class StringValidator
    {
        public static char nicknameValidate(string text, int pos, char ch)
        {
            if( char.IsLetterOrDigit(ch) )
            {
                return ch;
            }
            else
            {
                 return '\0';  
            }
        }
    }
}
