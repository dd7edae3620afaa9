/*
 * Converts between integers and Roman numerals. ConvertToRomanNumeral strips the largest value,
 * including the subtractive pairs, and recurses on the rest. ConvertToInt sums the symbols and
 * corrects the allowed subtractive pairs, returning 0 for input it rejects.
 */
using System;
using System.Collections.Generic;


public static class RomanNumerals
{
    private static Dictionary<char, int> nums = new Dictionary<char, int>()
    {
        {'I', 1}, 
        {'V', 5}, 
        {'X', 10}, 
        {'L', 50}, 
        {'C', 100},
        {'D', 500},
        {'M', 1000}
    };

    public static string ConvertToRomanNumeral(int number)
    {
        // 0 to 3999 is accepted; 0 returns the empty string.
        if (number < 0 || number > 3999)
        {
            throw new ArgumentOutOfRangeException("insert value betwheen 1 and 3999");
        }

        if (number < 1) return string.Empty;
        // e.g. 1994 → M + 994 → CM + 94 → XC + 4 → IV = MCMXCIV.
        if (number >= 1000) return "M" + ConvertToRomanNumeral(number - 1000);
        if (number >= 900) return "CM" + ConvertToRomanNumeral(number - 900);
        if (number >= 500) return "D" + ConvertToRomanNumeral(number - 500);
        if (number >= 400) return "CD" + ConvertToRomanNumeral(number - 400);
        if (number >= 100) return "C" + ConvertToRomanNumeral(number - 100);
        if (number >= 90) return "XC" + ConvertToRomanNumeral(number - 90);
        if (number >= 50) return "L" + ConvertToRomanNumeral(number - 50);
        if (number >= 40) return "XL" + ConvertToRomanNumeral(number - 40);
        if (number >= 10) return "X" + ConvertToRomanNumeral(number - 10);
        if (number >= 9) return "IX" + ConvertToRomanNumeral(number - 9);
        if (number >= 5) return "V" + ConvertToRomanNumeral(number - 5);
        if (number >= 4) return "IV" + ConvertToRomanNumeral(number - 4);
        if (number >= 1) return "I" + ConvertToRomanNumeral(number - 1);

        throw new ArgumentOutOfRangeException("something bad happened");
    }

    /// <summary>
    /// Adds each symbol's value. When a symbol exceeds the previous one (held in maxNum) and the
    /// pair is allowed, twice the previous value is subtracted, because it was already added once.
    /// e.g. "XIV": 10, then 11, then 16 − 2 = 14. An empty string, any unknown or lowercase
    /// character, or a pair such as "IL" gives 0.
    /// </summary>
    public static int ConvertToInt(string s)
    {

        int result = 0;

        int maxNum = 0;

        int currentNum = 0;                

        for (int i = 0; i < s.Length; i++)
        {
            if (!nums.ContainsKey(s[i])) return 0;

            currentNum = nums[s[i]]; 

            result += currentNum;

            if (maxNum != 0 && maxNum < currentNum) { 

                //Substraction is only allowed in following situations: I->(V|X), X->(L|C), C->(D|M)
                if ((maxNum == 1 && (currentNum == 5 || currentNum == 10)) ||
                    (maxNum == 10 && (currentNum == 50 || currentNum == 100)) || 
                    (maxNum == 100 && (currentNum == 500 || currentNum == 1000))
                   )
                {
                    result -= 2 * maxNum;
                }
                else {
                    return 0;
                }

            }

            maxNum = currentNum;
        }

        return result;
    }
}
