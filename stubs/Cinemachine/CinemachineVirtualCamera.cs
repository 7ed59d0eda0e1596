// Plain stand-in for the Cinemachine package's virtual camera (a marker component). Not the
// package; see README.md.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour { }
}
