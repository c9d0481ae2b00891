/*
 * Floats a rigidbody as a single sphere with a set radius and local offset. Each physics step it
 * can add extra gravity. It then pushes up by the submerged volume of that sphere and adds a drag
 * against velocity that grows with the wetted area. The water height is the static waterLevel,
 * shared by all instances. Start must cache the rigidbody and transform before FixedUpdate uses
 * them.
 */
using UnityEngine;

[AddComponentMenu("DorreFen Toolkit/Physics/Buoyancy"), RequireComponent (typeof (Rigidbody))]
public class Buoyancy : MonoBehaviour
{
	public const float waterDensity = 1f;
	
    public static float waterLevel = 0;
	public bool applyForceAtCenter = false;
	public bool applyGravityToRigidbody = true;
	public float dragInWater = 1f;
	public float gravityMultiplier = 1f;
	public Vector3 center;
	public float radius = 1f;

	private float _surfaceWater = 1f;
	private Rigidbody _rigidbody;
	private Transform _transform;

	public float surfaceWater { get { return _surfaceWater; } }

	public float CalculateNeutralBuoyancyRadius()
	{
		// Gives the radius whose sphere volume at unit water density equals the mass: mass 33.51
		// gives 3·33.51/(4π) ≈ 8, whose cube root is 2.
		return Mathf.Pow(3f * this.rigidbody.mass / (4 * Mathf.PI), 1f/3f);
	}
	
	[ContextMenu("Move center to center of mass")]
	public void MoveCenterToCenterOfMass()
	{
		center = this.rigidbody.centerOfMass;
	}
	
	[ContextMenu("Set neutral buoyancy radius")]
	public void SetNeutralBuoyancyRadius()
	{
		radius = this.CalculateNeutralBuoyancyRadius();
	}

	void FixedUpdate()
	{
		if (this.applyGravityToRigidbody)
		{
			// With useGravity on, Unity already applies one g, so only the remainder is added
			// here: multiplier 2 adds one more g, and multiplier 1 adds nothing.
			_rigidbody.AddForce(Physics.gravity * (this.rigidbody.useGravity? gravityMultiplier - 1f : gravityMultiplier), ForceMode.Acceleration);
		}
		
		Vector3 objectWorldPos = _transform.position + _transform.TransformDirection(center);
		float waterDepth = Buoyancy.waterLevel - objectWorldPos.y + radius;

        if (waterDepth <= 0f) return;

		_surfaceWater = 0f;
		float displacementVolume = 0f;

		if (waterDepth < 2f * radius)
		{
			_surfaceWater = 2f * Mathf.PI * radius * waterDepth;
			// When depth is below twice the radius, only a spherical cap is under water. With
			// waterLevel 0, center y 0.5 and radius 1, the depth is 0.5, the volume is
			// π·0.25·2.5/3 ≈ 0.65 and the wetted area is 2π·0.5 ≈ 3.14.
			displacementVolume = Mathf.PI * waterDepth * waterDepth * (3f * radius - waterDepth) / 3f;
		}
		else
		{
			_surfaceWater = 4f * Mathf.PI * radius * radius;
			displacementVolume = 4/3f * Mathf.PI * radius * radius * radius;
		}

		Vector3 buoyancyForce = -Physics.gravity * gravityMultiplier * displacementVolume * Buoyancy.waterDensity;

		if (dragInWater > 0f && _surfaceWater > 0f)
		{
			buoyancyForce += -_rigidbody.velocity * 0.5f * Buoyancy.waterDensity * _surfaceWater * dragInWater;
		}

		if (applyForceAtCenter)
		{
			_rigidbody.AddForceAtPosition(buoyancyForce, objectWorldPos);
		}
		else
		{
			_rigidbody.AddForce(buoyancyForce);
		}
	}

	void OnDrawGizmos()
	{
		if (!this.enabled) return;
		
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(this.transform.position + this.transform.TransformDirection(center), radius);
		Gizmos.DrawRay(this.rigidbody.worldCenterOfMass, Physics.gravity);
	}
	
	void Start()
	{
		_rigidbody = this.rigidbody;
		_transform = this.transform;
	}
}
