/*
 * Checks that StripLayoutGroup puts each child in whichever of its two horizontal strips is
 * shortest so far, honouring padding and spacing, and checks the group's preferred size.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Valvalix.Unity.UI;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class StripLayoutGroupTests : SceneTest
    {
        [Fact]
        public void ChildrenGoToTheShortestStripSpacedAfterThePadding()
        {
            var root = CreateRect("Canvas", null, 200, 200);
            var group = root.gameObject.AddComponent<StripLayoutGroup>();
            Inspector.Set(group, "m_Count", 2);
            Inspector.Set(group, "m_StripSize", 40f);
            Inspector.Set(group, "m_ChildControlSpan", true);
            group.padding = new RectOffset(5, 5, 5, 5);
            group.SetSpacing(10);
            // Widths 30 and 50 fill strips 0 and 1. Strip 0, at 30, is then the shorter, so the 20
            // goes there at 5 + 30 + 10 = 45.
            var children = new[] { 30, 50, 20 }.Select((width, i) =>
            {
                var child = CreateRect("Child" + i, root, 0, 0);
                child.gameObject.AddComponent<LayoutElement>().preferredWidth = width;
                return child;
            }).ToArray();

            Frames();

            Vector4 Rect(RectTransform child)
            {
                var corners = new Vector3[4];
                child.GetWorldCorners(corners);
                // Turns the child's top-left world corner into offsets from the 200 by 200 root's
                // top-left at (-100, 100).
                return new Vector4(corners[1].x + 100, 100 - corners[1].y, child.rect.width, child.rect.height);
            }
            Assert.Equal(new Vector4(5, 5, 30, 40), Rect(children[0]));
            Assert.Equal(new Vector4(5, 55, 50, 40), Rect(children[1]));
            Assert.Equal(new Vector4(45, 5, 20, 40), Rect(children[2]));
            var element = (ILayoutElement)group;
            // Preferred width is the longer strip, 30 + 10 + 20 = 60, plus 10 of padding.
            // Preferred height is 2 × 40 + 10 of spacing, plus 10 of padding.
            Assert.Equal((70f, 100f), (element.preferredWidth, element.preferredHeight));
        }
    }
}
