using UnityEngine;

/// <summary>
/// Sizes the outline drawn around the banner to the banner's rectangle.
/// </summary>
public class UpdateBannerOutlineSize : MonoBehaviour
{
	public void UpdateSize(Rect banner)
	{
		UIWidget widget = GetComponent<UIWidget>();
		widget.width = (int)banner.width;
		widget.height = (int)banner.height;
		widget.MarkAsChanged();
	}
}
