/*
 * Reflection quality levels, ordered from high to low detail.
 */
using UnityEngine;

public enum ReflectionType
{
	HighDetail,
	MediumDetail,
	LowDetail
}
