using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity component whose Start and Update hooks currently do nothing.
/// </summary>
public class VisualizerUI : MonoBehaviour
{


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
