/*
 * Turns the object every late frame to match the main camera's orientation, so attached text stays
 * readable from any viewpoint.
 */
using UnityEngine;

public class BillboardText : MonoBehaviour
{
    void LateUpdate()
    {
        if (Camera.main != null)
        {
            transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward,
                             Camera.main.transform.rotation * Vector3.up);
        }
    }
}
