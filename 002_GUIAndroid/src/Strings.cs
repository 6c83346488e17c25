/*
 * Serves strings from one resource that is read through SecureAssetHelper.Open the first time
 * Table is used, and interns each string it returns.
 */
using System.IO;
using System.Reflection;
using System.Collections.Generic;

internal sealed class Strings
{
	public static string Get (int id)
	{
		return string.Intern (Table.Instance.Get (id));
	}

	public static string Decode (int key)
	{
		char[] chars = "ìèÄæ".ToCharArray ();

		for (int n = chars.Length - 1; n >= 0; n--) {
			chars [n] = (char)(chars [n] ^ 142 ^ key);
		}

		return new string (chars);
	}

	sealed class Table
	{
		static readonly Decoder decoder;

		public static readonly Table Instance;

		Dictionary<int, string> entries;

		static Table ()
		{
			decoder = new Decoder (Decode);

			Instance = new Table ();
		}

		Table ()
		{
			var asm = Assembly.GetExecutingAssembly();

			Stream stream = asm.GetManifestResourceStream (decoder (0));

			MemoryStream ms = SecureAssetHelper.Open (stream);

			long len = ms.Length;

			entries = new Dictionary<int, string> ();

			BinaryReader reader = new BinaryReader (ms);

			while (ms.Position < len) {
				// The id is the entry's byte offset in the loaded data plus 27, XORed with 13805,
				// so the first entry, at offset 0, has id 27 ^ 13805.
				entries.Add (((int) ms.Position + 27) ^ 13805, reader.ReadString());
			}
		}

		public string Get (int id)
		{
			// An unknown id throws KeyNotFoundException.
			return entries [id];
		}
	}

	delegate string Decoder (int key);
}
