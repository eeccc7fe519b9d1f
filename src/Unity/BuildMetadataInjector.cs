/*
 * Replaces build macros in a UI text once, at Start, with the metadata asset's git revision fields
 * and the application's version, company and product names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity
{
    public class BuildMetadataInjector : MonoBehaviour
    {
        [SerializeField]
        BuildMetadataAsset m_Asset;

        [SerializeField]
        Text m_Text;

        IEnumerable<(string Macro, string Replacement)> GetReplacements ()
        {
            yield return ("$GIT_REV_SHA", m_Asset.gitRevSha);
            yield return ("$GIT_REV_NAME", m_Asset.gitRevName);

            yield return ("$VERSION", Application.version);
            yield return ("$COMPANY_NAME", Application.companyName);
            yield return ("$PRODUCT_NAME", Application.productName);
        }

        void Start ()
        {
            foreach (var entry in GetReplacements ())
            {
                // Plain string replacement runs in the listed order, each step on the previous
                // step's result, and a null replacement removes the macro.
                m_Text.text = m_Text.text.Replace (entry.Macro, entry.Replacement);
            }
        }
    }
}
