// Plain stand-in for the camera script the player holds a reference to; nothing calls it.
using UnityEngine;

public class MobileSimpleRpgCamera : MonoBehaviour
{
}
