// Stand-in for the engine's scripting API: rigid bodies, colliders, collision data and scene queries.

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		/// <summary>No colliders are modelled: nothing is hit.</summary>
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }

		public Transform transform
		{
			// Gives the collider's own transform even when a Rigidbody sits on a parent, unlike
			// Unity, which returns the attached rigidbody's transform when there is one.
			get { return collider != null ? collider.transform : null; }
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}

	/// <summary>What a collision callback receives; the host builds it for the other object.</summary>
	public class Collision
	{
		public Collision(GameObject other, Vector3 relativeVelocity = default(Vector3))
		{
			gameObject = other;
			collider = other.GetComponent<Collider>();
			rigidbody = other.GetComponent<Rigidbody>();
			this.relativeVelocity = relativeVelocity;
			// Contacts stay empty in this stub, whereas Unity fills them with the contact points
			// of the collision.
			contacts = new ContactPoint[0];
		}

		public GameObject gameObject { get; private set; }
		public Collider collider { get; private set; }
		public Rigidbody rigidbody { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		public ContactPoint[] contacts { get; private set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}
	}

	public class ControllerColliderHit
	{
		public ControllerColliderHit(Collider collider, Vector3 point, Vector3 normal)
		{
			this.collider = collider;
			this.point = point;
			this.normal = normal;
		}

		public Collider collider { get; private set; }
		public Vector3 point { get; private set; }
		public Vector3 normal { get; private set; }

		public GameObject gameObject
		{
			get { return collider.gameObject; }
		}
	}

	/// <summary>A shape for trigger and collision callbacks, which the host raises; it has no extent.</summary>
	public class Collider : Component
	{
		[SerializeField] private bool _enabled = true;
		[SerializeField] private bool _isTrigger;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		internal override bool IsEnabled
		{
			get { return _enabled; }
		}

		public bool isTrigger
		{
			get { return _isTrigger; }
			set { _isTrigger = value; }
		}

		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}
	}

	/// <summary>
	/// A body moved by its forces each fixed step while not kinematic: gravity, drag, then position
	/// and rotation by velocity. No collisions.
	/// </summary>
	public sealed class Rigidbody : Component
	{
		[SerializeField] private float _mass = 1f;
		[SerializeField] private float _drag;
		[SerializeField] private float _angularDrag = 0.05f;
		[SerializeField] private bool _useGravity = true;
		[SerializeField] private bool _isKinematic;
		private Vector3 acceleration;
		private Vector3 velocityChange;
		private Vector3 angularAcceleration;
		private Vector3 angularVelocityChange;

		public float mass
		{
			get { return _mass; }
			set { _mass = value; }
		}

		public float drag
		{
			get { return _drag; }
			set { _drag = value; }
		}

		public float angularDrag
		{
			get { return _angularDrag; }
			set { _angularDrag = value; }
		}

		public bool useGravity
		{
			get { return _useGravity; }
			set { _useGravity = value; }
		}

		public bool isKinematic
		{
			get { return _isKinematic; }
			set { _isKinematic = value; }
		}

		public Vector3 velocity { get; set; }

		/// <summary>Radians a second about each axis.</summary>
		public Vector3 angularVelocity { get; set; }

		public Vector3 centerOfMass { get; set; }

		public Vector3 worldCenterOfMass
		{
			get { return transform.TransformPoint(centerOfMass); }
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch(mode)
			{
				case ForceMode.Force:
					acceleration += force / _mass;
					break;
				case ForceMode.Acceleration:
					acceleration += force;
					break;
				case ForceMode.Impulse:
					velocityChange += force / _mass;
					break;
				case ForceMode.VelocityChange:
					velocityChange += force;
					break;
			}
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		/// <summary>The body's inertia is taken as its mass about every axis.</summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			switch(mode)
			{
				case ForceMode.Force:
					angularAcceleration += torque / _mass;
					break;
				case ForceMode.Acceleration:
					angularAcceleration += torque;
					break;
				case ForceMode.Impulse:
					angularVelocityChange += torque / _mass;
					break;
				case ForceMode.VelocityChange:
					angularVelocityChange += torque;
					break;
			}
		}

		public void MovePosition(Vector3 position)
		{
			// Moves the transform at once, unlike Unity, which applies the move during the next
			// physics step.
			transform.position = position;
		}

		internal override void EngineFixedUpdate(float fixedDeltaTime)
		{
			float dt = fixedDeltaTime;
			if(!_isKinematic)
			{
				Vector3 a = acceleration + (_useGravity ? Physics.gravity : Vector3.zero);
				velocity = (velocity + a * dt + velocityChange) * (1f / (1f + _drag * dt));
				angularVelocity = (angularVelocity + angularAcceleration * dt + angularVelocityChange) * (1f / (1f + _angularDrag * dt));
				transform.position += velocity * dt;
				float speed = angularVelocity.magnitude;
				if(speed > 0f)
				{
					transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed) * transform.rotation;
				}
			}
			acceleration = Vector3.zero;
			velocityChange = Vector3.zero;
			angularAcceleration = Vector3.zero;
			angularVelocityChange = Vector3.zero;
		}
	}
}
