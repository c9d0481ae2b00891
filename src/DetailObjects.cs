/*
 * Scatters copies of prototype meshes over the points of the attached DetailCloud and merges them
 * into one mesh. BuildDetailMesh turns each cloud point into a CombineInstance through ToCombine
 * and drops those scaled too small. It combines the rest into a mesh it owns and assigns that
 * mesh, with the material, to a target MeshFilter. ToCombine reseeds Unity's global Random from
 * each point's seed, so the same settings rebuild the same layout. Legacy mode writes to a child
 * "target" object; otherwise output goes to this object's own MeshFilter and MeshRenderer.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(DetailCloud))]
public class DetailObjects : MonoBehaviour
{
    /// <summary>
    /// Added to every point's seed, so changing it reshuffles all random choices at once.
    /// </summary>
    public int simpleSeed = 1234;
    public float baseScale = 1.0f;
    public float minScale = 0.8f;
    public float maxScale = 1.2f;
    public Mesh[] prototypeMesh;
    public Material material;
    public Vector3 gravityVector = Vector3.down;
    [Range(-1.0f, 1.0f)]
    public float gravitation = 0.0f;
    public Vector3 baseRotation = new Vector3(90, 0, 0);
    public bool xFlip;
    public bool randomXFlip;
    public float baseAngle;
    public float minAngle;
    public float maxAngle;
    /// <summary>
    /// Reset sets this to false, so newly added components render on their own object instead of a
    /// child "target" object.
    /// </summary>
    public bool legacy = true;
    public DecalUVOperation uv1Operation = DecalUVOperation.Constant;
    public DecalUVOperation uv2Operation = DecalUVOperation.Constant;
    [Range(0.0f, 0.5f)]
    public float normalTurbulence = 0.2f;
    public bool useDistanceSizeFalloff;
    public AnimationCurve distanceSizeFalloff;
    [Range(0.01f, 10.0f)]
    public float falloffDistance = 5.0f;
	public bool useAngleSizeFalloff;
	public Vector3 angleSizeVector = Vector3.down;
	public AnimationCurve angleSizeFalloff;
	[Range(10, 180)]
	public float falloffAngle = 90.0f;
	
	public float normalOffset = 0.0f;
	public float minNormalOffset = 0.0f;
	public float maxNormalOffset = 0.0f;

    public MeshFilter targetMeshFilter;

    public DetailCloud cloud;

    /// <summary>
    /// Offset along normal vector
    /// </summary>
    public float RandomNormalOffset
    {
        // Each read draws a new random value, so the result depends on the Random seed at the
        // moment of the call. For example, normalOffset 0.1 with a range of 0 to 0.2 gives 0.1 to
        // 0.3.
        get{ return normalOffset + Random.Range(minNormalOffset, maxNormalOffset); }
    }

    Mesh mesh;
    int hash = 0;
    int simpleHash = 0;

    /// <summary>
    /// Folds the layout settings into one int by XOR. Because &lt;&lt; binds tighter than ^, only
    /// the term directly before each shift is shifted. The curves count only when non-null, and the
    /// material and prototype array count only when both are set. The array adds its reference
    /// hash, so swapping meshes inside it leaves the result unchanged.
    /// </summary>
    public int GetSimpleHashCode()
    {
        int hashCode = 0;

        hashCode = baseScale.GetHashCode() ^ minScale.GetHashCode() ^ maxScale.GetHashCode() << 1;
        hashCode ^= baseAngle.GetHashCode() ^ minAngle.GetHashCode() ^ maxAngle.GetHashCode() << 1 ^ gravitation.GetHashCode();
        hashCode ^= normalOffset.GetHashCode() ^ minNormalOffset.GetHashCode() ^ maxNormalOffset.GetHashCode() << 1;
        hashCode ^= simpleSeed.GetHashCode() << 3 ^ normalTurbulence.GetHashCode() << 4;
        hashCode ^= baseRotation.GetHashCode() ^ 3 << (uv1Operation.GetHashCode() & 31) ^ 4 << (uv2Operation.GetHashCode() & 31);
        // falloff
        if (distanceSizeFalloff != null)
        {
            hashCode ^= useDistanceSizeFalloff.GetHashCode() << 6 ^ distanceSizeFalloff.GetHashCode() << 7 ^ falloffDistance.GetHashCode() << 5;
        }
        if (angleSizeFalloff != null)
        {
            hashCode ^= useAngleSizeFalloff.GetHashCode() << 6 ^ angleSizeFalloff.GetHashCode() << 7 ^ falloffAngle.GetHashCode() << 5 ^ angleSizeVector.GetHashCode();
        }
        hashCode ^= randomXFlip.GetHashCode() << 8 ^ xFlip.GetHashCode() << 6;
        if (material != null && prototypeMesh != null)
        {
            hashCode ^= material.GetHashCode() << 8 ^ prototypeMesh.GetHashCode();
        }

        return hashCode;
    }

    void OnDestroy()
    {
        DestroyImmediate(mesh);
    }

    void Reset()
    {
        legacy = false;
    }

    public void BuildDetailMesh()
    {
        // Without prototypes nothing is built, and any earlier mesh is kept.
        if (prototypeMesh == null || prototypeMesh.Length == 0) return;

		if (cloud == null)
			cloud = GetComponent<DetailCloud>();
		// Registers this method on the cloud's buildDetailMesh delegate so the cloud can request
		// rebuilds.
		if (cloud.buildDetailMesh != BuildDetailMesh)
			cloud.buildDetailMesh += BuildDetailMesh;

        // The same mesh is reused across rebuilds; CombineMeshes replaces its contents.
        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.name = "DetailMesh";
        }
        if (targetMeshFilter == null)
        {
            if (legacy)
            {
                // Legacy output goes to a new child with its own renderer; targetMeshFilter keeps
                // the reference so later builds reuse it.
                GameObject targetObject = new GameObject("target", typeof(MeshRenderer));
                targetMeshFilter = targetObject.AddComponent<MeshFilter>();
                targetObject.transform.parent = transform;
                targetObject.transform.localPosition = Vector3.zero;
                targetObject.transform.localScale = Vector3.one;
                targetObject.transform.localRotation = Quaternion.identity;
            }
            else
            {
                targetMeshFilter = GetComponent<MeshFilter>();
                if (targetMeshFilter == null)
                {
                    targetMeshFilter = gameObject.AddComponent<MeshFilter>();
                }
                MeshRenderer targetRenderer = GetComponent<MeshRenderer>();
                if (targetRenderer == null)
                {
                    targetRenderer = gameObject.AddComponent<MeshRenderer>();
                }
            }
        }
        // Combine instances
        // In legacy mode the child target is given the inverse of the parent's local scale, so the
        // parent's own scale is cancelled out. For example, a parent scale of (2, 2, 4) gives the
        // child (0.5, 0.5, 0.25). A zero component here divides by zero.
        if (legacy)
        {
            Vector3 scale = transform.localScale;
            scale.x = 1 / scale.x;
            scale.y = 1 / scale.y;
            scale.z = 1 / scale.z;
            targetMeshFilter.transform.localScale = scale;
        }
        // One CombineInstance per cloud point; those that ToCombine left without a mesh are
        // dropped before combining.
        List<CombineInstance> combine = cloud.instanceData.ConvertAll<CombineInstance>(i => ToCombine(i));
        combine.RemoveAll(c => c.mesh == null);
        mesh.CombineMeshes(combine.ToArray());

        // The per-instance meshes are temporary copies. DestroyImmediate is needed outside play
        // mode because the component also runs in the editor.
        if (Application.isPlaying)
            combine.ForEach(c => Destroy(c.mesh));
        else
            combine.ForEach(c => DestroyImmediate(c.mesh));

        targetMeshFilter.sharedMesh = mesh;
        targetMeshFilter.renderer.sharedMaterial = material;

        simpleHash = GetSimpleHashCode();
    }

    public CombineInstance ToCombine(DetailCloudInstanceData data)
    {
        // Seeding from the point keeps its random values stable across rebuilds. The draws that
        // follow come in a fixed order (turbulence, scale, normal offset, prototype, angle), so
        // adding or reordering a Random call changes every instance.
        Random.seed = data.seed + simpleSeed;
        // rotate by normal
        Vector3 normal;
        if (legacy)
        {
            normal = targetMeshFilter.transform.InverseTransformDirection(transform.TransformDirection(data.direction));
        }
        else
        {
            normal = transform.TransformDirection(data.direction);
        }
        // For example, gravitation -0.5 blends the normal halfway toward the opposite of
        // gravityVector, expressed in this object's local space.
        normal = Vector3.Lerp(normal, transform.InverseTransformDirection(gravityVector * Mathf.Sign(gravitation)), Mathf.Abs(gravitation));
        normal.Normalize();
        // Turbulence is added after normalizing, so the resulting normal is generally not unit
        // length.
        normal += Random.insideUnitSphere * normalTurbulence;
        Vector3 instancePosition;
        // transform the coordinates from the world space to target local space
        if (legacy)
        {
            instancePosition = targetMeshFilter.transform.InverseTransformPoint(transform.TransformPoint(data.position));
        }
        else
        {
            // Outside legacy mode the point goes to world space, and the worldToLocalMatrix in the
            // final transform brings it back.
            instancePosition = transform.TransformPoint(data.position);
        }
        // prepare other data
        Vector3 transformScale = Vector3.one * (Random.Range(minScale, maxScale) * baseScale);

        // Distance falloff uses only the x and y of the position. For example, with
        // falloffDistance 5, a point at (3, 4, z) samples the curve at 1.
        if (useDistanceSizeFalloff && falloffDistance > 0)
        {
            transformScale *= distanceSizeFalloff.Evaluate(Vector3.Scale(instancePosition, new Vector3(1, 1, 0)).magnitude / falloffDistance);
        }
        if (useAngleSizeFalloff && falloffAngle > 0 && angleSizeVector.sqrMagnitude > 0.0001)
        {
            Vector3 relativeAngleSize = legacy ? targetMeshFilter.transform.InverseTransformDirection(angleSizeVector) : angleSizeVector;
            // The angle in degrees is divided by falloffAngle in degrees. With a falloffAngle of
            // 90, a normal 45 degrees off samples the curve at 0.5.
            transformScale *= angleSizeFalloff.Evaluate(Vector3.Angle(normal, relativeAngleSize) / falloffAngle);
        }
        // offset (we do offset along normals only along major axises)
        instancePosition += Vector3.Scale(transformScale, normal * RandomNormalOffset);
        // The flips come after the offset, so they mirror the mesh without moving it.
        if (xFlip)
        {
            transformScale.x *= -1;
        }
        if (randomXFlip)
        {
            // Even seeds flip. Combined with xFlip, an even seed flips twice and ends up
            // unmirrored.
            transformScale.x *= ((data.seed & 1) == 0 ? -1 : 1);
        }

        CombineInstance c = new CombineInstance();
        c.mesh = null;
        // A sqrMagnitude above 0.01 means a length above 0.1, which for equal axes is a scale
        // above about 0.058. Smaller instances get no mesh, and BuildDetailMesh drops them.
        if (transformScale.sqrMagnitude > 0.01f)
        {
            // define UVs
            Mesh instanceMesh = (Mesh)Instantiate(prototypeMesh[Random.Range(0, prototypeMesh.Length)]);
            Vector2[] uv1s = instanceMesh.uv;
            Vector2[] uv2s = instanceMesh.uv2;
            // The receiver options set every vertex to the single UV sampled at the cloud point;
            // any other operation keeps the prototype's UVs.
            if (uv1Operation == DecalUVOperation.UseReceiverUV1)
            {
                for (int i = 0; i < uv1s.Length; i++)
                {
                    uv1s[i] = data.uv;
                }
            }
            if (uv1Operation == DecalUVOperation.UseReceiverUV2)
            {
                for (int i = 0; i < uv1s.Length; i++)
                {
                    uv1s[i] = data.uv2;
                }
            }
            if (uv2Operation == DecalUVOperation.UseReceiverUV1)
            {
                for (int i = 0; i < uv2s.Length; i++)
                {
                    uv2s[i] = data.uv;
                }
            }
            if (uv2Operation == DecalUVOperation.UseReceiverUV2)
            {
                for (int i = 0; i < uv2s.Length; i++)
                {
                    uv2s[i] = data.uv2;
                }
            }
            instanceMesh.uv = uv1s;
            instanceMesh.uv2 = uv2s;
            // In the transform below, baseRotation is applied first, then the mesh's forward axis
            // is turned onto the normal, then the mesh is spun around the normal by baseAngle plus
            // a random angle between minAngle and maxAngle.
            c.mesh = instanceMesh;
            // calculate SRT
            c.transform = transform.worldToLocalMatrix *
                Matrix4x4.TRS(
                    instancePosition,
                    Quaternion.AngleAxis(Random.Range(minAngle, maxAngle) + baseAngle, normal) *
                    Quaternion.LookRotation(normal, Vector3.forward) * Quaternion.Euler(baseRotation),
                    transformScale);
        }
        return c;
    }
    void OnEnable()
    {
        if (cloud == null)
        {
            cloud = GetComponent<DetailCloud>();
        }
        // Rebuilds on every enable, which under ExecuteInEditMode includes the editor.
        BuildDetailMesh();
    }
    void Start()
    {
        // Rebuilds only when a target exists without a mesh and the cloud has points.
        if (targetMeshFilter != null && targetMeshFilter.sharedMesh == null && cloud != null && cloud.instanceData != null && cloud.instanceData.Count > 0)
        {
            BuildDetailMesh();
        }
    }

}
