/*
 * Reads a header of two flags and a length-prefixed block, XORed with a 4-byte repeating mask,
 * that holds a string, an expected SHA-256 digest and the AES IV and key. The key is stored either
 * in the block or as the leading bytes of the SHA-1 of the executing assembly's lowercased full
 * name. The remaining stream is then decrypted if flagged, passed to i.a or copied into a new
 * MemoryStream, checked against the digest, and returned rewound.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

internal class SecureAssetHelper
{
	public static MemoryStream Open (Stream v)
	{
		BinaryReader d = new BinaryReader (v);

		AesManaged aes = new AesManaged ();

		bool encrypted = d.ReadBoolean ();

		bool compressed = d.ReadBoolean ();

		int l = d.ReadUInt16 ();

		byte[] pd = new byte[l];

		d.Read (pd, 0, l);

		byte[] mask = new byte[4];

		d.Read (mask, 0, 4);

		for (int n = 0; n < l; n++) {
			// Each byte uses the mask byte at its index modulo 4, so byte 5 uses mask[1].
			pd [n] = (byte)(pd [n] ^ mask [n % 4]);
		}

		BinaryReader rd = new BinaryReader (new MemoryStream (pd, writable: false));

		// The leading string is read only to move past it.
		rd.ReadString ();

		int hl = rd.ReadInt32 ();

		byte[] th = new byte[hl];

		rd.Read (th, 0, hl);

		bool embeddedKey = rd.ReadBoolean ();

		int r = rd.ReadByte ();

		byte[] iv = new byte[r];

		rd.Read (iv, 0, r);

		aes.IV = iv;

		int ch = rd.ReadByte ();

		byte[] k = new byte[ch];

		if (embeddedKey) {
			rd.Read (k, 0, ch);
		} else {
			Assembly asm = Assembly.GetExecutingAssembly ();

			byte[] ub = Encoding.UTF8.GetBytes (asm.FullName.ToLowerInvariant ());

			Buffer.BlockCopy (new SHA1Managed ().ComputeHash (ub), 0, k, 0, ch);
		}

		aes.Key = k;

		MemoryStream ret = new MemoryStream ();

		if (encrypted) {
			using (CryptoStream crs = new CryptoStream (d.BaseStream, aes.CreateDecryptor (), CryptoStreamMode.Read)) {
				if (compressed) {
					i.a (crs, ret);
				} else {
					CopyStream (crs, ret);
				}
			}
		} else {
			if (compressed) {
				i.a (d.BaseStream, ret);
			} else {
				CopyStream (d.BaseStream, ret);
			}
		}

		if (th.Length > 0) {
			VerifyHash (ret, th);
		}

		ret.Position = 0;

		return ret;
	}

	static void CopyStream (Stream source, Stream target)
	{
		byte[] buffer = new byte[4096];

		while (true) {
			int read = source.Read (buffer, 0, buffer.Length);

			if (read <= 0) {
				return;
			}

			target.Write (buffer, 0, read);
		}
	}

	/// <summary>
	/// Hashes the whole stream from position 0 and throws InvalidOperationException on any length
	/// or byte mismatch, leaving Position at the end, which is why Open rewinds afterwards.
	/// </summary>
	static void VerifyHash (MemoryStream ms, byte[] hash)
	{
		ms.Position = 0;

		var s = new SHA256Managed ();

		byte[] ss = s.ComputeHash (ms);

		if (ss.Length != hash.Length) {
			throw new InvalidOperationException ();
		}

		for (int n = 0; n < ss.Length; n++) {
			if (ss [n] != hash [n]) {
				throw new InvalidOperationException ();
			}
		}
	}
}
