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
        [System.NonSerialized] internal readonly Dictionary<string, float> Inputs = new Dictionary<string, float>();
        [System.NonSerialized] private readonly Dictionary<string, float> _rendered = new Dictionary<string, float>();

        /// <summary>How many times the graph was rendered.</summary>
        public int renderCount { get; private set; }

        public void SetInputFloat(string input, float value) => Inputs[input] = value;

        public float GetInputFloat(string input) => Inputs.TryGetValue(input, out var v) ? v : 0f;

        /// <summary>The value of an input as last rendered.</summary>
        public float GetRenderedFloat(string input) => _rendered.TryGetValue(input, out var v) ? v : 0f;

        public void QueueForRender() => Substance.Queue(this);

        internal void Render()
        {
            _rendered.Clear();
            foreach (var pair in Inputs) _rendered[pair.Key] = pair.Value;
            renderCount++;
        }
    }

    public static class Substance
    {
        private static readonly List<SubstanceGraph> RenderQueue = new List<SubstanceGraph>();

        internal static void Queue(SubstanceGraph graph)
        {
            if (!RenderQueue.Contains(graph)) RenderQueue.Add(graph);
        }

        /// <summary>Renders every queued graph and empties the queue.</summary>
        public static void RenderSubstancesAsync()
        {
            var queued = RenderQueue.ToArray();
            RenderQueue.Clear();
            foreach (var graph in queued)
                if (graph != null) graph.Render();
        }
    }
}
