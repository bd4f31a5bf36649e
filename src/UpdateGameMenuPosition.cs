using UnityEngine;

/// <summary>
/// Keeps the game menu above the banner: it sits the banner's height over its resting height.
/// </summary>
public class UpdateGameMenuPosition : MonoBehaviour
{
	private bool _rested;
	private float _restingY;

	public void UpdatePosition(Rect banner)
	{
		if (!_rested)
		{
			_restingY = transform.localPosition.y;
			_rested = true;
		}
		Vector3 pos = transform.localPosition;
		pos.y = _restingY + banner.height;
		transform.localPosition = pos;
	}
}
