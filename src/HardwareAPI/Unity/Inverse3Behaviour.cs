/*
 * Wraps a three-joint Inverse3 device for Unity. Cursor position, velocity, orientation,
 * temperature and power state come through Diff-cached properties. Every command first calls
 * ThrowIfNotReady, then forwards to the device. Each LateUpdate moves an optional avatar to the
 * cursor position in this transform's space. Queries come in a synchronous form, some of which
 * take a caller token merged with the behaviour's token. They also come in an async form that
 * returns a coroutine the caller must start; CalibrateOrientationAsync is the exception and starts
 * its own. The behaviour's token is cancelled on destroy and on application quit.
 */
using System.Collections.Generic;
using System.Threading;
using Valvalix.HardwareAPI.Devices;
using Valvalix.HardwareAPI.Protocol;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Runtime.Generated;
using UnityEngine;
using UnityEngine.Events;
using CancellationToken = System.Threading.CancellationToken;

namespace Valvalix.HardwareAPI.Unity
{
	[AddComponentMenu(ADD_COMPONENT_MENU_NAME)]
	public class Inverse3Behaviour : DeviceBehaviour<Inverse3, Inverse3MessageBus>, IOrientationTrackedDevice
	{
		internal const string ADD_COMPONENT_MENU_NAME = ADD_COMPONENT_MENU_ROOT + "Inverse3";

		[HideInInspector]
		[SerializeField]
		private bool m_OrientationBackingProperty;
		
		[HideInInspector]
		[SerializeField]
		private bool m_JointsBackingProperty;

		private SValue<Quaternion> m_Orientation;

		private SValue<Vector3> m_CursorPosition;

		private SValue<Vector3> m_CursorVelocity;

		private SValue<float> m_Temperature;

		private SValue<bool> m_IsPowered;

		/// <summary>
		/// Optional object whose position follows the cursor each LateUpdate; null turns the follow
		/// off.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private GameObject m_CursorAvatar;

		public Vector3 cursorPosition
		{
			get
			{
				// Reads return the zero vector while the device is not ready.
				return Diff(ref m_CursorPosition, () => device.cursorPosition.AsVector3());
			}
		}

		public Vector3 cursorVelocity
		{
			get
			{
				return Diff(ref m_CursorVelocity, () => device.cursorVelocity.AsVector3());
			}
		}
		
		/// <summary>
		/// Without a device, returns three default-valued joints, so callers can index 0 to 2
		/// without a null check.
		/// </summary>
		public ReadOnlyArray<Inverse3.Joint> joints => device?.joints ?? new ReadOnlyArray<Inverse3.Joint>(new Inverse3.Joint[3]);

		public Quaternion orientation
		{
			get
			{
				return Diff(ref m_Orientation, () => device.orientation.AsQuaternion(), Quaternion.identity);
			}
		}

		public float temperature
		{
			get
			{
				return Diff(ref m_Temperature, () => device.temperature);
			}
		}

		public bool isPowered
		{
			get
			{
				return Diff(ref m_IsPowered, () => device.isPowered);
			}
		}

		protected override float defaultRate => 1000;

		public GameObject cursorAvatar
		{
			get
			{
				return m_CursorAvatar;
			}
			set
			{
				m_CursorAvatar = value;
			}
		}

		protected override void OnEnable()
		{
			// The base call opens the device; the check below creates a token source only if the
			// base call did not.
			base.OnEnable();

			if (m_CancellationTokenSource == null)
			{
				m_CancellationTokenSource = new CancellationTokenSource();
				m_CancellationToken = m_CancellationTokenSource.Token;
			}
		}

		private void OnDestroy()
		{
			m_CancellationTokenSource.Cancel();
		}

		/// <summary>
		/// Cancelling on quit disposes the device and stops pending operations that use this token.
		/// </summary>
		private void OnApplicationQuit()
		{
			m_CancellationTokenSource.Cancel();
		}

		private void LateUpdate()
		{
			if (m_CursorAvatar != null)
			{
				// MultiplyPoint3x4 applies this transform's position, rotation and scale, so a
				// cursor position of (0, 0.1, 0) lands 0.1 scaled units along the local up axis.
				// While the device is not ready, the avatar sits at this transform's origin.
				m_CursorAvatar.transform.position = transform.localToWorldMatrix.MultiplyPoint3x4(cursorPosition);
			}
		}

		/// <summary>
		/// Values are forwarded unchanged in joint order; no range check is done here.
		/// </summary>
		public void SetJointTorques(float joint1, float joint2, float joint3)
		{
			ThrowIfNotReady();
			
			device.SetJointTorques(joint1, joint2, joint3);
		}

		public void SetJointAngleTargets(float joint1, float joint2, float joint3)
		{
			ThrowIfNotReady();
			
			device.SetJointAngleTargets(joint1, joint2,joint3);
		}

		public void SetCursorForce(Vector3 force)
		{
			ThrowIfNotReady();
			
			device.SetCursorForce(force.x, force.y, force.z);
		}

		public void SetCursorPositionTarget(Vector3 position)
		{
			ThrowIfNotReady();
			
			device.SetCursorPositionTarget(position.x, position.y, position.z);
		}

		/// <summary>
		/// The delegate is handed to the device; this component keeps no reference to it.
		/// </summary>
		public void BeginJointTorqueControl(Inverse3.JointControlDelegate controlDelegate)
		{
			ThrowIfNotReady();
			
			device.BeginJointTorqueControl(controlDelegate);
		}

		public void BeginJointAngleControl(Inverse3.JointControlDelegate controlDelegate)
		{
			ThrowIfNotReady();
			
			device.BeginJointAngleControl(controlDelegate);
		}

		public void BeginCursorForceControl(Inverse3.CursorControlDelegate controlDelegate)
		{
			ThrowIfNotReady();
			
			device.BeginCursorForceControl(controlDelegate);
		}

		public void BeginCursorPositionControl(Inverse3.CursorControlDelegate controlDelegate)
		{
			ThrowIfNotReady();
			
			device.BeginCursorPositionControl(controlDelegate);
		}

		public void BeginIdle()
		{
			ThrowIfNotReady();
			
			device.BeginIdle();
		}

		public void BeginIdleHold()
		{
			ThrowIfNotReady();
			
			device.BeginIdleHold();
		}

		/// <summary>
		/// With no token given, the call ends when the behaviour's token is cancelled; a caller
		/// token adds a second way to cancel through a linked source.
		/// </summary>
		public float QueryTemperature(CancellationToken cancellationToken = default)
		{
			ThrowIfNotReady();
			
			return device.QueryTemperature(ResolveCancellationToken(cancellationToken));
		}

		/// <summary>
		/// Returns the coroutine without starting it, so the caller must pass it to StartCoroutine.
		/// The readiness check and the device request happen at once, before any frame passes.
		/// </summary>
		public System.Collections.IEnumerator QueryTemperatureAsync(UnityAction<float> callback)
		{
			ThrowIfNotReady();
			
			return this.Wait(device.QueryTemperatureAsync(), callback);
		}

		public IEnumerable<float> QueryMotorCurrents(CancellationToken cancellationToken = default)
		{
			ThrowIfNotReady();
			
			return device.QueryMotorCurrents(ResolveCancellationToken(cancellationToken));
		}

		public System.Collections.IEnumerator QueryMotorCurrentsAsync(UnityAction<IEnumerable<float>> callback)
		{
			ThrowIfNotReady();
			
			return this.Wait(device.QueryMotorCurrentsAsync(), callback);
		}

		/// <summary>
		/// Uses the behaviour's token only; unlike the temperature and motor current queries, it
		/// takes no caller token.
		/// </summary>
		public Quaternion QueryOrientation()
		{
			ThrowIfNotReady();
			
			return device.QueryOrientation(m_CancellationToken).AsQuaternion();
		}

		public System.Collections.IEnumerator QueryOrientationAsync(UnityAction<Quaternion> callback)
		{
			ThrowIfNotReady();
			
			// The orientation from the device task is converted to a Quaternion before the
			// callback.
			return this.Wait(device.QueryOrientationAsync(), callback, q => q.AsQuaternion());
		}

		public Handedness GetHandedness()
		{
			ThrowIfNotReady();
			
			return device.GetHandedness(m_CancellationToken);
		}

		public System.Collections.IEnumerator GetHandednessAsync(UnityAction<Handedness> callback)
		{
			ThrowIfNotReady();
			
			return this.Wait(device.GetHandednessAsync(), callback);
		}

		public Handedness SetHandedness(Handedness handedness)
		{
			ThrowIfNotReady();
			
			return device.SetHandedness(handedness, m_CancellationToken);
		}

		/// <summary>
		/// callback may be null, in which case the task is only awaited and failures are still
		/// logged.
		/// </summary>
		public System.Collections.IEnumerator SetHandednessAsync(Handedness handedness, UnityAction<Handedness> callback = null)
		{
			ThrowIfNotReady();
			
			return this.Wait(device.SetHandednessAsync(handedness), callback);
		}

		public Inverse3.GravityCompensation GetGravityCompensation()
		{
			ThrowIfNotReady();
			
			return device.GetGravityCompensation(m_CancellationToken);
		}

		public System.Collections.IEnumerator GetGravityCompensationAsync(UnityAction<Inverse3.GravityCompensation> callback)
		{
			ThrowIfNotReady();
			
			return this.Wait(device.GetGravityCompensationAsync(), callback);
		}

		public Inverse3.GravityCompensation SetGravityCompensation(Inverse3.GravityCompensation gravityCompensation)
		{
			ThrowIfNotReady();
			
			return device.SetGravityCompensation(gravityCompensation, m_CancellationToken);
		}

		public System.Collections.IEnumerator SetGravityCompensationAsync(Inverse3.GravityCompensation gravityCompensation, UnityAction<Inverse3.GravityCompensation> callback = null)
		{
			ThrowIfNotReady();
			
			return this.Wait(device.SetGravityCompensationAsync(gravityCompensation), callback);
		}

		public Inverse3.TorqueScaling GetTorqueScaling()
		{
			ThrowIfNotReady();
			
			return device.GetTorqueScaling(m_CancellationToken);
		}

		public System.Collections.IEnumerator GetTorqueScalingAsync(UnityAction<Inverse3.TorqueScaling> callback)
		{
			ThrowIfNotReady();
			
			return this.Wait(device.GetTorqueScalingAsync(), callback);
		}

		public Inverse3.TorqueScaling SetTorqueScaling(Inverse3.TorqueScaling torqueScaling)
		{
			ThrowIfNotReady();
			
			return device.SetTorqueScaling(torqueScaling, m_CancellationToken);
		}

		public System.Collections.IEnumerator SetTorqueScalingAsync(Inverse3.TorqueScaling torqueScaling, UnityAction<Inverse3.TorqueScaling> callback = null)
		{
			ThrowIfNotReady();
			
			return this.Wait(device.SetTorqueScalingAsync(torqueScaling), callback);
		}

		public void CalibrateOrientation()
		{
			ThrowIfNotReady();

			device.CalibrateOrientation(m_CancellationToken);
		}

		public void CalibrateOrientationAsync(UnityAction callback = null)
		{
			ThrowIfNotReady();

			// Unlike the other async methods here, this one starts the coroutine itself on this
			// component.
			StartCoroutine(Wait(device.CalibrateOrientationAsync(), callback));
		}
	}
}
