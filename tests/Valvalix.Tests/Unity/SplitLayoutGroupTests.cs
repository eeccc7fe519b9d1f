/*
 * Checks HorizontalSplitLayoutGroup: children split the padded width by their preferred widths and
 * stretch to the padded height, while a child that ignores layout keeps its own size.
 */
using UnityEngine;
using UnityEngine.UI;
using Valvalix.Unity.UI;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class SplitLayoutGroupTests : SceneTest
    {
        [Fact]
        public void ChildrenShareThePrimaryAxisByTheirPreferredSizesAndFillTheOther()
        {
            var root = CreateRect("Canvas", null, 410, 100);
            var group = root.gameObject.AddComponent<HorizontalSplitLayoutGroup>();
            // 410 wide less 5 + 5 of padding leaves 400, exactly 100 + 300 preferred. 100 high
            // less 10 + 10 leaves 80.
            group.padding = new RectOffset(5, 5, 10, 10);
            var left = CreateRect("Left", root, 0, 0);
            left.gameObject.AddComponent<LayoutElement>().preferredWidth = 100;
            var right = CreateRect("Right", root, 0, 0);
            right.gameObject.AddComponent<LayoutElement>().preferredWidth = 300;
            var ignored = CreateRect("Ignored", root, 20, 20);
            ignored.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;

            Frames();

            Vector4 Rect(RectTransform child)
            {
                var corners = new Vector3[4];
                child.GetWorldCorners(corners);
                // Turns the child's top-left world corner into offsets from the root's top-left,
                // which sits at (-205, 50) for the 410 by 100 root.
                return new Vector4(corners[1].x + 205, 50 - corners[1].y, child.rect.width, child.rect.height);
            }
            Assert.Equal(new Vector4(5, 10, 100, 80), Rect(left));
            Assert.Equal(new Vector4(105, 10, 300, 80), Rect(right));
            Assert.Equal(new Vector2(20, 20), ignored.rect.size);
        }
    }
}
