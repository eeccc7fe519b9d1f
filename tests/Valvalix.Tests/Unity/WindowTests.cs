using System.Linq;
using UnityEngine;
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
            CreateRect("A", dock, 50, 50);
            CreateRect("B", dock, 50, 50);
            var panel = CreateRect("Panel", floating, 100, 100);
            panel.anchoredPosition = new Vector2(30, 40);
            var dockable = panel.gameObject.AddComponent<Dockable>();

            dockable.Dock(group);
            Assert.Equal((dock, 2), (panel.parent, panel.GetSiblingIndex()));

            dockable.Dock(group, 0);
            Assert.Equal(0, panel.GetSiblingIndex());
            dockable.Dock(group, 0);
            Assert.Contains(Debug.messages, m => m.message == "Already docked.");

            dockable.Float();
            Assert.Equal((floating, new Vector2(30, 40)), (panel.parent, panel.anchoredPosition));
            Assert.False(dockable.isDocked);
        }
    }
}
