/*
 * Produces a per-instance value for one sound parameter, chosen by controlType. Initialize binds
 * the matching update method, and UpdateValue then calls it each time a value is wanted, reading
 * the instance's normalizedTime and randomValue.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoundFactoryControl {
	List<SoundFactoryInstance> instances;
	
	public SoundFactoryControlType controlType;
	public float minValue = 1;
	public float maxValue = 1;
	
	public AnimationCurve minCurve;
	public AnimationCurve maxCurve;
	
	public delegate float UpdateAction(SoundFactoryInstance instance);
	
	UpdateAction updateAction;
	
	public SoundFactoryControl(float minValue, float maxValue, SoundFactoryControlType controlType) {
		this.minValue = minValue;
		this.maxValue = maxValue;
		this.controlType = controlType;
	}
	
	/// <summary>
	/// An unknown type leaves updateAction unchanged, so UpdateValue uses its fallback if no
	/// delegate was bound before.
	/// </summary>
	public void Initialize () {
		switch (controlType) {
		case SoundFactoryControlType.Constant:
			updateAction = UpdateConstant;
			break;
		case SoundFactoryControlType.Curve:
			updateAction = UpdateCurve;
			break;
		case SoundFactoryControlType.RandomBetweenConstants:
			updateAction = UpdateBetweenConstants;
			break;
		case SoundFactoryControlType.RandomBetweenCurves:
			updateAction = UpdateBetweenCurves;
			break;
		default:
			break;
		}
	}

	float UpdateBetweenCurves (SoundFactoryInstance instance) {
		// Picks a point between the two curves at the current time; randomValue stays fixed per
		// instance, so the value keeps the same relative position between the curves for the whole
		// sound.
		return Mathf.Lerp(minCurve.Evaluate(instance.normalizedTime), maxCurve.Evaluate(instance.normalizedTime), instance.randomValue);
	}

	float UpdateBetweenConstants (SoundFactoryInstance instance) {
		// Example: minValue 0.8, maxValue 1.2 and randomValue 0.5 give 1.0.
		return Mathf.Lerp(minValue, maxValue, instance.randomValue);
	}

	float UpdateConstant (SoundFactoryInstance instance) {
		return minValue;
	}

	float UpdateCurve (SoundFactoryInstance instance) {
		return minCurve.Evaluate(instance.normalizedTime);
	}

	/// <summary>
	/// Returns false with minValue when the type is None or Initialize never ran, so callers can
	/// tell a computed value from the fallback.
	/// </summary>
	public bool UpdateValue(SoundFactoryInstance instance, out float value) {
		if (updateAction != null && controlType != SoundFactoryControlType.None) {
			value = updateAction(instance);
			return true;
		}
		
		value = minValue;
		return false;
	}
	
	void OnValidate () {
		if (Application.isPlaying) {
			Initialize();
		}
	}
}
