/*
 * Array helpers that mostly return a new array rather than edit the one passed in. The "-ed"
 * methods return a copy, or the input itself when nothing changes, while Fill, Move and Swap work
 * in place. Appended, Joined, Inserted and Deleted all grow or shrink through ResizedAt. Most
 * methods treat a null array as empty. The Reference variants compare with ReferenceEquals, and
 * the Value variants use object.Equals.
 */
using UnityEngine;
using System;

public class bbArrayUtility<T>
{
	#region Appended
	/// <summary>
	/// A null array becomes a one-element array holding value.
	/// </summary>
	public static T[] Appended(T[] array, T value)
	{
		T[] resized = ResizedBy(array, 1);
		resized[resized.Length - 1] = value;
		return resized;
	}
	#endregion
	
	#region AppendedUniqueReference
	/// <summary>
	/// Returns the same array instance when the reference is already present.
	/// </summary>
	public static T[] AppendedUniqueReference(T[] array, T reference)
	{
		int index = FindFirstReference(array, reference);
		
		if (index >= 0)
			return array;
		
		T[] resized = ResizedBy(array, 1);
		resized[resized.Length - 1] = reference;
		return resized;
	}
	#endregion
	
	#region AppendedUniqueValue
	public static T[] AppendedUniqueValue(T[] array, T value)
	{
		int index = FindFirstValue(array, value);
		
		if (index >= 0)
			return array;
		
		T[] resized = ResizedBy(array, 1);
		resized[resized.Length - 1] = value;
		return resized;
	}
	#endregion
	
	#region CountAll
	public static int CountAll(T[] array, Predicate<T> match)
	{
		if (array == null)
			return 0;
		
		int result = 0;
		
		foreach (T value in array)
			if (match(value))
				result += 1;
	
		
		return result;
	}
	#endregion
	
	#region CountReferences
	public static int CountReferences(T[] array, T reference)
	{
		if (array == null)
			return 0;
		
		int result = 0;
		
		foreach (T value in array)
			if (ReferenceEquals(value, reference))
				result += 1;
	
		
		return result;
	}
	#endregion
	
	#region CountValues
	public static int CountValues(T[] array, T value)
	{
		if (array == null)
			return 0;
		
		int result = 0;
		
		foreach (T t in array)
			if (object.Equals(t, value))
				result += 1;
	
		
		return result;
	}
	#endregion
	
	#region Joined
	/// <summary>
	/// An empty or null value returns array itself, or a new empty array. Otherwise array grows at
	/// the end and value is copied into the tail, so [a,b] joined with [c] gives [a,b,c].
	/// </summary>
	public static T[] Joined(T[] array, T[] value)
	{
		if (value == null || value.Length == 0)
			return array != null ? array : new T[0];
		
		T[] combined = ResizedBy(array, value.Length);
		int valueIndex = 0;
		
		for (int combinedIndex = combined.Length - value.Length; combinedIndex < combined.Length; combinedIndex += 1)
			combined[combinedIndex] = value[valueIndex++];
		
		return combined;
	}
	#endregion
	
	#region ShallowCopy
	/// <summary>
	/// Copies element by element into a new array; reference-type elements are shared, not cloned.
	/// </summary>
	public static T[] ShallowCopy(T[] array)
	{
		if (array == null)
			return new T[0];
		
		int i;
		int length = array.Length;
		
		T[] result = new T[length];
		
		for (i=0; i<length; i++)
			result[i] = array[i];
		
		return result;
	}
	#endregion
	
	#region Deleted
	/// <summary>
	/// A negative count becomes delta 0, so the input comes back unchanged. Removal stops at the
	/// end: [a,b,c,d] with index 2 and count 5 gives [a,b].
	/// </summary>
	public static T[] Deleted(T[] array, int index, int count)
	{
		return ResizedAt(array, index, count < 0 ? 0 : -count);
	}
	#endregion
	
	#region Fill
	public static void Fill(T[] array, T value)
	{
		if (array == null)
			return;
		
		for (int index=array.Length-1; index >= 0; index--)
			array[index] = value;
	}
	#endregion
	
	#region FindIndex
	public static int FindIndex(T[] array, Predicate<T> match)
	{
		if (array == null || match == null)
			return -1;
		
		for (int index=0; index < array.Length; index++)
			if (match(array[index]))
				return index;
	
		
		return -1;
	}
	#endregion
	
	#region FindFirstReference
	public static int FindFirstReference(T[] array, T reference)
	{
		if (array == null)
			return -1;
		
		for (int index=0; index < array.Length; index++)
			if (ReferenceEquals(array[index], reference))
				return index;
	
		
		return -1;
	}
	#endregion
	
	#region FindFirstValue
	public static int FindFirstValue(T[] array, T value)
	{
		if (array == null)
			return -1;
		
		for (int index=0; index < array.Length; index++)
			if (object.Equals(array[index], value))
				return index;
		
		return -1;
	}
	#endregion
	
	#region Inserted
	/// <summary>
	/// ResizedAt opens a default slot at the index clamped to 0..length, and the same clamp is
	/// repeated here. [a,b] with index 5 and value x gives [a,b,x].
	/// </summary>
	public static T[] Inserted(T[] array, int index, T value)
	{
		T[] resized = ResizedAt(array, index, 1);
		
		if (index < 0) index = 0;
		if (index >= resized.Length) index = resized.Length - 1;
		
		resized[index] = value;
		
		return resized;
	}
	#endregion
	
	#region Move
	/// <summary>
	/// Shifts the elements between from and to by one place and puts the moved value at to, which
	/// is clamped into range. [a,b,c,d] moving 0 to 2 gives [b,c,a,d]. Returns false when from is
	/// out of range.
	/// </summary>
	public static bool Move(T[] array, int from, int to)
	{
		int i;
		int length = array.Length;
		
		if (from >= length || from < 0)
			return false;
		
		to = Mathf.Clamp(to, 0, length - 1);

		if (from == to)
			return true;
		
		T oldValue = array[from];
		
		if (from > to)
		{
			for (i=from; i>to; i--)
				array[i] = array[i-1];
			
			array[to] = oldValue;
		}
		else
		{
			for (i=from; i<to; i++)
				array[i] = array[i+1];
			
			array[to] = oldValue;
		}
		
		return true;
	}
	#endregion
	
	#region RemovedAll
	/// <summary>
	/// Counts first to size the result. When every element matches it returns an empty array; when
	/// none match it returns the same instance. The write index starts at -1 and is
	/// pre-incremented.
	/// </summary>
	public static T[] RemovedAll(T[] array, Predicate<T> match)
	{
		int num = CountAll(array, match);
		
		if (array == null || num >= array.Length)
			return new T[0];
		
		if (num < 1)
			return array;
		
		int read;
		int len = array.Length;
		T[] dst = new T[len - num];
		num = -1;
		
		for (read=0; read<len; read++)
			if (!match(array[read]))
				dst[++num] = array[read];
		
		return dst;
	}
	#endregion
	
	#region RemovedReferences
	public static T[] RemovedReferences(T[] array, T reference)
	{
		int num = CountReferences(array, reference);
		
		if (array == null || num >= array.Length)
			return new T[0];
		
		if (num < 1)
			return array;
		
		int read;
		int len = array.Length;
		T[] dst = new T[len - num];
		num = -1;
		
		for (read=0; read<len; read++)
			if (!ReferenceEquals(array[read], reference))
				dst[++num] = array[read];
		
		return dst;
	}
	#endregion
	
	#region RemovedValues
	public static T[] RemovedValues(T[] array, T value)
	{
		int num = CountValues(array, value);
		
		if (array == null || num >= array.Length)
			return new T[0];
		
		if (num < 1)
			return array;
		
		int read;
		int len	= array.Length;
		T[] dst = new T[len - num];
		num = -1;
		
		for (read=0; read<len; read++)
			if (!object.Equals(array[read], value))
				dst[++num] = array[read];
			
		return dst;
	}
	#endregion
	
	#region Resized
	/// <summary>
	/// Truncates, or pads with default values; a size below 1 gives an empty array.
	/// </summary>
	public static T[] Resized(T[] array, int size)
	{
		if (size < 1)
			return new T[0];
		
		if (array == null)
			return new T[size];
		
		int i;
		int oldLength = array.Length;

		T[] newArray = new T[size];

		if (size < oldLength)
			oldLength = size;
		
		for (i=0; i<oldLength; i++)
			newArray[i] = array[i];

		return newArray;
	}
	#endregion
	
	#region ResizedAt
	/// <summary>
	/// A positive delta inserts delta default slots at index, and a negative delta removes -delta
	/// elements starting at index. Index is clamped to 0..length, and delta 0 returns the same
	/// instance. [a,b,c] with index 1 and delta 2 gives [a,_,_,b,c].
	/// </summary>
	public static T[] ResizedAt(T[] array, int index, int delta)
	{
		if (array == null)
			return new T[delta > 0 ? delta : 0];
		
		if (delta == 0)
			return array;
		
		if (index < 0) index = 0;
		
		int oldLength = array.Length;
		if (index > oldLength) index = oldLength;
		
		// A removal longer than the tail after index is cut down to the tail.
		if (delta < 0 && -delta > (oldLength - index)) delta = -oldLength + index;
		
		int newLength = oldLength + delta;
		
		if (newLength <= 0)
			return new T[0];
		
		T[] resized = new T[newLength];
		int i = 0;
		
		int limit = index;
		
		if (limit > newLength) limit = newLength;
		
		for (i=0; i<limit; i++)
			resized[i] = array[i];
		
		int dstIdx;
		int srcIdx;
		
		// Copies the elements after the change point: when inserting, source index plus delta;
		// when removing, the source skips the removed run.
		if (delta > 0)
		{
			dstIdx = index + delta;
			srcIdx = index;
			limit = newLength - index - delta;
		}
		else
		{
			dstIdx = index;
			srcIdx = index - delta;
			limit = oldLength - index + delta;
		}
		
		for (i=0; i<limit; i++)
			resized[dstIdx + i] = array[srcIdx + i];
		
		return resized;
	}
	#endregion
	
	#region ResizedBy
	public static T[] ResizedBy(T[] array, int delta)
	{
		return ResizedAt(array, array == null ? 0 : array.Length, delta);
	}
	#endregion
	
	#region StringDump
	public static string StringDump(T[] array)
	{
		return StringDump(array, ", ");
	}
	#endregion
	
	#region StringDump
	/// <summary>
	/// The result looks like "[3]: a, b, c". A null array gives "[null]" and an empty one gives
	/// "[0]:".
	/// </summary>
	public static string StringDump(T[] array, string seperator)
	{
		if (array == null)
			return "[null]";
		
		int i;
		int length = array.Length;
		
		string result = "[" + length + "]:";
		
		for (i=0; i<length; i++)
			result += (i > 0 ? seperator : " ") + array[i];
		
		return result;
	}
	#endregion
	
	#region Swap
	/// <summary>
	/// Returns false when either index is out of range; equal indices succeed without writing.
	/// </summary>
	public static bool Swap(T[] array, int indexA, int indexB)
	{
		int length = array.Length;
		
		if (indexA >= length || indexA < 0 || indexB >= length || indexB < 0)
			return false;

		if (indexA == indexB)
			return true;
		
		T oldValue = array[indexA];
		array[indexA] = array[indexB];
		array[indexB] = oldValue;
		
		return true;
	}
	#endregion
}
