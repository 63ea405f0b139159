// Stand-in for the Triangle.NET library (TriangleNet): Delaunay triangulation of a point set
// (Bowyer-Watson with ghost triangles, exact for the grid coordinates the generator uses).
using System;
using System.Collections.Generic;
using TriangleNet.Geometry;

namespace TriangleNet
{
    public interface IMesh
    {
        IEnumerable<Edge> Edges { get; }
    }

    public class Mesh : IMesh
    {
        // Every input vertex by its id (its index in the polygon), duplicates included.
        public Dictionary<int, Vertex> vertices = new Dictionary<int, Vertex>();

        private readonly List<Edge> _edges = new List<Edge>();

        // Each undirected edge of the triangulation once, ordered by (P0, P1) with P0 < P1.
        public IEnumerable<Edge> Edges { get { return _edges; } }

        internal void AddEdge(int p0, int p1)
        {
            _edges.Add(new Edge(p0, p1));
        }
    }
}

namespace TriangleNet.Meshing
{
    // Options are kept; for a point set without segments they do not change the result.
    public class ConstraintOptions
    {
        public bool ConformingDelaunay { get; set; }
        public bool Convex { get; set; }
        public int SegmentSplitting { get; set; }
    }
}

namespace TriangleNet.Geometry
{
    public class Vertex
    {
        public int id;
        public double x;
        public double y;

        public Vertex(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public int ID { get { return id; } }
        public double X { get { return x; } }
        public double Y { get { return y; } }

        public override string ToString()
        {
            return "[" + id + "] (" + x + ", " + y + ")";
        }
    }

    public class Edge
    {
        public Edge(int p0, int p1)
        {
            P0 = p0;
            P1 = p1;
        }

        public int P0 { get; private set; }
        public int P1 { get; private set; }
    }

    public class Polygon
    {
        public List<Vertex> Points { get; } = new List<Vertex>();

        public void Add(Vertex vertex)
        {
            Points.Add(vertex);
        }
    }

    public static class ExtensionMethods
    {
        public static IMesh Triangulate(this Polygon polygon, Meshing.ConstraintOptions options)
        {
            Mesh mesh = new Mesh();
            List<Vertex> points = polygon.Points;
            for (int i = 0; i < points.Count; i++)
            {
                points[i].id = i;
                mesh.vertices[i] = points[i];
            }

            // Coincident points: only the first one takes part.
            var seen = new HashSet<(double, double)>();
            var distinct = new List<int>();
            for (int i = 0; i < points.Count; i++)
            {
                if (seen.Add((points[i].x, points[i].y)))
                {
                    distinct.Add(i);
                }
            }

            var edges = new SortedSet<(int, int)>();
            new Delaunay(points).Run(distinct, edges);
            foreach (var e in edges)
            {
                mesh.AddEdge(e.Item1, e.Item2);
            }
            return mesh;
        }
    }

    // Bowyer-Watson. Hull edges carry ghost triangles (u, v, Ghost) whose outside is left of u->v,
    // so no super triangle (and no rounding from huge coordinates) is needed.
    internal class Delaunay
    {
        private const int Ghost = -1;

        private readonly List<Vertex> _p;
        private readonly List<int[]> _tris = new List<int[]>();

        public Delaunay(List<Vertex> points)
        {
            _p = points;
        }

        public void Run(List<int> ids, SortedSet<(int, int)> edges)
        {
            if (ids.Count < 2)
            {
                return;
            }

            int a = ids[0], b = ids[1], third = -1;
            for (int k = 2; k < ids.Count; k++)
            {
                if (Orient(a, b, ids[k]) != 0.0)
                {
                    third = k;
                    break;
                }
            }

            if (third < 0)
            {
                ChainCollinear(ids, edges);
                return;
            }

            int c = ids[third];
            if (Orient(a, b, c) < 0.0)
            {
                int t = b;
                b = c;
                c = t;
            }
            _tris.Add(new[] { a, b, c });
            _tris.Add(new[] { b, a, Ghost });
            _tris.Add(new[] { c, b, Ghost });
            _tris.Add(new[] { a, c, Ghost });

            for (int k = 2; k < ids.Count; k++)
            {
                if (k != third)
                {
                    Insert(ids[k]);
                }
            }

            foreach (int[] t in _tris)
            {
                for (int i = 0; i < 3; i++)
                {
                    int u = t[i], v = t[(i + 1) % 3];
                    if (u != Ghost && v != Ghost)
                    {
                        edges.Add(u < v ? (u, v) : (v, u));
                    }
                }
            }
        }

        private void Insert(int p)
        {
            var cavity = new List<int[]>();
            var keep = new List<int[]>();
            foreach (int[] t in _tris)
            {
                if (InCircumdisk(t, p))
                {
                    cavity.Add(t);
                }
                else
                {
                    keep.Add(t);
                }
            }

            // Boundary edges of the cavity: directed edges whose reverse is not in the cavity.
            var directed = new HashSet<(int, int)>();
            foreach (int[] t in cavity)
            {
                for (int i = 0; i < 3; i++)
                {
                    directed.Add((t[i], t[(i + 1) % 3]));
                }
            }

            _tris.Clear();
            _tris.AddRange(keep);
            foreach (int[] t in cavity)
            {
                for (int i = 0; i < 3; i++)
                {
                    int u = t[i], v = t[(i + 1) % 3];
                    if (directed.Contains((v, u)))
                    {
                        continue;
                    }
                    // New triangle (u, v, p), written with the ghost last when there is one.
                    if (u == Ghost)
                    {
                        _tris.Add(new[] { v, p, Ghost });
                    }
                    else if (v == Ghost)
                    {
                        _tris.Add(new[] { p, u, Ghost });
                    }
                    else
                    {
                        _tris.Add(new[] { u, v, p });
                    }
                }
            }
        }

        private bool InCircumdisk(int[] t, int p)
        {
            if (t[2] == Ghost)
            {
                double o = Orient(t[0], t[1], p);
                if (o > 0.0)
                {
                    return true;
                }
                if (o < 0.0)
                {
                    return false;
                }
                // On the hull edge's line: inside only on the open edge itself.
                Vertex u = _p[t[0]], v = _p[t[1]], q = _p[p];
                double d1 = (q.x - u.x) * (v.x - u.x) + (q.y - u.y) * (v.y - u.y);
                double d2 = (q.x - v.x) * (u.x - v.x) + (q.y - v.y) * (u.y - v.y);
                return d1 > 0.0 && d2 > 0.0;
            }
            return InCircle(t[0], t[1], t[2], p) > 0.0;
        }

        // > 0 when c is left of a->b.
        private double Orient(int a, int b, int c)
        {
            Vertex pa = _p[a], pb = _p[b], pc = _p[c];
            return (pb.x - pa.x) * (pc.y - pa.y) - (pb.y - pa.y) * (pc.x - pa.x);
        }

        // > 0 when d is strictly inside the circle through the counter-clockwise a, b, c.
        private double InCircle(int a, int b, int c, int d)
        {
            Vertex pd = _p[d];
            double adx = _p[a].x - pd.x, ady = _p[a].y - pd.y;
            double bdx = _p[b].x - pd.x, bdy = _p[b].y - pd.y;
            double cdx = _p[c].x - pd.x, cdy = _p[c].y - pd.y;
            double ad = adx * adx + ady * ady;
            double bd = bdx * bdx + bdy * bdy;
            double cd = cdx * cdx + cdy * cdy;
            return adx * (bdy * cd - bd * cdy) - ady * (bdx * cd - bd * cdx) + ad * (bdx * cdy - bdy * cdx);
        }

        // All points on one line: join neighbours along it.
        private void ChainCollinear(List<int> ids, SortedSet<(int, int)> edges)
        {
            Vertex o = _p[ids[0]], d = _p[ids[1]];
            double dx = d.x - o.x, dy = d.y - o.y;
            var sorted = new List<int>(ids);
            sorted.Sort((i, j) =>
            {
                double ti = (_p[i].x - o.x) * dx + (_p[i].y - o.y) * dy;
                double tj = (_p[j].x - o.x) * dx + (_p[j].y - o.y) * dy;
                return ti.CompareTo(tj);
            });
            for (int i = 0; i + 1 < sorted.Count; i++)
            {
                int u = sorted[i], v = sorted[i + 1];
                edges.Add(u < v ? (u, v) : (v, u));
            }
        }
    }
}
