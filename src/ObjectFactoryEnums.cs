/*
 * Declares factory prespawn modes, instance states and spaces. None aliases Pool, and Unset is -1.
 */
using UnityEngine;
using bbExtensionMethods;

public enum ObjectFactoryPrespawnType
{
	Pool,
	Live,
	Initialize,
	None = Pool,
}

public enum ObjectFactoryInstanceState
{
    Pooled,
    Spawned,
    Fetched,
    Unset = -1,
}

public enum ObjectFactorySpace
{
	None,
	World,
	Local
}
