/*
 * Binds a hardware device to a Unity component. On enable it opens the device named by a
 * serialized address, at a serialized rate. A cancellation token owned by the behaviour disposes
 * that device when it is cancelled on destroy. Derived components read device values through Diff,
 * which calls the getter again only when the device's control loop reports a change, and they
 * guard each command with the readiness checks. The Wait coroutines turn device tasks into Unity
 * callbacks, and the generic subclasses keep a typed device reference in step with the base one.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using Valvalix.HardwareAPI.Runtime;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.HardwareAPI.Unity
{
    public abstract class DeviceBehaviour : MonoBehaviour, IDeviceBehaviour
    {
        [HideInInspector]
        [SerializeField]
        private bool m_AdvancedBackingField;
        
        /// <summary>
        /// Update rate passed to OpenDevice; zero means unset and is replaced by defaultRate on
        /// enable.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private float m_PersistentRate;
        
        /// <summary>
        /// Device address used to open the device on enable; null or empty leaves the behaviour
        /// without a device.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private string m_AddressFingerprint;
        
        [HideInInspector]
        [SerializeField]
        private string m_DeviceFingerprint;

		private Device m_Device;

        /// <summary>
        /// Created on first enable and cancelled on destroy; cancelling disposes the device through
        /// the callback registered in OnEnable and ends operations given this token.
        /// </summary>
        protected internal CancellationTokenSource m_CancellationTokenSource;
        protected internal CancellationToken m_CancellationToken;
        
		/// <summary>
		/// Cache cell for Diff: value holds the last read, and index is the control-loop position
		/// handed to controlLoop.Diff by reference.
		/// </summary>
		protected internal struct SValue<T>
		{
			public T value;
			public long index;
		}
		
		internal const string ADD_COMPONENT_MENU_ROOT = "Valvalix/Devices/";
		protected abstract float defaultRate { get; }

		public abstract Type deviceType { get; }

		Device IDeviceBehaviour.device => m_Device;

		protected virtual Device device
		{
			get
			{
				return m_Device;
			}
			set
			{
				m_Device = value;
			}
		}

		protected virtual void Reset()
		{
			m_PersistentRate = defaultRate;
		}

		protected virtual void OnEnable()
		{
			// A zero rate, as on a component that was never reset, falls back to defaultRate, e.g.
			// 100 for HandleBehaviour.
			if (m_PersistentRate == 0)
			{
				m_PersistentRate = defaultRate;
			}

			// The null check keeps one token source across disable and enable cycles, so earlier
			// registrations stay bound to it.
			if (m_CancellationTokenSource == null)
			{
				m_CancellationTokenSource = new CancellationTokenSource();
				m_CancellationToken = m_CancellationTokenSource.Token;
			}

			// The device at the serialized address is opened at the serialized rate, and released
			// when the behaviour's token is cancelled, as it is on destroy.
			if (device == null && !string.IsNullOrEmpty(m_AddressFingerprint))
			{
				OpenDevice(m_AddressFingerprint, m_PersistentRate);
				m_CancellationToken.Register(() => device?.Dispose());
			}
		}

		protected abstract void OpenDevice(string address, float rate);

		protected virtual void OnDestroy()
		{
			m_CancellationTokenSource?.Cancel();
		}

        /// <summary>
        /// Reports Offline while no device has been opened.
        /// </summary>
        public Device.Status status => m_Device?.status ?? Device.Status.Offline;

        public IConnection connection => m_Device?.connection;

		protected internal T Diff<T>(ref SValue<T> svalue, Func<T> getter) =>
			Diff(ref svalue, getter, default(T));

		/// <summary>
		/// Returns fallback when the device is not ready. Otherwise getter runs only when
		/// controlLoop.Diff returns true for the stored index, and its result is cached; on false
		/// the cached value is returned. Example: two reads with no loop change between them run
		/// getter at most once.
		/// </summary>
		protected internal T Diff<T>(ref SValue<T> svalue, Func<T> getter, T fallback)
		{
			if (CheckReadyInternal(out _))
			{
				if (device.controlLoop.Diff(ref svalue.index))
				{
					return svalue.value = getter();
				}
				
				return svalue.value;
			}

			return fallback;
		}

        /// <summary>
        /// Checks in order: play mode, an opened device, then Disposed and Disposing status. The
        /// first failure sets reason and returns false; reason is null on success.
        /// </summary>
        protected internal bool CheckReadyInternal(out string reason)
        {
	        if (!Application.isPlaying)
	        {
		        reason = "This feature is only available at runtime.";
		        return false;
	        }
	        
			if (device == null)
			{
				reason = "This behaviour's device has not been initialized.";
				return false;
			}

			if (device.status == Device.Status.Disposed)
			{
				reason = "This behaviour's device has been disposed.";
				return false;
			}

			if (device.status == Device.Status.Disposing)
			{
				reason = "This behaviour's device is currently disposing.";
				return false;
			}

			reason = null;
			return true;
        }

		/// <summary>
		/// Logs the reason with this component as context instead of throwing.
		/// </summary>
		protected internal bool CheckReady()
		{
			if (!CheckReadyInternal(out var reason))
			{
				Debug.LogError(reason, this);
				return false;
			}

			return true;
		}

		protected internal void ThrowIfNotReady()
		{
			if (!CheckReadyInternal(out var reason))
			{
				throw new Exception(reason);
			}
		}

		/// <summary>
		/// Polls the task once per frame. On success the callback runs on the main thread;
		/// otherwise task.Exception is logged and callback is not invoked. Must be run with
		/// StartCoroutine.
		/// </summary>
		protected internal IEnumerator Wait(Task task, UnityAction callback)
		{
			while (!task.IsCompleted)
			{
				yield return null;
			}

			if (task.IsCompletedSuccessfully)
			{
				callback?.Invoke();
			}
			else
			{
				Debug.LogException(task.Exception);
			}
		}

		protected internal IEnumerator Wait<T>(Task<T> task, UnityAction<T> callback)
		{
			while (!task.IsCompleted)
			{
				yield return null;
			}

			if (task.IsCompletedSuccessfully)
			{
				callback?.Invoke(task.Result);
			}
			else
			{
				Debug.LogException(task.Exception);
			}
		}

		/// <summary>
		/// Same as above, but converts the result with map before the callback, e.g. a device
		/// orientation turned into a Quaternion.
		/// </summary>
		protected internal IEnumerator Wait<T0, T1>(Task<T0> task, UnityAction<T1> callback, Func<T0, T1> map)
		{
			while (!task.IsCompleted)
			{
				yield return null;
			}

			if (task.IsCompletedSuccessfully)
			{
				callback?.Invoke(map(task.Result));
			}
			else
			{
				Debug.LogException(task.Exception);
			}
		}

        /// <summary>
        /// A default token gives the behaviour's own token; any other token is linked with it, so
        /// the result is cancelled when either one is.
        /// </summary>
        protected internal CancellationToken ResolveCancellationToken(CancellationToken cancellationToken)
        {
	        return cancellationToken == default ? m_CancellationToken : CancellationTokenSource.CreateLinkedTokenSource(m_CancellationToken, cancellationToken).Token;
        }
    }

	public abstract class DeviceBehaviour<TDevice> : DeviceBehaviour, IDeviceBehaviour<TDevice>
		where TDevice : Device
	{
		private TDevice m_Device;

		TDevice IDeviceBehaviour<TDevice>.device => m_Device;

		protected new TDevice device
		{
			get
			{
				return m_Device;
			}
			set
			{
				// Both fields are written because base class methods such as CheckReadyInternal
				// and Diff read the base device property.
				m_Device = value;
				base.device = value;
			}
		}

		public override Type deviceType => typeof(TDevice);

		protected override void OpenDevice(string address, float rate)
		{
			// TDevice must have a constructor taking a string and a double, or CreateInstance
			// throws MissingMethodException; assigning through the setter makes the base class see
			// the new device too.
			device = (TDevice)Activator.CreateInstance(typeof(TDevice), address, (double)rate);
		}

        public DeviceInfo? deviceInfo => m_Device?.deviceInfo;

	    public ExtendedDeviceInfo? extendedDeviceInfo => m_Device?.extendedDeviceInfo;

        public void WaitReady() => m_Device.WaitReady();

        public Task WaitReadyAsync() => m_Device.WaitReadyAsync();
	}
    
    public abstract class DeviceBehaviour<TDevice, TMessageBus> : DeviceBehaviour<TDevice>, IFrameRateProvider
	    where TDevice : Device<TMessageBus>
	    where TMessageBus : class, IMessageBus
	{
		public ILoop controlLoop => device?.controlLoop;

		[Obsolete("This property may not be available in a subsequent release.")]
		public TMessageBus messageBus => device?.messageBus;

		int IFrameRateProvider.targetFrequency
		{
			get
			{
				// Rounds the loop's frequency to the nearest integer, e.g. 999.6 becomes 1000; the
				// result is zero with no device.
				return device != null ? Mathf.RoundToInt((float) (device?.controlLoop.targetFrequency ?? 0)) : 0;
			}
		}

		int IFrameRateProvider.actualFrequency
		{
			get
			{
				return device != null ? Mathf.RoundToInt((float) (device?.controlLoop.actualFrequency ?? 0)) : 0;
			}
		}
	}
}
