// Stand-in for the NGUI interface library's UILabel: a widget that shows a text.
/// <summary>
/// A new text marks the label as changed.
/// </summary>
public class UILabel : UIWidget
{
	private string _text = "";

	public string text
	{
		get { return _text; }
		set
		{
			if (_text != value)
			{
				_text = value;
				MarkAsChanged();
			}
		}
	}
}
