/*
 * Drives a three-joint arm over a request/reply bus. Step runs one pass under m_BusMutex: it
 * snapshots the last cursor and joint state, and gets a value from the current mode's delegate or
 * falls back to the fixed command. It sends that value and stores the replies, and every
 * STATUS_PERIOD it also reads orientation, temperature and power. SetMode and Query take the same
 * bus lock, so mode changes and one-off queries fall between passes. Cached state sits behind a
 * second lock, m_StateMutex, so readers never wait on bus traffic.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Valvalix.HardwareAPI.Protocol;
using Valvalix.HardwareAPI.Runtime.Generated;

namespace Valvalix.HardwareAPI.Devices
{
    /// <summary>
    /// The 3-DOF arm. Each pass of its loop sends the command of its control mode and reads both the
    /// cursor and the joint states; orientation, temperature and power are read a few times a
    /// second. Queries wait for the pass under way to end. The orientation offset that
    /// CalibrateOrientation sets is kept here, on the host.
    /// </summary>
    public class Inverse3 : Device<Inverse3MessageBus>
    {
        public struct Joint
        {
            public float angle;
            public float velocity;
        }

        public struct GravityCompensation
        {
            public bool enabled;
            public float gravityScaleFactor;
        }

        public struct TorqueScaling
        {
            public bool enabled;
        }

        /// <summary>
        /// Gives the joint torques, or joint angle targets, for the joints' state.
        /// </summary>
        public delegate (float joint1, float joint2, float joint3) JointControlDelegate(ReadOnlyArray<Joint> joints);

        /// <summary>
        /// Gives the cursor force, or cursor position target, for the cursor's state.
        /// </summary>
        public delegate (float x, float y, float z) CursorControlDelegate(in (float x, float y, float z) position, in (float x, float y, float z) velocity);

        /// <summary>
        /// Idle is the default value, so m_Mode holds it until a Set or Begin method runs, and the
        /// first passes send a zero cursor force.
        /// </summary>
        enum Mode { Idle, IdleHold, JointTorque, JointAngle, CursorForce, CursorPosition }

        /// <summary>
        /// Seconds between status reads, so these happen at most about five times a second however
        /// fast the loop runs.
        /// </summary>
        private const double STATUS_PERIOD = 0.2;

        /// <summary>
        /// Held for a whole pass, for SetMode and for each query; every request on the bus goes
        /// under it.
        /// </summary>
        private readonly object m_BusMutex = new object();
        /// <summary>
        /// Guards the cached device state and the calibration offset; it is taken only briefly and
        /// never around bus I/O.
        /// </summary>
        private readonly object m_StateMutex = new object();
        private readonly Stopwatch m_StatusClock = new Stopwatch();
        private Mode m_Mode;
        private JointControlDelegate m_JointControl;
        private CursorControlDelegate m_CursorControl;
        /// <summary>
        /// The fixed triple sent when no delegate is set: torques, angles, force or position
        /// target, depending on m_Mode.
        /// </summary>
        private (float, float, float) m_Command;
        private (float x, float y, float z) m_CursorPosition, m_CursorVelocity;
        /// <summary>
        /// SetJointState replaces this whole array rather than writing into it, so an array a
        /// reader already holds keeps one consistent set of three joints.
        /// </summary>
        private Joint[] m_Joints = new Joint[3];
        private (float x, float y, float z, float w) m_Orientation = Orientation.identity;
        private (float x, float y, float z, float w) m_OrientationOffset = Orientation.identity;
        private float m_Temperature;
        private bool m_IsPowered;

        public Inverse3(string address, double targetFrequency = 1000) : base(address, targetFrequency) { }

        protected override int readTimeout => 1000;

        public (float x, float y, float z) cursorPosition { get { lock (m_StateMutex) return m_CursorPosition; } }
        public (float x, float y, float z) cursorVelocity { get { lock (m_StateMutex) return m_CursorVelocity; } }
        /// <summary>
        /// Returns a clone, so the caller's array is separate from the cached one.
        /// </summary>
        public ReadOnlyArray<Joint> joints { get { lock (m_StateMutex) return new ReadOnlyArray<Joint>((Joint[])m_Joints.Clone()); } }
        public (float x, float y, float z, float w) orientation { get { lock (m_StateMutex) return Orientation.Multiply(m_OrientationOffset, m_Orientation); } }
        public float temperature { get { lock (m_StateMutex) return m_Temperature; } }
        public bool isPowered { get { lock (m_StateMutex) return m_IsPowered; } }

        protected override void Open(Stream stream)
        {
            lock (m_BusMutex)
            {
                messageBus = new Inverse3MessageBus(stream);
                var info = messageBus.DeviceWakeupRequest();
                deviceInfo = new DeviceInfo
                {
                    id = info.deviceId,
                    modelNumber = info.deviceModelNumber,
                    hardwareVersion = info.deviceHardwareVersion,
                    firmwareVersion = info.deviceFirmwareVersion,
                };
                extendedDeviceInfo = new ExtendedDeviceInfo
                {
                    deviceId = messageBus.DeviceIdExtRequest().deviceId,
                    firmwareVersionId = messageBus.FirmwareVersionExtRequest().firmwareVersionId,
                };
                // Reading status here also starts m_StatusClock, which Step compares against
                // STATUS_PERIOD.
                ReadStatus();
            }
        }

        protected override void Step()
        {
            lock (m_BusMutex)
            {
                (float x, float y, float z) position, velocity;
                ReadOnlyArray<Joint> jointState;
                // Takes the previous pass's state as the control delegate's input. jointState can
                // wrap m_Joints without copying because that array is never modified after it is
                // stored.
                lock (m_StateMutex)
                {
                    position = m_CursorPosition;
                    velocity = m_CursorVelocity;
                    jointState = new ReadOnlyArray<Joint>(m_Joints);
                }
                // Each branch sends the mode's own request, then a default-valued request of the
                // other kind, so both cursor and joint state are refreshed every pass.
                switch (m_Mode)
                {
                    case Mode.Idle:
                    case Mode.CursorForce:
                        // The delegate runs on the loop thread with m_BusMutex held, so a slow
                        // delegate delays the pass and every waiting query.
                        var force = m_CursorControl?.Invoke(position, velocity) ?? m_Command;
                        SetCursorState(messageBus.EndEffectorForceRequest(new EndEffectorForceRequest { forceX = force.Item1, forceY = force.Item2, forceZ = force.Item3 }));
                        SetJointState(messageBus.JointTorquesRequest(default));
                        break;
                    case Mode.IdleHold:
                    case Mode.CursorPosition:
                        // In IdleHold the command is the cursor position captured by
                        // BeginIdleHold, so with no delegate each pass requests that same point.
                        var target = m_CursorControl?.Invoke(position, velocity) ?? m_Command;
                        SetCursorState(messageBus.EndEffectorPositionRequest(new EndEffectorPositionRequest { positionX = target.Item1, positionY = target.Item2, positionZ = target.Item3 }));
                        SetJointState(messageBus.JointTorquesRequest(default));
                        break;
                    case Mode.JointTorque:
                        // Joint modes read only m_JointControl; a null delegate falls back to
                        // m_Command, which the Begin methods set to zeros.
                        var torques = m_JointControl?.Invoke(jointState) ?? m_Command;
                        SetJointState(messageBus.JointTorquesRequest(new JointTorquesRequest { motor1Torque = torques.Item1, motor2Torque = torques.Item2, motor3Torque = torques.Item3 }));
                        SetCursorState(messageBus.EndEffectorForceRequest(default));
                        break;
                    case Mode.JointAngle:
                        var angles = m_JointControl?.Invoke(jointState) ?? m_Command;
                        SetJointState(messageBus.JointAnglesRequest(new JointAnglesRequest { motor1Angle = angles.Item1, motor2Angle = angles.Item2, motor3Angle = angles.Item3 }));
                        SetCursorState(messageBus.EndEffectorForceRequest(default));
                        break;
                }
                // Elapsed is checked after the pass's own requests, so a status read lengthens
                // that pass; at a 1000 Hz rate, roughly every 200th pass does it.
                if (m_StatusClock.Elapsed.TotalSeconds >= STATUS_PERIOD)
                {
                    ReadStatus();
                }
            }
        }

        /// <summary>
        /// Makes its three requests before taking m_StateMutex and stores the results together, so
        /// readers see orientation, temperature and power from one read. Both callers hold
        /// m_BusMutex.
        /// </summary>
        void ReadStatus()
        {
            var orientation = messageBus.DeviceOrientationRequest();
            var temperature = messageBus.DeviceTemperatureRequest();
            var power = messageBus.DevicePowerRequest();
            lock (m_StateMutex)
            {
                m_Orientation = (orientation.orientationX, orientation.orientationY, orientation.orientationZ, orientation.orientationW);
                m_Temperature = temperature.temperature;
                // Any non-zero power status counts as powered.
                m_IsPowered = power.powerStatus != 0;
            }
            m_StatusClock.Restart();
        }

        void SetCursorState(EndEffectorStateResponse state)
        {
            lock (m_StateMutex)
            {
                m_CursorPosition = (state.positionX, state.positionY, state.positionZ);
                m_CursorVelocity = (state.velocityX, state.velocityY, state.velocityZ);
            }
        }

        void SetJointState(JointStatesResponse state)
        {
            lock (m_StateMutex)
            {
                m_Joints = new[]
                {
                    new Joint { angle = state.encoder1Angle, velocity = state.encoder1Velocity },
                    new Joint { angle = state.encoder2Angle, velocity = state.encoder2Velocity },
                    new Joint { angle = state.encoder3Angle, velocity = state.encoder3Velocity },
                };
            }
        }

        /// <summary>
        /// Replaces the mode, the command and both delegates in one step under m_BusMutex. A pass
        /// therefore never mixes old and new settings, and any delegate not passed is cleared to
        /// null.
        /// </summary>
        void SetMode(Mode mode, (float, float, float) command, JointControlDelegate jointControl = null, CursorControlDelegate cursorControl = null)
        {
            lock (m_BusMutex)
            {
                m_Mode = mode;
                m_Command = command;
                m_JointControl = jointControl;
                m_CursorControl = cursorControl;
            }
        }

        /// <summary>
        /// The Set methods run their mode with a fixed value and no delegate. The Begin methods
        /// below pass a delegate and a zero command, which is used only if that delegate is null.
        /// </summary>
        public void SetJointTorques(float joint1, float joint2, float joint3) => SetMode(Mode.JointTorque, (joint1, joint2, joint3));
        public void SetJointAngleTargets(float joint1, float joint2, float joint3) => SetMode(Mode.JointAngle, (joint1, joint2, joint3));
        public void SetCursorForce(float x, float y, float z) => SetMode(Mode.CursorForce, (x, y, z));
        public void SetCursorPositionTarget(float x, float y, float z) => SetMode(Mode.CursorPosition, (x, y, z));
        public void BeginJointTorqueControl(JointControlDelegate controlDelegate) => SetMode(Mode.JointTorque, default, jointControl: controlDelegate);
        public void BeginJointAngleControl(JointControlDelegate controlDelegate) => SetMode(Mode.JointAngle, default, jointControl: controlDelegate);
        public void BeginCursorForceControl(CursorControlDelegate controlDelegate) => SetMode(Mode.CursorForce, default, cursorControl: controlDelegate);
        public void BeginCursorPositionControl(CursorControlDelegate controlDelegate) => SetMode(Mode.CursorPosition, default, cursorControl: controlDelegate);

        /// <summary>
        /// No force: the arm moves freely.
        /// </summary>
        public void BeginIdle() => SetMode(Mode.Idle, default);

        /// <summary>
        /// Holds the cursor where it is now.
        /// </summary>
        public void BeginIdleHold() => SetMode(Mode.IdleHold, cursorPosition);

        /// <summary>
        /// Runs one request on the bus between two passes of the loop.
        /// </summary>
        T Query<T>(System.Func<Inverse3MessageBus, T> request, CancellationToken token)
        {
            // Checked once before waiting for the lock and again after it, since getting the lock
            // can take up to a whole pass.
            token.ThrowIfCancellationRequested();
            lock (m_BusMutex)
            {
                token.ThrowIfCancellationRequested();
                // Both status and messageBus are checked, so a query fails at once with
                // IOException rather than reaching a bus that is absent or a device that is not
                // online.
                if (status != Status.Online || messageBus == null)
                {
                    throw new IOException("The device is not connected.");
                }
                return request(messageBus);
            }
        }

        /// <summary>
        /// The Async variants run the synchronous query on the thread pool with disposeToken; they
        /// take no token of their own.
        /// </summary>
        Task<T> QueryAsync<T>(System.Func<CancellationToken, T> query) => Task.Run(() => query(disposeToken));

        public float QueryTemperature(CancellationToken token = default) => Query(bus => bus.DeviceTemperatureRequest().temperature, token);
        public Task<float> QueryTemperatureAsync() => QueryAsync(QueryTemperature);

        public IEnumerable<float> QueryMotorCurrents(CancellationToken token = default) => Query(bus =>
        {
            // One request gives all three currents, returned in motor 1, 2, 3 order.
            var currents = bus.MotorCurrentsRequest();
            return (IEnumerable<float>)new[] { currents.motor1Current, currents.motor2Current, currents.motor3Current };
        }, token);
        public Task<IEnumerable<float>> QueryMotorCurrentsAsync() => QueryAsync(QueryMotorCurrents);

        /// <summary>
        /// The orientation read now, with the calibration offset applied.
        /// </summary>
        public (float x, float y, float z, float w) QueryOrientation(CancellationToken token = default)
        {
            // The raw reading is also stored in m_Orientation, so the orientation property
            // reflects it before the next status read.
            var raw = Query(bus => bus.DeviceOrientationRequest(), token);
            lock (m_StateMutex)
            {
                m_Orientation = (raw.orientationX, raw.orientationY, raw.orientationZ, raw.orientationW);
                // Computed under the same lock as the store, so the offset and the raw value used
                // belong together.
                return Orientation.Multiply(m_OrientationOffset, m_Orientation);
            }
        }
        public Task<(float x, float y, float z, float w)> QueryOrientationAsync() => QueryAsync(QueryOrientation);

        public Handedness GetHandedness(CancellationToken token = default) => Query(bus => bus.GetHandednessRequest().handedness, token);
        public Task<Handedness> GetHandednessAsync() => QueryAsync(GetHandedness);
        /// <summary>
        /// Returns the handedness carried by the reply, not the argument.
        /// </summary>
        public Handedness SetHandedness(Handedness handedness, CancellationToken token = default)
            => Query(bus => bus.SetHandednessRequest(new DeviceHandednessPayload { handedness = handedness }).handedness, token);
        public Task<Handedness> SetHandednessAsync(Handedness handedness) => QueryAsync(token => SetHandedness(handedness, token));

        static GravityCompensation AsGravityCompensation(GravityCompensationPayload payload)
            => new GravityCompensation { enabled = payload.enabled, gravityScaleFactor = payload.gravityScaleFactor };

        public GravityCompensation GetGravityCompensation(CancellationToken token = default) => Query(bus => AsGravityCompensation(bus.GetGravityCompensationRequest()), token);
        public Task<GravityCompensation> GetGravityCompensationAsync() => QueryAsync(GetGravityCompensation);
        /// <summary>
        /// The returned value is built from the reply payload, not from the argument.
        /// </summary>
        public GravityCompensation SetGravityCompensation(GravityCompensation gravityCompensation, CancellationToken token = default)
            => Query(bus => AsGravityCompensation(bus.SetGravityCompensationRequest(new GravityCompensationPayload
            {
                enabled = gravityCompensation.enabled,
                gravityScaleFactor = gravityCompensation.gravityScaleFactor,
            })), token);
        public Task<GravityCompensation> SetGravityCompensationAsync(GravityCompensation gravityCompensation) => QueryAsync(token => SetGravityCompensation(gravityCompensation, token));

        public TorqueScaling GetTorqueScaling(CancellationToken token = default) => Query(bus => new TorqueScaling { enabled = bus.GetTorqueScalingRequest().enabled }, token);
        public Task<TorqueScaling> GetTorqueScalingAsync() => QueryAsync(GetTorqueScaling);
        public TorqueScaling SetTorqueScaling(TorqueScaling torqueScaling, CancellationToken token = default)
            => Query(bus => new TorqueScaling { enabled = bus.SetTorqueScalingRequest(new TorqueScalingPayload { enabled = torqueScaling.enabled }).enabled }, token);
        public Task<TorqueScaling> SetTorqueScalingAsync(TorqueScaling torqueScaling) => QueryAsync(token => SetTorqueScaling(torqueScaling, token));

        /// <summary>
        /// Makes the orientation read now the identity from here on.
        /// </summary>
        public void CalibrateOrientation(CancellationToken token = default)
        {
            // Refreshes m_Orientation from the device, so the offset rests on a current reading
            // rather than one up to STATUS_PERIOD old.
            QueryOrientation(token);
            lock (m_StateMutex)
            {
                // Inverting the raw value makes offset times raw the identity at this reading. For
                // example, raw (0, 0, 0, 2) gives the inverse (0, 0, 0, 0.5), and their product is
                // (0, 0, 0, 1).
                m_OrientationOffset = Orientation.Inverse(m_Orientation);
            }
        }
        /// <summary>
        /// Cancelled only through disposeToken, like the other Async methods.
        /// </summary>
        public Task CalibrateOrientationAsync() => Task.Run(() => CalibrateOrientation(disposeToken));
    }
}
