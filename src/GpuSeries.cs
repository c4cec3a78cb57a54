/// <summary>
/// GPU generations within each family, with Unknown as the fallback.
/// </summary>
public enum GpuSeries
{
	Adreno_2xx,
	Adreno_3xx,
	Adreno_4xx,
	Adreno_new,
	Tegra_2,
	Tegra_3,
	Tegra_4,
	Tegra_new,
	Mali_Utgard,
	Mali_Midgard,
	PowerVR_5,
	PowerVR_5_XT,
	PowerVR_6,
	PowerVR_new,
	Unknown
}
