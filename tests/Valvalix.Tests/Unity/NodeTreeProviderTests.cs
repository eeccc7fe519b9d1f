/*
 * Feeds device documents in XML and JSON to their NodeTreeProvider components and checks the tree
 * each one delivers through onNodeTreeAvailable, along with the error logged for the XML document.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Valvalix.Models.NodeModel;
using Valvalix.Tests.Models;
using Valvalix.Unity.NodeModel;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class NodeTreeProviderTests : SceneTest
    {
        static INodeTree Provide<TProvider>(string assetField, string document) where TProvider : NodeTreeProvider
        {
            var gameObject = new GameObject("Provider");
            // The object starts inactive so the asset and the listener are in place before the
            // provider starts. Activating it delivers the tree before SetActive returns, which
            // lets Provide return the tree.
            gameObject.SetActive(false);
            var provider = gameObject.AddComponent<TProvider>();
            Inspector.Set(provider, assetField, new TextAsset(document));
            INodeTree received = null;
            provider.onNodeTreeAvailable.AddListener(tree => received = tree);

            gameObject.SetActive(true);

            return received;
        }

        [Fact]
        public void XmlDocumentReachesListenersAndErrorsAreLogged()
        {
            var tree = Provide<DeviceXmlNodeTreeProvider>("m_XmlAsset", DeviceDocumentTests.XML);

            Assert.Equal(new[] { "base", "tip" }, tree.GetAllNodes<FrameNode>().Select(f => f.symbol));
            // The same XML document also produces a logged error that names "Arm".
            Assert.Contains(Debug.messages, m => m.type == LogType.Error && m.message.Contains("\"Arm\""));
        }

        [Fact]
        public void JsonDocumentReachesListeners()
        {
            var tree = Provide<DeviceJsonNodeTreeProvider>("m_JsonAsset", DeviceDocumentTests.JSON);

            Assert.Equal("Arm", tree.GetNode<NameNode>().value);
        }
    }
}
