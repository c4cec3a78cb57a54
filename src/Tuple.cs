/*
 * Tuples of two, three and four elements whose public fields Unity can serialize, plus a static
 * Tuple.Create that infers the type arguments. Two-element tuples compare by value through Equals
 * and GetHashCode.
 */
using System;
using UnityEngine;

[Serializable]
public class Tuple<T1, T2>
{
	[SerializeField]
	public T1 _1;

	[SerializeField]
	public T2 _2;

	public Tuple()
	{
		_1 = default(T1);
		_2 = default(T2);
	}

	public Tuple(Tuple<T1, T2> src)
	{
		_1 = src._1;
		_2 = src._2;
	}

	public Tuple(T1 t1, T2 t2)
	{
		_1 = t1;
		_2 = t2;
	}

	public override int GetHashCode()
	{
		// Swaps the two 16-bit halves of the second hash before the XOR, so that swapped
		// components usually hash differently; 0x00010002 becomes 0x00020001.
		int rhc = _2.GetHashCode();
		return _1.GetHashCode()
			^ ((rhc & 0xFFFF) << 16 | (int)((rhc & ~(uint)0xFFFF) >> 16));
	}

	public override bool Equals(object obj)
	{
		// The default equality comparer also handles null fields.
		Tuple<T1, T2> other = obj as Tuple<T1, T2>;
		return other != null
			&& System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_1, other._1)
			&& System.Collections.Generic.EqualityComparer<T2>.Default.Equals(_2, other._2);
	}

	public override string ToString()
	{
		return "<" + _1.ToString() + "," + _2.ToString() + ">";
	}
}

[Serializable]
public class Tuple<T1, T2, T3>
{
	[SerializeField]
	public T1 _1;

	[SerializeField]
	public T2 _2;

	[SerializeField]
	public T3 _3;

	public Tuple()
	{
		_1 = default(T1);
		_2 = default(T2);
		_3 = default(T3);
	}

	public Tuple(Tuple<T1, T2, T3> src)
	{
		_1 = src._1;
		_2 = src._2;
		_3 = src._3;
	}

	public Tuple(T1 t1, T2 t2, T3 t3)
	{
		_1 = t1;
		_2 = t2;
		_3 = t3;
	}

	public override int GetHashCode()
	{
		// The second and third hashes are mixed with different shifts before the XOR, so equal
		// values in those two positions do not combine as a plain h ^ h.
		int rhc2 = _2.GetHashCode();
		int rhc3 = _3.GetHashCode();

		return _1.GetHashCode()
			^ ((rhc2 & 0xFFFF) << 16 | (int)((rhc2 & ~(uint)0xFFFF) >> 16))
			^ ((rhc3 & 0xFFFFF) << 12 | (int)((rhc3 & ~(uint)0x3FF) >> 20));
	}

	public override string ToString()
	{
		return "<" + _1.ToString() + "," + _2.ToString() + "," + _3.ToString() + ">";
	}
}

[Serializable]
public class Tuple<T1, T2, T3, T4>
{
	[SerializeField]
	public T1 _1;

	[SerializeField]
	public T2 _2;

	[SerializeField]
	public T3 _3;

	[SerializeField]
	public T4 _4;

	public Tuple()
	{
		_1 = default(T1);
		_2 = default(T2);
		_3 = default(T3);
		_4 = default(T4);
	}

	public Tuple(Tuple<T1, T2, T3, T4> src)
	{
		_1 = src._1;
		_2 = src._2;
		_3 = src._3;
		_4 = src._4;
	}

	public Tuple(T1 t1, T2 t2, T3 t3, T4 t4)
	{
		_1 = t1;
		_2 = t2;
		_3 = t3;
		_4 = t4;
	}
}

public static class Tuple
{
	/// <summary>
	/// Lets callers write Tuple.Create(1, "a") without spelling out the type arguments.
	/// </summary>
	public static Tuple<T1, T2> Create<T1, T2>(T1 t1, T2 t2)
	{
		return new Tuple<T1, T2>(t1, t2);
	}

	public static Tuple<T1, T2, T3> Create<T1, T2, T3>(T1 t1, T2 t2, T3 t3)
	{
		return new Tuple<T1, T2, T3>(t1, t2, t3);
	}

	public static Tuple<T1, T2, T3, T4> Create<T1, T2, T3, T4>(T1 t1, T2 t2, T3 t3, T4 t4)
	{
		return new Tuple<T1, T2, T3, T4>(t1, t2, t3, t4);
	}
}
