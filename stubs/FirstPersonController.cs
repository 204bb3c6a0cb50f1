// Stand-in for UnityStandardAssets' first-person character controller: the scripts only switch it on
// and off, so it is a behaviour that does nothing.
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    public class FirstPersonController : MonoBehaviour { }
}
