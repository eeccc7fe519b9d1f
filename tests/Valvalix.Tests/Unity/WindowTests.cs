/*
 * Tests of the Valvalix UI window components, driven through hand-built RectTransform hierarchies
 * rather than real pointer input. Each test builds its own scene with the SceneTest helper
 * CreateRect, calls component methods directly instead of dispatching events, and checks parent,
 * sibling index, position and size after each step. The three tests cover docking into a strip
 * layout and floating back, a window's ordering, dragging, expanding, folding and resizing, and
 * placing a constrained rect over a source under another parent.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Valvalix.Unity;
using Valvalix.Unity.UI;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class WindowTests : SceneTest
    {
        [Fact]
        public void DockableDocksLastOrAtAnIndexRefusesARepeatAndFloatsBack()
        {
            var canvas = CreateRect("Canvas", null, 800, 600);
            var floating = CreateRect("Floating", canvas, 800, 600);
            var dock = CreateRect("Dock", canvas, 200, 600);
            var group = dock.gameObject.AddComponent<StripLayoutGroup>();
            // A and B take sibling indices 0 and 1, so a dock with no index must land at 2.
            CreateRect("A", dock, 50, 50);
            CreateRect("B", dock, 50, 50);
            var panel = CreateRect("Panel", floating, 100, 100);
            // This is the floating position that Float is later expected to restore.
            panel.anchoredPosition = new Vector2(30, 40);
            var dockable = panel.gameObject.AddComponent<Dockable>();

            dockable.Dock(group);
            Assert.Equal((dock, 2), (panel.parent, panel.GetSiblingIndex()));

            dockable.Dock(group, 0);
            Assert.Equal(0, panel.GetSiblingIndex());
            // Docking again at the same place is refused with a logged warning, which the test
            // finds in the recorded messages.
            dockable.Dock(group, 0);
            Assert.Contains(Debug.messages, m => m.message == "Already docked.");

            // Float returns the panel to the parent and anchored position it had before its first
            // dock.
            dockable.Float();
            Assert.Equal((floating, new Vector2(30, 40)), (panel.parent, panel.anchoredPosition));
            Assert.False(dockable.isDocked);

            // Floated after a dock by placement, the panel stays where it floats.
            dockable.Dock(dock, new RectTransformPlacement { anchoredPosition3D = new Vector3(5, 5), sizeDelta = new Vector2(100, 100), anchorMin = Vector2.zero, anchorMax = Vector2.zero, pivot = Vector2.zero });
            dockable.Float();
            Frames();
            Assert.Equal(new Vector2(30, 40), panel.anchoredPosition);
            // After floating, the panel is expected to take part in layout again.
            Assert.False(panel.GetComponent<LayoutElement>().ignoreLayout);
        }
            [Fact]
        public void WindowComesToTheFrontDragsExpandsAndCollapsesBackFoldsAndResizesWithinItsMinimum()
        {
            var canvas = CreateRect("Canvas", null, 800, 600);
            canvas.gameObject.AddComponent<Canvas>();
            var rect = CreateRect("Window", canvas, 200, 100);
            // Other is created after Window, so Window starts at index 0, and coming to the front
            // means moving to index 1.
            CreateRect("Other", canvas, 10, 10);
            var minimum = rect.gameObject.AddComponent<LayoutElement>();
            (minimum.minWidth, minimum.minHeight) = (120, 60);
            rect.gameObject.AddComponent<Resizable>();
            var content = CreateRect("Content", rect, 200, 80);
            var thumbnail = CreateRect("Thumbnail", rect, 200, 20);
            // The thumbnail starts hidden so that Fold can be seen switching it on.
            thumbnail.gameObject.SetActive(false);
            var resizeHandle = CreateRect("Resize", rect, 10, 10).gameObject.AddComponent<ResizeHandle>();
            var window = rect.gameObject.AddComponent<Window>();
            // Foldable, Stackable, Draggable and DoubleClick are never added here, so the test
            // relies on Window bringing them.
            Inspector.Set(rect.GetComponent<Foldable>(), "m_Content", content);
            Inspector.Set(rect.GetComponent<Foldable>(), "m_Thumbnail", thumbnail);

            ((IPointerDownHandler)rect.GetComponent<Stackable>()).OnPointerDown(new PointerEventData());
            Assert.Equal(1, rect.GetSiblingIndex());

            var start = (Vector2)rect.localPosition;
            var draggable = rect.GetComponent<Draggable>();
            draggable.BeginDrag(new Vector2(0, 0));
            draggable.UpdateDrag(new Vector2(30, -10));
            draggable.EndDrag(new Vector2(40, -20));
            // The window moves by end minus begin, (40,-20); the (30,-10) update is not added on
            // top of that.
            Assert.Equal(start + new Vector2(40, -20), (Vector2)rect.localPosition);
            // On a canvas scaled by 2, the window follows the pointer: half as many local units.
            canvas.localScale = new Vector3(2, 2, 1);
            draggable.BeginDrag(new Vector2(0, 0));
            draggable.EndDrag(new Vector2(40, -20));
            // At scale 2, the (40,-20) pointer move becomes (20,-10) local units, which adds to
            // the earlier (40,-20) to give (60,-30).
            Assert.Equal(start + new Vector2(60, -30), (Vector2)rect.localPosition);
            canvas.localScale = Vector3.one;
            // Scale and position are reset so that the restore check compares against a known
            // place.
            rect.localPosition = start + new Vector2(40, -20);

            void DoubleClick()
            {
                // Two clicks inside one call count as a double click.
                for (int i = 0; i < 2; i++) rect.GetComponent<DoubleClick>().OnPointerClick(new PointerEventData());
            }
            DoubleClick();
            Assert.True(window.isExpanded);
            // Expanding fills the 800 by 600 canvas.
            Assert.Equal(new Vector2(800, 600), rect.rect.size);
            DoubleClick();
            Assert.False(window.isExpanded);
            // Collapsing restores both the earlier size and the earlier position.
            Assert.Equal((new Vector2(200, 100), start + new Vector2(40, -20)), (rect.rect.size, (Vector2)rect.localPosition));

            window.Fold();
            Assert.Equal((true, false, true), (window.isFolded, content.gameObject.activeSelf, thumbnail.gameObject.activeSelf));
            window.Unfold();
            Assert.False(window.isFolded);

            // The lower right handle: right and down grow the window, up to the left shrinks it
            // no further than its minimum.
            resizeHandle.BeginResize(new Vector2(0, 0));
            resizeHandle.EndResize(new Vector2(50, -30));
            // The drag is 50 right and 30 down, so 200 by 100 grows to 250 by 130.
            Assert.Equal(new Vector2(250, 130), rect.rect.size);
            resizeHandle.BeginResize(new Vector2(0, 0));
            resizeHandle.EndResize(new Vector2(-500, 500));
            // From 250 by 130, the drag would give negative sizes, so both are clamped to the 120
            // by 60 minimum.
            Assert.Equal(new Vector2(120, 60), rect.rect.size);
        }

        [Fact]
        public void RectConstraintPlacesTheRectOverItsSourceAndKeepsItsParent()
        {
            var canvas = CreateRect("Canvas", null, 800, 600);
            var source = CreateRect("Source", canvas, 200, 100);
            source.anchoredPosition = new Vector2(100, 50);
            var holder = CreateRect("Holder", canvas, 200, 100);
            holder.anchoredPosition = new Vector2(-200, -100);
            var rect = CreateRect("Constrained", holder, 10, 10);
            var constraint = rect.gameObject.AddComponent<RectConstraint>();

            constraint.SetSource(source);

            Assert.Equal(holder, rect.parent);
            var corners = new Vector3[4];
            var sourceCorners = new Vector3[4];
            rect.GetWorldCorners(corners);
            source.GetWorldCorners(sourceCorners);
            // Equal world corners mean the rect sits 300 right and 150 up inside Holder and spans
            // 200 by 100, while its parent stays Holder.
            Assert.Equal(sourceCorners, corners);
        }
    }
}
