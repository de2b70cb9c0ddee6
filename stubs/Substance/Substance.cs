// Stand-in for the procedural-material runtime (Substance.Game): a SubstanceGraph asset holds the
// input values of a procedural material; QueueForRender puts it in the render queue, and
// Substance.RenderSubstancesAsync renders the queue, after which the graph's rendered values are
// its inputs as they were then. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Substance.Game
{
    public class SubstanceGraph : ScriptableObject
    {
        [System.NonSerialized] private readonly Dictionary<string, float> _inputs = new Dictionary<string, float>();
        [System.NonSerialized] internal Dictionary<string, float> rendered = new Dictionary<string, float>();

        public void SetInputFloat(string input, float value) => _inputs[input] = value;

        public void QueueForRender() => Substance.Queue.Add(this);

        internal void Render() => rendered = new Dictionary<string, float>(_inputs);
    }

    public static class Substance
    {
        internal static readonly HashSet<SubstanceGraph> Queue = new HashSet<SubstanceGraph>();

        /// <summary>Renders every queued graph and empties the queue.</summary>
        public static void RenderSubstancesAsync()
        {
            foreach (var graph in Queue)
                if (graph != null) graph.Render();
            Queue.Clear();
        }
    }
}
