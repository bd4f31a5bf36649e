/// <summary>
/// Keeps the button container above the banner, as the game menu is kept.
/// </summary>
public class UpdateButtonContainerPosition : UpdateGameMenuPosition
{
}
