using Valvalix.Models.NodeModel.Text;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.Unity.NodeModel
{
	public class JsonNodeTreeProvider<TJsonParser> : NodeTreeProvider<string, TJsonParser> where TJsonParser : JsonNodeTreeParser, new()
	{
		[SerializeField] private TextAsset m_JsonAsset;

		private int? m_JsonTextHash;

		protected override TJsonParser InitializeParser() => new TJsonParser();

		/// <summary>
		/// The tree is parsed before the hash is stored, so a parse that throws leaves the old hash
		/// in place and the next change check still runs.
		/// </summary>
		public void ParseNodeTreeFromJson(string json, int? hash = null, bool force = false)
		{
			ParseNodeTree(json);
			// If a hash wasn't provided (like if json was loaded programmatically and not from an asset), then we create one from the json content.
			if (!hash.HasValue) hash = json.GetHashCode();
			// Store the hash so that later we can determine if the content for the asset has changed.
			m_JsonTextHash = hash.Value;
		}

		/// <summary>
		/// Returns true when no hash has been stored yet or the text's hash differs; equal hashes
		/// count as unchanged content.
		/// </summary>
		private bool DiffJson(string json, out int hash)
		{
			hash = json.GetHashCode();
			if (m_JsonTextHash != null)
			{
				if (m_JsonTextHash == hash) return false;
			}
			return true;
		}

		private bool DiffJsonAsset(out string json, out int hash)
		{
			// With no asset assigned nothing is parsed and the hash out value is zero.
			if (m_JsonAsset == null)
			{
				json = null;
				hash = 0;
				return false;
			}
			json = m_JsonAsset.text;
			return DiffJson(json, out hash);
		}

		protected void Awake()
		{
			if (DiffJsonAsset(out var json, out var hash))
			{
				ParseNodeTreeFromJson(json, hash);
			}
		}

		protected void OnValidate()
		{
			// OnValidate also runs in edit mode; reparsing only while playing and enabled keeps
			// Inspector edits from building trees outside play.
			if (Application.isPlaying && isActiveAndEnabled && DiffJsonAsset(out var json, out var hash))
			{
				ParseNodeTreeFromJson(json, hash);
			}
		}
	}
}
