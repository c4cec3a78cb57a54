/// <summary>
/// Kinds of loading step: loading a scene or connecting to the server.
/// </summary>
public enum LoadItemType
{
	Scene,
	ServerConnect
}
