/*
 * Builds a triangle mesh for a thick polyline on a Unity UI canvas. FillBuffers drops repeated
 * points and computes a unit tangent and normal for each segment. It then classifies every kept
 * point as a corner (end, straight, turnback, clockwise or counter-clockwise turn, or welded) and
 * adds join, cap and edge vertices before the triangles that stitch them together. Each vertex
 * stores its offset from the centerline in UV0 and a gradient color based on its distance along
 * the line; feathering later uses that offset to extrude transparent fringes. Index, segment and
 * corner buffers share one layout: corner i belongs to kept point i, and segment i joins kept
 * points i-1 and i. Each stage reads vertex indices written by earlier stages, so their order in
 * FillBuffers matters.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.Graphing.UI
{
    /// <summary>
    /// A GameObject holds at most one of these, and its mesh is drawn through the required
    /// CanvasRenderer.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("UI/Graphing/Line Plot")]
    [RequireComponent(typeof(CanvasRenderer))]
    public class LinePlot : Plot
    {
        /// <summary>
        /// End treatment. None leaves a flat end at the point, Round adds a half-circle fan, and
        /// Square extends a rectangle half the width past the point.
        /// </summary>
        public enum CapStyle : byte
        {
            None,
            Round,
            Square
        }
        
        /// <summary>
        /// Fill on the outer side of a turn. Bevel adds one triangle, Miter a pointed extension and
        /// Arc a fan of rim vertices. With None, AddCornerTriangles is not run at all.
        /// </summary>
        public enum JoinStyle : byte
        {
            None,
            Miter,
            Bevel,
            Arc
        }

        /// <summary>
        /// Used when a miter is longer than the limit allows: the tip is cut flat (Bevel) or
        /// rounded with an arc (Arc).
        /// </summary>
        public enum MiterLimitStyle : byte
        {
            Bevel,
            Arc
        }

        /// <summary>
        /// Per-point classification. Terminal marks the first and last point, Parallel a straight
        /// continuation and Reverse a turn back of about 180 degrees. CW and CCW give the turn
        /// direction; heading +x and then -y is CW. Welded marks a shallow turn whose edge vertices
        /// get merged.
        /// </summary>
        public enum Winding : byte
        {
            Terminal,
            Parallel,
            Reverse,
            CW,
            CCW,
            Welded
        }
        
        /// <summary>
        /// Name and elapsed milliseconds of one FillBuffers stage, serialized so the timings of the
        /// last rebuild can be inspected.
        /// </summary>
        [Serializable]
        private struct StopwatchSegment
        {
            public string name;
            public double duration;
        }
        
        /// <summary>
        /// Direction data for one segment; tangent and normal are unit length, and the normal is
        /// the tangent turned 90 degrees counter-clockwise, pointing to the left of travel.
        /// </summary>
        public struct Segment
        {
            public Vector2 tangent;
            public Vector2 normal;
            public float length;
        }
        
        /// <summary>
        /// Vertex indices gathered around one kept point, with -1 meaning not created. lhs and rhs
        /// are the +normal and -normal edge vertices of the arriving (incoming) and leaving
        /// (outgoing) segment. first/last join bound a run of consecutive join vertices, pivot is
        /// the fan center, and length is the distance along the line to this point.
        /// </summary>
        public struct Corner
        {
            public Winding winding;
            public Vector2 elbow;
            public float length;
            public int lhsIncomingVertexIndex;
            public int lhsOutgoingVertexIndex;
            public int rhsIncomingVertexIndex;
            public int rhsOutgoingVertexIndex;
            public int pivotVertexIndex;
            public int firstJoinVertexIndex;
            public int lastJoinVertexIndex;
            public int elbowVertexIndex;
        }

        /// <summary>
        /// Lets AddCornerTriangles pick AddTriangleCW or AddTriangleCCW once per corner and reuse
        /// it for every triangle of that corner's fan.
        /// </summary>
        public delegate void TriangleFunction(int v0, int v1, int v2);
        
        #region FIELDS
        /// <summary>
        /// Full stroke thickness in canvas units; vertices sit half of this on each side of the
        /// centerline.
        /// </summary>
        [SerializeField]
        protected float m_Width = 1f;

        /// <summary>
        /// Width of the transparent fringe added by AddFeathering, in the same units as the stroke
        /// width.
        /// </summary>
        [SerializeField]
        protected float m_FeatherWidth = 0.5f;

        [SerializeField]
        protected bool m_Feather;

        /// <summary>
        /// Z coordinate written into every vertex position.
        /// </summary>
        [SerializeField]
        private float m_Depth;

        [SerializeField]
        private CapStyle m_CapStyle = CapStyle.Square;

        /// <summary>
        /// Round caps take ceil(angle * density) steps, so 0.1 gives 18 steps across a 180 degree
        /// cap. Limited miters with Arc style also read this value through m_JoinMiterLimitPhi.
        /// </summary>
        [SerializeField, Tooltip("Corner segments per degree of arc curvature.")]
        private float m_CapArcSegmentDensity = 0.1f;

        [SerializeField]
        private JoinStyle m_JoinStyle = JoinStyle.Bevel;

        /// <summary>
        /// Arc joins use 0.1 to split a 90 degree turn into 9 steps; zero makes
        /// DetermineEffectiveJoinStyle fall back to Bevel.
        /// </summary>
        [SerializeField, Tooltip("Corner segments per degree of arc curvature.")]
        private float m_JoinArcSegmentDensity = 0.1f;
        
        /// <summary>
        /// 0 keeps arc vertices on the circle, and 1 moves them fully onto the miter tip; at 1,
        /// DetermineEffectiveJoinStyle switches to Miter.
        /// </summary>
        [SerializeField, Tooltip("Interpolation towards miter point.")]
        private float m_JoinArcMiterInterpolationParameter;

        [SerializeField, Tooltip("Impose a maximum length for miters to extend?")]
        private bool m_JoinMiterLimit = true;

        /// <summary>
        /// Multiplied by half the width. With width 2 and factor 1.618, the tip may lie at most
        /// 1.618 units from the point where the incoming outer edge reaches the corner.
        /// </summary>
        [SerializeField, Tooltip("Maximum length for a miter to extend before it will be truncated.")]
        private float m_JoinMiterLimitFactor = 1.618f;
        
        [SerializeField, Tooltip("Fallback style with which to truncate an over-long miter.")]
        private MiterLimitStyle m_JoinMiterLimitStyle = MiterLimitStyle.Bevel;

        /// <summary>
        /// Enables merging the incoming and outgoing edge vertices at shallow turns; see
        /// m_WeldJoinThreshold.
        /// </summary>
        [SerializeField]
        private bool m_WeldJoins = true;

        /// <summary>
        /// Compared with the dot product of the unit tangents, which is the cosine of the turn
        /// angle; 0.9 welds turns of up to about 25.8 degrees.
        /// </summary>
        [SerializeField]
        private float m_WeldJoinThreshold = 0.9f;

        /// <summary>
        /// When set, a turn shares one vertex on its inner side instead of two edge vertices, and
        /// that vertex also serves as the fan center.
        /// </summary>
        [SerializeField]
        private bool m_Elbows;

        [SerializeField]
        private List<StopwatchSegment> m_StopwatchSegments = new List<StopwatchSegment>();
        #endregion

        #region INTERNAL STATE
        /// <summary>
        /// Sum of all kept segment lengths; dividing by it maps a distance along the line to a
        /// gradient position.
        /// </summary>
        private float m_Length;
        /// <summary>
        /// Half of m_Width; offsets from the centerline are measured in this unit.
        /// </summary>
        private float m_Radius;
        /// <summary>
        /// Ratio m_FeatherWidth / m_Radius, applied to UV0 offsets whose length is about one
        /// radius.
        /// </summary>
        private float m_FeatherRadius;
        /// <summary>
        /// Join style actually used after DetermineEffectiveJoinStyle resolves settings that reduce
        /// to a simpler style.
        /// </summary>
        private JoinStyle m_EffectiveJoinStyle;

        /// <summary>
        /// Indices into m_Points of the kept points; consecutive duplicates are removed.
        /// </summary>
        private List<int> m_IndexBuffer = new List<int>();
        /// <summary>
        /// One entry per kept point plus one padding entry; FillSegmentBuffer explains the layout.
        /// </summary>
        private List<Segment> m_SegmentBuffer = new List<Segment>();
        /// <summary>
        /// One corner per kept point, in m_IndexBuffer order.
        /// </summary>
        private List<Corner> m_CornerBuffer = new List<Corner>();

        /// <summary>
        /// Points one radius inside the flat start and end, set by FixCapNormals when caps are
        /// None.
        /// </summary>
        private Vector2 m_StartInnerPosition;
        private Vector2 m_EndInnerPosition;
        #endregion

        #region VECTOR METHODS
        /// <summary>
        /// Turns 90 degrees clockwise: (1,0) becomes (0,-1); the CCW version turns (1,0) into
        /// (0,1).
        /// </summary>
        private static Vector2 PerpendicularCW(Vector2 vector) { return new(vector.y, -vector.x); }
        private static Vector2 PerpendicularCCW(Vector2 vector) { return new(-vector.y, vector.x); }

        /// <summary>
        /// 2D rotation matrix; positive radians turn counter-clockwise.
        /// </summary>
        private static Vector2 Rotate(Vector2 vector, float radians)
        {
            var cos = Mathf.Cos(radians);
            var sin = Mathf.Sin(radians);
            return new Vector2(
                vector.x * cos - vector.y * sin,
                vector.x * sin + vector.y * cos);
        }
        #endregion
        
        #region ALGORITHMS
        /// <summary>
        /// Compares normalized vectors exactly, so only exactly aligned or exactly opposite
        /// directions count as colinear.
        /// </summary>
        private static bool Colinear(Vector2 a, Vector2 b) 
        {
            a = a.normalized;
            b = b.normalized;
            return a == b || a == -b;
        }
        #endregion
        
        #region GEOMETRY
        /// <summary>
        /// Intersection of the infinite line through a0,a1 with the line through b0,b1, using the
        /// determinant formula. Parallel lines make the shared denominator zero, so the result is
        /// not a finite point; callers test for NaN and choose a fallback.
        /// </summary>
        private Vector2 IntersectUnchecked(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1) 
        {
            return new Vector2(
            ((a0.x * a1.y - a0.y * a1.x) * (b0.x - b1.x) - (b0.x * b1.y - b0.y * b1.x) * (a0.x - a1.x)) / ((a0.x - a1.x) * (b0.y - b1.y) - (a0.y - a1.y) * (b0.x - b1.x)),
            ((a0.x * a1.y - a0.y * a1.x) * (b0.y - b1.y) - (b0.x * b1.y - b0.y * b1.x) * (a0.y - a1.y)) / ((a0.x - a1.x) * (b0.y - b1.y) - (a0.y - a1.y) * (b0.x - b1.x)));
        }

        /// <summary>
        /// Same formula in double precision after multiplying all coordinates by scale, dividing
        /// the result back at the end. Callers use it as a retry when the float version yields NaN.
        /// </summary>
        private Vector2 IntersectUncheckedDouble(Vector2 a0f, Vector2 a1f, Vector2 b0f, Vector2 b1f, double scale) 
        {
            double2 a0 = a0f.AsDouble2();
            double2 a1 = a1f.AsDouble2();
            double2 b0 = b0f.AsDouble2();
            double2 b1 = b1f.AsDouble2();
            a0 *= scale;
            a1 *= scale;
            b0 *= scale;
            b1 *= scale;
            return (new double2(
            ((a0.x * a1.y - a0.y * a1.x) * (b0.x - b1.x) - (b0.x * b1.y - b0.y * b1.x) * (a0.x - a1.x)) / ((a0.x - a1.x) * (b0.y - b1.y) - (a0.y - a1.y) * (b0.x - b1.x)),
            ((a0.x * a1.y - a0.y * a1.x) * (b0.y - b1.y) - (b0.x * b1.y - b0.y * b1.x) * (a0.y - a1.y)) / ((a0.x - a1.x) * (b0.y - b1.y) - (a0.y - a1.y) * (b0.x - b1.x))) / scale).AsVector2();
        }
        #endregion
        
        #region CONVERGENT METHODS
        /// <summary>
        /// Returns true when either component is NaN; infinite components return false.
        /// </summary>
        private bool CheckNaN(ref Vector2 vector, string message)
        {
            if (float.IsNaN(vector.x) || float.IsNaN(vector.y))
            {
                return true;
            }

            return false;
        }

        private void DebugDrawIntersection(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 n0, Vector2 n1, Vector2 l0, Vector2 l1, Vector2 k0, Vector2 k1)
        {
        }

        /// <summary>
        /// Intersects the incoming centerline shifted by -n0 with the outgoing centerline shifted
        /// by -n1. Callers scale the normals toward the outer side of the turn, so this is where
        /// the two inner edges cross. If the intersection is NaN, the result falls back to p1 plus
        /// the average of the normals.
        /// </summary>
        private Vector2 Elbow(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 n0, Vector2 n1)
        {
            Vector2 a = p0 - n0;
            Vector2 b = p1 - n0;
            Vector2 c = p2 - n1;
            Vector2 d = p1 - n1;
            Vector2 r  = IntersectUnchecked(a, b, c, d);
            if (CheckNaN(ref r, "Encountered NaN computing elbow point."))
            {
                DebugDrawIntersection(p0, p1, p2, n0, n1, a, b, c, d);
                r = p1 + (n0 + n1) / 2f;
            }

            return r;
        }

        /// <summary>
        /// Computes UV0 offsets for the two vertices of a bevel edge. It moves from the bevel
        /// midpoint one radius back toward the corner point to get a pivot, and runs a line through
        /// the pivot parallel to the bevel. That line is intersected with the incoming and outgoing
        /// centerlines, and each result runs from one of these intersections to its bevel endpoint.
        /// </summary>
        private (Vector2, Vector2) GetBevelNormals(Vector2 firstBevelPosition, Vector2 lastBevelPosition, Vector2 previousPosition, Vector2 position, Vector2 nextPosition, Vector2 incomingNormal, Vector2 outgoingNormal, Vector2 incomingTangent, Vector2 outgoingTangent, float sign)
        {
            Vector2 averageBevelPosition = (firstBevelPosition + lastBevelPosition) / 2;
            Vector2 direction = (averageBevelPosition - position).normalized;
            Vector2 bevelLine = lastBevelPosition - firstBevelPosition;
            Vector2 pivot = averageBevelPosition - direction * m_Radius;

            // If the intersection yields NaN, retry in double precision, then fall back to a point along the tangent.
            Vector2 newIncomingPosition = IntersectUnchecked(pivot, pivot - bevelLine, previousPosition, position);
            Vector2 newOutgoingPosition = IntersectUnchecked(pivot, pivot + bevelLine, nextPosition, position);
            
            // If the float intersection is NaN, it is retried at 100x scale in double precision;
            // if that also fails, a point one unit back along the incoming tangent is used instead
            // (one unit forward on the outgoing side below).
            if (CheckNaN(ref newIncomingPosition, "Encountered NaN computing bevel normal's incoming intersect position."))
            {                    
                newIncomingPosition = IntersectUncheckedDouble(pivot, pivot - bevelLine, previousPosition, position, 100);
                if (CheckNaN(ref newIncomingPosition, "Encountered NaN after recomputing bevel normal's incoming intersect position."))
                {                        
                    newIncomingPosition = position - incomingTangent;
                }
            }

            if (CheckNaN(ref newOutgoingPosition, "Encountered NaN computing bevel normal's outgoing intersect position."))
            {
                newOutgoingPosition = IntersectUncheckedDouble(pivot, pivot + bevelLine, nextPosition, position, 100);
                if (CheckNaN(ref newOutgoingPosition, "Encountered NaN after recomputing bevel normal's outgoing intersect position."))
                {                        
                    newOutgoingPosition = position + outgoingTangent;
                }                     
            }

            // Vectors run from the centerline intersections out to the bevel corners.
            return (firstBevelPosition - newIncomingPosition, lastBevelPosition - newOutgoingPosition);
        }
        #endregion
        /// <summary>
        /// Appends one vertex to every parallel buffer and returns its index. UV0 holds the offset
        /// from the centerline (zero for centers), UV1 is default and the normal always faces -z.
        /// </summary>
        int AddVertex(Vector2 position, Vector2 normal, Color color)
        {
            m_VertexBuffer.Add(new Vector3(position.x, position.y, m_Depth));
            m_NormalBuffer.Add(Vector3.back);
            m_UV0Buffer.Add(normal);
            m_UV1Buffer.Add(default);
            m_ColorBuffer.Add(color);

            return m_VertexBuffer.Count - 1;
        }
        
        /// <summary>
        /// The color comes from the distance along the line: t = length / m_Length, so 5 units into
        /// a 20-unit line samples the gradient at 0.25. 0/0 gives NaN, which is mapped to 0, and
        /// opacity scales alpha.
        /// </summary>
        private int AddVertex(Vector2 position, float length, Vector2 normal, float opacity = 1)
        {
            float t = length / m_Length;
            if (float.IsNaN(t)) t = 0f;
            
            Color color = m_Gradient.Evaluate(t);
            color.a *= opacity;

            return AddVertex(position, normal, color);
        }

        private void AddTriangleCW(int v0, int v1, int v2)
        {
            m_TriangleBuffer.Add(v0);
            m_TriangleBuffer.Add(v1);
            m_TriangleBuffer.Add(v2);
        }

        /// <summary>
        /// Swapping the first two indices reverses the winding of the same triangle.
        /// </summary>
        private void AddTriangleCCW(int v0, int v1, int v2)
        {
            m_TriangleBuffer.Add(v1);
            m_TriangleBuffer.Add(v0);
            m_TriangleBuffer.Add(v2);
        }

        /// <summary>
        /// Quad for segment i, from the previous corner's outgoing edge pair to this corner's
        /// incoming pair, split along a diagonal into two triangles.
        /// </summary>
        private void AddSegmentQuad(int i)
        {
            var prev = m_CornerBuffer[i - 1];
            var curr = m_CornerBuffer[i];

            AddTriangleCW(prev.lhsOutgoingVertexIndex, curr.lhsIncomingVertexIndex, curr.rhsIncomingVertexIndex);
            AddTriangleCW(curr.rhsIncomingVertexIndex, prev.rhsOutgoingVertexIndex, prev.lhsOutgoingVertexIndex);
        }

        /// <summary>
        /// The end index is exclusive, so segments firstSegmentIndex through preLastSegmentIndex -
        /// 1 are filled.
        /// </summary>
        private void AddSegmentQuads(int firstSegmentIndex, int preLastSegmentIndex)
        {
            for (var i = firstSegmentIndex; i < preLastSegmentIndex; i++) AddSegmentQuad(i);
        }

        /// <summary>
        /// Two triangles from the previous corner's pivot to this corner's incoming edge pair,
        /// meeting at this corner's pivot.
        /// </summary>
        private void AddPointCapStartSegmentTriangle(int i)
        {
            var prev = m_CornerBuffer[i - 1];
            var curr = m_CornerBuffer[i];
            
            AddTriangleCW(prev.pivotVertexIndex, curr.lhsIncomingVertexIndex, curr.pivotVertexIndex);
            AddTriangleCW(curr.rhsIncomingVertexIndex, prev.pivotVertexIndex, curr.pivotVertexIndex);
        }

        /// <summary>
        /// Mirror of the start version: two triangles from this corner's pivot to the previous
        /// corner's outgoing edge pair and pivot.
        /// </summary>
        private void AddPointCapEndSegmentTriangle(int i)
        {
            var prev = m_CornerBuffer[i - 1];
            var curr = m_CornerBuffer[i];

            AddTriangleCW(curr.pivotVertexIndex, prev.rhsOutgoingVertexIndex, prev.pivotVertexIndex);
            AddTriangleCW(prev.lhsOutgoingVertexIndex, curr.pivotVertexIndex, prev.pivotVertexIndex);
        }

        /// <summary>
        /// Extrudes the edge between two existing vertices outward by each vertex's UV0 offset
        /// times m_FeatherRadius, copying their colors with alpha 0. It adds two triangles so
        /// opacity fades to zero across the strip. With radius 1 and feather width 0.5, a vertex
        /// with offset (0,1) gains a partner 0.5 units above it.
        /// </summary>
        private void AddFeatherQuad(int firstVertexIndex, int secondVertexIndex)
        {
            var a = (Vector2) m_VertexBuffer[firstVertexIndex];
            var b = (Vector2) m_VertexBuffer[secondVertexIndex];
            var flapFirst = m_UV0Buffer[firstVertexIndex];
            var flapSecond = m_UV0Buffer[secondVertexIndex];
            var c = m_ColorBuffer[firstVertexIndex];
            var d = m_ColorBuffer[secondVertexIndex];
            c.a = 0; 
            d.a = 0;
            var edgeFirst = AddVertex(a + flapFirst * m_FeatherRadius, flapFirst, c);
            var edgeSecond = AddVertex(b + flapSecond * m_FeatherRadius, flapSecond, d);
            AddTriangleCW(edgeFirst, edgeSecond, secondVertexIndex);
            AddTriangleCW(firstVertexIndex, edgeFirst, secondVertexIndex);
        }

        /// <summary>
        /// Feathers the flat edges across the first and last points, using the end vertex pairs as
        /// the edges.
        /// </summary>
        private void AddCapFeatherQuads()
        {
            var head = m_CornerBuffer[0];
            var tail = m_CornerBuffer[m_CornerBuffer.Count - 1];
            AddFeatherQuad(head.rhsOutgoingVertexIndex, head.lhsOutgoingVertexIndex);
            AddFeatherQuad(tail.lhsIncomingVertexIndex, tail.rhsIncomingVertexIndex);
        }

        /// <summary>
        /// Treats the first two indices of each existing triangle as an edge to extrude. Each pass
        /// advances three indices: two in the body and one in the loop header. The count is
        /// captured before the loop, so feather triangles appended during the loop are not
        /// revisited.
        /// </summary>
        private void AddFeathering()
        {
            // Example: width 2 gives radius 1, so a feather width of 0.5 gives a factor of 0.5.
            m_FeatherRadius = m_FeatherWidth / m_Radius;

            for (int i = m_TriangleBuffer.Count, j = 0; j < i; j++)
            {
                var start = m_TriangleBuffer[j++];
                var end = m_TriangleBuffer[j++];
                AddFeatherQuad(start, end);
            }
            
            if (m_CapStyle == CapStyle.None)
                AddCapFeatherQuads();
        }

        /// <summary>
        /// Returns a rim position and its UV0 offset. Under mitering, the position is pulled toward
        /// the miter tip by m_JoinArcMiterInterpolationParameter. When miterInterpolationParamter
        /// is below 1, the offset is re-aimed from a point that far between center and tip, then
        /// scaled to the radius.
        /// </summary>
        private (Vector2, Vector2) GetArcPoint(Vector2 center, Vector2 offset, bool willHaveSignificantMitering, float miterInterpolationParamter, Vector2? miterPoint)
        {
            var point = center + offset;
            var end = point - center;

            // Point will cross miter line, snap to miter line if necessary
            if (willHaveSignificantMitering)
            {
                // Callers set willHaveSignificantMitering only when a miter point was supplied.
                var mp = miterPoint!.Value;

                // Snap towards miter tip
                point = Vector2.Lerp(point, mp, m_JoinArcMiterInterpolationParameter);
                                
                // If needed, snap to center to miter line
                // end segment usually needs to extend to miter line to avoid gap from segment being "short"
                if (miterInterpolationParamter < 1f)
                    end = (point - Vector2.Lerp(center, mp, miterInterpolationParamter)).normalized * m_Radius;
            }

            return (point, end);
        }

        /// <summary>
        /// Adds the rim vertices of an arc around center from fromVector to toVector; sign picks
        /// the rotation direction because Vector2.Angle is unsigned, from 0 to 180 degrees. The
        /// step count is ceil(angle * density), at least 1, so 90 degrees at 0.1 gives 9 steps and
        /// 8 middle vertices. The arc's own endpoints are added only under mitering, since edge
        /// vertices otherwise occupy them. It returns the first and last index of the consecutive
        /// run, or (-1,-1) for a single step, which callers draw as one triangle.
        /// </summary>
        private (int, int) AddArcVertices(Vector2 center, float length, Vector2 fromVector, Vector2 toVector, float sign, float segmentDensity, float miterInterpolationParameter, Vector2? miterPoint = null, float scale = 1f)
        {
            var angle = Vector2.Angle(fromVector, toVector);
            var segments = Mathf.Max(Mathf.CeilToInt(angle * segmentDensity), 1);

            if (segments > 1)
            {
                // At full interpolation every rim point lands on the miter tip, so the count drops
                // to two steps with one middle vertex.
                var willHaveSignificantMitering = miterPoint != null && miterInterpolationParameter > 0;

                // Fix up the last segment if it's hyper subdivided because the above isn't clunky enough.
                if (willHaveSignificantMitering && miterInterpolationParameter == 1)
                    segments = 2;                    
                
                // Signed radians per step.
                var rad = Mathf.Deg2Rad * angle * sign / segments;
                var position = fromVector;

                int firstVertexIndex, lastVertexIndex;

                // First segment snaps to miter line to avoid gap from "short" segment
                if (willHaveSignificantMitering && miterInterpolationParameter < 1f)
                {
                    var (point, end) = GetArcPoint(center, position, willHaveSignificantMitering, miterInterpolationParameter, miterPoint);
                    firstVertexIndex = AddVertex(point, length, end * scale);
                }
                else
                {
                    // No vertex has been added yet, so this is the index the first middle vertex
                    // will receive.
                    firstVertexIndex = m_VertexBuffer.Count;
                }
                
                // Middle segments are normal.
                for (int i = 1; i < segments; ++i)
                {
                    position = Rotate(position, rad);
                    var (point, end) = GetArcPoint(center, position, willHaveSignificantMitering, miterInterpolationParameter, miterPoint);
                    AddVertex(point, length, end * scale);
                }                

                // Last segment snaps to miter line to avoid gap from "short" segment
                if (willHaveSignificantMitering && m_JoinArcMiterInterpolationParameter < 1f)
                {
                    // Trailing vertex at the final rotation, added only under mitering while
                    // m_JoinArcMiterInterpolationParameter is below 1.
                    position = Rotate(position, rad);
                    var (point, end) = GetArcPoint(center, position, willHaveSignificantMitering, miterInterpolationParameter, miterPoint);
                    lastVertexIndex = AddVertex(point, length, end * scale);
                }
                else
                {
                    // Otherwise the run ends at the last middle vertex.
                    lastVertexIndex = m_VertexBuffer.Count - 1;
                }

                return (firstVertexIndex, lastVertexIndex);
            }

            return (-1, -1);
        }

        /// <summary>
        /// Finds the miter tip where the outer edges of the incoming and outgoing segments meet;
        /// each edge is the centerline shifted by its scaled normal. A tip within the limit becomes
        /// one vertex whose index is returned twice. Otherwise both edges are cut
        /// maximumMiterLength along their tangents, and the cut is closed flat or with an arc
        /// according to limitStyle. The returned pair then bounds the consecutive run of added
        /// vertices.
        /// </summary>
        private (int, int) AddMiterVertices(Vector2 previousPosition, Vector2 position, Vector2 nextPosition, float length, Vector2 incomingNormal, Vector2 outgoingNormal, Vector2 incomingTangent, Vector2 outgoingTangent, float sign, bool limit, float limitFactor, MiterLimitStyle limitStyle)
        {
            var firstOffsetPosition = previousPosition + incomingNormal;
            var lastOffsetPosition = position + incomingNormal;
            var nextOffsetPosition = nextPosition + outgoingNormal;
            var followingOffsetPosition = position + outgoingNormal;
            var miterPoint = IntersectUnchecked(firstOffsetPosition, lastOffsetPosition, nextOffsetPosition, followingOffsetPosition);
            
            if (CheckNaN(ref miterPoint, "Encountered NaN computing miter point."))
            {                
                DebugDrawIntersection(previousPosition, position, nextPosition, incomingNormal, outgoingNormal, firstOffsetPosition, lastOffsetPosition, nextOffsetPosition, followingOffsetPosition);
                // Fallback tip: the corner point offset by the average of the two normals.
                miterPoint = position + (incomingNormal + outgoingNormal) / 2f;
            }

            // Distance from the tip to where the incoming outer edge reaches the corner; for a 90
            // degree turn this equals the radius.
            var miterLength = Vector2.Distance(miterPoint, lastOffsetPosition);
            // Negative factors are treated as zero, and with the limit off no miter is ever cut.
            var maximumMiterLength = limit ? m_Radius * Mathf.Max(limitFactor, 0) : float.PositiveInfinity;
            if (miterLength > maximumMiterLength)
            {               
                var truncatedMiterDistance = maximumMiterLength;
                var truncatedMiterFirstPosition = lastOffsetPosition + incomingTangent * truncatedMiterDistance;
                var truncatedMiterFollowingPosition = followingOffsetPosition - outgoingTangent * truncatedMiterDistance;
                var truncatedMiterPoint = (truncatedMiterFirstPosition + truncatedMiterFollowingPosition) / 2f;

                // With factor 1 both cut points can coincide, in which case the untruncated tip is
                // used as a single vertex.
                if (limitFactor == 1f && Vector2.Distance(truncatedMiterFirstPosition, truncatedMiterFollowingPosition) == 0)
                {
                    var vertexIndex = AddVertex(miterPoint, length, miterPoint - position);
                    return (vertexIndex, vertexIndex);
                }
                // The first cut point keeps the incoming normal as its UV0; the last keeps the
                // outgoing normal.
                var firstVertexIndex = AddVertex(truncatedMiterFirstPosition, length, incomingNormal);
                int lastVertexIndex;
                    
                if (limitStyle == MiterLimitStyle.Bevel)
                {
                     // nothing!
                }
                else if (limitStyle == MiterLimitStyle.Arc)
                {
                    // fetch "true" miter "pivot" position by a segment-triangle intersection with the offset segment.
                    var pivot = IntersectUnchecked(truncatedMiterFirstPosition + incomingNormal, truncatedMiterFirstPosition, truncatedMiterFollowingPosition + outgoingNormal, truncatedMiterFollowingPosition);
                    // The arc centers on the crossing of the lines through each cut point along
                    // its normal; if that is NaN, the midpoint of the cut points is used.
                    if (CheckNaN(ref pivot, "Encountered NaN computing arc center."))
                    {                
                        DebugDrawIntersection(truncatedMiterFirstPosition, truncatedMiterPoint, truncatedMiterFollowingPosition, incomingNormal, outgoingNormal, truncatedMiterFirstPosition + incomingNormal, truncatedMiterFirstPosition, truncatedMiterFollowingPosition + outgoingNormal, truncatedMiterFollowingPosition);
                        pivot = truncatedMiterPoint;
                    }

                    var first = truncatedMiterFirstPosition - pivot;
                    var last = truncatedMiterFollowingPosition - pivot;
                    // Dividing by the distance from pivot to cut point gives arc vertices UV0
                    // offsets of radius length. Interpolation 0 turns off miter snapping in the
                    // arc.
                    var scale = m_Radius / first.magnitude;                   
                    
                    // Draw arc from miter first vertex to miter last vertex
                    AddArcVertices(pivot, length, first, last, -sign, m_JoinMiterLimitPhi, 0, scale: scale);
                }
                else
                {
                    throw new Exception();
                }
                // Added after any arc vertices, so the returned run is consecutive from first to
                // last.
                lastVertexIndex = AddVertex(truncatedMiterFollowingPosition, length, outgoingNormal);

                // Bevel cut vertices get their UV0 from GetBevelNormals, using the uncut offset
                // corners and replacing the plain normals set above.
                if (limitStyle == MiterLimitStyle.Bevel)
                {
                    var (firstBevelNormal, lastBevelNormal) = GetBevelNormals(lastOffsetPosition, followingOffsetPosition, previousPosition, position, nextPosition, incomingNormal, outgoingNormal, incomingTangent, outgoingTangent, sign);
                    m_UV0Buffer[firstVertexIndex] = firstBevelNormal;
                    m_UV0Buffer[lastVertexIndex] = lastBevelNormal;
                }                

                return (firstVertexIndex, lastVertexIndex);
            }
            else
            {                
                // The tip's UV0 is its offset from the corner point.
                var miterVertexIndex = AddVertex(miterPoint, length, miterPoint - position);

                return (miterVertexIndex, miterVertexIndex);
            }
        }

        /// <summary>
        /// Square tab: two vertices one radius back along -tangent, on the +normal and -normal
        /// sides. Callers flip the tangent to choose the direction. At the origin with normal
        /// (0,1), tangent (1,0) and radius 1, they land at (-1,1) and (-1,-1).
        /// </summary>
        private (int, int) AddTabVertices(Vector2 position, float length, Vector2 normal, Vector2 tangent)
        {
            var first = position + (normal - tangent) * m_Radius;
            var last = position - (normal + tangent) * m_Radius;
            return (AddVertex(first, length, first - position), AddVertex(last, length, last - position));
        }

        private void CollapseStartCornerPointCapVertexIndices(Corner corner)
        {
            corner.lhsOutgoingVertexIndex = corner.rhsOutgoingVertexIndex = corner.pivotVertexIndex;
        }
        
        private void CollapseEndCornerPointCapVertexIndices(Corner corner)
        {
            corner.lhsIncomingVertexIndex = corner.rhsIncomingVertexIndex = corner.pivotVertexIndex;
        }

        /// <summary>
        /// Creates the +normal and -normal edge vertices for one end of a segment at point. With
        /// elbows, a CW turn reuses the shared elbow as its right-side vertex and a CCW turn as its
        /// left-side vertex; otherwise two new vertices are added.
        /// </summary>
        private void AddIncomingOutgoingCornerVertices(Winding winding, ref int lhsVertexIndex, ref int rhsVertexIndex, Vector2 point, float length, Vector2 normal, int elbowVertexIndex)
        {
            var lhs = point + normal * m_Radius;
            var rhs = point - normal * m_Radius;
            var lhsNormal = lhs - point;  
            var rhsNormal = rhs - point;

            // Windings other than CW and CCW fall through to the two-vertex case even with elbows
            // enabled.
            if (m_Elbows)
            {
                switch (winding)
                {
                    case Winding.CW:
                    {
                        lhsVertexIndex = AddVertex(lhs, length, lhsNormal);
                        rhsVertexIndex = elbowVertexIndex;
                        return;
                    }
    
                    case Winding.CCW:
                    {
                        lhsVertexIndex = elbowVertexIndex;
                        rhsVertexIndex = AddVertex(rhs, length, rhsNormal);
                        return;
                    }
                }
            }

            lhsVertexIndex = AddVertex(lhs, length, lhsNormal);
            rhsVertexIndex = AddVertex(rhs, length, rhsNormal);
        }

        /// <summary>
        /// For each real segment i, this adds outgoing edge vertices at corner i-1 and incoming
        /// ones at corner i, so each interior corner ends up with its own pair on each side.
        /// Corners are copied, edited through ref and written back, because the list returns copies
        /// of the structs.
        /// </summary>
        private void AddIncomingOutgoingCornerVertices()
        {
            for (int i = 1; i < m_SegmentBuffer.Count - 1; i++)
            {
                var segment = m_SegmentBuffer[i];
                var prev = m_Points[m_IndexBuffer[i - 1]];
                var curr = m_Points[m_IndexBuffer[i]];

                var prevCorner = m_CornerBuffer[i - 1];
                var currCorner = m_CornerBuffer[i];

                // Both ends use this segment's normal, so the pair at each end lies square to the
                // segment.
                AddIncomingOutgoingCornerVertices(prevCorner.winding, ref prevCorner.lhsOutgoingVertexIndex, ref prevCorner.rhsOutgoingVertexIndex, prev, prevCorner.length, segment.normal, prevCorner.elbowVertexIndex);
                AddIncomingOutgoingCornerVertices(currCorner.winding, ref currCorner.lhsIncomingVertexIndex, ref currCorner.rhsIncomingVertexIndex, curr, currCorner.length, segment.normal, currCorner.elbowVertexIndex);
            
                m_CornerBuffer[i - 1] = prevCorner;
                m_CornerBuffer[i] = currCorner;
            }
        }

        /// <summary>
        /// Adds cap geometry at corner i using the first or last real segment's frame. Sign 1 at
        /// the start places the cap behind the line and -1 at the end places it ahead. With None,
        /// the join indices stay -1.
        /// </summary>
        private void AddCapVertices(int i, Vector2 point, Segment segment, float length, float sign)
        {
            var corner = m_CornerBuffer[i];
            var pivot = corner.pivotVertexIndex;
            var firstJoinVertex = corner.firstJoinVertexIndex;
            var lastJoinVertex = corner.lastJoinVertexIndex;
            switch (m_CapStyle)
            {
                case CapStyle.Round:
                {
                    // The arc runs from +normal to -normal: at a start heading (1,0), positive
                    // rotation of (0,1) passes through (-1,0), behind the start point.
                    var lhs = segment.normal * m_Radius;
                    var rhs = -segment.normal * m_Radius;
                    (firstJoinVertex, lastJoinVertex) = AddArcVertices(point, length, lhs, rhs, sign, m_CapArcSegmentDensity, 0);
                
                    // Add a pivot, pivot is unnecessary in other cases.
                    if (pivot == -1)
                    {
                        // Center vertex with zero offset, added only if the corner has no pivot
                        // yet.
                        pivot = AddVertex(point, length, Vector2.zero);
                    }
                    break;
                }
                
                // The tangent times sign points the tab backward at the start and forward at the
                // end.
                case CapStyle.Square:
                {
                    (firstJoinVertex, lastJoinVertex) = AddTabVertices(point, length, segment.normal, segment.tangent * sign);
                    break;
                }
            }

            corner.pivotVertexIndex = pivot;
            corner.firstJoinVertexIndex = firstJoinVertex;
            corner.lastJoinVertexIndex = lastJoinVertex;
            m_CornerBuffer[i] = corner;
        }

        private void AddSegmentQuadsAndTriangles()
        {
            AddSegmentQuads(1, m_SegmentBuffer.Count - 1);
        }

        /// <summary>
        /// Lengths 0 and m_Length place the caps at the two ends of the gradient. Segments 1 and
        /// Count-2 are the first and last real segments.
        /// </summary>
        private void AddStartAndEndCapVertices()
        {
            AddCapVertices(0, m_Points[m_IndexBuffer[0]], m_SegmentBuffer[1], 0f, 1f);
            AddCapVertices(m_CornerBuffer.Count - 1, m_Points[m_IndexBuffer[m_IndexBuffer.Count - 1]], m_SegmentBuffer[m_SegmentBuffer.Count - 2], m_Length, -1f);
        }

        /// <summary>
        /// Fans join and cap triangles around each corner. For each winding it picks the two edge
        /// vertices on the outer side (or a cap's edge pair) and a fan center. The result is one
        /// triangle, or a fan lhs, first join, each following join index, last join, rhs, which
        /// relies on join vertices having consecutive indices. Parallel and Welded corners add
        /// nothing here.
        /// </summary>
        private void AddCornerTriangles()
        {
            for (int i = 0; i < m_CornerBuffer.Count; i++)
            {
                var currCorner = m_CornerBuffer[i];

                TriangleFunction triangleFunction;
                int lhsVertexIndex, rhsVertexIndex, pivotVertexIndex;
                
                switch (currCorner.winding)
                {
                    case Winding.Terminal:
                    {
                        if (m_CapStyle == CapStyle.None) continue;

                        // The start corner only has outgoing edge vertices and the end corner only
                        // incoming ones, so whichever is set is used.
                        lhsVertexIndex = currCorner.lhsIncomingVertexIndex == -1 ? currCorner.lhsOutgoingVertexIndex : currCorner.lhsIncomingVertexIndex;
                        rhsVertexIndex = currCorner.rhsIncomingVertexIndex == -1 ? currCorner.rhsOutgoingVertexIndex : currCorner.rhsIncomingVertexIndex;
                        pivotVertexIndex = currCorner.pivotVertexIndex;
                        // The start cap uses the reversed orientation, matching its sign of 1
                        // against the end cap's -1 when its vertices were placed.
                        triangleFunction = i == 0 ? AddTriangleCCW : AddTriangleCW;
                        break;
                    }

                    case Winding.Reverse:
                    {
                        lhsVertexIndex = currCorner.lhsIncomingVertexIndex;
                        rhsVertexIndex = currCorner.rhsIncomingVertexIndex;
                        pivotVertexIndex = currCorner.pivotVertexIndex;
                        triangleFunction = AddTriangleCW;
                        break;
                    }

                    case Winding.CW:
                    {
                        lhsVertexIndex = currCorner.lhsIncomingVertexIndex;
                        rhsVertexIndex = currCorner.lhsOutgoingVertexIndex;
                        // With elbows, the fan is centered on the inner elbow vertex instead of
                        // the point.
                        pivotVertexIndex = m_Elbows ? currCorner.elbowVertexIndex : currCorner.pivotVertexIndex;
                        triangleFunction = AddTriangleCW;
                        break;
                    }
                    
                    case Winding.CCW:
                    {
                        lhsVertexIndex = currCorner.rhsIncomingVertexIndex;
                        rhsVertexIndex = currCorner.rhsOutgoingVertexIndex;
                        pivotVertexIndex = m_Elbows ? currCorner.elbowVertexIndex : currCorner.pivotVertexIndex;
                        triangleFunction = AddTriangleCCW;
                        break;
                    }

                    default:
                    {
                        continue;
                    }
                }

                // No join run, as with Bevel or a one-step arc, means a single triangle across the
                // outer gap.
                if (currCorner.firstJoinVertexIndex == -1 || currCorner.lastJoinVertexIndex == -1)
                {
                    triangleFunction(lhsVertexIndex, rhsVertexIndex, pivotVertexIndex);
                }
                else
                {
                    // Example: join indices 10 to 12 give triangles (lhs,10), (10,11), (11,12) and
                    // (12,rhs), each closing at the pivot.
                    triangleFunction(lhsVertexIndex, currCorner.firstJoinVertexIndex, pivotVertexIndex);
                    for (int j = currCorner.firstJoinVertexIndex + 1; j <= currCorner.lastJoinVertexIndex; j++)
                        triangleFunction(j - 1, j, pivotVertexIndex);
                    triangleFunction(currCorner.lastJoinVertexIndex, rhsVertexIndex, pivotVertexIndex);
                }
            }
        }

        /// <summary>
        /// Runs only for flat ends. It replaces the UV0 of the four end vertices with vectors from
        /// a point one radius inside the line, so the offsets splay diagonally and feathering also
        /// grows past the end. At a start at (0,0) heading (1,0) with radius 1, the inner point is
        /// (1,0) and the left vertex at (0,1) gets (-1,1).
        /// </summary>
        private void FixCapNormals()
        {
            var head = m_CornerBuffer[0];
            var tail = m_CornerBuffer[m_CornerBuffer.Count - 1];
            var headPoint = m_Points[m_IndexBuffer[0]];
            var tailPoint = m_Points[m_IndexBuffer[m_IndexBuffer.Count - 1]];
            var headSegment = m_SegmentBuffer[1];
            var tailSegment = m_SegmentBuffer[m_SegmentBuffer.Count - 2];
            
            if (m_CapStyle == CapStyle.None)
            {
                var headLHS = (Vector2) m_VertexBuffer[head.lhsOutgoingVertexIndex];
                var headRHS = (Vector2) m_VertexBuffer[head.rhsOutgoingVertexIndex];
                var tailLHS = (Vector2) m_VertexBuffer[tail.lhsIncomingVertexIndex];
                var tailRHS = (Vector2) m_VertexBuffer[tail.rhsIncomingVertexIndex];

                m_StartInnerPosition = headPoint + headSegment.tangent * m_Radius;
                m_EndInnerPosition = tailPoint - tailSegment.tangent * m_Radius;

                m_UV0Buffer[head.lhsOutgoingVertexIndex] = headLHS - m_StartInnerPosition;
                m_UV0Buffer[head.rhsOutgoingVertexIndex] = headRHS - m_StartInnerPosition;
                m_UV0Buffer[tail.lhsIncomingVertexIndex] = tailLHS - m_EndInnerPosition;
                m_UV0Buffer[tail.rhsIncomingVertexIndex] = tailRHS - m_EndInnerPosition;
            }
        }

        /// <summary>
        /// Moves both vertices to their midpoint and averages their UV0, leaving two indices on the
        /// same spot.
        /// </summary>
        private void WeldVertices(Vector3 point, int v0, int v1)
        {
            var vertex = (m_VertexBuffer[v0] + m_VertexBuffer[v1]) / 2f;
            var uv0 = (m_UV0Buffer[v0] + m_UV0Buffer[v1]) / 2f;
            m_VertexBuffer[v0] = vertex;
            m_VertexBuffer[v1] = vertex;
            m_UV0Buffer[v0] = uv0;
            m_UV0Buffer[v1] = uv0;
        }
        
        /// <summary>
        /// At interior Welded corners, this merges each side's incoming and outgoing vertices and
        /// points the incoming indices at the outgoing ones. The adjacent segment quads then share
        /// one edge across the corner.
        /// </summary>
        private void WeldJoins()
        {
            for (int i = 1; i < m_CornerBuffer.Count - 1; i++)
            {
                var corner = m_CornerBuffer[i];

                if (corner.winding == Winding.Welded)
                {
                    var point = m_Points[m_IndexBuffer[i]];
                    var prevSegment = m_SegmentBuffer[i];
                    var nextSegment = m_SegmentBuffer[i + 1];

                    WeldVertices(point, corner.lhsIncomingVertexIndex, corner.lhsOutgoingVertexIndex);
                    WeldVertices(point, corner.rhsIncomingVertexIndex, corner.rhsOutgoingVertexIndex);

                    // Later stages only see the outgoing vertices on each side of a welded corner.
                    corner.lhsIncomingVertexIndex = corner.lhsOutgoingVertexIndex;
                    corner.rhsIncomingVertexIndex = corner.rhsOutgoingVertexIndex;
                    m_CornerBuffer[i] = corner;
                }
            }
        }

        /// <summary>
        /// With Bevel joins, this recomputes the UV0 of the two outer-side vertices at each CW or
        /// CCW corner through GetBevelNormals. Other windings, including corners welded earlier,
        /// are skipped.
        /// </summary>
        private void FixBevelNormals()
        {
            if (m_EffectiveJoinStyle == JoinStyle.Bevel)
            {
                for (var i = 1; i < m_CornerBuffer.Count - 1; i++)
                {
                    var currCorner = m_CornerBuffer[i];
                    int incomingVertexIndex, outgoingVertexIndex;

                    switch (currCorner.winding)
                    {
                        case Winding.CW:
                        {
                            incomingVertexIndex = currCorner.lhsIncomingVertexIndex;
                            outgoingVertexIndex = currCorner.lhsOutgoingVertexIndex;
                            break;
                        }

                        case Winding.CCW:
                        {
                            incomingVertexIndex = currCorner.rhsIncomingVertexIndex;
                            outgoingVertexIndex = currCorner.rhsOutgoingVertexIndex;
                            break;
                        }

                        default:
                        {
                            continue;
                        }
                    }

                    var prevPoint = m_Points[m_IndexBuffer[i - 1]];
                    var currPoint = m_Points[m_IndexBuffer[i]];
                    var nextPoint = m_Points[m_IndexBuffer[i + 1]];
                    
                    var prevSegment = m_SegmentBuffer[i];
                    var nextSegment = m_SegmentBuffer[i + 1];

                    var incomingPosition = m_VertexBuffer[incomingVertexIndex];
                    var outgoingPosition = m_VertexBuffer[outgoingVertexIndex];
                    // Segment i arrives at corner i and segment i+1 leaves it, following the
                    // padded segment layout.
                    var (incomingNormal, outgoingNormal) = GetBevelNormals((Vector2) incomingPosition, (Vector2) outgoingPosition, prevPoint, currPoint, nextPoint, prevSegment.normal, nextSegment.normal, prevSegment.tangent, nextSegment.tangent, 1);
                    m_UV0Buffer[incomingVertexIndex] = incomingNormal;
                    m_UV0Buffer[outgoingVertexIndex] = outgoingNormal;
                }
            }
        }

        #region PROPERTIES
        /// <summary>
        /// These property setters mark the plot dirty only when the value actually changes.
        /// </summary>
        public float width
        {
            get => m_Width;
            set { if (value != m_Width) { m_Width = value; SetPlotDirty(); } }
        }

        public bool feather
        {
            get => m_Feather;
            set { if (value != m_Feather) { m_Feather = value; SetPlotDirty(); } }
        }
        
        public CapStyle capStyle
        {
            get => m_CapStyle;
            set { if (value != m_CapStyle) { m_CapStyle = value; SetPlotDirty(); } }
        }

        public JoinStyle joinStyle
        {
            get => m_JoinStyle;
            set { if (value != m_JoinStyle) { m_JoinStyle = value; SetPlotDirty(); } }
        }
        
        public bool joinMiterLimit
        {
            get => m_JoinMiterLimit;
            set { if (value != m_JoinMiterLimit) { m_JoinMiterLimit = value; SetPlotDirty(); } }
        }
        
        public float joinMiterLimitFactor
        {
            get => m_JoinMiterLimitFactor;
            // Negative values are clamped to 0; a factor of 0 with the limit on makes joins Bevel.
            set { value = Mathf.Max(value, 0); if (value != m_JoinMiterLimitFactor) { m_JoinMiterLimitFactor = value; SetPlotDirty(); } }
        }

        public MiterLimitStyle joinMiterLimitStyle
        {
            get => m_JoinMiterLimitStyle;
            set { if (value != m_JoinMiterLimitStyle) { m_JoinMiterLimitStyle = value; SetPlotDirty(); } }
        }
        
        /// <summary>
        /// Reads and writes m_CapArcSegmentDensity; AddMiterVertices uses it as the arc density for
        /// limited miters.
        /// </summary>
        private float m_JoinMiterLimitPhi
        {
            get => m_CapArcSegmentDensity;
            set { if (value != m_CapArcSegmentDensity) { m_CapArcSegmentDensity = value; SetPlotDirty(); } }
        }
        
        public bool elbows
        {
            get => m_Elbows;
            set { if (value != m_Elbows) { m_Elbows = value; SetPlotDirty(); } }
        }
        
        public int pointCount => m_Points.Count;

        /// <summary>
        /// Marks the plot dirty whenever the width changes.
        /// </summary>
        public void SetWidth(float width) => SetWidth(width, true);
        
        /// <summary>
        /// Set the width of the line.
        /// </summary>
        /// <param name="width">The new width of the line.</param>
        /// <param name="setDirty">Whether or not to dirty the graph if the width value changes.</param>
        public void SetWidth(float width, bool setDirty) 
        {
            if (m_Width != width)
            {
                m_Width = width;
                if (setDirty)
                {
                    SetPlotDirty();
                }
            }
        }
        #endregion
        
        #region FILL LOGIC
        /// <summary>
        /// Also empties the index, segment and corner buffers so a rebuild starts from nothing.
        /// </summary>
        protected override void ClearBuffers()
        {
            base.ClearBuffers();
            m_IndexBuffer.Clear();
            m_SegmentBuffer.Clear();
            m_CornerBuffer.Clear();
        }

        /// <summary>
        /// The segment buffer gets one more slot than the points, because FillSegmentBuffer stores
        /// a padding entry besides one entry per kept point.
        /// </summary>
        protected override void AllocateBuffers(int points)
        {
            Allocate(points);
            m_CornerBuffer.Allocate(points);
            m_SegmentBuffer.Allocate(points + 1);
        }

        /// <summary>
        /// Runs the mesh pipeline, timing each stage into m_StopwatchSegments. Corners need
        /// segments, and edge vertices need the corner windings and elbows. Welding runs before
        /// bevel normals so welded corners are skipped there. Feathering walks the finished
        /// triangle list, so it comes last.
        /// </summary>
        protected override void FillBuffers()
        {
            m_StopwatchSegments.Clear();
            var sw = new System.Diagnostics.Stopwatch();
            // Stops the watch, records the elapsed milliseconds under the stage name, and resets
            // for the next stage.
            void Record(string name)
            {
                sw.Stop();
                m_StopwatchSegments.Add(new StopwatchSegment()
                {
                    name = name + "()", 
                    duration = sw.Elapsed.TotalMilliseconds
                });
                sw.Reset();
            }
            
            sw.Start();
            FillIndexBuffer();
            Record(nameof(FillIndexBuffer));
            
            // Fewer than two distinct points, or a width of at most float.Epsilon, produce no
            // geometry.
            if (m_IndexBuffer.Count < 2 || m_Width <= float.Epsilon) return;

            DetermineEffectiveJoinStyle();

            // The length accumulates during FillSegmentBuffer, so it is reset for each rebuild.
            m_Length = 0f;
            m_Radius = m_Width / 2f;

            sw.Start();
            FillSegmentBuffer();
            Record(nameof(FillSegmentBuffer));
            if (m_Length == 0f) return; // bail for single-point lines
                        
            sw.Start();
            FillCornerBuffer();
            Record(nameof(FillCornerBuffer));
            
            sw.Start();
            AddIncomingOutgoingCornerVertices();
            Record(nameof(AddIncomingOutgoingCornerVertices));

            if (m_WeldJoins)
            {
                sw.Start();
                WeldJoins();
                Record(nameof(WeldJoins));
            }

            if (m_EffectiveJoinStyle != JoinStyle.None)
            {
                sw.Start();
                FixBevelNormals();
                Record(nameof(FixBevelNormals));
            }
                        
            sw.Start();
            AddStartAndEndCapVertices();
            Record(nameof(AddStartAndEndCapVertices));
            
            
            sw.Start();
            // Reads the end corners' edge vertex indices, which AddIncomingOutgoingCornerVertices
            // wrote earlier.
            FixCapNormals();
            Record(nameof(FixCapNormals));

            sw.Start();
            AddSegmentQuadsAndTriangles();
            Record(nameof(AddSegmentQuadsAndTriangles));

            // AddCornerTriangles also fans the caps, so this condition gates cap triangles as well
            // as join triangles.
            if (m_EffectiveJoinStyle != JoinStyle.None)
            {
                sw.Start();
                AddCornerTriangles();
                Record(nameof(AddCornerTriangles));
            }
            
            // Feathering needs a positive width and runs after all triangles exist.
            if (m_Feather && m_FeatherWidth > 0)
            {
                sw.Start();
                AddFeathering();
                Record(nameof(AddFeathering));
            }
        }

        /// <summary>
        /// Resolves join settings that reduce to a simpler style. Miter with the limit on and
        /// factor 0 becomes Bevel. Arc with density 0 becomes Bevel, and Arc with interpolation 1
        /// becomes Miter. Other styles pass through unchanged.
        /// </summary>
        private void DetermineEffectiveJoinStyle()
        {
            switch (m_JoinStyle)
            {
                case JoinStyle.Miter:
                    m_EffectiveJoinStyle = m_JoinMiterLimit && m_JoinMiterLimitFactor == 0 ? JoinStyle.Bevel : JoinStyle.Miter;
                    break;
                case JoinStyle.Arc:
                    m_EffectiveJoinStyle = m_JoinArcSegmentDensity == 0 ? JoinStyle.Bevel : m_JoinArcMiterInterpolationParameter == 1 ? JoinStyle.Miter : JoinStyle.Arc;
                    break;
                default:
                    m_EffectiveJoinStyle = m_JoinStyle;
                    break;
            }
        }
        #endregion

        #region BUFFER FILLING
        /// <summary>
        /// Keeps point 0 and every point that differs from the one before it, so A,A,B,B,C gives
        /// indices 0,2,4. Only consecutive duplicates are dropped, so every kept segment has a
        /// nonzero length.
        /// </summary>
        private void FillIndexBuffer()
        {
            m_IndexBuffer.Add(0);
            for (var i = 1; i < m_Points.Count; i++)
            {
                if (m_Points[i] != m_Points[i - 1])
                {
                    m_IndexBuffer.Add(i);
                }
            }
        }

        private void FillSegmentBuffer()
        {
            // Placeholder at slot 0, overwritten with the first real segment after the loop.
            m_SegmentBuffer.Add(default);
            for (var i = 1; i < m_IndexBuffer.Count; i++)
            {
                var prev = m_Points[m_IndexBuffer[i - 1]];
                var tangent = m_Points[m_IndexBuffer[i]] - prev;
                // The normal is the left-hand perpendicular; dividing both by the length makes
                // them unit vectors.
                var normal = TangentToNormal(tangent);   
                var length = tangent.magnitude;
                
                tangent /= length;
                normal /= length;

                m_SegmentBuffer.Add(new Segment
                {
                    tangent = tangent,
                    normal = normal,
                    length = length
                });

                m_Length += length;
            }
            // For drawing, the first segment is the second segment and last is the second to last segment. This assumption is made in many places where buffers are iterated over.
            m_SegmentBuffer[0] = m_SegmentBuffer[1];
            // With N kept points, the buffer ends up holding N+1 entries: segment 1 copied into
            // slot 0, segments 1 to N-1, and segment N-1 repeated.
            m_SegmentBuffer.Add(m_SegmentBuffer[m_SegmentBuffer.Count - 1]);
        }

        /// <summary>
        /// The start corner gets a center vertex at the first point, with zero offset and gradient
        /// position 0, unless caps are None. Edge indices are filled in later.
        /// </summary>
        void AddStartCorner()
        {
            // With no cap, the pivot stays -1.
            int vertex = m_CapStyle == CapStyle.None ? -1 : AddVertex(m_Points[m_IndexBuffer[0]], 0f, Vector2.zero);

            m_CornerBuffer.Add(new Corner
            {
                winding = Winding.Terminal,
                length = 0f,
                lhsIncomingVertexIndex = -1,
                lhsOutgoingVertexIndex = -1,
                rhsIncomingVertexIndex = -1,
                rhsOutgoingVertexIndex = -1,
                pivotVertexIndex = vertex,
                firstJoinVertexIndex = -1,
                lastJoinVertexIndex = -1,
                elbowVertexIndex = -1
            });
        }
        
        /// <summary>
        /// Same as the start corner, at the last point and full length.
        /// </summary>
        void AddEndCorner()
        {
            int vertex = m_CapStyle == CapStyle.None ? -1 : AddVertex(m_Points[m_IndexBuffer[m_IndexBuffer.Count - 1]], m_Length, Vector2.zero);
                          
            m_CornerBuffer.Add(new Corner
            {
                winding = Winding.Terminal,
                length = m_Length,
                lhsIncomingVertexIndex = -1,
                lhsOutgoingVertexIndex = -1,
                rhsIncomingVertexIndex = -1,
                rhsOutgoingVertexIndex = -1,
                pivotVertexIndex = vertex,
                firstJoinVertexIndex = -1,
                lastJoinVertexIndex = -1,
                elbowVertexIndex = -1
            });
        }
        
        /// <summary>
        /// Straight continuation: no pivot or join vertices, and AddCornerTriangles adds nothing
        /// for it.
        /// </summary>
        void AddParallelCorner(float length)
        {
            m_CornerBuffer.Add(new Corner
            {
                winding = Winding.Parallel,
                length = length,
                lhsIncomingVertexIndex = -1,
                lhsOutgoingVertexIndex = -1,
                rhsIncomingVertexIndex = -1,
                rhsOutgoingVertexIndex = -1,
                pivotVertexIndex = -1,
                firstJoinVertexIndex = -1,
                lastJoinVertexIndex = -1,
                elbowVertexIndex = -1
            });
        }
        
        /// <summary>
        /// Shallow turn whose edge vertices WeldJoins merges later.
        /// </summary>
        void AddWeldedCorner(float length)
        {
            m_CornerBuffer.Add(new Corner
            {
                winding = Winding.Welded,
                length = length,
                lhsIncomingVertexIndex = -1,
                lhsOutgoingVertexIndex = -1,
                rhsIncomingVertexIndex = -1,
                rhsOutgoingVertexIndex = -1,
                pivotVertexIndex = -1,
                firstJoinVertexIndex = -1,
                lastJoinVertexIndex = -1,
                elbowVertexIndex = -1
            });
        }
        
        /// <summary>
        /// Builds a turning corner. Normals are scaled by radius and sign so they point to the
        /// outer side: +normal for CW, -normal for CCW. It always adds the inner elbow vertex, a
        /// center pivot unless elbows are on, and the join vertices of the effective style. Bevel
        /// adds none, so its join is one triangle.
        /// </summary>
        void AddAngledCorner(Vector2 previousPoint, Vector2 point, Vector2 nextPoint, float length, Segment incomingSegment, Segment outgoingSegment, Winding winding, float sign)
        {
            var incomingNormal = GetScaledSegmentNormal(incomingSegment, sign);
            var outgoingNormal = GetScaledSegmentNormal(outgoingSegment, sign);
            
            var elbow = Elbow(previousPoint, point, nextPoint, incomingNormal, outgoingNormal);

            // UV0 of the elbow is its offset from the corner point.
            var elbowVertexIndex2 = AddVertex(elbow, length, elbow - point);
            var pivotVertexIndex = m_Elbows ? elbowVertexIndex2 : AddVertex(point, length, Vector2.zero);
            var firstJoinVertex = -1;
            var lastJoinVertex = -1;

            switch (m_EffectiveJoinStyle)
            {
                case JoinStyle.Miter:
                {
                    (firstJoinVertex, lastJoinVertex) = AddMiterVertices(previousPoint, point, nextPoint, length, incomingNormal, outgoingNormal, incomingSegment.tangent, outgoingSegment.tangent, sign, m_JoinMiterLimit, m_JoinMiterLimitFactor, m_JoinMiterLimitStyle);
                    break;
                }
                
                // For Arc joins, the miter point is the crossing of the outer-side edges, which
                // Elbow yields when given the negated normals.
                case JoinStyle.Arc:
                {
                    (firstJoinVertex, lastJoinVertex) = AddArcVertices(point, length, incomingNormal, outgoingNormal, -sign, m_JoinArcSegmentDensity, m_JoinArcMiterInterpolationParameter, Elbow(previousPoint, point, nextPoint, -incomingNormal, -outgoingNormal));
                    break;
                }
            }
            
            var corner = new Corner
            {
                winding = winding,
                elbow = elbow,
                length = length,
                lhsIncomingVertexIndex = -1,
                lhsOutgoingVertexIndex = -1,
                rhsIncomingVertexIndex = -1,
                rhsOutgoingVertexIndex = -1,
                pivotVertexIndex = pivotVertexIndex,
                firstJoinVertexIndex = firstJoinVertex,
                lastJoinVertexIndex = lastJoinVertex,
                elbowVertexIndex = elbowVertexIndex2
            };
            
            m_CornerBuffer.Add(corner);
        }

        /// <summary>
        /// Turnback of about 180 degrees, closed around a center vertex. Miter and Arc wrap the tip
        /// in two quarter turns that meet at point + tangent; that vertex is added between them so
        /// the join run stays consecutive. Other styles add a square tab ahead of the point.
        /// </summary>
        private void AddReverseCorner(Vector2 point, float length, Segment incomingSegment, Segment outgoingSegment)
        {
            var lhs = GetScaledSegmentNormal(incomingSegment, 1f);
            var rhs = GetScaledSegmentNormal(incomingSegment, -1f);
            var tangent = incomingSegment.tangent * m_Radius;
           
            var vertex = AddVertex(point, length, Vector2.zero);
            int firstJoinVertex;
            int lastJoinVertex;
            
            switch (m_EffectiveJoinStyle)
            {
                case JoinStyle.Miter:
                    // Only the first index of the first miter and the last index of the second are
                    // kept as the run bounds.
                    firstJoinVertex = AddMiterVertices(point + rhs, point, point - tangent, length, tangent, lhs, lhs, -tangent, -1, m_JoinMiterLimit, m_JoinMiterLimitFactor, m_JoinMiterLimitStyle).Item1;
                    AddVertex(point + tangent, length, tangent);
                    lastJoinVertex = AddMiterVertices(point - tangent, point, point + lhs, length, rhs, tangent, tangent, lhs, -1, m_JoinMiterLimit, m_JoinMiterLimitFactor, m_JoinMiterLimitStyle).Item2;
                    break;
                case JoinStyle.Arc:
                    firstJoinVertex = AddArcVertices(point, length, lhs, tangent, -1, m_JoinArcSegmentDensity, m_JoinArcMiterInterpolationParameter, point + lhs + tangent).Item1;
                    AddVertex(point + tangent, length, tangent);
                    lastJoinVertex = AddArcVertices(point, length, tangent, rhs, -1, m_JoinArcSegmentDensity, m_JoinArcMiterInterpolationParameter, point + tangent + rhs).Item2;
                    break;
                default:
                    (firstJoinVertex, lastJoinVertex) = AddTabVertices(point, length, incomingSegment.normal, -incomingSegment.tangent);
                    break;
            }

            var corner = new Corner
            {
                winding = Winding.Reverse,
                length = length,
                lhsIncomingVertexIndex = -1,
                lhsOutgoingVertexIndex = -1,
                rhsIncomingVertexIndex = -1,
                rhsOutgoingVertexIndex = -1,
                pivotVertexIndex = vertex,
                firstJoinVertexIndex = firstJoinVertex,
                lastJoinVertexIndex = lastJoinVertex,
                elbowVertexIndex = -1
            };
            
            m_CornerBuffer.Add(corner);
        }

        /// <summary>
        /// Classifies each interior kept point by the turn between its incoming and outgoing
        /// segments, accumulating distance along the line for gradient colors. A near-zero cross
        /// product means straight or reversed. Otherwise, shallow turns are welded when enabled and
        /// the rest become CW or CCW corners.
        /// </summary>
        private void AddSpanningCorners()
        {
            float length = 0;

            for (var i = 1; i < m_IndexBuffer.Count - 1; i++)
            {
                var incomingSegment = m_SegmentBuffer[i];
                var outgoingSegment = m_SegmentBuffer[i + 1];
                var point = m_Points[m_IndexBuffer[i]];
                var dot = Vector2.Dot(incomingSegment.tangent, outgoingSegment.tangent);

                // Running distance from the first point to this one.
                length += incomingSegment.length;

                // Each Vector2 converts to a Vector3 with z 0, so only the z component, the sine
                // of the turn angle, is nonzero; the 1e-11 bound allows a sine of about 3.2e-6.
                if (Vector3.Cross(incomingSegment.tangent, outgoingSegment.tangent).sqrMagnitude <= 1e-11f)
                {
                    if (dot < 0)
                    {
                        AddReverseCorner(point, length, incomingSegment, outgoingSegment);
                    }
                    else
                    {
                        AddParallelCorner(length);
                    }
                }
                else if (m_WeldJoins && dot >= m_WeldJoinThreshold)
                {
                    // Only reached for non-colinear turns whose cosine meets m_WeldJoinThreshold.
                    AddWeldedCorner(length);
                }
                else
                {
                    var prevPoint = m_Points[m_IndexBuffer[i - 1]];
                    var nextPoint = m_Points[m_IndexBuffer[i + 1]];

                    // Compares the incoming tangent with the outgoing left normal. Heading (1,0)
                    // and then (0,-1) gives normal (1,0) and dot 1 > -1, so the corner is CW;
                    // heading (1,0) and then (0,1) gives -1, so it is CCW.
                    var cross = Vector2.Dot(incomingSegment.tangent, outgoingSegment.normal);
                    var invCross = Vector2.Dot(incomingSegment.tangent, -outgoingSegment.normal);

                    if (cross > invCross)
                    {
                        AddAngledCorner(prevPoint, point, nextPoint, length, incomingSegment, outgoingSegment, Winding.CW, 1);
                    }
                    else
                    {
                        AddAngledCorner(prevPoint, point, nextPoint, length, incomingSegment, outgoingSegment, Winding.CCW, -1);

                    }
                }
            }
        }

        /// <summary>
        /// Produces one corner per kept point: start, one per interior point, then end, matching
        /// m_IndexBuffer order.
        /// </summary>
        private void FillCornerBuffer()
        {
            AddStartCorner();
            AddSpanningCorners();
            AddEndCorner();
        }

        /// <summary>
        /// Sign 1 gives the left side at one radius, and -1 the right side.
        /// </summary>
        private Vector2 GetScaledSegmentNormal(Segment segment, float sign)
        {
            return segment.normal * m_Radius * sign;
        }
        /// <summary>
        /// Left-hand perpendicular: (1,0) becomes (0,1). NormalToTangent turns it back.
        /// </summary>
        private static Vector2 TangentToNormal(Vector2 tangent) => PerpendicularCCW(tangent);
        private static Vector2 NormalToTangent(Vector2 normal) => PerpendicularCW(normal);

        #endregion
    }
}
