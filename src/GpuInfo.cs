/*
 * Works out what kind of GPU the device has by reading SystemInfo.graphicsDeviceName, and builds
 * this result once, lazily, through the static instance property. The private constructor first
 * picks a texture scale/offset based on whether Metal is the graphics API. It then checks the
 * device name for substrings in a fixed order (Adreno, NVIDIA, Mali, PowerVR), strips text with
 * regexes and parses the digits that remain into the model and series. Finally it marks Adreno,
 * Mali and PowerVR as tiled and logs the result. UnsupportedModel is a separate static check
 * against a fixed table and does not create the instance.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text.RegularExpressions;

public class GpuInfo
{
	/// <summary>
	/// One table row: a device name matches when it contains vendor and, unless subType is null,
	/// also contains any one of the subType strings.
	/// </summary>
	private struct UnsupportedDevice
	{
		internal string vendor;
		internal string[] subType;
	}
	
	private static GpuInfo	_instance = null;
	private GpuFamily		_family;
	private GpuSeries		_series = GpuSeries.Unknown;
	private int				_model = -1;
	private int				_mpcount = 1;
	private bool			_tiled = false;
	private Vector4			_mobileTexScaleOffset;
	/// <summary>
	/// Rows are checked in order and the first match decides; a null subType matches on the vendor
	/// alone.
	/// </summary>
	static private UnsupportedDevice[] unsupportedGpus = {
		new UnsupportedDevice { vendor = "Adreno", subType = new string[] { "200", "203", "205", "220" } },
		new UnsupportedDevice { vendor = "PowerVR", subType = new string[] { "531", "540" } },
		new UnsupportedDevice { vendor = "Vivante", subType = new string[] { "GC1000", "GC2000" , "GC4000" } },
		new UnsupportedDevice { vendor = "Immersion.16", subType = null },
		new UnsupportedDevice { vendor = "GC1000 + MP core", subType = null }
	};

	/// <summary>
	/// If no family matches, family, series and model keep their defaults (GENERIC, Unknown, -1)
	/// and tiled stays false.
	/// </summary>
	private GpuInfo()
	{
		//if device is metal renderer - do special flip-zoom
		if (GpuInfo.isMetalApi == true)
		{
			// Metal flips Y: y*-2+1 maps 0 to 1 and 1 to -1, while the other branch maps 0..1 to
			// -1..1 on both axes (x*2-1).
			_mobileTexScaleOffset = new Vector4(2.0f, -2.0f, -1.0f, 1.0f);
		}
		else
		{
	 		_mobileTexScaleOffset = new Vector4( 2.0f, 2.0f, -1.0f, -1.0f );
		}
		string gpuName = SystemInfo.graphicsDeviceName;

		if( gpuName.Contains( "Adreno" ) )
		{
			_family = GpuFamily.ADRENO;
	
			// Example: "Adreno 330" leaves " 330". int.TryParse accepts the surrounding
			// whitespace, giving 330 and Adreno_3xx. If parsing fails, TryParse writes 0 into
			// _model and the series stays Unknown.
			string model = Regex.Replace( gpuName, @"Adreno(?i)()+(\(TM(?i)\))*()+", string.Empty);
	
			if(int.TryParse( model, out _model ) )
			{
				if ( _model < 300 )
				{
					_series = GpuSeries.Adreno_2xx;
				}
				else if ( _model < 400 )
				{
					_series = GpuSeries.Adreno_3xx;
				}
				else if ( _model < 500 )
				{
					_series = GpuSeries.Adreno_4xx;
				}
				else
				{
					_series = GpuSeries.Adreno_new;
				}
			}
		}
		else if( gpuName.Contains( "NVIDIA" ) )
		{
			_family = GpuFamily.TEGRA;
	
			// Only the exact name "NVIDIA Tegra" counts as Tegra 2; any other NVIDIA name without
			// "Tegra 3" is classed as Tegra 4, model 4.
			if( gpuName.Equals( "NVIDIA Tegra" ) )
			{
				//original tegra only supports one model
				_series = GpuSeries.Tegra_2;
				_model = 2;
			}
			else if ( gpuName.Contains( "NVIDIA Tegra 3" ) )
			{
				_series = GpuSeries.Tegra_3;
				_model = 3;
			}
			else
			{
				_series = GpuSeries.Tegra_4;
				_model = 4;
			}
		}
		else if( gpuName.Contains( "Mali" ) )
		{
			_family = GpuFamily.MALI;
	
			// Example: "Mali-400 MP" becomes "400 ", which parses to 400 and is Utgard because it
			// is at most 450. "Mali-T628" becomes "628", which is Midgard.
			string model = Regex.Replace( gpuName, @"Mali-T?|MP", string.Empty);
	
			if( int.TryParse( model, out _model ) )
			{
				if( _model <= 450 )
				{
					_series = GpuSeries.Mali_Utgard;
				}
				else
				{
					_series = GpuSeries.Mali_Midgard;
				}
			}
		}
		else if( gpuName.ToLower().Contains( "powervr" ) )
		{
			_family = GpuFamily.POWERVR;
	
			// Rogue names skip parsing and go straight to PowerVR_6, so _model stays -1 for them.
			if( !gpuName.ToLower().Contains( "rogue" ) )
			{
				// Example: "PowerVR SGX 544MP" loses "PowerVR", "SGX" and "MP", leaving "  544".
				// That gives 544 and PowerVR_5_XT, since it falls in 543..599; "PowerVR SGX 540"
				// gives PowerVR_5.
				string model = Regex.Replace(gpuName, @"PowerVR(?i)()*|SGX()*|()*MP[0-9]*()*", string.Empty);
	
				if( int.TryParse( model, out _model ) )
				{
					if( _model < 543 )
					{
						_series = GpuSeries.PowerVR_5;
					}
					else if( _model < 600 )
					{
						_series = GpuSeries.PowerVR_5_XT;
					}
					else
					{
						_series = GpuSeries.PowerVR_6;
					}
				}
			}
			else
			{
				_series = GpuSeries.PowerVR_6;
			}
		}

		//actually for i.e. adreno gpu _mpcount is going to be 1 because it's impossible to
		//get core count programmatically.

		if( _family == GpuFamily.ADRENO ||
			_family == GpuFamily.MALI ||
			_family == GpuFamily.POWERVR )
		{
			_tiled = true;
		}
		
		LogGpuInfo();
	}
	
	public static GpuInfo instance
	{
		get
		{
			// The first read builds the object; later reads return the same one, so detection and
			// logging happen once while _instance stays set.
			if(_instance == null)
			{
				_instance = new GpuInfo();
			}
			
			return _instance;
		}
	}
	
	public GpuFamily family
	{
		get
		{
			return _family;
		}
	}

	public GpuSeries series
	{
		get
		{
			return _series;
		}
	}

	public int model
	{
		get
		{
			return _model;
		}
	}

	public int mpcount
	{
		get
		{
			return _mpcount;
		}
	}

	public bool tiled
	{
		get
		{
			return _tiled;
		}
	}

	/// <summary>
	/// Read live from SystemInfo on every call, so it can be used without the singleton, as
	/// LocationRenderSettings does.
	/// </summary>
	public static bool isMetalApi
	{
		get
		{
			return SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Metal;
		}
	}

	public Vector4 GetTexScaleOffset(int width = 1, int height = 1)
	{
		return _mobileTexScaleOffset;
	}

	void LogGpuInfo()
	{
		Debug.Log("GL_RENDERER: " + SystemInfo.graphicsDeviceName);
		Debug.Log("Gpu family:  " + _family +
					   "\nGpu series:  " + _series + 
					   "\nGpu model:   " + _model +
					   "\nGpu mpcount: " + _mpcount);
	}
	/// <summary>
	/// Example: "Adreno (TM) 205" contains "Adreno" and "205", so it returns true. "Adreno (TM)
	/// 330" contains none of that row's sub-types and no other vendor, so it returns false.
	/// </summary>
	public static bool UnsupportedModel()
	{
		string name = SystemInfo.graphicsDeviceName;

		for (int t = 0; t < unsupportedGpus.Length; t++)
		{
			if (name.Contains(unsupportedGpus[t].vendor))
			{
				if (unsupportedGpus[t].subType == null)
				{
					return true;
				}
				for (int f = 0; f < unsupportedGpus[t].subType.Length; f++)
				{
					if (name.Contains(unsupportedGpus[t].subType[f]))
					{
						return true;
					}
				}
			}
		}
		return false;
	}
}
