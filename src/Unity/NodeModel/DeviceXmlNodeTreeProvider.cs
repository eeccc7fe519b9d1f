/*
 * Binds the XML asset provider to DeviceXmlDocumentParser and lists it in the component menu.
 */
using Valvalix.Models.NodeModel.Schemas.Device;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.Unity.NodeModel
{
	[AddComponentMenu("tAPI/Visualization/Device Xml Asset")]
	public class DeviceXmlNodeTreeProvider : XmlNodeTreeProvider<DeviceXmlDocumentParser>
	{
	}
}
