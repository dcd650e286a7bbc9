/*
 * Static helpers for several jobs: a lazily seeded random integer in an inclusive range, colour
 * scaling from 0-255 channels, checks for blank, email-shaped and alphanumeric strings, number
 * parsing with fallbacks, and seconds-to-clock formatting that uses a small quotient-and-remainder
 * routine.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

namespace Norvitia 
{
	public static class kTools
	{
		/// <summary>
		/// Set when any seed is applied, so Random seeds from the clock only when RandomSeed has
		/// not been called yet.
		/// </summary>
		static bool randomSeedSet = false;
		static bool allowAssert = true;

		/// <summary>
		/// Returns a random number within a specified range.
		/// </summary>
		/// <returns>The random number.</returns>
		/// <param name="minInclusive">The lower bound of the random number returned, inclusive.</param>
		/// <param name="maxInclusive">The upper bound of the random number returned, inclusive.</param>
		public static int Random(int minInclusive, int maxInclusive)
		{
			if(!randomSeedSet)
			{
				// The int cast keeps only the low 32 bits of the tick count.
				RandomSeed((int)DateTime.Now.Ticks);
			}
			// Unity's integer Range leaves out its max, so one is added to make maxInclusive
			// reachable: Random(1, 6) draws from Range(1, 7).
			return UnityEngine.Random.Range(minInclusive, maxInclusive + 1);
		}	
		public static void RandomSeed (int seed)
		{
			UnityEngine.Random.InitState(seed);
			randomSeedSet = true;
		}
		
		/// <summary>
		/// Helper to trigger a Debug like Assert would in a normal C# program
		/// </summary>
		/// <param name="message">Message.</param>
		public static void Assert(string message)
		{
			if(allowAssert)
	        	throw new Exception(message);
		}
	    public static UnityEngine.Color RGBA(float r, float g, float b, float a = 255)
	    {
	        // Scales 0-255 channel values to Unity's 0-1 range, and alpha defaults to opaque:
	        // RGBA(255, 128, 0) gives about (1, 0.502, 0, 1).
	        return new UnityEngine.Color(r/255f, g/255f, b/255f, a/255f);
	    }	
		public static bool IsValidString(this string theString, int minimumLength = 0)
		{
			if (string.IsNullOrEmpty (theString) || theString.Trim ().Length == 0)
				return false;
			
			// The length check counts untrimmed characters, so leading and trailing spaces count
			// toward minimumLength.
			if (theString.Length < minimumLength)
				return false;
				
			return true;
		}
		public static bool IsValidEmailAddress (string email)
		{
			if (string.IsNullOrEmpty (email))
				return false;
			
			Regex check = new Regex (@"^((\w+)|(\w+[!#$%&'*+\-,./=?^_`{|}~\w]*[!#$%&'*+\-,/=?^_`{|}~\w]))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,10}|[0-9]{1,3})(\]?)$");
			string emailTrimmed = email.Trim ().ToLower ().Replace (" ", string.Empty);
			
			return check.IsMatch (emailTrimmed.Trim ());
		}
		public static bool IsAlphaNumeric (string theString, bool allowSpace = false)
		{
			if (theString == null || theString.Length == 0)
					return false;

			char[] chars = theString.ToCharArray();
			if(allowSpace)
				chars = Array.FindAll(chars, (c => (char.IsLetterOrDigit(c) || char.IsWhiteSpace(c))));
			else
				chars = Array.FindAll(chars, char.IsLetterOrDigit);
			
			// The filter drops disallowed chars, so the input passes only when nothing was
			// removed.
			return new string(chars) == theString;
		}
		public static bool IsDouble(string number)
		{
		    double temp;
		    return double.TryParse(number, out temp);		
		}
		public static bool IsInteger(string number)
		{
		    int temp;
		    return Int32.TryParse(number, out temp);		
		}
	    public static int TryParseInt(this string str, int defaultValue)
	    {
	        try
	        {
	            // Null input, bad format and overflow all throw here and fall back to
	            // defaultValue.
	            return Int32.Parse(str);
	        }
	        catch
	        {
	            return defaultValue;
	        }
	    }
	    public static float TryParseFloat(string str, float defaultValue)
	    {
	        try
	        {
	            return float.Parse(str);
	        }
	        catch
	        {
	            return defaultValue;
	        }
	    }
	    
	    /// <summary>
        /// Returns a clock string (xx:xx:xx) of a seconds count, if seconds = 0 then no clock string will result
        /// </summary>
        /// <param name="theSeconds"></param>
        /// <returns>HH:MM:SS</returns>
        public static string ConvertSecondsToClock(int theSeconds)
        {
            string strTime = string.Empty;

            if (theSeconds <= 0)
            {
                strTime = string.Empty;
            }
            else
            {
				// This splits off whole hours and leaves the rest in theSeconds. For 3725, that is
				// 1 hour and 125 seconds, then 2 minutes and 5 seconds, printed "1:02:05".
				int theHours = kTools.kDivRem(theSeconds, 3600, out theSeconds); 
				
                int theMinutes = (int)(theSeconds / 60f);
				theSeconds = theSeconds % 60;

                int theSecondsFinal = theSeconds % 60;

                string hourString = string.Empty;
                // Hours appear only when nonzero, so 125 seconds prints "02:05".
                if (theHours > 0)
                    hourString = theHours + ":";

                strTime = hourString + theMinutes.ToString("00") + ":" + theSecondsFinal.ToString("00");
            }
            return strTime;
        }
		
		/// <summary>
		/// Returns the quotient and outputs the remainder, both truncated toward zero as C# / and %
		/// do. A b of zero throws DivideByZeroException.
		/// </summary>
		public static int kDivRem(int a, int b, out int result)
        {
            result = a % b;
            return a / b;
        }
	}
}
