using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

internal sealed class StringPool {

	public static string Get (int value)
	{
		// Interning makes repeated lookups return one shared instance.
		return String.Intern (Table.Instance.Get (value));
	}

	public static string Decode (int value)
	{
		var chars = "ÇÕ×Ñ".ToCharArray ();
		for (int i = chars.Length; i-- > 0;) {
			chars[i] ^= unchecked((char) (146 ^ value));
		}
		return new String (chars);
	}

	private sealed class Table {
		/// <summary>
		/// This field must stay above Instance. Static fields initialise in textual order, so the
		/// Table constructor would otherwise see a null decoder.
		/// </summary>
		static readonly Decoder decoder = new Decoder (Decode);

		public static readonly Table Instance = new Table ();

		readonly Dictionary<int, string> collection;

		Table ()
		{
			var assembly = Assembly.GetExecutingAssembly ();
			var s = assembly.GetManifestResourceStream (decoder (0));
			var d = EncryptedStreamReader.ReadStream (s);
			var br = new BinaryReader (d);
			collection = new Dictionary<int, string> ();
			var length = d.Length;
			while (d.Position < length) {
				// Each key comes from the string's byte offset, taken before the read. For
				// example, the first string at offset 0 gets (0 + 41) ^ 33641 = 33600.
				collection.Add (((int) d.Position + 41) ^ 33641, br.ReadString ());
			}
		}

		public string Get (int key)
		{
			// An unknown key throws KeyNotFoundException.
			return collection[key];
		}
	}

	private delegate string Decoder (int key);
}

internal class EncryptedStreamReader {
	public static MemoryStream ReadStream (Stream baseStream)
	{
		var br = new BinaryReader (baseStream);
		var aes = new AesManaged ();
		var isEncrypted = br.ReadBoolean ();
		var isCompressed = br.ReadBoolean ();

		// the header is masked with the four bytes that follow it
		var headerLength = (int) br.ReadUInt16 ();
		var header = new byte[headerLength];
		br.Read (header, 0, headerLength);
		var mask = new byte[4];
		br.Read (mask, 0, 4);
		for (int i = 0; i < headerLength; i++) {
			header[i] ^= mask[i % 4];
		}

		var hr = new BinaryReader (new MemoryStream (header, false));
		// This skips a header string that is not used here.
		hr.ReadString ();

		var hashLength = hr.ReadInt32 ();
		var expectedHash = new byte[hashLength];
		hr.Read (expectedHash, 0, hashLength);

		var hasKey = hr.ReadBoolean ();

		var IV_length = (int) hr.ReadByte ();
		var IV = new byte[IV_length];
		hr.Read (IV, 0, IV_length);
		aes.IV = IV;

		var keyLength = (int) hr.ReadByte ();
		var keyBytes = new byte[keyLength];
		if (hasKey) {
			hr.Read (keyBytes, 0, keyLength);
		} else {
			var callingAssembly = Assembly.GetExecutingAssembly ();
			var name = Encoding.UTF8.GetBytes (callingAssembly.FullName.ToLowerInvariant ());
			// SHA-1 yields 20 bytes, so keyLength above 20 makes BlockCopy throw. The header
			// carries no key bytes in this branch.
			Buffer.BlockCopy (((HashAlgorithm) new SHA1Managed ()).ComputeHash (name), 0, keyBytes, 0, keyLength);
		}
		aes.Key = keyBytes;

		var @out = new MemoryStream ();
		if (isEncrypted) {
			// Decrypting runs to the end of the resource. Disposing the CryptoStream also closes
			// the resource stream.
			using (var cs = new CryptoStream (br.BaseStream, aes.CreateDecryptor (), CryptoStreamMode.Read)) {
				if (isCompressed) {
					Decompressor.Decompress (cs, @out);
				} else {
					Copy (cs, @out);
				}
			}
		} else {
			if (isCompressed) {
				Decompressor.Decompress (br.BaseStream, @out);
			} else {
				Copy (br.BaseStream, @out);
			}
		}

		// An empty stored hash skips the check entirely.
		if (expectedHash.Length > 0) {
			Verify (@out, expectedHash);
		}

		// This rewind is needed because Verify and the copy both leave the position at the end.
		@out.Position = 0;
		return @out;
	}

	static void Copy (Stream input, Stream output)
	{
		var buffer = new byte[4096];
		int read;
		while ((read = input.Read (buffer, 0, buffer.Length)) > 0) {
			output.Write (buffer, 0, read);
		}
	}

	/// <summary>
	/// This throws InvalidOperationException on a length or byte mismatch, and leaves the stream
	/// positioned at its end.
	/// </summary>
	static void Verify (MemoryStream inputStream, byte[] expectedHash)
	{
		inputStream.Position = 0;
		byte[] hashResult;

		using (var hash = new SHA256Managed ()) {
			hashResult = hash.ComputeHash (inputStream);
		}

		var shaLen = hashResult.Length;
		if (shaLen != expectedHash.Length) {
			throw new InvalidOperationException ();
		} else {
			for (int i = 0; i != shaLen; i++) {
				if (hashResult[i] == expectedHash[i]) {
					continue;
				} else {
					throw new InvalidOperationException ();
				}
			}
		}
	}

	internal static int Lookup (int value)
	{
		switch (value) {
		case 18:
			return 6;
		case 22:
			return 12;
		case 24:
			return 16;
		default:
			return -1;
		}
	}
}
