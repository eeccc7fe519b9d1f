using Valvalix.Models.NodeModel.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.Unity.NodeModel
{
	public class XmlNodeTreeProvider<TXmlDocumentParser> : NodeTreeProvider<XmlDocument, TXmlDocumentParser> where TXmlDocumentParser : XmlNodeTreeParser, new()
	{
		[SerializeField] private TextAsset m_XmlAsset;

		private int? m_XmlTextHash;
		private XmlDocument m_XmlDocument;

		protected override TXmlDocumentParser InitializeParser() => new TXmlDocumentParser();

		public void ParseNodeTreeFromXml(string xml, int? hash = null, bool force = false)
		{
			// One XmlDocument is reused for every parse; with a null XmlResolver, external
			// entities and DTDs are not fetched.
			if (m_XmlDocument == null)
			{
				m_XmlDocument = new XmlDocument();
				m_XmlDocument.XmlResolver = null;
			}
			m_XmlDocument.LoadXml(xml);
			ParseNodeTree(m_XmlDocument);
			// If a hash wasn't provided (like if XML was loaded programmatically and not from an asset), then we create one from the XML content.
			if (!hash.HasValue) hash = xml.GetHashCode();
			// Store the hash so that later we can determine if the content for the asset has changed.
			m_XmlTextHash = hash.Value;
		}

		/// <summary>
		/// Returns true when no hash has been stored yet or the hash differs.
		/// </summary>
		private bool DiffXml(string xml, out int hash)
		{
			hash = xml.GetHashCode();
			if (m_XmlTextHash != null)
			{
				if (m_XmlTextHash == hash) return false;
			}
			return true;
		}

		private bool DiffXmlAsset(out string xml, out int hash)
		{
			// With no asset assigned nothing is parsed and the hash out value is zero.
			if (m_XmlAsset == null)
			{
				xml = null;
				hash = 0;
				return false;
			}
			xml = m_XmlAsset.text;
			return DiffXml(xml, out hash);
		}

		protected override void OnParseNodeTree(Models.NodeModel.INodeTree tree)
		{
			// Base logging runs first, then the parser's debug string is logged.
			base.OnParseNodeTree(tree);
			Debug.Log(m_NodeTreeParser.GetDebugString());
		}

		protected void Awake()
		{
			if (DiffXmlAsset(out var xml, out var hash))
			{
				ParseNodeTreeFromXml(xml, hash);
			}
		}

		protected void OnValidate()
		{
			// Reparses only while playing and enabled, and only when the asset text changed.
			if (Application.isPlaying && isActiveAndEnabled && DiffXmlAsset(out var xml, out var hash))
			{
				ParseNodeTreeFromXml(xml, hash);
			}
		}
	}
}
