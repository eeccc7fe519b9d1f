/*
 * Lays out three 60 by 20 children in a 200 by 100 FlexLayoutGroup and checks where each one lands
 * once frames have run. The cases are the plain wrapped flow, lines justified to the end, a
 * reversed flow, and a flexible child with middle alignment. TopLeft turns each child's corner
 * into distances from the group's left and top edges, so expected values read as layout numbers.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Valvalix.Unity.UI;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class FlexLayoutGroupTests : SceneTest
    {
        /// <summary>
        /// A 200 by 100 row layout, padding 10 left and right and 5 top and bottom, spacing 10,
        /// holding three 60 by 20 children: two fit on the first line, the third wraps.
        /// </summary>
        static (FlexLayoutGroup group, RectTransform[] children) CreateLayout()
        {
            var root = CreateRect("Canvas", null, 200, 100);
            var group = root.gameObject.AddComponent<FlexLayoutGroup>();
            group.padding = new RectOffset(10, 10, 5, 5);
            group.spacing = 10;
            var children = Enumerable.Range(0, 3).Select(i =>
            {
                var child = CreateRect("Child" + i, root, 0, 0);
                var element = child.gameObject.AddComponent<LayoutElement>();
                element.preferredWidth = 60;
                element.preferredHeight = 20;
                return child;
            }).ToArray();
            return (group, children);
        }

        /// <summary>Each child's rect in the group's space, left and top edges.</summary>
        static Vector2 TopLeft(RectTransform child)
        {
            var corners = new Vector3[4];
            child.GetWorldCorners(corners);
            // GetWorldCorners lists bottom-left first, so corners[1] is the top-left; adding 100
            // and subtracting from 50 measures from the edges of a root centred on the world
            // origin.
            return new Vector2(corners[1].x + 100, 50 - corners[1].y);
        }

        [Fact]
        public void ChildrenArePaddedSpacedAndWrapped()
        {
            var (_, children) = CreateLayout();

            Frames();

            Assert.Equal(new Vector2(10, 5), TopLeft(children[0]));
            // 10 padding + 60 width + 10 spacing gives 80. A third child on this line would end at
            // 210, past the inner edge at 190, so it wraps to y 5 + 20 + 10 = 35.
            Assert.Equal(new Vector2(80, 5), TopLeft(children[1]));
            Assert.Equal(new Vector2(10, 35), TopLeft(children[2]));
            Assert.All(children, c => Assert.Equal(new Vector2(60, 20), c.rect.size));
        }

        [Fact]
        public void JustifiedLinesEndAtThePadding()
        {
            var (group, children) = CreateLayout();
            group.forceExpand = true;
            group.justify = FlexLayoutGroup.Justify.End;

            Frames();

            // Lines end at 200 - 10 = 190. The first line is 60 + 10 + 60 = 130 wide, so it starts
            // at 60, and the lone wrapped child starts at 190 - 60 = 130.
            Assert.Equal(new Vector2(60, 5), TopLeft(children[0]));
            Assert.Equal(new Vector2(130, 5), TopLeft(children[1]));
            Assert.Equal(new Vector2(130, 35), TopLeft(children[2]));
        }

        [Fact]
        public void RightToLeftAndBottomToTopFlowStartsAtTheLowerRight()
        {
            var (group, children) = CreateLayout();
            group.horizontalFlow = FlexLayoutGroup.HorizontalFlow.RightToLeft;
            group.verticalFlow = FlexLayoutGroup.VerticalFlow.BottomToTop;

            Frames();

            // The first child ends at the right edge 190 with its bottom at 95, giving (130, 75).
            // The next sits 70 to its left, and the wrapped line rises by 20 + 10 to y 45.
            Assert.Equal(new[] { new Vector2(130, 75), new Vector2(60, 75), new Vector2(130, 45) }, children.Select(TopLeft));
        }

        [Fact]
        public void FlexibleChildGrowsIntoItsLineShorterOnesAreCentredAndTheGroupPrefersItsContent()
        {
            var (group, children) = CreateLayout();
            group.forceExpand = true;
            group.align = FlexLayoutGroup.Align.Middle;
            children[0].GetComponent<LayoutElement>().flexibleWidth = 1;
            children[1].GetComponent<LayoutElement>().preferredHeight = 10;

            Frames();

            // The flexible child takes what its line leaves: 180 inner width less 10 spacing and
            // 60 for its neighbour is 110.
            Assert.Equal(new Vector2(110, 20), children[0].rect.size);
            // The neighbour starts at 10 + 110 + 10 = 130; at height 10 on a 20-high line it is
            // centred 5 down, at y 10.
            Assert.Equal(new Vector2(130, 10), TopLeft(children[1]));
            // Two lines of 20 with a spacing between them, inside the padding.
            Assert.Equal((200f, 60f), (group.preferredWidth, group.preferredHeight));
        }
    }
}
