/*
 * Checks that a BuildMetadataInjector, given an asset holding a git name and hash, replaces each
 * macro in its Text. The product name, version and company name come from the application, and the
 * git name and hash come from that asset.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Valvalix.Unity;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class BuildMetadataTests : SceneTest
    {
        [Fact]
        public void InjectorReplacesEveryMacroInItsTextAtStart()
        {
            var asset = ScriptableObject.CreateInstance<BuildMetadataAsset>();
            Inspector.Set(asset, "m_GitRevSha", "0123abc");
            Inspector.Set(asset, "m_GitRevName", "main");
            var label = new GameObject("Version");
            var text = label.AddComponent<Text>();
            text.text = "$PRODUCT_NAME $VERSION by $COMPANY_NAME ($GIT_REV_NAME $GIT_REV_SHA)";
            var injector = label.AddComponent<BuildMetadataInjector>();
            Inspector.Set(injector, "m_Asset", asset);
            Inspector.Set(injector, "m_Text", text);
            // Until frames run, the text still holds the raw macros.
            Frames();

            Assert.Equal($"{Application.productName} {Application.version} by {Application.companyName} (main 0123abc)", text.text);
        }
    }
}
