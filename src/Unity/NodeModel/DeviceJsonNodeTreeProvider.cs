/*
 * Binds the JSON asset provider to DeviceJsonDocumentParser and lists it in the component menu.
 */
using Valvalix.Models.NodeModel.Schemas.Device;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.Unity.NodeModel
{
	[AddComponentMenu("tAPI/Visualization/Device Json Asset")]
	public class DeviceJsonNodeTreeProvider : JsonNodeTreeProvider<DeviceJsonDocumentParser>
	{
	}
}
