using System;
using System.IO;
using System.Text;

namespace DR
{
	public static class Dlib
	{
		// The settings password is kept in the registry as the Base64 of its UTF-8 bytes.
		public static string base64Encode(string plainText)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
		}

		public static string base64Decode(string encodedText)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(encodedText));
		}

		public static string GetFileContents(string path)
		{
			return File.ReadAllText(path);
		}
	}
}
