/*
 * Lists machine kinds: three versions each of spin, swing and fast, then Boss.
 */
using UnityEngine;
using bbExtensionMethods;

public enum MachineType
{
	SpinV1,
	SpinV2,
	SpinV3,
	SwingV1,
	SwingV2,
	SwingV3,
	FastV1,
	FastV2,
	FastV3,
	Boss,
}
