// Stand-in for the PrimAlgorithm library: an undirected weighted graph and Prim's minimum
// spanning tree.
using System;
using System.Collections.Generic;

namespace PrimAlgorithm
{
    public class Graph<T>
    {
        public class Node
        {
            public T context;

            // Neighbour -> edge weight.
            internal Dictionary<Node, int> neighbours = new Dictionary<Node, int>();

            internal int index;

            public Node(T context)
            {
                this.context = context;
            }

            public override string ToString()
            {
                return "Node(" + context + ")";
            }
        }

        internal List<Node> nodes = new List<Node>();

        public Graph(IEnumerable<T> values)
        {
            foreach (T value in values)
            {
                Node n = new Node(value);
                n.index = nodes.Count;
                nodes.Add(n);
            }
        }

        // The first node holding value, or null.
        public Node FindVertex(T value)
        {
            EqualityComparer<T> eq = EqualityComparer<T>.Default;
            foreach (Node n in nodes)
            {
                if (eq.Equals(n.context, value))
                {
                    return n;
                }
            }
            return null;
        }
    }

    public class GraphController
    {
        public static GraphController Controller { get; } = new GraphController();

        // Undirected edge between the nodes holding from and to; a second call replaces the weight.
        public void SetEdge<T>(Graph<T> graph, T from, T to, int weight)
        {
            Graph<T>.Node a = graph.FindVertex(from);
            Graph<T>.Node b = graph.FindVertex(to);
            if (a == null || b == null)
            {
                throw new ArgumentException("SetEdge: no node holds " + (a == null ? from : to));
            }
            if (a == b)
            {
                return;
            }
            a.neighbours[b] = weight;
            b.neighbours[a] = weight;
        }
    }

    public class Prim<T>
    {
        // Fills previous with child -> parent for every node the tree reaches from start, in the
        // order they join the tree; start itself is not a key. Ties go to the earlier node.
        public void prim(Graph<T> graph, Graph<T>.Node start, ref Dictionary<Graph<T>.Node, Graph<T>.Node> previous)
        {
            if (previous == null)
            {
                previous = new Dictionary<Graph<T>.Node, Graph<T>.Node>();
            }
            if (start == null)
            {
                return;
            }

            int n = graph.nodes.Count;
            var inTree = new bool[n];
            var key = new long[n];
            var parent = new Graph<T>.Node[n];
            for (int i = 0; i < n; i++)
            {
                key[i] = long.MaxValue;
            }

            Graph<T>.Node current = start;
            inTree[start.index] = true;
            while (true)
            {
                foreach (var kv in current.neighbours)
                {
                    int j = kv.Key.index;
                    if (!inTree[j] && kv.Value < key[j])
                    {
                        key[j] = kv.Value;
                        parent[j] = current;
                    }
                }

                int best = -1;
                for (int i = 0; i < n; i++)
                {
                    if (!inTree[i] && parent[i] != null && (best < 0 || key[i] < key[best]))
                    {
                        best = i;
                    }
                }
                if (best < 0)
                {
                    break;
                }

                inTree[best] = true;
                current = graph.nodes[best];
                previous[current] = parent[best];
            }
        }
    }
}
