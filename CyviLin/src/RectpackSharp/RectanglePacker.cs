/*
 * Packs rectangles into a bin by placing each one, in the given order, at the corner of the first
 * free space that fits it. TryPackAsOrdered does one pass and keeps a list of free spaces sorted
 * by max(X, Y). AddSorted and UpdateSortPosition keep that order as the spaces are split or
 * shrunk. TryFindBestBin repeats the pass with a smaller bin each time until a pass fails or the
 * used area is small enough. GetList and ReturnList reuse one free-space list through a weak
 * reference guarded by listLock.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RectangleSortingHelpers;

namespace RectpackSharp;

public static class RectanglePacker
{
	/// <summary>
	/// A weak reference lets the garbage collector reclaim the cached list when memory is needed.
	/// </summary>
	private static WeakReference<List<PackingRectangle>> cachedListReference;

	private static readonly object listLock;

	/// <summary>
	/// Places the rectangles (X and Y are set in place) so that the bounds they use are as small as
	/// the hints find; bounds is that area. Throws PackingException when they do not fit in the
	/// given maximum bounds.
	/// </summary>
	public static void Pack(Span<PackingRectangle> rectangles, out PackingRectangle bounds, PackingHints packingHints = PackingHints.FindBest, double acceptableDensity = 1, uint stepSize = 1, uint? maxBoundsWidth = null, uint? maxBoundsHeight = null)
	{
		bounds = default(PackingRectangle);
		if (rectangles.Length == 0)
		{
			return;
		}
		uint totalWidth = 0u;
		uint totalHeight = 0u;
		PackingRectangle[] current = new PackingRectangle[rectangles.Length];
		int[] ids = new int[rectangles.Length];
		for (int i = 0; i < rectangles.Length; i++)
		{
			totalWidth += rectangles[i].Width;
			totalHeight += rectangles[i].Height;
			ids[i] = rectangles[i].Id;
		}
		uint acceptableArea = (uint)Math.Ceiling(CalculateTotalArea(rectangles) / acceptableDensity);
		Span<PackingHints> hints = stackalloc PackingHints[6];
		SortHelper.ExtractHints(packingHints, ref hints);
		List<PackingRectangle> emptySpaces = GetList(rectangles.Length);
		PackingRectangle[] best = null;
		foreach (PackingHints hint in hints)
		{
			for (int i = 0; i < rectangles.Length; i++)
			{
				current[i] = rectangles[i];
				current[i].Id = i;
			}
			SortHelper.SortByHint(current, hint);
			PackingRectangle[] packed = new PackingRectangle[rectangles.Length];
			if (TryFindBestBin(emptySpaces, ref current, ref packed, maxBoundsWidth ?? totalWidth, maxBoundsHeight ?? totalHeight, stepSize, acceptableArea, out var found) && (best == null || found.Area < bounds.Area))
			{
				bounds = found;
				best = (PackingRectangle[])current.Clone();
			}
			current = new PackingRectangle[rectangles.Length];
		}
		ReturnList(emptySpaces);
		if (best == null)
		{
			throw new PackingException("The rectangles do not fit in the given bounds.");
		}
		foreach (PackingRectangle placed in best)
		{
			rectangles[placed.Id] = placed;
			rectangles[placed.Id].Id = ids[placed.Id];
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool TryFindBestBin(List<PackingRectangle> emptySpaces, ref PackingRectangle[] currentOrder, ref PackingRectangle[] packedOrder, uint binWidth, uint binHeight, uint stepSize, uint acceptableArea, out PackingRectangle bestBounds)
	{
		uint boundsWidth = 0u;
		uint boundsHeight = 0u;
		bool isFirst = true;
		bestBounds = default(PackingRectangle);
		// The first pass always runs. Later passes run only while the last bounds are still larger
		// than acceptableArea.
		while ((isFirst || boundsWidth * boundsHeight > acceptableArea) && TryPackAsOrdered(emptySpaces, currentOrder, packedOrder, binWidth, binHeight, out boundsWidth, out boundsHeight))
		{
			bestBounds.Width = boundsWidth;
			bestBounds.Height = boundsHeight;
			// Swapping the arrays makes currentOrder hold the latest successful layout. The next
			// pass writes into the other array, so a failed pass never overwrites the best result.
			PackingRectangle[] swap = currentOrder;
			currentOrder = packedOrder;
			packedOrder = swap;
			// The bin shrinks to just under the last used bounds, but never below 1. With stepSize
			// 10, bounds of 100x80 give a next bin of 90x70, and bounds of 5 give a side of 1.
			binWidth = (boundsWidth <= stepSize) ? 1u : (boundsWidth - stepSize);
			binHeight = (boundsHeight <= stepSize) ? 1u : (boundsHeight - stepSize);
			isFirst = false;
		}
		// A zero width or height means not even the first pass fitted everything.
		return bestBounds.Width != 0 && bestBounds.Height != 0;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool TryPackAsOrdered(List<PackingRectangle> emptySpaces, Span<PackingRectangle> unpacked, Span<PackingRectangle> packed, uint binWidth, uint binHeight, out uint boundsWidth, out uint boundsHeight)
	{
		// Each pass starts from one empty space the size of the whole bin.
		emptySpaces.Clear();
		emptySpaces.Add(new PackingRectangle(0u, 0u, binWidth, binHeight, 0));
		boundsWidth = 0u;
		boundsHeight = 0u;
		for (int i = 0; i < unpacked.Length; i++)
		{
			if (!TryFindBestSpace(in unpacked[i], emptySpaces, out var spaceIndex))
			{
				return false;
			}
			PackingRectangle packingRectangle = emptySpaces[spaceIndex];
			packed[i] = unpacked[i];
			packed[i].X = packingRectangle.X;
			packed[i].Y = packingRectangle.Y;
			// The bounds record the furthest right and bottom edges used, not the bin size.
			boundsWidth = Math.Max(boundsWidth, packed[i].Right);
			boundsHeight = Math.Max(boundsHeight, packed[i].Bottom);
			// num and num2 are the width and height left over in the chosen space after the
			// rectangle is placed at its top-left corner.
			uint num = packingRectangle.Width - packed[i].Width;
			uint num2 = packingRectangle.Height - packed[i].Height;
			if (num != 0 && num2 != 0)
			{
				emptySpaces.RemoveAt(spaceIndex);
				// The larger leftover side gets the strip that spans the full space. For example,
				// a 4x3 rectangle in a 10x10 space leaves 6 and 7. The bottom strip becomes 10x7
				// at the old Y plus 3, and the right piece becomes 6x3.
				if (num > num2)
				{
					emptySpaces.AddSorted(new PackingRectangle(packed[i].Right, packingRectangle.Y, num, packingRectangle.Height, 0));
					emptySpaces.AddSorted(new PackingRectangle(packingRectangle.X, packed[i].Bottom, packed[i].Width, num2, 0));
				}
				else
				{
					emptySpaces.AddSorted(new PackingRectangle(packingRectangle.X, packed[i].Bottom, packingRectangle.Width, num2, 0));
					emptySpaces.AddSorted(new PackingRectangle(packed[i].Right, packingRectangle.Y, num, packed[i].Height, 0));
				}
				continue;
			}
			if (num == 0)
			{
				// With no width left over, the space shrinks to the part below the rectangle. Its
				// key can only grow, so UpdateSortPosition moves it later in the list.
				packingRectangle.Y += packed[i].Height;
				packingRectangle.Height = num2;
				emptySpaces[spaceIndex] = packingRectangle;
				UpdateSortPosition(emptySpaces, spaceIndex);
				continue;
			}
			if (num2 == 0)
			{
				packingRectangle.X += packed[i].Width;
				packingRectangle.Width = num;
				emptySpaces[spaceIndex] = packingRectangle;
				UpdateSortPosition(emptySpaces, spaceIndex);
				continue;
			}
			emptySpaces.RemoveAt(spaceIndex);
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool TryFindBestSpace(in PackingRectangle rectangle, List<PackingRectangle> emptySpaces, out int index)
	{
		// This is a first-fit search. Because the list is sorted by max(X, Y), spaces nearer the
		// origin are tried first. On failure it returns -1.
		for (int i = 0; i < emptySpaces.Count; i++)
		{
			if (rectangle.Width <= emptySpaces[i].Width && rectangle.Height <= emptySpaces[i].Height)
			{
				index = i;
				return true;
			}
		}
		index = -1;
		return false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static List<PackingRectangle> GetList(int capacity)
	{
		if (cachedListReference == null)
		{
			return new List<PackingRectangle>(capacity);
		}
		lock (listLock)
		{
			// The cached list is taken out of the reference, so two callers never share it.
			if (cachedListReference.TryGetTarget(out var target))
			{
				cachedListReference.SetTarget(null);
				return target;
			}
			return new List<PackingRectangle>(capacity);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void ReturnList(List<PackingRectangle> list)
	{
		if (cachedListReference == null)
		{
			cachedListReference = new WeakReference<List<PackingRectangle>>(list);
			return;
		}
		lock (listLock)
		{
			// The larger list is kept, so later passes start with more capacity.
			if (!cachedListReference.TryGetTarget(out var target) || target.Capacity < list.Capacity)
			{
				cachedListReference.SetTarget(list);
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void AddSorted(this List<PackingRectangle> list, PackingRectangle rectangle)
	{
		// The key max(X, Y) keeps the list ordered by distance from the origin along the larger
		// axis.
		rectangle.SortKey = Math.Max(rectangle.X, rectangle.Y);
		int num = list.Count - 1;
		int num2 = 0;
		while (num2 <= num)
		{
			int num4 = (num + num2) / 2;
			int num5 = rectangle.SortKey.CompareTo(list[num4].SortKey);
			if (num5 == 0)
			{
				// A rectangle with an equal key is inserted right after the element it matched.
				num2 = num4 + 1;
				break;
			}
			if (num5 < 0)
			{
				num = num4 - 1;
			}
			else
			{
				num2 = num4 + 1;
			}
		}
		list.Insert(num2, rectangle);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void UpdateSortPosition(List<PackingRectangle> list, int index)
	{
		uint num = Math.Max(list[index].X, list[index].Y);
		if (num == list[index].SortKey)
		{
			return;
		}
		// The search starts at index, because callers only ever increase X or Y, so the key never
		// gets smaller.
		int num2 = index;
		int num3 = list.Count - 1;
		PackingRectangle packingRectangle = list[index];
		packingRectangle.SortKey = num;
		while (num2 <= num3)
		{
			int num4 = (num3 + num2) / 2;
			int num5 = num.CompareTo(list[num4].SortKey);
			if (num5 == 0)
			{
				num2 = num4;
				break;
			}
			if (num5 < 0)
			{
				num3 = num4 - 1;
			}
			else
			{
				num2 = num4 + 1;
			}
		}
		num2 = Math.Min(num2, list.Count) - 1;
		// The elements after index are shifted one place left to close the gap before the
		// rectangle is written at its new slot.
		for (int i = index; i < num2; i++)
		{
			list[i] = list[i + 1];
		}
		list[num2] = packingRectangle;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static uint CalculateTotalArea(ReadOnlySpan<PackingRectangle> rectangles)
	{
		uint num = 0u;
		for (int i = 0; i < rectangles.Length; i++)
		{
			PackingRectangle packingRectangle = rectangles[i];
			num += packingRectangle.Area;
		}
		return num;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static PackingRectangle FindBounds(ReadOnlySpan<PackingRectangle> rectangles)
	{
		// The span must not be empty, because element 0 is read first. The result is the smallest
		// rectangle that encloses all the input rectangles.
		PackingRectangle result = rectangles[0];
		for (int i = 1; i < rectangles.Length; i++)
		{
			uint right = result.Right;
			uint bottom = result.Bottom;
			result.X = Math.Min(result.X, rectangles[i].X);
			result.Y = Math.Min(result.Y, rectangles[i].Y);
			PackingRectangle packingRectangle = rectangles[i];
			result.Right = Math.Max(right, packingRectangle.Right);
			packingRectangle = rectangles[i];
			result.Bottom = Math.Max(bottom, packingRectangle.Bottom);
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static RectanglePacker()
	{
		listLock = new object();
	}
}
