/// <summary>
/// A label of the older screens, kept under its own type; it behaves as a UILabel.
/// </summary>
public class UILabelLegacy : UILabel
{
}
