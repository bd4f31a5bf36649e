// Stand-in for the NGUI interface library's UIScrollView: a panel the player drags to scroll its
// content; a disabled one (Behaviour.enabled) does not scroll.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
}
