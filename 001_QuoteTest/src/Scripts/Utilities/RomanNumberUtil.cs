/*
 * Converts a positive integer to Roman numerals by greedily taking the largest value from a table
 * that includes subtractive pairs; zero or negative input gives an empty string.
 */
using System.Text;

namespace QuoteTest.Scripts.Utilities
{
    public class RomanNumberUtil
    {
        public static string ToRomanNumber(int number)
        {
            StringBuilder stringBuilder = new StringBuilder();

            int[] digits = new int[] { 1, 4, 5, 9, 10, 40, 50, 90, 100, 400, 500, 900, 1000 };
            string[] alfabeth = new string[] { "I", "IV", "V", "IX", "X", "XL", "L", "XC", "C", "CD", "D", "CM", "M" };

            while (number > 0)
            {
                for (int i = digits.Length - 1; i >= 0; i--)
                {
                    // E.g. 14: 10 appends X, then 4 appends IV, giving XIV.
                    if (number / digits[i] >= 1)
                    {
                        number -= digits[i];
                        stringBuilder.Append(alfabeth[i]);
                        break;
                    }
                }
            }

            return stringBuilder.ToString();
        }
    }
}
