// Stand-in for the analytics SDK: its settings asset.
using UnityEngine;

public class GA_Settings : ScriptableObject
{
}
