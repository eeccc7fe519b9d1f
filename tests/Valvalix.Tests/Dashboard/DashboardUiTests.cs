/*
 * Checks what the dashboard draws, by matching exact lines of the rendered screen text and by
 * typing player commands such as click, hover, choose and key names. Covered here are the
 * controller and wireless tool lists with their inspectors, live values and calibration buttons;
 * the Control button's delayed tooltip; how a value list labels struct fields; and the overlay
 * keys, port choice and Quit. Shows needs a whole-line match, so labels and values are checked
 * together with their separating spaces and tabs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Valvalix.DeviceDashboard;
using Valvalix.Tests.Devices;
using Xunit;

namespace Valvalix.Tests.Dashboard
{
    public class DashboardUiTests : DashboardTest
    {
        static bool Shows(string line) => Screen().Contains(line);

        [Fact]
        public void ListsShowEachDeviceAndOpenItsInspector()
        {
            using var arm = new SimulatedPort("inverse3", 1040, "/dev/ttyACM97");
            using var dongle = new SimulatedPort("handle", 78, "/dev/ttyACM98");
            // Rows name the port and the kind. The arm shows its id in decimal, while the handle
            // shows its id as four hex digits, so 78 reads as 004E.
            var scene = Start();

            // The first controller is selected by itself.
            RunUntil(() => Shows("/dev/ttyACM97 Inverse3 1040") && Shows("/dev/ttyACM98 Valvalix Handle 004E") && Shows("Device ID  1040"));

            // Clicking the tool row moves the inspector from the first controller to the handle,
            // whose model number is 1.
            Player.Type("click Wireless Tools Row(Clone)");
            RunUntil(() => Shows("Device ID  78") && Shows("Device Model #  1"));

            // Unplugging keeps the handle's row but greys it.
            dongle.Unplug();
            RunUntil(() => Shows("(greyed) /dev/ttyACM98 Valvalix Handle 004E"));
        }

        [Fact]
        public void ControllerInspectorShowsInfoLiveDataRateAndCalibrates()
        {
            using var arm = new SimulatedPort("inverse3", 1041, "/dev/ttyACM99");
            var scene = Start();

            // A non-zero joint angle shows that live data, not just device info, has reached the
            // inspector.
            RunUntil(() => Shows("Device ID  1041") && Screen().Any(l => l.StartsWith("Joint 1 Angle  ") && l != "Joint 1 Angle  0.00"));
            var screen = Screen();
            Assert.Contains("Device Name", screen);
            Assert.Contains("Device Model #  4", screen);
            Assert.Contains("Hardware Version  7", screen);
            Assert.Contains("Firmware Version  3", screen);
            // Rows nested under a value start with a tab, as Z does.
            foreach (var label in new[] { "Joint 2 Velocity  ", "\tZ  " }) Assert.Contains(screen, l => l.StartsWith(label));
            Assert.Contains("Cursor Velocity", screen);
            // Any rate line other than 0 Hz shows that the frequency is being measured.
            RunUntil(() => Screen().Any(l => l.EndsWith(" Hz") && l != "0 Hz"));

            Player.Type("click Control(Clone)");
            // After calibrating, the orientation's W reads 1.00, meaning the identity.
            RunUntil(() => Shows("\tW  1.00"));
        }

        [Fact]
        public void ControlButtonShowsItsTooltipAfterTheDelay()
        {
            using var arm = new SimulatedPort("inverse3", 1042, "/dev/ttyACM88");
            var scene = Start();
            RunUntil(() => Shows("Device ID  1042"));
            const string tooltip = "Set the device's orientation offset.";
            Assert.False(Shows(tooltip));

            // The tooltip must still be hidden 0.1 s into the hover and must appear within two
            // seconds.
            Player.Type("hover Control(Clone)");
            RunFor(0.1);
            Assert.False(Shows(tooltip));
            RunUntil(() => Shows(tooltip), 2);

            // Passing over another tooltip's row on the way out still hides the one shown.
            Player.Type("hover Row(Clone)");
            RunFor(0.1);
            // The row hovered briefly has a tooltip of its own. Moving on to Quit must still hide
            // the Control tooltip.
            Player.Type("hover Quit");
            RunUntil(() => !Shows(tooltip), 2);
        }

        /// <summary>
        /// The fields cover each labeling rule: a camel-case name, an upper-case name with an
        /// underscore, a Label attribute and a Format attribute.
        /// </summary>
        struct Reading
        {
            public int batteryLevel;
            public int MAX_TEMP;
            [Valvalix.DeviceDashboard.UI.Label("Custom")] public int x;
            [Valvalix.DeviceDashboard.UI.Format("0.00")] public float ratio;
        }

        [Fact]
        public void ValueListLabelsAStructsFieldsByTheirNamesOrAttributes()
        {
            Start();
            // The value list is taken from the inspector that Start built into the scene.
            var info = Object.FindObjectOfType<Valvalix.DeviceDashboard.UI.DeviceInspectorUI>().info;

            info.Show(new Reading { batteryLevel = 80, MAX_TEMP = 40, x = 1, ratio = 2 });

            // batteryLevel splits at its capital into Battery Level, and MAX_TEMP has its
            // underscore turned into a space. The Label attribute replaces x with Custom, and
            // ratio is capitalized and formatted as 0.00, so 2 reads 2.00.
            Assert.Equal(new[] { "Battery Level 80", "MAX TEMP 40", "Custom 1", "Ratio 2.00" },
                info.GetComponentsInChildren<Valvalix.DeviceDashboard.UI.LabeledValueUI>().Select(r => r.labelText.text + " " + r.valueText.text));
        }

        [Fact]
        public void HandleInspectorShowsInfoStatusAndCalibrates()
        {
            using var dongle = new SimulatedPort("handle", 80, "/dev/ttyACM89");
            var scene = Start();
            // The handle id 80 appears as 0050.
            RunUntil(() => Shows("/dev/ttyACM89 Valvalix Handle 0050"));

            Player.Type("click Wireless Tools Row(Clone)");
            // The wait covers the status lines; the device info, the first user data byte shown as
            // 000, and the Orientation row are then checked on one screen.
            RunUntil(() => Shows("Is Attached  True") && Shows("User Data  1 Bytes"));
            var screen = Screen();
            foreach (var line in new[] { "Device ID  80", "Device Model #  1", "Hardware Version  1", "Firmware Version  2", "\t[0]  000", "Orientation" })
            {
                Assert.Contains(line, screen);
            }

            Player.Type("click Control(Clone)");
            RunUntil(() => Shows("\tW  1.00"));
        }

        [Fact]
        public void KeysAndButtonsWork()
        {
            using var arm = new SimulatedPort("inverse3", 1042, "/dev/ttyACM88");
            var scene = Start();
            RunUntil(() => Shows("/dev/ttyACM88 Inverse3 1042"));

            // H hides the overlay, together with its Controllers heading, and a second H shows it
            // again.
            Player.Type("H");
            RunUntil(() => !Shows("Controllers"));
            Player.Type("H");
            RunUntil(() => Shows("Controllers"));
            // A second overlay, as when its scene is loaded again, goes.
            var second = new GameObject("Second Overlay").AddComponent<HapticOverlay>();
            Player.Frame();
            // The comparison with null holds only once the second overlay has been destroyed,
            // which must happen within one frame.
            Assert.True(second == null);

            Player.Type("F11");
            RunUntil(() => UnityEngine.Screen.fullScreen);
            Player.Type("Esc");
            RunUntil(() => !UnityEngine.Screen.fullScreen);

            // The port chosen is kept across a restart; another port is listed before it.
            System.IO.File.Delete("/dev/ttyACM87");
            // The broken link adds a second port to the dropdown.
            System.IO.File.CreateSymbolicLink("/dev/ttyACM87", "/nonexistent/valvalix-port");
            try
            {
                RunUntil(() => scene.portSelector.GetComponent<UnityEngine.UI.Dropdown>().options.Any(o => o.text == "/dev/ttyACM87"));
                Player.Type("choose Port /dev/ttyACM87");
                RunUntil(() => Shows("/dev/ttyACM87"));
                Player.Type("choose Port /dev/ttyACM88");
                RunUntil(() => Shows("/dev/ttyACM88"));
                // After the restart, only the port chosen last, /dev/ttyACM88, is shown.
                Player.Reset();
                PlayerPrefs.Reload();
                scene = Start();
                RunUntil(() => Shows("/dev/ttyACM88") && !Shows("/dev/ttyACM87"));
            }
            finally
            {
                System.IO.File.Delete("/dev/ttyACM87");
            }

            // Quit must set the player's quit flag.
            Player.Type("click Quit");
            RunUntil(() => Player.quitRequested);
        }
    }
}
