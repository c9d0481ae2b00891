/*
 * Scores how well a swing was timed. A base definition is combined with a list of modifier
 * definitions, and the combined result is cached. Its early and late fraction lists, scaled by the
 * early and late ranges, set the band edges for six, four, two and one run. Evaluate places a time
 * offset in the first band that contains it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class HitZone : HitZoneDefinition {
	private HitZoneDefinition modifiedHitZone;
	
	private List<HitZoneDefinition> hitZonesModifiers;
	
	public HitZone(float initialValue) : base(initialValue) {
	}
	
	/// <summary>
	/// The cached combination is rebuilt, by re-running the modifier setter, when it has not been
	/// built yet or when either list is empty.
	/// </summary>
	private HitZoneDefinition ModifiedHitZone {
		get {
			if(modifiedHitZone == null || modifiedHitZone.early.Count == 0 || modifiedHitZone.late.Count == 0)
				HitZonesModifiers = this.hitZonesModifiers;
			return modifiedHitZone;
		}
	}
	
	public List<HitZoneDefinition> HitZonesModifiers {
		get {
			if(hitZonesModifiers == null) 
				hitZonesModifiers = new List<HitZoneDefinition>(); 
			return hitZonesModifiers;
		}
		set { 
			hitZonesModifiers = value;
			// Starts from a fresh definition combined with this base, then applies each modifier
			// in list order.
			modifiedHitZone = new HitZoneDefinition(1f) * this;
			if(hitZonesModifiers != null && hitZonesModifiers.Count > 0) {
				hitZonesModifiers.ForEach(m => {
					modifiedHitZone *= m;
				});
			}
		}
	}
	
	public float EarlyRange { get { return ModifiedHitZone.earlyRange; } }
	public float LateRange { get { return ModifiedHitZone.lateRange; } }
	/// <summary>
	/// Each edge is a fraction times its range. For example, an EarlyRange of -0.2 with early[3] =
	/// 0.25 gives an EarlySix of -0.05.
	/// </summary>
	public float EarlyMiss { get { return ModifiedHitZone.early[0] * EarlyRange; } }
	public float EarlyTwo { get { return ModifiedHitZone.early[1] * EarlyRange; } }
	public float EarlyFour { get { return ModifiedHitZone.early[2] * EarlyRange; } }
	public float EarlySix { get { return ModifiedHitZone.early[3] * EarlyRange; } }
	public float LateMiss { get { return ModifiedHitZone.late[0] * LateRange; } }
	public float LateTwo { get { return ModifiedHitZone.late[1] * LateRange; } }
	public float LateFour { get { return ModifiedHitZone.late[2] * LateRange; } }
	public float LateSix { get { return ModifiedHitZone.late[3] * LateRange; } }
	
	/// <summary>
	/// Pads the early list with 1s so that the given index exists, and always returns 1.
	/// </summary>
	public float ModifyEarly(int index) {
		while(early.Count <= index)
			early.Add(1f);
		
		return 1f;
	}
	public float ModifyLate(int index) {
		while(late.Count <= index)
			late.Add(1f);
		
		return 1f;
	}
	
	public float ModifyEarlyRange() {
		return 1f;
	}
	public float ModifyLateRange() {
		return 1f;
	}
	
	public HitResult Evaluate(float local, bool debug=false) {
		if(debug) Debug.Log("EVALUATE : " + EarlyRange + " > " + local + " < " + LateRange);
		// Bands are tried from six down to one, so the first band that contains local decides the
		// result. A time inside the range but outside every band scores zero. A time outside the
		// range counts as early when it is negative and late otherwise.
		if(local > EarlyRange && local < LateRange) {
			if(local > EarlySix && local < LateSix) {
				return HitResult.SixRuns;
			} else if(local > EarlyFour && local < LateFour) {
				return HitResult.FourRuns;
			} else if(local > EarlyTwo && local < LateTwo) {
				return HitResult.TwoRuns;
			} else if(local > EarlyMiss && local < LateMiss) {
				return HitResult.OneRun;
			}
			return HitResult.Zero;
		} else {
			return (local < 0) ? HitResult.EarlyMiss : HitResult.LateMiss;
		}
	}
}
