// Stand-in for the NGUI interface library's UIWidget: a rectangle of the interface (width, height,
// colour) whose left and top sides may be anchored to another object. Here a pixel is a world unit
// and a widget's position is its centre.
using UnityEngine;

/// <summary>
/// Base of the labels and sprites. Anchored sides are placed by UpdateAnchors, which also runs on
/// the first frame and on every frame after, so a changed offset shows at the next frame.
/// </summary>
public class UIWidget : MonoBehaviour
{
	/// <summary>
	/// One side's anchor: the point at `relative` across the target (0 its left or bottom side, 1 its
	/// right or top side, 0.5 its centre), moved by `absolute` pixels. Without a target the side is free.
	/// </summary>
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		/// <summary>
		/// The target's widget, as ResetAnchors found it; a target without one is a point.
		/// </summary>
		public UIWidget rect;
	}

	public int width = 100;
	public int height = 100;
	public Color color = Color.white;
	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();
	/// <summary>
	/// Set by MarkAsChanged: the widget has to be drawn again. Whoever draws it clears it.
	/// </summary>
	public bool changed;

	protected void Start()
	{
		ResetAnchors();
		UpdateAnchors();
	}

	protected void Update()
	{
		UpdateAnchors();
	}

	/// <summary>
	/// Looks up the anchors' targets again; needed after a target changes.
	/// </summary>
	public void ResetAnchors()
	{
		leftAnchor.rect = leftAnchor.target != null ? leftAnchor.target.GetComponent<UIWidget>() : null;
		topAnchor.rect = topAnchor.target != null ? topAnchor.target.GetComponent<UIWidget>() : null;
	}

	/// <summary>
	/// Moves the widget so that its anchored sides sit on their anchor points.
	/// </summary>
	public void UpdateAnchors()
	{
		if (leftAnchor.target == null && topAnchor.target == null)
		{
			return;
		}
		Vector3 position = transform.position;
		if (leftAnchor.target != null)
		{
			int span = leftAnchor.rect != null ? leftAnchor.rect.width : 0;
			position.x = AnchorAt(leftAnchor, leftAnchor.target.position.x, span) + width / 2f;
		}
		if (topAnchor.target != null)
		{
			int span = topAnchor.rect != null ? topAnchor.rect.height : 0;
			position.y = AnchorAt(topAnchor, topAnchor.target.position.y, span) - height / 2f;
		}
		transform.position = position;
	}

	/// <summary>
	/// Flags the widget to be drawn again.
	/// </summary>
	public void MarkAsChanged()
	{
		changed = true;
	}

	private static float AnchorAt(AnchorPoint anchor, float centre, int span)
	{
		return centre + (anchor.relative - 0.5f) * span + anchor.absolute;
	}
}
