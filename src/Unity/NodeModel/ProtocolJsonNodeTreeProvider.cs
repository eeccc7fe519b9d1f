/*
 * Binds the JSON asset provider to ProtocolJsonDocumentParser and lists it in the component menu.
 */
using Valvalix.Models.NodeModel.Schemas.Protocol;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.Unity.NodeModel
{
	[AddComponentMenu("tAPI/Visualization/Protocol Json Asset")]
	public class ProtocolJsonNodeTreeProvider : JsonNodeTreeProvider<ProtocolJsonDocumentParser>
	{
	}
}
