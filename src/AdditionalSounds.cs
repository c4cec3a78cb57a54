using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Race sounds besides the engine that the player's car loads from Resources/Sounds: passing cars,
/// near misses, jumps, landings and collisions, and how loud the car is in the air.
/// </summary>
public class AdditionalSounds : MonoBehaviour
{
	public int passSoundsCount = 2;
	public CarSound.AudioClipExt nearMiss;
	public List<CarSound.AudioClipExt> jumpSounds = new List<CarSound.AudioClipExt>();
	public List<CarSound.AudioClipExt> landingSounds = new List<CarSound.AudioClipExt>();
	public List<CarSound.AudioClipExt> collisionSounds = new List<CarSound.AudioClipExt>();
	public float soundFactorAtJump = 0.5f;
}
