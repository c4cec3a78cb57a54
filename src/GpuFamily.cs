/// <summary>
/// GPU vendor families used to tell device graphics hardware apart.
/// </summary>
public enum GpuFamily
{
	GENERIC,
	ADRENO,
	TEGRA,
	MALI,
	POWERVR
}
