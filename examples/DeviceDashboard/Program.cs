using System;
using UnityEngine;
using UnityEngine.StandIn;
using Valvalix.HardwareAPI.Unity;
using Valvalix.HardwareAPI.Unity.Samples.SimpleForceFeedbackLoop;
using Valvalix.HardwareAPI.Unity.Samples.SynchronizedForceFeedbackLoop;

namespace Valvalix.Examples.DeviceDashboard
{
    /// <summary>
    /// Starts the Device Dashboard on the engine stand-in: builds its scene and runs the player
    /// loop until the program quits. "SimpleForceFeedbackLoop ADDRESS" or
    /// "SynchronizedForceFeedbackLoop ADDRESS" starts a sample's scene on the Inverse3 at ADDRESS
    /// instead.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            var scene = args.Length > 0 ? args[0] : "DeviceDashboard";
            switch (scene)
            {
                case "DeviceDashboard":
                    DashboardScene.Build();
                    break;
                case "SimpleForceFeedbackLoop":
                case "SynchronizedForceFeedbackLoop":
                    if (args.Length < 2)
                    {
                        Console.Error.WriteLine($"usage: DeviceDashboard {scene} ADDRESS");
                        return 2;
                    }
                    BuildSample(scene == "SimpleForceFeedbackLoop" ? typeof(SimpleForceFeedbackLoop) : typeof(SynchronizedForceFeedbackLoop), args[1]);
                    break;
                default:
                    Console.Error.WriteLine("usage: DeviceDashboard [DeviceDashboard | SimpleForceFeedbackLoop ADDRESS | SynchronizedForceFeedbackLoop ADDRESS]");
                    return 2;
            }
            Player.printScreen = true;
            Player.Run();
            return 0;
        }

        /// <summary>A sample's scene: one object with its script and the haptic thread it requires.</summary>
        static void BuildSample(Type sample, string address)
        {
            var gameObject = new GameObject(sample.Name);
            gameObject.SetActive(false);
            gameObject.AddComponent(sample);
            gameObject.GetComponent<HapticThread>().deviceAddress = address;
            gameObject.SetActive(true);
        }
    }
}
