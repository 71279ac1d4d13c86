/*
 * Supplies sort keys for packing rectangles and sorts an array by one of them. ExtractHints splits
 * a combined hint value into single hints, and SortByHint is then called once per hint. SortByHint
 * picks one of the Get* selectors, writes its value into each rectangle's SortKey, and then sorts
 * the whole array in place.
 */
using System;
using System.Runtime.CompilerServices;
using RectpackSharp;

namespace RectangleSortingHelpers
{
internal static class SortHelper
{
	/// <summary>
	/// Each Get* method returns one measure of the rectangle and matches the SortKeySelector
	/// delegate, so SortByHint can pick it by hint value.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static uint GetArea(in PackingRectangle rectangle)
	{
		PackingRectangle packingRectangle = rectangle;
		return packingRectangle.Area;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static uint GetPerimeter(in PackingRectangle rectangle)
	{
		PackingRectangle packingRectangle = rectangle;
		return packingRectangle.Perimeter;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static uint GetBiggerSide(in PackingRectangle rectangle)
	{
		PackingRectangle packingRectangle = rectangle;
		return packingRectangle.BiggerSide;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static uint GetWidth(in PackingRectangle rectangle)
	{
		return rectangle.Width;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static uint GetHeight(in PackingRectangle rectangle)
	{
		return rectangle.Height;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static uint GetPathologicalMultiplier(in PackingRectangle rectangle)
	{
		PackingRectangle packingRectangle = rectangle;
		return packingRectangle.PathologicalMultiplier;
	}

	/// <summary>
	/// The caller must pass a span with room for all six hints, because each set flag is written at
	/// the next free slot. The span is then cut down to the number written, so an input with no
	/// known flags leaves an empty span. For example, TryByArea combined with TryByWidth yields a
	/// two-element span holding TryByArea and then TryByWidth, in the fixed order checked below.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ExtractHints(global::RectpackSharp.PackingHints packingHints, ref Span<global::RectpackSharp.PackingHints> hints)
	{
		int num = 0;
		if (packingHints.HasFlag(PackingHints.TryByArea))
		{
			hints[num++] = PackingHints.TryByArea;
		}
		if (packingHints.HasFlag(PackingHints.TryByPerimeter))
		{
			hints[num++] = PackingHints.TryByPerimeter;
		}
		if (packingHints.HasFlag(PackingHints.TryByBiggerSide))
		{
			hints[num++] = PackingHints.TryByBiggerSide;
		}
		if (packingHints.HasFlag(PackingHints.TryByWidth))
		{
			hints[num++] = PackingHints.TryByWidth;
		}
		if (packingHints.HasFlag(PackingHints.TryByHeight))
		{
			hints[num++] = PackingHints.TryByHeight;
		}
		if (packingHints.HasFlag(PackingHints.TryByPathologicalMultiplier))
		{
			hints[num++] = PackingHints.TryByPathologicalMultiplier;
		}
		hints = hints.Slice(0, num);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SortByHint(PackingRectangle[] rectangles, global::RectpackSharp.PackingHints packingHint)
	{
		SortKeySelector sortKeySelector;
		switch (packingHint)
		{
		case PackingHints.TryByArea:
			sortKeySelector = GetArea;
			break;
		case PackingHints.TryByPerimeter:
			sortKeySelector = GetPerimeter;
			break;
		case PackingHints.TryByBiggerSide:
			sortKeySelector = GetBiggerSide;
			break;
		case PackingHints.TryByWidth:
			sortKeySelector = GetWidth;
			break;
		case PackingHints.TryByHeight:
			sortKeySelector = GetHeight;
			break;
		case PackingHints.TryByPathologicalMultiplier:
			sortKeySelector = GetPathologicalMultiplier;
			break;
		default:
			throw new ArgumentException("packingHint");
		}
		// The keys are written into the rectangles themselves, so SortKey is overwritten on every
		// element before the sort.
		for (int i = 0; i < rectangles.Length; i++)
		{
			rectangles[i].SortKey = sortKeySelector(in rectangles[i]);
		}
		// The order comes from PackingRectangle's own comparison, not from the selector directly.
		Array.Sort(rectangles);
	}

	/// <summary>
	/// The rectangle is taken by `in`, so the key is read without copying the array element.
	/// </summary>
	private delegate uint SortKeySelector(in PackingRectangle rectangle);
}
}
