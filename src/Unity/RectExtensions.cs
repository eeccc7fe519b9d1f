using UnityEngine;

namespace Valvalix.Unity
{
    public static class RectExtensions
    {
        /// <summary>
        /// Moves every edge inward by <paramref name="padding"/>; a negative padding grows the rect.
        /// </summary>
        public static Rect Pad(this Rect rect, float padding) => Rect.MinMaxRect(rect.xMin + padding, rect.yMin + padding, rect.xMax - padding, rect.yMax - padding);

        /// <summary>
        /// Moves the top and bottom edges inward by <paramref name="padding"/>.
        /// </summary>
        public static Rect PadVertical(this Rect rect, float padding) => Rect.MinMaxRect(rect.xMin, rect.yMin + padding, rect.xMax, rect.yMax - padding);

        /// <summary>
        /// Moves each edge inward by its own padding. In IMGUI space y grows downward, so the top is
        /// yMin; in Canvas and UV space the top is yMax.
        /// </summary>
        public static Rect Pad(this Rect rect, float left, float bottom, float right, float top, RectSpace space)
        {
            return space == RectSpace.IMGUI
                ? Rect.MinMaxRect(rect.xMin + left, rect.yMin + top, rect.xMax - right, rect.yMax - bottom)
                : Rect.MinMaxRect(rect.xMin + left, rect.yMin + bottom, rect.xMax - right, rect.yMax - top);
        }

        /// <summary>
        /// The point of <paramref name="destination"/> at the same relative place as
        /// <paramref name="point"/> in this rect.
        /// </summary>
        public static Vector2 TransferPoint(this Rect source, Vector2 point, Rect destination)
        {
            var normalized = new Vector2(
                source.width == 0 ? 0 : (point.x - source.x) / source.width,
                source.height == 0 ? 0 : (point.y - source.y) / source.height);
            return new Vector2(destination.x + normalized.x * destination.width, destination.y + normalized.y * destination.height);
        }
    }
}
