using UnityEngine;

// force-make the script execute at edit time, too
[ExecuteInEditMode]
public class VerletStaticRope : MonoBehaviour
{
	// two attachment points for the rope
	public Transform startPoint;
	public Transform endPoint;

	// simulation parameters
	public int steps;
	public float length;
	public float distance;
	public bool integrate;
	
	// a point ueber simple. Each point has a previous and a current
	// position, in addition to a constant "force" and a multiplier
	// of particle "mass"
	[System.Serializable]
	public class VerletPoint
	{
		public Vector3 position;
		public Vector3 previousPosition;
		public Vector3 force;
		public float invMass = 1.0f;
	};
	public VerletPoint[] points;

	// a "constraint" between two points. The simulation will adjust
	// the points to fulfill the constraint requirements (i.e. move
	// them so that they're at most "length" away).
	[System.Serializable]
	public class DistanceConstraint
	{
		public int point1;
		public int point2;
		public float length;
	};
	public DistanceConstraint[] constraints;

	// internal friction of the simulation, this is what makes the
	// rope "static" - the friction will cause the simulation to calculate
	// a bunch of no-ops after a while
	public float internalFriction = 0.99f;
	
	void Start ()
	{
	}
	
	void Update ()
	{		
	}
	
	/// <summary>
	/// Nothing in this class calls Integrate; the caller picks the timestep. It returns early
	/// unless integrate is set.
	/// </summary>
	public void Integrate (float deltaTime)
	{
		if (!integrate) return;

		// The distance is stored for inspection only and does not drive the rope length.
		distance = (startPoint.position - endPoint.position).magnitude;
		
		// configure the point and constraint arrays, if required
		// this is done at initialization and whenever the step count changes
		if (points.Length != steps)
		{
			points = new VerletPoint[steps];
			constraints = new DistanceConstraint[steps-1];

			// first pass: place the points in a progressively
			// advancing position froma startPoint to endPoint
			float lerp = 1f / (steps-1);
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = new VerletPoint ();
				points[i].position = Vector3.Lerp (startPoint.position, endPoint.position, lerp * i);
				points[i].previousPosition = points[i].position;
				points[i].invMass = 1f;
			}

			// second pass: connect the points into a chain. The distance
			// specified in the steps is how long each segment needs to be
			lerp = length / (steps-1);
			for (int i = 0; i < constraints.Length; i++)
			{
				constraints[i] = new DistanceConstraint ();
				constraints[i].length = lerp;
				constraints[i].point1 = i;
				constraints[i].point2 = i + 1;
			}

			// Zero inverse mass pins both ends: the constraint pass never moves them.
			points[0].invMass = 0f;
			points[steps-1].invMass = 0f;
		}
		else
		{
			float lerp = length / (steps-1);
			for (int i = 0; i < constraints.Length; i++)
			{
				constraints[i].length = lerp;
			}
		}
		
		// pin the first and last point to the start and end transforms
		points[0].position = startPoint.position;
		points[steps-1].position = endPoint.position;
		
		for (int i = 0; i < points.Length; i++)
		{
			points[i].force = Physics.gravity;
		}
		
		for (int i = 1; i < points.Length - 1; i++)
		{
			Vector3 temp = points[i].position;
			// Verlet step: the new position is the current one plus velocity and acceleration·dt²,
			// then damped by internalFriction.
			points[i].position += (points[i].position-points[i].previousPosition+points[i].force*deltaTime*deltaTime) * internalFriction;
			points[i].previousPosition = temp;
		}
		
		for (int i = 0; i < constraints.Length; i++)
		{
			VerletPoint p1 = points[constraints[i].point1];
			VerletPoint p2 = points[constraints[i].point2];

			Vector3 del = p1.position - p2.position;
			float mag = del.magnitude;
			// Splits the correction by inverse mass. Two pinned ends or coincident points give
			// NaN or infinity, which is skipped below.
			float diff = (mag - constraints[i].length) / (mag * (p1.invMass + p2.invMass));
			if (float.IsNaN(diff) || float.IsInfinity(diff))
			{
				continue;
			}
			p1.position -= del * diff * p1.invMass;
			p2.position += del * diff * p2.invMass;
		}
		
	}

	// visualize the rope with lines in DrawGizmos
	void OnDrawGizmos ()
	{
		if (constraints != null)
		{
			foreach (DistanceConstraint constraint in constraints)
			{
				// Throws if points is shorter than the constraint indices.
				Gizmos.DrawLine (points[constraint.point1].position, points[constraint.point2].position);
			}
		}
	}
}
