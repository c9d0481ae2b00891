/*
 * Exposes a read-only HitZoneDefinition through HitZoneModifier.
 */
using UnityEngine;

public interface IHitModifiable
{
    HitZoneDefinition HitZoneModifier { get; }
}
