using UnityEngine;

/// <summary>
/// One card move: the target pose under Parent (local position and rotation) and its duration in
/// seconds. CardView fills fromPos, fromRot and currTime when the move starts.
/// </summary>
public class CardAnimationParams
{
	public Vector3 toPos;
	public Quaternion toRot;
	public Vector3 fromPos;
	public Quaternion fromRot;
	public float duration;
	public float currTime;
	public Transform Parent;
}
