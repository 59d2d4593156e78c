/*
 * Hash returns the MD5 digest of the string's UTF-8 bytes as 32 lowercase hex characters, two per
 * byte.
 */
using System.Security.Cryptography;
using System.Text;

namespace MMO.Common.Utils
{
	public static class String
	{
		public static string Hash(string s)
		{
			byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(s));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
