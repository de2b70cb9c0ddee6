/*
 * Declares Block, a named group of Case rows each holding actual, right and result strings, and
 * ResultData, a static list of Blocks with a percentage string. Init must run before AddHeader or
 * Dispose, because Blocks stays null until then.
 */
using System.Collections.Generic;
using UnityEngine.Pool;
using UnityEngine;
using TMPro;

namespace Data
{
    /// <summary>
    /// Block is a struct, but Cases is a reference to a list, so every copy of a Block shares one
    /// list and Add on any copy is visible through all of them.
    /// </summary>
    public struct Block
    {
        public string Name { get; }
        
        public List<Case> Cases { get; }

        public Block(string name)
        {
            Name = name;
            Cases = new();
        }

        public void Add(Case @case)
        {
            Cases.Add(@case);
        }
    }

    public struct Case
    {
        public string Actual { get; }
        public string Right { get; }
        public string Result { get; }

        public Case(string actual, string right, string result)
        {
            Actual = actual;
            Right = right;
            Result = result;
        }
    }

    public static class ResultData
    {
        public static  string percentage;
        
        public static List<Block> Blocks;
        
        public static void Init()
        {
            Blocks = new List<Block>();
        }
        
        public static void AddHeader(string value)
        {
            Blocks.Add(new Block(value));
        }

        /// <summary>
        /// Empties the list without releasing it, so AddHeader can be used again without calling
        /// Init.
        /// </summary>
        public static void Dispose()
        {
            Blocks.Clear();
        }
    }
}
