/*
 * Emits particles from the points of a DetailCloud at the system's emission rate. Each particle is
 * launched along its point's direction with the system's start speed, size, lifetime and color.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class DetailParticles : MonoBehaviour {
    public DetailCloud cloud;
    float accumulator = 0;
    public bool overrideEmission = true;
    void OnEnable()
    {
        if (cloud == null)
            cloud = GetComponent<DetailCloud>();
        if (particleSystem == null)
        {
            enabled = false;
            return;
        }
        if (overrideEmission)
        {
            // Built-in emission is turned off, so only the manual Emit calls below produce
            // particles.
            particleSystem.enableEmission = false;
        }
    }
	void Update () {
        // One random point is chosen per frame, so every particle emitted that frame starts from
        // it; the cloud needs at least one point.
        DetailCloudInstanceData point = cloud.instanceData[Random.Range(0, cloud.instanceData.Count)];
        accumulator += Time.deltaTime * particleSystem.emissionRate;
        while (accumulator > 1f)
        {
            particleSystem.Emit(cloud.transform.TransformPoint(point.position),
                cloud.transform.TransformDirection(point.direction.normalized * particleSystem.startSpeed),
                particleSystem.startSize, particleSystem.startLifetime, particleSystem.startColor);
            accumulator--;
        }
	}


}
