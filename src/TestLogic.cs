/*
 * Switches between four cameras. SwitchCam disables the Camera on cam1 through cam4 and then
 * enables the one whose number, 1 to 4, is passed.
 */
using UnityEngine;

public class TestLogic : MonoBehaviour
{
    public Transform cam1, cam2, cam3, cam4;

    public void SwitchCam(int parCam)
    {
        cam1.GetComponent<Camera>().enabled = false;
        cam2.GetComponent<Camera>().enabled = false;
        cam3.GetComponent<Camera>().enabled = false;
        cam4.GetComponent<Camera>().enabled = false;

        switch (parCam)
        {
            case 1:
                cam1.GetComponent<Camera>().enabled = true;
                break;
            case 2:
                cam2.GetComponent<Camera>().enabled = true;
                break;
            case 3:
                cam3.GetComponent<Camera>().enabled = true;
                break;
            case 4:
                cam4.GetComponent<Camera>().enabled = true;
                break;
            // Any other number leaves every camera disabled and prints a warning.
            default:
                print("Achtung falscher parameter");
                break;
        }
    }
}
