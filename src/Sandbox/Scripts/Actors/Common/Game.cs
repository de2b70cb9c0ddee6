/*
 * Extension that copies the tag value of each TagNode into a new int array in the same order; an
 * empty input gives an empty array.
 */
using Items.Molecular;

using Pixeye.Actors;

using System;


namespace Sandbox.Scripts.Actors.Common
{
    public static class Game
    {
        public static int[] Convert(this TagNode[] tagNodes)
        {
            int[] result = new int[tagNodes.Length];
            for (int i = 0; i < tagNodes.Length; i++)
            {
                result[i] = tagNodes[i].tag;
            }

            return result;
        }
    }
}
