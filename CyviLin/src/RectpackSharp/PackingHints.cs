/*
 * Flags choosing which orderings a rectangle packer tries. Single bits can be combined, and the
 * last three members are preset combinations, with FindBest enabling all six.
 */
using System;

namespace RectpackSharp
{
    [Flags]
    public enum PackingHints
    {
        TryByArea = 0b000001,
        TryByPerimeter = 0b000010,
        TryByBiggerSide = 0b000100,
        TryByWidth = 0b001000,
        TryByHeight = 0b010000,
        TryByPathologicalMultiplier = 0b100000,
        FindBest = TryByArea | TryByPerimeter | TryByBiggerSide | TryByWidth | TryByHeight | TryByPathologicalMultiplier,
        UnusualSizes = TryByPerimeter | TryByBiggerSide | TryByPathologicalMultiplier,
        MostlySquared = TryByArea | TryByBiggerSide | TryByWidth | TryByHeight
    }
}
