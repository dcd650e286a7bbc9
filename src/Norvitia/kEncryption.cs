/*
 * Scrambles a string by adding the key's character code to every char, then Base64-encodes the
 * UTF-8 bytes of the result. Decrypt runs these steps in reverse order with the same key.
 */
using System;
using System.Text;
namespace Norvitia
{
	public class kEncryption
	{		
		public static string Encrypt(string value, char key)
		{
			try
			{
			    char[] theString = value.ToCharArray();
			    for(int i = 0; i < theString.Length; i++)
			        theString[i] += key;
			    string str = new string(theString);
				byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(str);
				str = System.Convert.ToBase64String(toEncodeAsBytes);
				return str;
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		
		public static string Decrypt(string value, char key)
		{		
			try
			{
				// This throws a FormatException when the input is not Base64, and the catch passes
				// it on.
				byte[] encodedDataAsBytes = System.Convert.FromBase64String(value);
				string str = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes, 0, encodedDataAsBytes.Length);
			    char[] theString = str.ToCharArray();
			    for(int i = 0; i < theString.Length; i++)
			        theString[i] -= key;
			    return new string(theString);
			}
			catch(Exception e)
			{
				throw e;
			}
		}		
	}	  
}
