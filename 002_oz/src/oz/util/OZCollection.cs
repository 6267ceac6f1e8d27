/*
 * Static helpers for non-generic collections and arrays: cloning lists, filling arrays through a
 * default constructor, concatenating arrays, intersecting lists, checking equal lengths and
 * copying collections into typed arrays. GetLength and IsNullOrEmpty treat null as an empty
 * collection, and the To…Array methods return null for null input.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace oz.util
{
	public sealed class OZCollection
	{
		private OZCollection()
		{

		}

		/// <summary>
		/// Deep copy of a given object list using ICloneable interface
		/// </summary>
		public static IList Clone(IList source)
		{
			IList copy = new ArrayList();
			// Elements that are not ICloneable are shared with the source list. How deep each copy
			// goes depends on that element's own Clone.
			foreach (object obj in source)
			{
				if (obj is ICloneable)
				{
					copy.Add(((ICloneable)obj).Clone());
				}
				else
				{
					copy.Add(obj); // add reference
				}
			}
			return copy;
		}

		
		public static object[] CreateInstanceArray(System.Type t, int size)
		{
			// The cast to object[] requires t to be a reference type, because a value-type array
			// cannot be cast this way.
			object[] objects = (object[])Array.CreateInstance(t, size);
			ConstructorInfo ci = t.GetConstructor(Type.EmptyTypes);
			if (null == ci)
			{
				throw new ArgumentException("Specified type does not have default constructor. " + t.ToString());
			}
			for (int i = 0; i < size; ++i)
			{
				objects[i] = ci.Invoke(null);
			}
			return objects;
		}
		
		/// <param name="t">Array type</param>
		public static Array Merge(System.Type t, params Array[] candidates)
		{
			int arrayLength = 0;
			int count = 0;
			// Null candidates count as length 0 and are skipped. For example, {1,2}, null and {3}
			// merge into a length-3 array holding 1, 2, 3.
			for (int i = 0; i < candidates.Length; ++i)
			{
				if (candidates[i] != null)
				{
					arrayLength += GetLength(candidates[i]);
				}
			}
			Array mergedArray = Array.CreateInstance(t, arrayLength);
			for (int i = 0; i < candidates.Length; ++i)
			{
				if (candidates[i] != null)
				{
					Array.Copy(candidates[i], 0, mergedArray, count, candidates[i].Length);
					count += candidates[i].Length;
				}
			}
			return mergedArray;
		}

		/// <summary>
		/// Extracts two lists' intersection part. 
		/// </summary>
		/// <returns>
		/// a list containing intersection part of the two lists.
		/// </returns>
		public static IList ExtractIntersection(IList src1, IList src2)
		{
			Hashtable table = new Hashtable();
			for (int i = src1.Count - 1; i >= 0; --i)
			{
				// Lookup relies on each element's Equals and GetHashCode, and a null element in
				// src1 cannot serve as a Hashtable key.
				table[src1[i]] = src1[i];
			}
			ArrayList list = new ArrayList();
			// src2 is walked backwards, so matches come out in reverse src2 order and duplicates
			// are kept. For example, src1 {a,b} and src2 {b,c,b} give [b,b].
			for (int i = src2.Count - 1; i >= 0; --i)
			{
				if (table[src2[i]] != null)
				{
					list.Add(src2[i]);
				}
			}
			return list;
		}

		/// <summary>
		/// If given Arrays do not have another then GetLength value, throws an ArgumentException
		/// </summary>
		/// <exception cref="ArgumentException"></exception>
		public static int AssertIdenticalLength(params Array[] arrays)
		{
			if (IsNullOrEmpty(arrays))
			{
				return 0;
			}
			int arrayLength = -1;
			foreach (Array array in arrays)
			{
				if (-1 != arrayLength)
				{
					// A null array counts as length 0. For example, {1,2},{3,4} returns 2, while
					// {1},null throws.
					if (GetLength(array) != arrayLength)
					{
						throw new ArgumentException("Arrays' length values are different. ");
					}
				}
				arrayLength = GetLength(array);
			}
			return arrayLength;
		}

		public static bool IsNullOrEmpty(ICollection col)
		{
			return ((null == col) || (0 == col.Count));
		}

		public static int GetLength(ICollection col)
		{
			return (null != col) ? col.Count : 0;
		}

		public static string[] ToStringArray(ICollection col)
		{
			if (null == col)
			{
				return null;
			}
			string[] arr = new string[col.Count];
			// Every element must be assignable to the target element type; otherwise CopyTo
			// throws.
			col.CopyTo(arr, 0);
			return arr;
		}

		public static int[] ToIntArray(ICollection col)
		{
			if (null == col)
			{
				return null;
			}
			int[] arr = new int[col.Count];
			col.CopyTo(arr, 0);
			return arr;
		}

		public static FileInfo[] ToFileInfoArray(ICollection col)
		{
			if (null == col)
			{
				return null;
			}
			FileInfo[] arr = new FileInfo[col.Count];
			col.CopyTo(arr, 0);
			return arr;
		}

		public static ITransportable[] ToTransportableArray(ICollection col)
		{
			if (null == col)
			{
				return null;
			}
			ITransportable[] arr = new ITransportable[col.Count];
			col.CopyTo(arr, 0);
			return arr;
		}

	}
}
