using UnityEngine;
using bbExtensionMethods;

public enum ObjectFactoryPrespawnType
{
	Pool,
	Live,
	Initialize,
}

/// <summary>
/// Lifecycle state of a pooled instance.
/// </summary>
public enum ObjectFactoryInstanceState
{
    Pooled,
    Spawned,
    Fetched,
}

public enum ObjectFactorySpace
{
	None,
	World,
	Local
}
