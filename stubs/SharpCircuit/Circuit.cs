// Stand-in for the SharpCircuit library: the circuit and its solver.
// Written from the callers in src/ only; it is not the published library.
// Each doTick() advances the circuit by timeStep seconds (one frame of the caller) with modified
// nodal analysis: node voltages plus one current per voltage-source-like branch (sources, wires),
// solved with a dense Gaussian elimination. Inductors use the backward-Euler companion model.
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

        private const string LoopMessage = "Voltage source/wire loop with no resistance!";

        // Simulated seconds per tick. The callers tick once per frame (1/60 s by default).
        public double timeStep = 1.0 / 60.0;

        public double time { get; private set; }

        public List<ICircuitElement> elements = new List<ICircuitElement>();

        private readonly List<Lead[]> _connections = new List<Lead[]>();
        private bool _analyzed;

        // Node of each element lead is kept in the element; node 0 is ground.
        private int _nodeCount;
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
            if (!(elem is CircuitElement))
                throw new ArgumentException("Not a SharpCircuit element: " + elem);
            if (!elements.Contains(elem))
                elements.Add(elem);
            _analyzed = false;
        }

        public void Connect(Lead a, Lead b)
        {
            _connections.Add(new Lead[] { a, b });
            _analyzed = false;
        }

        public void needAnalyze()
        {
            _analyzed = false;
        }

        public void resetTime()
        {
            time = 0;
        }

        public void doTick()
        {
            if (!_analyzed)
                analyze();

            int size = _varCount + _branchCount;
            _a = new double[size, size];
            _b = new double[size];
            foreach (CircuitElement e in elements)
                e.stamp(this);

            double[] x = Solve(_a, _b);

            foreach (CircuitElement e in elements)
            {
                for (int i = 0; i < e.nodes.Length; i++)
                {
                    int v = _nodeVar[e.nodes[i]];
                    e.volts[i] = v < 0 ? 0 : x[v];
                }
                if (e.isVoltageSource)
                    e.current = x[_varCount + e.branch];
                e.commit(this);
            }

            time += timeStep;
        }

        // Numbers the nodes, checks for loops of zero-resistance branches and picks one
        // reference node for every part of the circuit that is not tied to ground.
        private void analyze()
        {
            // Leads joined by Connect (or to ground) share a node.
            Dictionary<Lead, int> leadIndex = new Dictionary<Lead, int>();
            foreach (CircuitElement e in elements)
                foreach (Lead l in e.leads)
                    leadIndex[l] = leadIndex.Count + 1; // 0 stands for ground
            int[] leadSet = NewSets(leadIndex.Count + 1);
            foreach (Lead[] c in _connections)
            {
                int i, j;
                if (leadIndex.TryGetValue(c[0], out i) && leadIndex.TryGetValue(c[1], out j))
                    Union(leadSet, i, j);
            }
            foreach (CircuitElement e in elements)
                for (int i = 0; i < e.leads.Length; i++)
                    if (e.isGroundLead(i))
                        Union(leadSet, leadIndex[e.leads[i]], 0);

            Dictionary<int, int> rootToNode = new Dictionary<int, int>();
            rootToNode[Find(leadSet, 0)] = 0;
            foreach (CircuitElement e in elements)
            {
                for (int i = 0; i < e.leads.Length; i++)
                {
                    int root = Find(leadSet, leadIndex[e.leads[i]]);
                    int node;
                    if (!rootToNode.TryGetValue(root, out node))
                    {
                        node = rootToNode.Count;
                        rootToNode[root] = node;
                    }
                    e.nodes[i] = node;
                }
            }
            _nodeCount = rootToNode.Count;

            // A source or wire whose two ends are already joined by sources and wires closes a
            // loop with no resistance: its current could be anything.
            int[] sourceSet = NewSets(_nodeCount);
            _branchCount = 0;
            foreach (CircuitElement e in elements)
            {
                if (!e.isVoltageSource)
                    continue;
                if (Find(sourceSet, e.nodes[0]) == Find(sourceSet, e.nodes[1]))
                    throw new Exception(LoopMessage);
                Union(sourceSet, e.nodes[0], e.nodes[1]);
                e.branch = _branchCount++;
            }

            // Parts not joined to ground float: one node of each becomes its reference (0 V).
            // A source's negative lead is preferred, so readings are taken from the minus pole.
            int[] partSet = NewSets(_nodeCount);
            foreach (CircuitElement e in elements)
                for (int i = 1; i < e.nodes.Length; i++)
                    Union(partSet, e.nodes[0], e.nodes[i]);
            bool[] partHasReference = new bool[_nodeCount];
            bool[] isReference = new bool[_nodeCount];
            partHasReference[Find(partSet, 0)] = true;
            isReference[0] = true;
            foreach (CircuitElement e in elements)
            {
                DCVoltageSource source = e as DCVoltageSource;
                if (source != null)
                    MakeReference(partSet, partHasReference, isReference, source.nodes[1]);
            }
            for (int n = 0; n < _nodeCount; n++)
                MakeReference(partSet, partHasReference, isReference, n);

            _nodeVar = new int[_nodeCount];
            _varCount = 0;
            for (int n = 0; n < _nodeCount; n++)
                _nodeVar[n] = isReference[n] ? -1 : _varCount++;

            _analyzed = true;
        }

        private static void MakeReference(int[] partSet, bool[] partHasReference, bool[] isReference, int node)
        {
            int part = Find(partSet, node);
            if (partHasReference[part])
                return;
            partHasReference[part] = true;
            isReference[node] = true;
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
            int k = _varCount + branch;
            int a = _nodeVar[n1], b = _nodeVar[n2];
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
                int pivot = col;
                for (int r = col + 1; r < n; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                        pivot = r;
                if (a[pivot, col] == 0 || double.IsNaN(a[pivot, col]))
                    throw new Exception("Singular matrix!");
                if (pivot != col)
                {
                    for (int c = 0; c < n; c++)
                    {
                        double t = a[col, c];
                        a[col, c] = a[pivot, c];
                        a[pivot, c] = t;
                    }
                    double tb = b[col];
                    b[col] = b[pivot];
                    b[pivot] = tb;
                }
                for (int r = col + 1; r < n; r++)
                {
                    double f = a[r, col] / a[col, col];
                    if (f == 0)
                        continue;
                    for (int c = col; c < n; c++)
                        a[r, c] -= f * a[col, c];
                    b[r] -= f * b[col];
                }
            }
            double[] x = new double[n];
            for (int r = n - 1; r >= 0; r--)
            {
                double s = b[r];
                for (int c = r + 1; c < n; c++)
                    s -= a[r, c] * x[c];
                x[r] = s / a[r, r];
            }
            return x;
        }

        private static int[] NewSets(int count)
        {
            int[] parent = new int[count];
            for (int i = 0; i < count; i++)
                parent[i] = i;
            return parent;
        }

        private static int Find(int[] parent, int i)
        {
            while (parent[i] != i)
            {
                parent[i] = parent[parent[i]];
                i = parent[i];
            }
            return i;
        }

        private static void Union(int[] parent, int i, int j)
        {
            parent[Find(parent, i)] = Find(parent, j);
        }
    }
}
