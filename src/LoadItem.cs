/// <summary>
/// Pairs a load item type with its string data.
/// </summary>
public class LoadItem
{
    public LoadItemType LoadItemType { get; set; }

    public string Data { get; set; }
}
