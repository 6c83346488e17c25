/*
 * Growable int array that starts with 16 slots and doubles its backing store whenever it fills up.
 */
using System;

/**
 * Growable list of integers.
 */
internal class IntList {
	private int[] mIndices;
	private int mLength;

	public IntList() {
		mIndices = new int[16];
	}

	/// <summary>
	/// Returns the position the value was stored at, which is the old Count.
	/// </summary>
	public int Add(int index) {
		if (mLength == mIndices.Length) {
			int[] newIndices = new int[mLength * 2];
			Array.Copy(mIndices, 0, newIndices, 0, mLength);
			mIndices = newIndices;
		}
		mIndices[mLength] = index;
		return mLength++;
	}

	/// <summary>
	/// Returns a copy trimmed to Count, not the whole backing array.
	/// </summary>
	public int[] ToArray() {
		int[] indices = new int[mLength];
		Array.Copy(mIndices, 0, indices, 0, mLength);
		return indices;
	}

	public int Count {
		get { return mLength; }
	}

	public int this [int index] {
		get { return mIndices [index]; }
	}
}
