/*
 * Builds the UI mesh for a box from an ElementData. PopulateMesh first fits the corner radii to
 * the rect and works out the UV window for an optional texture. It then emits either a hollow ring
 * or a filled shape, and finally an optional feathered fringe. All helpers are static and share
 * one Builder struct passed by ref, which carries the VertexHelper, the current colour, the rects
 * and the UV window. Corners are built in the order lower left, upper left, upper right, lower
 * right, and the indices they return are reused by the joining quads and the feather pass.
 */
using System.Collections.Generic;
using Valvalix.Unity;
using Valvalix.Unity.UI.BoxModel.Modifiers;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI.BoxModel
{
  /// <summary>
  /// Holds no state of its own: everything for one mesh lives in the Builder that PopulateMesh
  /// creates, so one instance can build any number of elements.
  /// </summary>
  public class ElementBuilder
  {
    /// <summary>
    /// Per-mesh state shared by all the helpers. It is passed by ref, so a change such as Feather
    /// setting color32's alpha to zero is seen by Point.
    /// </summary>
    private struct Builder
    {
      public VertexHelper vh;
      public Color32 color32;
      public ElementData ed;
      /// <summary>
      /// Copied from the element data. When it is positive, the outer edge of a hollow shape uses
      /// borderCoords and the inner edge uses lineCoords; otherwise the two swap.
      /// </summary>
      public float thickness;
      public Rect borderRect;
      public Rect lineRect;
      /// <summary>
      /// Window into the texture in UV units. Point maps every vertex through it, and without an
      /// image it is the unit square.
      /// </summary>
      public Rect uv;
      /// <summary>
      /// Rect edges packed as (xMin, yMin, xMax, yMax), the form that PivotPoint and BorderPivot
      /// read.
      /// </summary>
      public Vector4 lineCoords;
      public Vector4 borderCoords;
    }

    /// <summary>
    /// A quarter turn in radians; every corner arc spans exactly this angle.
    /// </summary>
    public static readonly float PI_OVER_TWO = 1.5707964f;

    /// <summary>
    /// Replaces the contents of vh with the mesh for ed. The steps run in a set order: radii are
    /// fitted before any arc is built, the UV window is set before the first Point, and Feather
    /// runs last because it reads back outer vertices already emitted.
    /// </summary>
    public void PopulateMesh(VertexHelper vh, ElementData ed)
    {
      var builder = new Builder() { vh = vh, ed = ed };

      // Reordered as (left, bottom, right, top) to match the x, y, z, w layout used for rect
      // edges.
      var imagePadding = new Vector4(builder.ed.imagePadding.left, builder.ed.imagePadding.bottom, builder.ed.imagePadding.right, builder.ed.imagePadding.top);
      var uvRect = builder.ed.uvRect;

      builder.thickness = builder.ed.thickness;

      var image = builder.ed.image;
      var imageZoom = builder.ed.imageZoom;

      // constrain corner radius to rect
      var verticalRadiusSum = Mathf.Max(builder.ed.lowerLeftCornerRadius, builder.ed.lowerRightCornerRadius) + Mathf.Max(builder.ed.upperLeftCornerRadius, builder.ed.upperRightCornerRadius);
      var horizontalRadiusSum = Mathf.Max(builder.ed.lowerLeftCornerRadius, builder.ed.upperLeftCornerRadius) + Mathf.Max(builder.ed.upperRightCornerRadius, builder.ed.lowerRightCornerRadius);

      // Each side sums the larger radius at each of its ends, so a ratio above 1 means arcs would
      // overlap. For a height of 100 with lower radii up to 80 and upper radii up to 60, the ratio
      // is 1.4. Dividing every radius by it turns 80 into 57.1 and 60 into 42.9, which just fit.
      var vRatio = verticalRadiusSum / builder.ed.vRect.height;
      var hRatio = horizontalRadiusSum / builder.ed.vRect.width;

      // The worse axis sets one common factor, so all four corners shrink by the same proportion
      // and keep their ratios to each other.
      var dominantRatio = Mathf.Max(vRatio, hRatio);

      if (dominantRatio > 1)
      {
        builder.ed.lowerLeftCornerRadius /= dominantRatio;
        builder.ed.upperLeftCornerRadius /= dominantRatio;
        builder.ed.upperRightCornerRadius /= dominantRatio;
        builder.ed.lowerRightCornerRadius /= dominantRatio;
      }

      // Drops any earlier geometry so the helper holds only this element's mesh.
      builder.vh.Clear();

      builder.lineRect = builder.ed.vRect;
      // The second edge of a hollow ring, derived from the line rect by Pad with the thickness
      // negated. RoundedRectCorner decides which edge is outside by the sign of thickness.
      builder.borderRect = builder.lineRect.Pad(-builder.thickness);

      // Line rectangle lines
      builder.lineCoords = new Vector4(builder.lineRect.x, builder.lineRect.y, builder.lineRect.x + builder.lineRect.width, builder.lineRect.y + builder.lineRect.height);

      // Border rectangle lines
      builder.borderCoords = new Vector4(builder.borderRect.x, builder.borderRect.y, builder.borderRect.x + builder.borderRect.width, builder.borderRect.y + builder.borderRect.height);

      // Converted once to Color32 for AddVert. Feather changes its alpha for a while and then
      // restores it.
      builder.color32 = builder.ed.color;

      // With a texture, uvRect is padded, optionally cropped to the rect's aspect, zoomed about
      // its centre, and finally scaled by the texture's UV extent.
      if (image != null)
      {
        // Width times texel size, the texture's extent in UV units.
        var textureWidth = image.width * image.texelSize.x;
        var textureHeight = image.height * image.texelSize.y;

        // Padding in pixels over the texture's size in pixels is a fraction of the texture, used
        // to pad the UV rect.
        imagePadding.x /= image.width;
        // x and z are divided by the width, y and w by the height. For a 256 by 128 texture, a
        // left padding of 32 becomes 0.125 and a bottom padding of 32 becomes 0.25.
        imagePadding.y /= image.height;
        imagePadding.z /= image.width;
        imagePadding.w /= image.height;

        uvRect = uvRect.Pad(imagePadding.x, imagePadding.y, imagePadding.z, imagePadding.w, RectSpace.UV);

        // Crops the UV window so the texture keeps its pixel aspect on the rect. r is the rect's
        // width over its height, and i is the same ratio for the texels the window covers.
        if (builder.ed.imageScaleMode == ScaleMode.ScaleAndCrop)
        {
          var r = builder.lineRect.width / builder.lineRect.height;
          var i = (uvRect.width * image.width) / (uvRect.height * image.height);

          var c = uvRect.center;

          // offset by center of section to adjust relative to 0
          uvRect.position -= c;

          // The texture is wider than the rect, so the centred x extents are scaled by r / i. For
          // a 200 by 100 texture on a square rect, i is 2 and r is 1. x then goes from -0.5..0.5
          // to -0.25..0.25, which after the reverse offset shows the middle half.
          if (i > r)
          {
            uvRect.xMin /= i;
            uvRect.xMax /= i;

            uvRect.xMin *= r;
            uvRect.xMax *= r;
          }

          // The texture is taller than the rect, so the centred y extents are scaled by i / r in
          // the same way. Equal aspects skip both branches.
          if (i < r)
          {
            uvRect.yMin *= i;
            uvRect.yMax *= i;

            uvRect.yMin /= r;
            uvRect.yMax /= r;
          }

          // reverse offset
          uvRect.position += c;
        }

        // offset by center of section to adjust relative to 0
        var cuv = uvRect.center;
        // Zooming also works about the centre, whether or not cropping ran. A factor of 2 halves
        // the window's width and height with its middle fixed, showing the texture twice as large.
        uvRect.position -= cuv;

        // zoom image to percentage
        uvRect.xMin /= imageZoom;
        uvRect.xMax /= imageZoom;
        uvRect.yMin /= imageZoom;
        uvRect.yMax /= imageZoom;

        // reverse offset
        uvRect.position += cuv;

        // Scaled by the texture's extent, which is 1 on each axis because texelSize is the
        // reciprocal of the size. The result is then turned into Rect form from its min and max
        // corners.
        var uvNormalRect = new Vector4(uvRect.xMin * textureWidth, uvRect.yMin * textureHeight, uvRect.xMax * textureWidth, uvRect.yMax * textureHeight);

        builder.uv = new Rect(uvNormalRect.x, uvNormalRect.y, uvNormalRect.z - uvNormalRect.x, uvNormalRect.w - uvNormalRect.y);
      }
      else
      {
        // With no texture, the whole unit square is used as the UV window.
        builder.uv = new Rect(0, 0, 1, 1);
      }

      // A hollow shape is a ring. Each corner gives an outer and an inner arc joined by quads, and
      // each straight side is a single quad between neighbouring corners' end vertices.
      if (builder.ed.hollow)
      {
        // The argument order puts PointRight's result into the upper parameters and PointUp's into
        // the right ones. As a result, q 2 yields lower left, 1 upper left, 0 upper right and 3
        // lower right.
        var ll = RoundedRectCorner(builder.ed.lowerLeftCornerRadius, builder.ed.lowerLeftCornerVertices, 2, builder.ed.lowerLeftCornerConcavity, ref builder);
        var ul = RoundedRectCorner(builder.ed.upperLeftCornerRadius, builder.ed.upperLeftCornerVertices, 1, builder.ed.upperLeftCornerConcavity, ref builder);
        var ur = RoundedRectCorner(builder.ed.upperRightCornerRadius, builder.ed.upperRightCornerVertices, 0, builder.ed.upperRightCornerConcavity, ref builder);
        var lr = RoundedRectCorner(builder.ed.lowerRightCornerRadius, builder.ed.lowerRightCornerVertices, 3, builder.ed.lowerRightCornerConcavity, ref builder);

        // Connect the quadrants to each other
        Quad(ll.firstOuter, ul.lastOuter, ul.lastInner, ll.firstInner, ref builder);
        // Each arc runs counter-clockwise, so each side joins one corner's last vertices to the
        // next corner's first ones. The left side pairs ll's first with ul's last, this top side
        // pairs ul's first with ur's last, and the right and bottom sides follow likewise.
        Quad(ul.firstInner, ul.firstOuter, ur.lastOuter, ur.lastInner, ref builder);
        Quad(lr.lastInner, ur.firstInner, ur.firstOuter, lr.lastOuter, ref builder);
        Quad(ll.lastOuter, ll.lastInner, lr.firstInner, lr.firstOuter, ref builder);

        // Only outer vertices are passed, so the fringe surrounds the outside of the ring and the
        // inner edge gets none.
        Feather((ll.firstOuter, ll.lastOuter), (lr.firstOuter, lr.lastOuter), (ur.firstOuter, ur.lastOuter), (ul.firstOuter, ul.lastOuter), ref builder);
      }

      else
      {
        // A filled shape is built from fans. Each corner adds its arc plus a centre vertex, and
        // five quads fill the middle rectangle and the four side strips between those centres and
        // the arc ends.
        var ll = FilledRoundedRectCorner(builder.ed.lowerLeftCornerRadius, builder.ed.lowerLeftCornerVertices, 2, builder.ed.lowerLeftCornerConcavity, ref builder);
        var ul = FilledRoundedRectCorner(builder.ed.upperLeftCornerRadius, builder.ed.upperLeftCornerVertices, 1, builder.ed.upperLeftCornerConcavity, ref builder);
        var ur = FilledRoundedRectCorner(builder.ed.upperRightCornerRadius, builder.ed.upperRightCornerVertices, 0, builder.ed.upperRightCornerConcavity, ref builder);
        var lr = FilledRoundedRectCorner(builder.ed.lowerRightCornerRadius, builder.ed.lowerRightCornerVertices, 3, builder.ed.lowerRightCornerConcavity, ref builder);

        // Connect the quadrants to each other
        Quad(ll.center, ul.center, ur.center, lr.center, ref builder);
        // Each side strip pairs one corner's last arc vertex with the next corner's first, as in
        // the hollow branch, and closes against the two corner centres.
        Quad(ll.first, ul.last, ul.center, ll.center, ref builder);
        Quad(ul.center, ul.first, ur.last, ur.center, ref builder);
        Quad(lr.center, ur.center, ur.first, lr.last, ref builder);
        Quad(ll.last, ll.center, lr.center, lr.first, ref builder);

        // A corner with radius 0 returns one edge vertex as both first and last, so the outline
        // still passes through every corner.
        Feather((ll.first, ll.last), (lr.first, lr.last), (ur.first, ur.last), (ul.first, ul.last), ref builder);
      }
    }

    /// <summary>
    /// With feathering on, adds a fringe featherAmount wide around the outer edge, fading from the
    /// edge to transparent. The corners' outer runs are given counter-clockwise from the lower
    /// left, each from its first to its last vertex; nothing is allocated when feathering is off.
    /// </summary>
    private static void Feather((int first, int last) ll, (int first, int last) lr, (int first, int last) ur, (int first, int last) ul, ref Builder builder)
    {
      // A zero or negative amount is treated like a cleared flag, so no fringe is added.
      if (!builder.ed.featered || builder.ed.featherAmount <= 0)
      {
        return;
      }

      // Indices run consecutively within each arc, so first..last walks one corner. A corner whose
      // first equals its last adds a single index.
      var outline = new List<int>();
      foreach (var (first, last) in new[] { ll, lr, ur, ul })
      {
        for (var i = first; i <= last; i++)
        {
          outline.Add(i);
        }
      }

      var count = outline.Count;
      var positions = new Vector2[count];
      var vertex = default(UIVertex);
      for (var i = 0; i < count; i++)
      {
        // Positions are read back from the helper because the corner builders return only indices.
        builder.vh.PopulateUIVertex(ref vertex, outline[i]);
        positions[i] = vertex.position;
      }

      var edgeColor = builder.color32;
      // Fringe vertices are added with alpha 0 so the quads fade from the edge colour to
      // transparent. fringe is the index the first of them will receive, since Point appends in
      // order.
      builder.color32.a = 0;
      var fringe = builder.vh.currentVertCount;
      // Outward from a counter-clockwise outline is the direction along it turned clockwise.
      var normals = new Vector2[count];
      for (var i = 0; i < count; i++)
      {
        var along = (positions[(i + 1) % count] - positions[i]).normalized;
        // For example, along (1, 0) on the bottom edge gives the normal (0, -1), pointing down and
        // out. Two coincident outline points give a zero direction and so a zero normal.
        normals[i] = new Vector2(along.y, -along.x);
      }
      for (var i = 0; i < count; i++)
      {
        // Mitred, so both edges meeting at the vertex move out by the whole amount.
        var before = normals[(i + count - 1) % count];
        var after = normals[i];
        // With unit normals at a right angle, the dot product is 0, so (0, -1) and (1, 0) give an
        // offset of (amount, -amount), which lies amount away from each edge. Parallel normals
        // give a dot product of 1 and an offset of exactly amount along the normal.
        Point(positions[i] + (before + after) * (builder.ed.featherAmount / (1 + Vector2.Dot(before, after))), ref builder);
      }
      // Puts the element's colour back into the shared builder.
      builder.color32 = edgeColor;

      for (var i = 0; i < count; i++)
      {
        var next = (i + 1) % count;
        // The last quad wraps from the final outline vertex back to the first, closing the fringe.
        Quad(outline[i], fringe + i, fringe + next, outline[next], ref builder);
      }
    }

    /// <summary>
    /// Appends one vertex and returns its index. Its colour is whatever color32 holds at the time.
    /// Its UV comes from TransferPoint with builder.uv, applied to borderRect for hollow shapes
    /// with positive thickness and to lineRect otherwise.
    /// </summary>
    private static int Point(Vector2 p, ref Builder builder)
    {
      builder.vh.AddVert(p, builder.color32, ((Vector4)(builder.ed.hollow ? builder.thickness > 0 ? builder.borderRect : builder.lineRect : builder.lineRect).TransferPoint(p, builder.uv)));

      return builder.vh.currentVertCount - 1;
    }

    private static void Triangle(int i, int j, int k, ref Builder builder)
    {
      builder.vh.AddTriangle(i, j, k);
    }

    /// <summary>
    /// Two triangles sharing the LL to UR diagonal; the order of the arguments fixes their winding.
    /// </summary>
    private static void Quad(int LL, int UL, int UR, int LR, ref Builder builder)
    {
      Triangle(LL, UL, UR, ref builder);
      Triangle(LL, UR, LR, ref builder);
    }

    /// <summary>
    /// The corner of coords picked by the two flags; radius plays no part in the result.
    /// </summary>
    internal static Vector2 BorderPivot(float radius, Vector4 coords, bool upper, bool right) =>
      new Vector2(right ? coords.z : coords.x, upper ? coords.w : coords.y);

    /// <summary>
    /// Centre of a corner arc: the chosen corner moved inward by radius on both axes. For coords
    /// (0, 0, 100, 50), a radius of 10, upper and right, it is (90, 40).
    /// </summary>
    internal static Vector2 PivotPoint(float radius, Vector4 coords, bool upper, bool right) =>
      new Vector2(right ? coords.z - radius : coords.x + radius, upper ? coords.w - radius : coords.y + radius);

    /// <summary>
    /// Emits n + 2 points over a quarter turn from theta and returns the first and last new
    /// indices. Each point lerps between pivot and outer by cos and sin, with 1 added where the
    /// corner is left or lower so the factor stays in 0..1. For theta 0 with upper and right, the
    /// first point is (outer.x, pivot.y) and the last is (pivot.x, outer.y), so each arc runs
    /// counter-clockwise.
    /// </summary>
    private static (int first, int last) Arc(float theta, int n, Vector2 pivot, Vector2 outer, bool upper, bool right, Concavity concavity, ref Builder builder)
    {
      var startx = right ? pivot.x : outer.x;
      var endx = right ? outer.x : pivot.x;
      var starty = upper ? pivot.y : outer.y;
      var endy = upper ? outer.y : pivot.y;
      // With n of 8 the step is 10 degrees, giving 10 points. With n of 0 only the two end points
      // remain, which makes a straight cut.
      var inc = PI_OVER_TWO / (n + 1);
      var first = builder.vh.currentVertCount;
      int last;

      for (var i = 0; i < n + 2; i++)
      {
        // Mathf.Lerp clamps its factor to 0..1, so the small float error of cos and sin at the end
        // angles cannot push points past pivot or outer.
        var x = right ? Mathf.Cos(theta) : 1 + Mathf.Cos(theta);
        var y = upper ? Mathf.Sin(theta) : 1 + Mathf.Sin(theta);

        var px = Mathf.Lerp(startx, endx, x);
        var py = Mathf.Lerp(starty, endy, y);

        // A concave variant replaces one coordinate with a lerp run in reverse, 1 - x or 1 - y,
        // over the span shifted by the pivot-to-outer offset. The other coordinate keeps its
        // convex value.
        switch (concavity)
        {
          case Concavity.X:
            var nx = outer.x - pivot.x;
            px = Mathf.Lerp(startx + nx, endx + nx, 1 - x);
            break;

          case Concavity.Y:
            var ny = outer.y - pivot.y;
            py = Mathf.Lerp(starty + ny, endy + ny, 1 - y);
            break;
        }

        Point(new Vector2(px, py), ref builder);

        theta += inc;
      }

      last = builder.vh.currentVertCount - 1;

      return (first, last);
    }

    internal static bool PointRight(int q) =>
      q == 0 || q == 1;

    internal static bool PointUp(int q) =>
      q == 0 || q == 3;

    /// <summary>
    /// Start angle of quadrant q: 0, a quarter, a half and three quarters of a turn for q 0 to 3.
    /// </summary>
    internal static float FinalTheta(int q) =>
      q * PI_OVER_TWO;

    /// <summary>
    /// The step Arc uses between points when the arc has n inner vertices.
    /// </summary>
    internal static float InitialTheta(int n) =>
      PI_OVER_TWO / (n + 1);

    /// <summary>
    /// Builds one corner of a ring: an outer arc, then an inner arc, both about the same pivot
    /// taken from lineCoords, joined by quads. Only the outer arc gets the concavity.
    /// </summary>
    private static (int firstOuter, int lastOuter, int firstInner, int lastInner) RoundedRectCorner(float radius, int vertexCount, int q, Concavity concavity, ref Builder builder)
    {
      var right = PointRight(q);
      var up = PointUp(q);
      var theta = FinalTheta(q);
      var initialTheta = InitialTheta(vertexCount);

      var pivot = PivotPoint(radius, builder.lineCoords, right, up);

      // With positive thickness, borderCoords is the outer edge. Otherwise the two swap, so the
      // ring lies on the other side of lineRect.
      var outerCoords = builder.thickness > 0 ? builder.borderCoords : builder.lineCoords;
      var innerCoords = builder.thickness > 0 ? builder.lineCoords : builder.borderCoords;

      var outerPivot = BorderPivot(radius, outerCoords, right, up);
      var innerPivot = BorderPivot(radius, innerCoords, right, up);

      int firstOuterIndex;
      int lastOuterIndex;
      int firstInnerIndex;
      int lastInnerIndex;

      if (radius > 0)
      {
        // Quadrant arc
        var outer = Arc(theta, vertexCount, pivot, outerPivot, right, up, concavity, ref builder);

        firstOuterIndex = outer.first;
        lastOuterIndex = outer.last;

        // Emitted straight after the outer arc with the same point count, so first + n on one arc
        // pairs with first + n on the other.
        var inner = Arc(theta, vertexCount, pivot, innerPivot, right, up, Concavity.None, ref builder);

        firstInnerIndex = inner.first;
        lastInnerIndex = inner.last;

        // Fill between arcs with quadrilaterals
        for (var n = 1; n < vertexCount + 2; n++)
        {
          // vertexCount + 1 quads, one for each step between consecutive arc points.
          Quad(firstInnerIndex + n, firstOuterIndex + n, firstOuterIndex + n - 1, firstInnerIndex + n - 1, ref builder);
        }

        return (firstOuterIndex, lastOuterIndex, firstInnerIndex, lastInnerIndex);
      }

      // Radius 0 collapses each arc to its corner point, so each corner's first and last are the
      // same index.
      firstOuterIndex = Point(outerPivot, ref builder);
      firstInnerIndex = Point(innerPivot, ref builder);

      return (firstOuterIndex, firstOuterIndex, firstInnerIndex, firstInnerIndex);
    }

    /// <summary>
    /// Builds one filled corner as a fan from a centre vertex over its arc, and returns (centre,
    /// first, last). With radius 0 the pivot and outer point coincide, and the second vertex serves
    /// as both ends.
    /// </summary>
    private static (int center, int first, int last) FilledRoundedRectCorner(float radius, int vertexCount, int q, Concavity concavity, ref Builder builder)
    {
      var right = PointRight(q);
      var up = PointUp(q);
      var theta = FinalTheta(q);

      // Pivot of arc
      var pivot = PivotPoint(radius, builder.lineCoords, right, up);
      var outer = BorderPivot(radius, builder.lineCoords, right, up);

      int first;
      int last;
      int after;

      if (radius > 0)
      {
        // Quadrant arc
        (first, last) = Arc(theta, vertexCount, pivot, outer, right, up, concavity, ref builder);

        // For a concave corner, the fan centre moves from the arc's pivot to the rect's corner
        // point.
        if (concavity != Concavity.None)
        {
          pivot = outer;
        }

        // Fill between arcs with triangles from center of arcs
        after = Point(pivot, ref builder);

        // vertexCount + 1 triangles, one for each arc step, all sharing the centre vertex.
        for (var n = 1; n < vertexCount + 2; n++)
        {
          Triangle(first + n, first + n - 1, after, ref builder);
        }

        return (after, first, last);
      }

      var before = Point(pivot, ref builder);
      after = Point(outer, ref builder);

      return (before, after, after);
    }
  }
}
