/// <summary>
/// Shared constants for static scene processing: a tag name, a 2048 atlas size limit, atlas and
/// shader names, and folder paths. GeneratedPath, ScenesPath and SourcesPath each add one subfolder
/// to StaticScenesPath, and all four paths end in a slash.
/// </summary>
public static class StaticSceneSettings
{
	public const string TagName = "StaticScene";
	public const int MaxAtlasSize = 2048;
	public const string OpaqueAtlasName = "OpaqueAtlas";
	public const string TransparentAtlasName = "TransparentAtlas";
	public const string OpaqueLightmapAtlasName = "OpaqueLightmapAtlas";
	public const string ShaderNameOpaque = "Optimized/Opaque";
	public const string ShaderNameOpaqueLightmap = "Optimized/OpaqueLightmap";
	public const string ShaderNameTransparent = "Optimized/Transparent";
	public const string StaticScenesPath = "Scenes/Static/";
	public const string GeneratedPath = "Scenes/Static/Generated/";
	public const string ScenesPath = "Scenes/Static/Scenes/";
	public const string SourcesPath = "Scenes/Static/Sources/";
}
