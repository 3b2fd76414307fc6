/*
 * Each frame, after other updates, copies the camera's facing and up direction so this object
 * stays aligned with the screen.
 */
using UnityEngine;

public class AlignTowardsCameraScript : MonoBehaviour
{
    void LateUpdate()
    {
        var camTransform = OurGalaxy.instance.cameraComp.transform;
        transform.rotation = Quaternion.LookRotation(camTransform.forward, camTransform.up);
    }
}
