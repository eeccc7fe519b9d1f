/*
 * Gives scene events, such as a button, a method that asks the application to quit.
 */
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    public class ApplicationQuit : MonoBehaviour
    {
        public void Quit()
        {
            Application.Quit();
        }
    }
}
