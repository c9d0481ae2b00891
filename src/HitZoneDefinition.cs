/*
 * Holds an early and a late range value plus four per-direction early and late values, and
 * combines two definitions by multiplying every matching field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class HitZoneDefinition
{
    private const int DIRECTIONS = 4;

    public float earlyRange,lateRange;

    public List<float> early,late;



    public HitZoneDefinition(float initialValue)
    {
        earlyRange = initialValue;
        lateRange = initialValue;

        early = new List<float>(DIRECTIONS);
        late = new List<float>(DIRECTIONS);
        
        for (var i = 0; i < DIRECTIONS; i ++)
        {
            early.Add(initialValue);
            late.Add(initialValue);
        }
    }

   

    public static HitZoneDefinition operator *(HitZoneDefinition x, HitZoneDefinition y)
    {
        // Starting from an all-ones instance means its lists already hold DIRECTIONS entries to
        // overwrite; for example, early[0] of 0.5 times 2 gives 1.
        var hz = new HitZoneDefinition(1);
        hz.earlyRange = x.earlyRange * y.earlyRange;
        hz.lateRange = x.lateRange * y.lateRange;
        // Both operands need at least DIRECTIONS entries in each list, or indexing throws
        // ArgumentOutOfRangeException.
        for (var i =0; i < DIRECTIONS; i ++)
        {
            hz.early[i] = x.early[i] * y.early[i];
            hz.late[i] = x.late[i] * y.late[i];
        }
        return hz;

    }
}
