/*
 * Combinable build-kind flags; Resources (0xF) sets the four lowest bits together but leaves
 * Player out.
 */
using System;

[Flags]
public enum BuildType
{
	None = 0,
	CarAmbient = 1,
	StaticScene = 2,
	Splines = 4,
	Impostors = 8,
	Resources = 0xF,
	Player = 16
}
