/*
 * Decompresses raw deflate data from one stream into another. Inflate keeps calling
 * InflateStream.Read, and Read parses each block header and then decodes either stored bytes or
 * Huffman-coded literals and back-references. All bits come through BitReader, which serves them
 * least significant first and counts consumed bits in Position. Every byte produced, stored bytes
 * included, is also written to OutputWindow so that later back-references can copy from it. A
 * back-reference that does not fit the caller's buffer is kept in pendingLength and copyDistance
 * and finished on the next Read.
 */
using System;
using System.IO;

/**
 * Controller class that can inflate a given input stream to a new location.
 */
internal sealed class Inflater
{
	/// <summary>
	/// Writes each chunk to dest as Read returns it, in 4096-byte steps, and stops when Read
	/// returns 0 after the final block has been consumed.
	/// </summary>
	public static void Inflate (Stream src, Stream dest)
	{
		byte[] bytes = new byte[4096];

		InflateStream inflater = new InflateStream (src);

		int cnt;

		while ((cnt = inflater.Read (bytes, 0, bytes.Length)) > 0)
		{
			dest.Write (bytes, 0, cnt);
		}
	}

	/**
     * Decodes deflate blocks from the wrapped stream.
     */
	public sealed class InflateStream {
		private BitReader reader;
		private HuffmanTree tree;
		/// <summary>
		/// Set from the header's first bit; once it is true, the next header request ends the
		/// stream.
		/// </summary>
		private bool isFinalBlock;
		/// <summary>
		/// Bytes still to copy from the current stored block.
		/// </summary>
		private int storedRemaining;
		private long blockStart;
		private long blockPosition;
		private bool finished;
		/// <summary>
		/// Bytes of a back-reference still owed to the caller because its buffer filled up; they
		/// are copied first on the next call, using copyDistance.
		/// </summary>
		private int pendingLength;
		/// <summary>
		/// Set by symbol 256 in a Huffman block, and set at once for stored blocks so that the
		/// Huffman path is skipped.
		/// </summary>
		private bool endOfBlock;
		private OutputWindow window = new OutputWindow(32769);
		/// <summary>
		/// -1 means a header must be read next; otherwise it is the 2-bit header type plus 2, where
		/// 2 is stored and 3 and 4 are Huffman-coded.
		/// </summary>
		private int blockType = -1;
		private int copyDistance = -1;

		public InflateStream(Stream stream) {
			reader = new BitReader(stream);
		}

		/// <summary>
		/// Fills up to count bytes and crosses block boundaries as needed, so a result smaller than
		/// count means the final block has ended. ReadBlockData returning 0 marks a block's end,
		/// and resetting blockType to -1 makes the next pass read a header.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count) {
			if (count == 0 || finished) {
				return 0;
			}
			int total = 0;
			while (total < count) {
				// ReadBlockHeader returns false only after the final block has been read.
				while (blockType < 0 && !finished) {
					finished = !ReadBlockHeader();
				}
				if (finished) {
					break;
				}
				int read = ReadBlockData(buffer, offset + total, count - total);
				if (read > 0) {
					total += read;
				} else {
					blockType = -1;
				}
			}
			return total;
		}

		/// <summary>
		/// Reads one final-block bit and then two type bits. Adding 2 maps types 0, 1 and 2 to 2, 3
		/// and 4, while type 3 becomes 5 and is rejected.
		/// </summary>
		private bool ReadBlockHeader() {
			if (isFinalBlock) {
				return false;
			}
			blockStart = reader.Position;
			isFinalBlock = reader.ReadBits(1) > 0;
			blockType = reader.ReadBits(2) + 2;
			if (blockType == 2) {
				// Stored block: length and its complement start on a byte boundary
				reader.AlignToByte();
				// 16-bit byte count of the stored data; the following 16 bits are consumed and not
				// used.
				storedRemaining = reader.ReadBits(16);
				reader.ReadBits(16);
				tree = null;
				// Stored data ends by count, not by an end symbol, so the symbol loop must not
				// run.
				endOfBlock = true;
			} else if (blockType == 3) {
				// The tree comes from d.yt, and no tables are read from the stream for this type.
				tree = global::d.yt;
				storedRemaining = 0;
				endOfBlock = false;
			} else if (blockType == 4) {
				TableEntry[] literals, distances;
				ReadDynamicTables(reader, out literals, out distances);
				storedRemaining = 0;
				tree = global::d.e(literals, distances);
				endOfBlock = false;
			} else {
				throw new InvalidDataException("Invalid deflate block type.");
			}
			blockPosition = reader.Position;
			return true;
		}

		/// <summary>
		/// Returns how many bytes it placed from offset on, and 0 once the current block has
		/// nothing more. Stored bytes go straight from the stream into the caller's buffer and are
		/// then mirrored into the window.
		/// </summary>
		private int ReadBlockData(byte[] buffer, int offset, int count) {
			int start = offset;
			if (blockType == 2) {
				if (storedRemaining > 0) {
					int length = Math.Min(count, storedRemaining);
					reader.ReadBytes(buffer, offset, length);
					// Mirrored so that later blocks can back-reference stored data.
					window.Write(buffer, offset, length);
					storedRemaining -= length;
					count -= length;
					offset += length;
				}
			} else if (!endOfBlock) {
				// Finishes a copy that the previous call cut short before any new symbol is
				// decoded.
				if (pendingLength > 0) {
					CopyPending(buffer, ref offset, ref count);
				}
				while (count > 0) {
					int symbol = DecodeSymbol(reader, tree.Left);
					// The flag stays set after symbol 256, so later calls return 0 at once and
					// Read moves on to the next header.
					endOfBlock = symbol == 256;
					if (endOfBlock) {
						break;
					}
					if (symbol < 256) {
						buffer[offset++] = (byte) symbol;
						window.WriteByte((byte) symbol);
						count--;
					} else if (symbol <= 285) {
						// Symbols 257 to 285 start a back-reference: a length with extra bits,
						// followed by a distance code from the tree's Right root.
						pendingLength = DecodeLength(reader, symbol);
						copyDistance = DecodeDistance(reader, tree.Right);
						// The distance may reach back no further than the bytes produced so far or
						// the window size; for example, after 10 output bytes a distance of 11 is
						// rejected.
						if (copyDistance <= 0 || copyDistance > window.totalWritten || copyDistance > window.size) {
							throw new InvalidDataException("Invalid deflate back-reference distance.");
						}
						CopyPending(buffer, ref offset, ref count);
					} else {
						throw new InvalidDataException("Invalid deflate literal/length symbol.");
					}
				}
			}
			blockPosition = reader.Position;
			return offset - start;
		}

		/// <summary>
		/// Copies as much of the pending reference as fits and writes each piece to the window too.
		/// When the length exceeds the distance, the first distance bytes repeat: distance 2 over
		/// "ab" with length 5 copies "ab", "ab" and then "a", giving "ababa". Any remainder stays
		/// in pendingLength.
		/// </summary>
		private void CopyPending(byte[] buffer, ref int offset, ref int count) {
			int length = Math.Min(pendingLength, count);
			// Only copyDistance bytes lie behind the window's end, so the history is capped there.
			byte[] history = window.GetHistory(copyDistance, Math.Min(length, copyDistance));
			count -= length;
			pendingLength -= length;
			while (length > history.Length) {
				Array.Copy(history, 0, buffer, offset, history.Length);
				offset += history.Length;
				length -= history.Length;
				window.Write(history, 0, history.Length);
			}
			Array.Copy(history, 0, buffer, offset, length);
			offset += length;
			window.Write(history, 0, length);
		}

		/// <summary>
		/// Decodes and discards count bytes in 1024-byte steps, and returns false if the stream
		/// ends first.
		/// </summary>
		public bool Skip(int count) {
			byte[] buffer = new byte[1024];
			int read;
			while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0) {
				count -= read;
			}
			return count <= 0;
		}

		/// <summary>
		/// Decodes and discards everything up to the end of the final block.
		/// </summary>
		public void Drain() {
			byte[] buffer = new byte[1024];
			while (Read(buffer, 0, 1024) > 0) {
			}
		}

		/// <summary>
		/// Walks down from the given root one bit per level, taking Right on 1 and Left on 0, until
		/// it reaches a leaf; a null child means the bits match no code.
		/// </summary>
		private static int DecodeSymbol(BitReader reader, HuffmanNode node) {
			while (node != null && !node.IsLeaf) {
				node = reader.ReadBits(1) > 0 ? node.Right : node.Left;
			}
			if (node == null) {
				throw new InvalidDataException("Invalid Huffman code.");
			}
			return node.Value;
		}

		/// <summary>
		/// d.h supplies a base length and an extra-bit count for the symbol, and the extra bits are
		/// added to the base.
		/// </summary>
		private static int DecodeLength(BitReader reader, int symbol) {
			int length, extraBits;
			global::d.h(symbol, out length, out extraBits);
			if (extraBits > 0) {
				return length + reader.ReadBits(extraBits);
			}
			return length;
		}

		/// <summary>
		/// The symbol indexes d.yx for the base distance and d.yy for the extra-bit count, and a
		/// symbol past either table is rejected.
		/// </summary>
		private static int DecodeDistance(BitReader reader, HuffmanNode node) {
			int symbol = DecodeSymbol(reader, node);
			if (symbol >= global::d.yx.Length || symbol >= global::d.yy.Length) {
				throw new InvalidDataException("Invalid deflate distance symbol.");
			}
			int distance = global::d.yx[symbol];
			int extraBits = global::d.yy[symbol];
			if (extraBits > 0) {
				return distance + reader.ReadBits(extraBits);
			}
			return distance;
		}

		/// <summary>
		/// Reads the counts (257 to 288 literal/length lengths, 1 to 32 distance lengths, 4 to 19
		/// code-length lengths) and the 3-bit code-length lengths. It builds their tree through d.c
		/// and d.f, then reads one combined run of lengths and splits it into two tables, each
		/// passed to d.yz.
		/// </summary>
		private void ReadDynamicTables(BitReader reader, out TableEntry[] literals, out TableEntry[] distances) {
			int literalCount = reader.ReadBits(5) + 257;
			int distanceCount = reader.ReadBits(5) + 1;
			int codeLengthCount = reader.ReadBits(4) + 4;
			int[] order = global::d.yu;
			int[] codeLengthLengths = new int[19];
			// order[i] says which of the 19 code-length symbols the i-th 3-bit value belongs to;
			// symbols that are not read keep length 0.
			for (int i = 0; i < codeLengthCount; i++) {
				codeLengthLengths[order[i]] = reader.ReadBits(3);
			}
			TableEntry[] codeLengthTable = global::d.c(codeLengthLengths);
			HuffmanNode codeLengthTree = global::d.f(codeLengthTable);
			// Literal and distance lengths are read as one sequence, so a repeat run may cross
			// from one table into the other.
			int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
			literals = new TableEntry[literalCount];
			for (int i = 0; i < literalCount; i++) {
				literals[i].Value = lengths[i];
			}
			global::d.yz(literals);
			distances = new TableEntry[distanceCount];
			for (int i = 0; i < distanceCount; i++) {
				distances[i].Value = lengths[i + literalCount];
			}
			global::d.yz(distances);
		}

		/// <summary>
		/// Symbols 0 to 15 are lengths, 16 repeats the previous length 3 to 6 times, and 17 and 18
		/// give zero runs of 3 to 10 and 11 to 138. Zero runs only advance index, because the array
		/// starts zeroed. Each branch leaves index on the run's last slot and the shared increment
		/// steps past it; for example, 17 with extra bits 2 at index 4 covers slots 4 to 8 and
		/// leaves index at 9.
		/// </summary>
		private static int[] ReadCodeLengths(BitReader reader, HuffmanNode node, int count) {
			int[] lengths = new int[count];
			int index = 0;
			while (index < count) {
				int symbol = DecodeSymbol(reader, node);
				if (symbol < 16) {
					lengths[index] = symbol;
				} else if (symbol == 16) {
					int repeat = reader.ReadBits(2) + 3;
					// A repeat needs a previous length and must not run past count.
					if (index == 0 || index + repeat > count) {
						throw new InvalidDataException("Invalid deflate code length repeat.");
					}
					for (int i = 0; i < repeat; i++) {
						lengths[index + i] = lengths[index - 1];
					}
					index += repeat - 1;
				} else if (symbol == 17) {
					int zeros = reader.ReadBits(3) + 3;
					if (index + zeros > count) {
						throw new InvalidDataException("Invalid deflate code length repeat.");
					}
					index += zeros - 1;
				} else if (symbol == 18) {
					int zeros = reader.ReadBits(7) + 11;
					if (index + zeros > count) {
						throw new InvalidDataException("Invalid deflate code length repeat.");
					}
					index += zeros - 1;
				}
				index++;
			}
			return lengths;
		}
	}

	/**
     * Reads bits, least significant first, from the underlying stream.
     */
	private sealed class BitReader {
		/// <summary>
		/// Bit buffer: the unread bits lie between mBitPosition and mValid, and each new byte is
		/// appended above the earlier ones.
		/// </summary>
		uint mSource;
		int mBitPosition;
		int mValid;
		Stream stream;
		/// <summary>
		/// Bits consumed so far, including bits dropped by alignment and raw bytes counted as 8
		/// bits each.
		/// </summary>
		internal long Position;

		/**
         * Wraps the given stream in a bit reader.
         */
		internal BitReader(Stream stream) {
			this.stream = stream;
		}

		/**
         * Reads the given number of bits in LITTLE ENDIAN order returns them.
         */
		internal int ReadBits(int bits) {
			Position += bits;
			int missing = bits - (mValid - mBitPosition);
			while (missing > 0) {
				// checked turns ReadByte's -1 at end of stream into an OverflowException.
				mSource |= checked((uint) stream.ReadByte ()) << mValid;
				mValid += 8;
				missing -= 8;
			}
			int result = (int) (mSource >> mBitPosition) & ((1 << bits) - 1);
			mBitPosition += bits;
			if (mBitPosition == mValid) {
				mValid = mBitPosition = 0;
				mSource = 0;
			} else if (mBitPosition >= 8) {
				mSource >>= mBitPosition;
				mValid -= mBitPosition;
				mBitPosition = 0;
			}
			return result;
		}

		/**
         * Clears any input in the buffer, so all subsequent reads will be from the
         * original input data.
         */
		internal void AlignToByte() {
			// Refills stop less than 8 bits past what was needed, so the bits dropped here are the
			// unread rest of the current byte, and Position still counts them.
			if (mBitPosition != mValid) {
				Position += mValid - mBitPosition;
			}
			mBitPosition = mValid = 0;
			mSource = 0;
		}

		/**
         * Reads raw bytes straight from the stream.
         */
		internal void ReadBytes(byte[] buffer, int offset, int len) {
			// The stored-block path aligns first, so the bit buffer is empty and the bytes come
			// straight from the stream; short reads are looped until len is met.
			while (len > 0) {
				int read = stream.Read (buffer, offset, len);
				if (read <= 0) {
					throw new EndOfStreamException();
				}
				Position += read << 3;
				offset += read;
				len -= read;
			}
		}
	}


	/**
     * Circular history of the bytes written, used for back references.
     */
	private sealed class OutputWindow {
		private byte[] window;
		/// <summary>
		/// Index where the next byte goes; the newest byte sits just before it, wrapping at size.
		/// </summary>
		private int windowCache;
		internal int size;
		/// <summary>
		/// Counts every byte ever written, with no cap at size, and bounds which back-reference
		/// distances are valid.
		/// </summary>
		internal long totalWritten;

		/**
         * Constructs a new output window of the given size.
         */
		internal OutputWindow(int size) {
			this.size = size;
			this.window = new byte[size];
		}

		/**
         * Writes a new byte
         */
		internal void WriteByte(byte b) {
			window [windowCache++] = b;
			if (windowCache >= size) {
				windowCache = 0;
			}
			totalWritten++;
		}

		/**
         * Writes a series of bytes from a buffer starting at offset to the buffer and length number of bytes.
         */
		internal void Write(byte[] abyte0, int offset, int length) {
			// Counts every byte, then copies with wrap-around. Example: with size 10, windowCache
			// 8 and length 5, two bytes go to 8 and 9 and three to 0 through 2, leaving
			// windowCache at 3.
			totalWritten += length;
			if (length >= size) {
				// Only the last size bytes survive, laid out oldest first from index 0, so the
				// next write position is 0.
				Array.Copy(abyte0, offset + length - size, window, 0, size);
				windowCache = 0;
				return;
			}
			if (windowCache + length > size) {
				int j = size - windowCache;
				int rest = windowCache + length - size;
				Array.Copy(abyte0, offset, window, windowCache, j);
				Array.Copy(abyte0, offset + j, window, 0, rest);
				windowCache = rest;
				return;
			}
			Array.Copy(abyte0, offset, window, windowCache, length);
			windowCache += length;
			if (windowCache == size) {
				windowCache = 0;
			}
		}

		/**
         * Returns length bytes starting offset bytes before the current end of the window.
         */
		internal byte[] GetHistory(int offset, int length) {
			// offset counts back from windowCache. Example: with size 10, windowCache 3, offset 5
			// and length 4, the start is 2 bytes before index 0, so window[8..9] and then
			// window[0..1] are returned. CopyPending keeps length at or below offset, so the copy
			// never passes the current end.
			byte[] result = new byte[length];

			if(windowCache < offset) {
				int j = offset - windowCache;
				if(j < length) {
					Array.Copy(this.window, size - j, result, 0, j);
					Array.Copy(this.window, 0, result, j, length - j);
				} else {
					Array.Copy(this.window, size - j, result, 0, length);
				}
			} else {
				Array.Copy(this.window, windowCache - offset, result, 0, length);
			}
			return result;
		}
	}
}
