// Stand-in for the devices (a device cannot be had here): speaks the wire protocol on stdin/stdout
// as an Inverse3, a wireless-handle dongle or an unsupported device. Attach it to a port with
//   socat PTY,link=/dev/ttyACM0,raw,echo=0 EXEC:'DeviceSimulator inverse3'
// The wire has no framing: one header byte, then a fixed-size payload, little-endian, Guids as
// 16 raw bytes. Every answer comes from the simulated state, which moves with time.
using System;
using System.IO;
using System.Linq;
using System.Threading;

static class Program
{
    static readonly Stream s_Out = Console.OpenStandardOutput();
    static readonly BinaryReader s_In = new BinaryReader(Console.OpenStandardInput());
    static readonly object s_WriteMutex = new object();

    static int Main(string[] args)
    {
        var mode = args.Length > 0 ? args[0] : "inverse3";
        var id = (ushort)(args.Length > 1 ? int.Parse(args[1]) : 1024 + Environment.ProcessId % 1000);
        // Tells whoever started it that the device is up and listening.
        Console.Error.WriteLine("ready");
        try
        {
            switch (mode)
            {
                case "inverse3": new Inverse3(id, 4, 7).Run(); break;
                case "unsupported": new Inverse3(id, 9, 1).Run(); break;
                case "handle": new Handle(id).Run(); break;
                default: Console.Error.WriteLine("usage: DeviceSimulator inverse3|handle|unsupported [id]"); return 2;
            }
        }
        catch (EndOfStreamException) { }
        return 0;
    }

    /// <summary>Writes one whole message, so a reply is never split by another writer.</summary>
    public static void Send(Action<BinaryWriter> write)
    {
        var buffer = new MemoryStream();
        write(new BinaryWriter(buffer));
        lock (s_WriteMutex)
        {
            s_Out.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
            s_Out.Flush();
        }
    }

    public static BinaryReader input => s_In;

    /// <summary>Answers the discovery bus's extended ID (0xD1) or firmware (0xD2) request.</summary>
    public static void SendExtended(ushort id, byte code) => Send(w => { w.Write(code); w.Write((byte)0); w.Write(MakeGuid(id, code).ToByteArray()); });

    public static Guid MakeGuid(ushort id, byte kind) => new Guid(0x56a1b000 + id, (short)kind, 0x4a11, 1, 2, 3, 4, 5, 6, 7, 8);

    public static double Seconds => Environment.TickCount64 / 1000.0;

    /// <summary>A quaternion turning slowly about a tilted axis, as a hand would hold it.</summary>
    public static (float x, float y, float z, float w) Orientation(double t, double rate)
    {
        double angle = 0.5 * Math.Sin(t * rate);
        double s = Math.Sin(angle / 2);
        return ((float)(s * 0.6), (float)(s * 0.8), 0f, (float)Math.Cos(angle / 2));
    }
}

/// <summary>
/// The arm: a base joint turning about the vertical and two joints in the arm's plane. A hand holds
/// the end effector and moves it; commanded torques, forces and targets push against the hand.
/// </summary>
class Inverse3
{
    const double LINK1 = 0.2, LINK2 = 0.2, HAND = 4, DAMPING = 6, INERTIA = 5, TARGET = 30;

    readonly ushort m_Id;
    readonly byte m_Model, m_Hardware;
    // Each command lasts a little while unless sent again, as a device's safety watchdog does.
    const double COMMAND_LIFETIME = 0.05;

    readonly double[] m_Angles = { 0, 0.6, -1.2 }, m_Velocities = new double[3];
    double[] m_Torques = new double[3], m_Force = new double[3], m_Applied = new double[3], m_JointTarget, m_CursorTarget;
    double m_TorquesTime, m_ForceTime, m_JointTargetTime, m_CursorTargetTime;
    double m_Time = Program.Seconds, m_Heat;
    bool m_GravityCompensation = true, m_TorqueScaling = true;
    float m_GravityScale = 1f;
    byte m_Handedness = 1;
    readonly object m_Mutex = new object();

    public Inverse3(ushort id, byte model, byte hardware)
    {
        m_Id = id;
        m_Model = model;
        m_Hardware = hardware;
    }

    /// <summary>The cursor position of joint angles, in meters.</summary>
    static double[] Forward(double[] a)
    {
        double reach = LINK1 * Math.Cos(a[1]) + LINK2 * Math.Cos(a[1] + a[2]);
        double height = LINK1 * Math.Sin(a[1]) + LINK2 * Math.Sin(a[1] + a[2]);
        return new[] { reach * Math.Cos(a[0]), reach * Math.Sin(a[0]), height };
    }

    /// <summary>Joint torques that a cursor force makes: the Jacobian's transpose times the force.</summary>
    double[] TorquesOfForce(double[] force)
    {
        var p = Forward(m_Angles);
        var torques = new double[3];
        for (int j = 0; j < 3; ++j)
        {
            var a = (double[])m_Angles.Clone();
            a[j] += 1e-5;
            var q = Forward(a);
            for (int i = 0; i < 3; ++i)
            {
                torques[j] += (q[i] - p[i]) / 1e-5 * force[i];
            }
        }
        return torques;
    }

    /// <summary>Advances the state to now in steps of a millisecond.</summary>
    void Step()
    {
        double now = Program.Seconds;
        for (; m_Time < now; m_Time += 0.001)
        {
            var hand = new[] { 0.4 * Math.Sin(m_Time * 0.7), 0.6 + 0.3 * Math.Sin(m_Time * 0.9), -1.2 + 0.3 * Math.Cos(m_Time * 1.1) };
            bool Live(double time) => m_Time - time < COMMAND_LIFETIME;
            var cursor = Forward(m_Angles);
            var force = new[] { 0, 1, 2 }.Select(i =>
                (Live(m_ForceTime) ? m_Force[i] : 0) +
                (m_CursorTarget != null && Live(m_CursorTargetTime) ? TARGET * (m_CursorTarget[i] - cursor[i]) : 0)).ToArray();
            var push = TorquesOfForce(force);
            for (int i = 0; i < 3; ++i)
            {
                double target = m_JointTarget != null && Live(m_JointTargetTime) ? TARGET * (m_JointTarget[i] - m_Angles[i]) : 0;
                double torque = Live(m_TorquesTime) ? m_Torques[i] : 0;
                m_Applied[i] = torque + push[i] + target;
                double acceleration = (HAND * (hand[i] - m_Angles[i]) - DAMPING * m_Velocities[i] + m_Applied[i]) / INERTIA;
                m_Velocities[i] += acceleration * 0.001;
                m_Angles[i] += m_Velocities[i] * 0.001;
            }
            m_Heat += (Math.Abs(m_Applied[0]) + Math.Abs(m_Applied[1]) + Math.Abs(m_Applied[2]) - m_Heat) * 0.0001;
        }
    }

    void Floats(BinaryWriter w, params double[] values)
    {
        foreach (var v in values)
        {
            w.Write((float)v);
        }
    }

    double[] ReadFloats() => new double[] { Program.input.ReadSingle(), Program.input.ReadSingle(), Program.input.ReadSingle() };

    /// <summary>The joints' angles in degrees and velocities in degrees a second, as the device reports them.</summary>
    void JointStates() => Program.Send(w => { w.Write((byte)0x1B); Floats(w, m_Angles.Select(Degrees).ToArray()); Floats(w, m_Velocities.Select(Degrees).ToArray()); });

    static double Degrees(double radians) => radians * 180 / Math.PI;

    void CursorState()
    {
        var p = Forward(m_Angles);
        var a = (double[])m_Angles.Clone();
        for (int i = 0; i < 3; ++i) a[i] += m_Velocities[i] * 1e-3;
        var q = Forward(a);
        Program.Send(w => { w.Write((byte)0x2B); Floats(w, p); Floats(w, (q[0] - p[0]) * 1e3, (q[1] - p[1]) * 1e3, (q[2] - p[2]) * 1e3); });
    }

    public void Run()
    {
        while (true)
        {
            byte code = Program.input.ReadByte();
            lock (m_Mutex)
            {
                Step();
                Answer(code);
            }
        }
    }

    void Answer(byte code)
    {
        switch (code)
        {
            case 0x0A:
                Program.Send(w => { w.Write((byte)0x0B); w.Write(m_Id); w.Write(m_Model); w.Write(m_Hardware); w.Write((byte)3); w.Write(Program.MakeGuid(m_Id, 1).ToByteArray()); });
                break;
            case 0x0D:
                byte info = Program.input.ReadByte();
                Program.Send(w => { w.Write((byte)0x0D); w.Write(info); w.Write((byte)0); w.Write(Program.MakeGuid(m_Id, info).ToByteArray()); });
                break;
            case 0xD1:
            case 0xD2:
                Program.SendExtended(m_Id, code);
                break;
            case 0x0E:
                Configure(Program.input.ReadByte());
                break;
            case 0x0C:
                var o = Program.Orientation(m_Time, 0.3);
                Program.Send(w => { w.Write((byte)0x0C); w.Write(o.x); w.Write(o.y); w.Write(o.z); w.Write(o.w); });
                break;
            case 0xAA:
                Program.Send(w => { w.Write((byte)0xAA); w.Write((float)(31 + 2 * Math.Sin(m_Time * 0.05) + m_Heat)); });
                break;
            case 0xAB:
                Program.Send(w => { w.Write((byte)0xAB); Floats(w, 0.1 + 0.4 * Math.Abs(m_Applied[0]), 0.1 + 0.4 * Math.Abs(m_Applied[1]), 0.1 + 0.4 * Math.Abs(m_Applied[2])); });
                break;
            case 0xAC:
                Program.Send(w => { w.Write((byte)0xAC); w.Write((byte)1); });
                break;
            case 0x1A:
                m_Torques = ReadFloats();
                m_TorquesTime = m_Time;
                JointStates();
                break;
            case 0x1C:
                m_JointTarget = ReadFloats().Select(degrees => degrees * Math.PI / 180).ToArray();
                m_JointTargetTime = m_Time;
                JointStates();
                break;
            case 0x2A:
                m_Force = ReadFloats();
                m_ForceTime = m_Time;
                CursorState();
                break;
            case 0x2C:
                m_CursorTarget = ReadFloats();
                m_CursorTargetTime = m_Time;
                CursorState();
                break;
        }
    }

    void Configure(byte setting)
    {
        if (setting == 0xE0)
        {
            Program.Send(w => { w.Write((byte)0x0E); w.Write(setting); w.Write((byte)1); });
            return;
        }
        bool set = Program.input.ReadByte() == 0x01;
        switch (setting)
        {
            case 0xE1:
                bool enabled = Program.input.ReadBoolean();
                float scale = Program.input.ReadSingle();
                if (set) { m_GravityCompensation = enabled; m_GravityScale = scale; }
                Program.Send(w => { w.Write((byte)0x0E); w.Write(setting); w.Write(m_GravityCompensation); w.Write(m_GravityScale); });
                break;
            case 0xE2:
                bool scaling = Program.input.ReadBoolean();
                if (set) m_TorqueScaling = scaling;
                Program.Send(w => { w.Write((byte)0x0E); w.Write(setting); w.Write(m_TorqueScaling); });
                break;
            case 0xE3:
                byte handedness = Program.input.ReadByte();
                if (set) m_Handedness = handedness;
                Program.Send(w => { w.Write((byte)0x0E); w.Write(setting); w.Write(m_Handedness); });
                break;
        }
    }
}

/// <summary>
/// The wireless-handle dongle: sends the handle's status about 60 times a second and answers its
/// requests. The handle is attached for 20 seconds of every 30 from the start (its hall sensor
/// reads 1 while attached, else 0).
/// </summary>
class Handle
{
    readonly ushort m_Id;
    byte[] m_UserData = { 0 };
    readonly object m_Mutex = new object();

    readonly double m_Start = Program.Seconds;

    public Handle(ushort id) => m_Id = id;

    public void Run()
    {
        new Thread(Status) { IsBackground = true }.Start();
        while (true)
        {
            byte code = Program.input.ReadByte();
            switch (code)
            {
                case 0x0A:
                    Program.Send(w => { w.Write((byte)0xD0); w.Write((byte)0); w.Write(m_Id); w.Write((byte)1); w.Write((byte)1); w.Write((byte)2); });
                    break;
                case 0xD1:
                case 0xD2:
                    Program.SendExtended(m_Id, code);
                    break;
                case 0xDF:
                    ushort id = Program.input.ReadUInt16();
                    Program.Send(w => { w.Write((byte)0xDF); w.Write(id); w.Write((byte)(id == m_Id ? 0 : 1)); });
                    break;
                case 0xDB:
                    Program.input.ReadUInt16();
                    var data = Program.input.ReadBytes(Program.input.ReadByte());
                    lock (m_Mutex) m_UserData = data;
                    break;
            }
        }
    }

    void Status()
    {
        while (true)
        {
            double t = Program.Seconds;
            var o = Program.Orientation(t, 1.3);
            bool attached = (t - m_Start) % 30 < 20;
            byte[] userData;
            lock (m_Mutex) userData = m_UserData;
            Program.Send(w =>
            {
                w.Write((byte)0xDA); w.Write(m_Id); w.Write((byte)0); w.Write((byte)(attached ? 1 : 0));
                w.Write(o.x); w.Write(o.y); w.Write(o.z); w.Write(o.w);
                w.Write((byte)userData.Length); w.Write(userData);
            });
            Thread.Sleep(16);
        }
    }
}
