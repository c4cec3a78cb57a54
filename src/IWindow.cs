/// <summary>
/// Minimal window contract: repaint its contents or take focus.
/// </summary>
public interface IWindow
{
	void Repaint();
	void Focus();
}
