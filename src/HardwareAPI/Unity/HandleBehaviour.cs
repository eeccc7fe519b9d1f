/*
 * Exposes a handle device's orientation, attachment state and user data as cached properties read
 * through Diff. Orientation calibration runs after a readiness check, either directly or as a
 * coroutine that calls back on completion.
 */
using Valvalix.HardwareAPI.Devices;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Runtime.Generated;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.HardwareAPI.Unity
{
	[AddComponentMenu(ADD_COMPONENT_MENU_NAME)]
	public class HandleBehaviour : DeviceBehaviour<Handle, HandleMessageBus>, IOrientationTrackedDevice
	{
		internal const string ADD_COMPONENT_MENU_NAME = ADD_COMPONENT_MENU_ROOT + "Handle";

		private SValue<Quaternion> m_Orientation;

		private SValue<bool> m_IsAttached;

		private SValue<ReadOnlyArray<byte>> m_UserData;

		[HideInInspector]
		[SerializeField]
		private bool m_OrientationBackingProperty;

		public Quaternion orientation
		{
			get
			{
				// Returns identity rather than a zero quaternion while the device is not ready.
				return Diff(ref m_Orientation, () => device.orientation.AsQuaternion(), Quaternion.identity);
			}
		}

		public bool isAttached
		{
			get
			{
				// Reads false while the device is not ready.
				return Diff(ref m_IsAttached, () => device.isAttached);
			}
		}

		public ReadOnlyArray<byte> userData
		{
			get
			{
				return Diff(ref m_UserData, () => device.userData);
			}
		}

		protected override float defaultRate => 100;

		public void CalibrateOrientation()
		{
			this.ThrowIfNotReady();
			
			device.CalibrateOrientation(m_CancellationToken);
		}

		public void CalibrateOrientationAsync(UnityAction callback = null)
		{
			this.ThrowIfNotReady();
			
			// The coroutine runs on this component and stops if it is destroyed or its GameObject
			// is deactivated.
			StartCoroutine(this.Wait(device.CalibrateOrientationAsync(), callback));
		}
	}
}
