/*
 * Base for the fixed-layout parts of a DTA record. It places each block in a slot by its two-digit
 * number, checks that the required slots are filled, and gives subclasses positional string
 * access. Missing optional blocks read as null or as no lines.
 */
using Quanotra.Pain.Converter.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Quanotra.Pain.Converter.DtaToPain
{
    internal abstract class DtaPart
    {
        /// <summary>
        /// A list of MaxBlockNumber null slots is filled first, so blocks can arrive in any order.
        /// A block numbered "03" goes to slot 2.
        /// </summary>
        protected DtaPart(IEnumerable<Block> blocks)
        {
            var all = new List<Block>();
            while (all.Count < this.MaxBlockNumber)
            {
                all.Add(null);
            }

            foreach (var block in blocks)
            {
                if (block == null)
                {
                    throw new ArgumentException("Blocks cannot be null");
                }

                // A block number past MaxBlockNumber is rejected. When two blocks share a number,
                // the later one replaces the earlier one.
                var index = int.Parse(block.GetStringAt(0, 2), CultureInfo.InvariantCulture) - 1;

                if (index >= all.Count)
                {
                    throw new ArgumentException("Block + " + index + " is out of range");
                }

                all[index] = block;
            }

            // Only the first MinBlockNumber slots must be filled; slots from there up to
            // MaxBlockNumber may stay null. The message shows the zero-based slot.
            for (var i = 0; i < this.MinBlockNumber; i++)
            {
                if (all[i] == null)
                {
                    throw new ArgumentException("Block " + i + " is missing");
                }
            }

            this.blocks = all.AsReadOnly();
        }

        protected abstract int MinBlockNumber { get; }

        protected abstract int MaxBlockNumber { get; }

        /// <summary>
        /// Returns null for a missing optional block instead of throwing, so callers that trim or
        /// parse the result need the block to be present.
        /// </summary>
        protected string GetStringAt(int blockIndex, int charIndex, int length)
        {
            var block = this.blocks[blockIndex];

            if (block == null)
            {
                return null;
            }

            return block.GetStringAt(charIndex, length);
        }

        /// <summary>
        /// Runs lazily when enumerated. It cuts nbLines slices of the given width one after another
        /// (offsets charIndex, charIndex+length, and so on), skips blank ones and right-trims the
        /// rest. The result can therefore hold fewer than nbLines lines.
        /// </summary>
        protected IEnumerable<string> GetStringsAt(int blockIndex, int charIndex, int nbLines, int length)
        {
            var block = this.blocks[blockIndex];

            if (block == null)
            {
                yield break;
            }

            for (var i = 0; i < nbLines; i++)
            {
                var index = charIndex + i * length;
                var line = GetStringAt(blockIndex, index, length);

                if (!Tools.Converter.IsNullOrWhiteSpace(line))
                {
                    yield return line.TrimEnd();
                }
            }
        }

        private readonly ReadOnlyCollection<Block> blocks;
    }
}
