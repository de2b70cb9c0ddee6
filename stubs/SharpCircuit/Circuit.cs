// Stand-in for the SharpCircuit library: the circuit and its solver.
// Each doTick() advances the circuit by TimeStep seconds (one frame of the caller) with modified
// nodal analysis: node voltages plus one current per voltage-source-like branch (sources, wires),
// solved by Gaussian elimination. Leads not joined to anything float; every part of the circuit
// not tied to ground gets a reference node of 0 V (a source's positive lead where there is one,
// so its negative lead reads -V, as the field indicator takes it).
using System;
using System.Collections.Generic;

namespace SharpCircuit
{
    public class Circuit
    {
        // A terminal of an element; Connect joins two leads into one node.
        public class Lead
        {
            public readonly ICircuitElement elem;
            public readonly int ndx;

            internal Lead(ICircuitElement elem, int ndx)
            {
                this.elem = elem;
                this.ndx = ndx;
            }
        }

        // Simulated seconds per tick: the callers tick once per frame (1/60 s by default).
        internal const double TimeStep = 1.0 / 60.0;

        public List<ICircuitElement> elements = new List<ICircuitElement>();

        private readonly List<(Lead a, Lead b)> _connections = new List<(Lead, Lead)>();
        private bool _analyzed;
        private int[] _nodeVar;   // matrix column of a node, -1 for a reference node
        private int _varCount;    // node columns; branch currents follow them
        private int _branchCount;
        private double[,] _a;
        private double[] _b;

        public T Create<T>() where T : ICircuitElement, new()
        {
            T elem = new T();
            AddElement(elem);
            return elem;
        }

        public void AddElement(ICircuitElement elem)
        {
            if (!elements.Contains(elem)) elements.Add(elem);
            _analyzed = false;
        }

        public void Connect(Lead a, Lead b)
        {
            _connections.Add((a, b));
            _analyzed = false;
        }

        public void needAnalyze() => _analyzed = false;

        /// <summary>The circuit keeps no clock of its own: each tick is one step from the state it holds.</summary>
        public void resetTime() { }

        public void doTick()
        {
            if (!_analyzed) analyze();
            int size = _varCount + _branchCount;
            _a = new double[size, size];
            _b = new double[size];
            foreach (CircuitElement e in elements) e.stamp(this);
            double[] x = Solve(_a, _b);
            foreach (CircuitElement e in elements)
            {
                for (int i = 0; i < e.nodes.Length; i++)
                    e.volts[i] = _nodeVar[e.nodes[i]] < 0 ? 0 : x[_nodeVar[e.nodes[i]]];
                if (e.isVoltageSource) e.current = x[_varCount + e.branch];
                e.commit(this);
            }
        }

        // Numbers the nodes, checks for loops of zero-resistance branches and picks the reference nodes.
        private void analyze()
        {
            // Leads joined by Connect (or to ground) share a node; set 0 is ground.
            var leadIndex = new Dictionary<Lead, int>();
            foreach (CircuitElement e in elements)
                foreach (Lead l in e.leads)
                    leadIndex[l] = leadIndex.Count + 1;
            int[] leadSet = NewSets(leadIndex.Count + 1);
            foreach (var (a, b) in _connections)
                if (leadIndex.TryGetValue(a, out int i) && leadIndex.TryGetValue(b, out int j))
                    Union(leadSet, i, j);
            foreach (CircuitElement e in elements)
                for (int i = 0; i < e.leads.Length; i++)
                    if (e.isGroundLead(i)) Union(leadSet, leadIndex[e.leads[i]], 0);

            var rootToNode = new Dictionary<int, int> { [Find(leadSet, 0)] = 0 };
            foreach (CircuitElement e in elements)
                for (int i = 0; i < e.leads.Length; i++)
                {
                    int root = Find(leadSet, leadIndex[e.leads[i]]);
                    if (!rootToNode.TryGetValue(root, out int node)) rootToNode[root] = node = rootToNode.Count;
                    e.nodes[i] = node;
                }
            int nodeCount = rootToNode.Count;

            // A source or wire whose two ends are already joined by sources and wires closes a loop
            // with no resistance: its current could be anything.
            int[] sourceSet = NewSets(nodeCount);
            _branchCount = 0;
            foreach (CircuitElement e in elements)
            {
                if (!e.isVoltageSource) continue;
                if (Find(sourceSet, e.nodes[0]) == Find(sourceSet, e.nodes[1]))
                    throw new Exception("Voltage source/wire loop with no resistance!");
                Union(sourceSet, e.nodes[0], e.nodes[1]);
                e.branch = _branchCount++;
            }

            // One reference node per connected part: ground, else a source's positive lead, else its first node.
            int[] partSet = NewSets(nodeCount);
            foreach (CircuitElement e in elements)
                for (int i = 1; i < e.nodes.Length; i++)
                    Union(partSet, e.nodes[0], e.nodes[i]);
            var candidates = new List<int> { 0 };
            foreach (CircuitElement e in elements)
                if (e is DCVoltageSource) candidates.Add(e.nodes[0]);
            for (int n = 0; n < nodeCount; n++) candidates.Add(n);
            var referencedParts = new HashSet<int>();
            var isReference = new bool[nodeCount];
            foreach (int n in candidates)
                if (referencedParts.Add(Find(partSet, n))) isReference[n] = true;
            _nodeVar = new int[nodeCount];
            _varCount = 0;
            for (int n = 0; n < nodeCount; n++)
                _nodeVar[n] = isReference[n] ? -1 : _varCount++;
            _analyzed = true;
        }

        // Conductance g between two nodes.
        internal void stampConductance(int n1, int n2, double g)
        {
            int a = _nodeVar[n1], b = _nodeVar[n2];
            if (a >= 0) _a[a, a] += g;
            if (b >= 0) _a[b, b] += g;
            if (a >= 0 && b >= 0)
            {
                _a[a, b] -= g;
                _a[b, a] -= g;
            }
        }

        // A fixed current i flowing through the element from node n1 to node n2.
        internal void stampCurrentSource(int n1, int n2, double i)
        {
            int a = _nodeVar[n1], b = _nodeVar[n2];
            if (a >= 0) _b[a] -= i;
            if (b >= 0) _b[b] += i;
        }

        // V(n1) - V(n2) = v, with the branch current (from n1 to n2 through the element) as unknown.
        internal void stampVoltageSource(int n1, int n2, int branch, double v)
        {
            int k = _varCount + branch, a = _nodeVar[n1], b = _nodeVar[n2];
            if (a >= 0)
            {
                _a[a, k] += 1;
                _a[k, a] += 1;
            }
            if (b >= 0)
            {
                _a[b, k] -= 1;
                _a[k, b] -= 1;
            }
            _b[k] += v;
        }

        // Gaussian elimination with partial pivoting; a and b are overwritten.
        private static double[] Solve(double[,] a, double[] b)
        {
            int n = b.Length;
            for (int col = 0; col < n; col++)
            {
                int p = col;
                for (int r = col + 1; r < n; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[p, col])) p = r;
                if (a[p, col] == 0 || double.IsNaN(a[p, col])) throw new Exception("Singular matrix!");
                for (int c = 0; c < n; c++) (a[col, c], a[p, c]) = (a[p, c], a[col, c]);
                (b[col], b[p]) = (b[p], b[col]);
                for (int r = col + 1; r < n; r++)
                {
                    double f = a[r, col] / a[col, col];
                    for (int c = col; c < n; c++) a[r, c] -= f * a[col, c];
                    b[r] -= f * b[col];
                }
            }
            double[] x = new double[n];
            for (int r = n - 1; r >= 0; r--)
            {
                double s = b[r];
                for (int c = r + 1; c < n; c++) s -= a[r, c] * x[c];
                x[r] = s / a[r, r];
            }
            return x;
        }

        private static int[] NewSets(int count)
        {
            int[] parent = new int[count];
            for (int i = 0; i < count; i++) parent[i] = i;
            return parent;
        }

        private static int Find(int[] parent, int i)
        {
            while (parent[i] != i) i = parent[i] = parent[parent[i]];
            return i;
        }

        private static void Union(int[] parent, int i, int j) => parent[Find(parent, i)] = Find(parent, j);
    }
}
