/*
 * Floats a rigidbody on several spheres given in local space. Each sphere gets its own submerged
 * volume, wetted area and drag from the same cap and full-sphere formulas as Buoyancy, and its
 * force is applied at that sphere's world position. Spheres that sink unevenly therefore tip the
 * body. The surface is fixed at height 0 and gravity is not scaled. CalculateBuoyantCenter returns
 * a radius-weighted local point that the selection gizmo draws.
 */
using UnityEngine;

[AddComponentMenu("DorreFen Toolkit/Physics/BuoyancyPoints"), RequireComponent (typeof (Rigidbody))]
public class BuoyancyPoints : MonoBehaviour
{
	[System.Serializable]
	public class BuoyantPoint
	{
		public Vector3 pos;
		public float dragInWater = 1f;
		public float radius = 1f;
	}

	public const float waterDensity = 1f;
	public const float waterLevel = 0f;
	public BuoyantPoint[] spheres;

	private Rigidbody _rigidbody;
	private Transform _transform;

	void FixedUpdate()
	{
		foreach (BuoyantPoint sphere in spheres)
		{
			float surface = 0f;
			float volume = 0f;

			Vector3 objectWorldPos = _transform.position + _transform.TransformDirection(sphere.pos);
			float waterDepth = waterLevel - objectWorldPos.y + sphere.radius;
			if (waterDepth <= 0f)
			{
				continue;
			}
			
			if (waterDepth < 2f * sphere.radius)
			{
				surface = 2f * Mathf.PI * sphere.radius * waterDepth;
				volume = Mathf.PI * waterDepth * waterDepth * (3f * sphere.radius - waterDepth) / 3f;
			}
			else
			{
				surface = 4f * Mathf.PI * sphere.radius * sphere.radius;
				volume = 4/3f * Mathf.PI * sphere.radius * sphere.radius * sphere.radius;
			}

			Vector3 buoyancyForce = -Physics.gravity * volume * waterDensity;
			if (sphere.dragInWater > 0f && surface > 0f)
			{
				buoyancyForce += -_rigidbody.velocity * 0.5f * waterDensity * surface * sphere.dragInWater;
			}
			_rigidbody.AddForceAtPosition(buoyancyForce, objectWorldPos);
		}
	}
	
	void OnDrawGizmosSelected()
	{
		if (spheres == null || !this.enabled) return;
		
		Gizmos.color = Color.white;
		foreach(BuoyantPoint point in spheres)
		{
			Gizmos.DrawWireSphere(this.transform.position + this.transform.TransformDirection(point.pos), point.radius);
		}
		Gizmos.DrawRay(this.rigidbody.worldCenterOfMass, Physics.gravity);
		
		//visualize buoyant center
		Vector3 buoyantCenter = CalculateBuoyantCenter();
		Gizmos.color = Color.blue;
		// TransformPoint moves the local buoyant center into world space, where the upward ray
		// starts.
		Gizmos.DrawRay(this.transform.TransformPoint(buoyantCenter), Vector3.up);
	}
	
	public Vector3 CalculateBuoyantCenter()
	{
		Vector3 center = Vector3.zero;
		
		float totalRadius = 0;
		for (int i = 0; i < spheres.Length; ++i)
		{
			totalRadius += spheres[i].radius;
		}
		
		// Calculate the buoyant center
		for (int i = 0; i < spheres.Length; ++i)
		{
			// Weights each local position by its share of the summed radii: radius 1 at the origin
			// and radius 3 at (4,0,0) give 3/4·(4,0,0) = (3,0,0). An empty array skips both loops
			// and returns zero.
			center += spheres[i].radius / totalRadius * spheres[i].pos;
		}
		return center;
	}

	void Start()
	{
		_rigidbody = this.rigidbody;
		_transform = this.transform;
	}
}
