/*
 * Checks the graphics components by building small scenes of quads, decals, detail clouds,
 * ribbons, rails and ropes, then measuring the meshes and transforms they produce. Scene tests
 * start with Engine.Reset and build their objects inside Engine.Build. They then call Engine.Step
 * or Engine.Run so the components' start and update code runs before meshes are read. Quad,
 * Receiver and Library supply the shared fixtures: a four-vertex square facing -Z, a decal
 * receiver carrying it with a lightmap index, and a decal library with base and user regions on a
 * 2:1 atlas. The last tests call the static polyline utilities with no scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class GraphicsTests
	{
		private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
		{
			// The check is by distance, not per component, so the tolerance bounds the whole 3D
			// error.
			Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", got " + actual);
		}

		/// <summary>
		/// A square of the given half size in the local XY plane, facing -Z.
		/// </summary>
		private static Mesh Quad(float half)
		{
			Mesh mesh = new Mesh();
			// Seen from -Z, the triangles 0-1-2 and 0-2-3 wind clockwise, Unity's front face, so
			// RecalculateNormals gives -Z normals.
			mesh.vertices = new Vector3[] { new Vector3(-half, -half, 0f), new Vector3(-half, half, 0f), new Vector3(half, half, 0f), new Vector3(half, -half, 0f) };
			mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
			mesh.RecalculateNormals();
			return mesh;
		}

		private static T Make<T>(string name, Vector3 position, Quaternion rotation, Transform parent = null) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.position = position;
			go.transform.rotation = rotation;
			return go.AddComponent<T>();
		}

		private static DecalReceiver Receiver(string name, Vector3 position, Quaternion rotation, float half, int lightmap = -1)
		{
			DecalReceiver receiver = Make<DecalReceiver>(name, position, rotation);
			receiver.gameObject.AddComponent<MeshFilter>().sharedMesh = Quad(half);
			// -1, the default, is Unity's index for no lightmap.
			receiver.gameObject.AddComponent<MeshRenderer>().lightmapIndex = lightmap;
			return receiver;
		}

		private static Mesh MeshOf(Component c)
		{
			return c.GetComponent<MeshFilter>().sharedMesh;
		}

		private static DecalLibrary Library()
		{
			DecalLibrary library = ScriptableObject.CreateInstance<DecalLibrary>();
			library.name = "Signs";
			// The atlas is 2048 by 1024, so the library's Aspect is 2.
			library.atlas = new Texture2D(2048, 1024);
			library.regions.Add(new DecalAtlasRegion("arrow", new Rect(0f, 0f, 0.5f, 0.5f), Vector2.zero));
			// shifted carries a centre offset of (1, 0), which the later tests see move the decal
			// box to x -1..0.
			library.regions.Add(new DecalAtlasRegion("shifted", new Rect(0.5f, 0f, 0.5f, 0.5f), new Vector2(1f, 0f)));
			// This user region reuses the name shifted; lookup by name still returns the base one
			// (x 0.5), while Clear keeps only the user regions.
			library.userRegions.Add(new DecalAtlasRegion("shifted", new Rect(0f, 0.5f, 0.5f, 0.5f), Vector2.zero));
			library.userRegions.Add(new DecalAtlasRegion("mine", new Rect(0.5f, 0.5f, 0.5f, 0.5f), Vector2.zero));
			return library;
		}

		// L8
		[Fact]
		public void DecalProjectsOntoItsReceiverClippedToTheBoxWithAtlasUvsAndAngleFadeAndAligns()
		{
			Engine.Reset();
			DecalReceiver wall = null;
			DecalLibrary library = ScriptableObject.CreateInstance<DecalLibrary>();
			library.regions.Add(new DecalAtlasRegion("star", new Rect(0.5f, 0f, 0.25f, 0.5f), Vector2.zero));
			DecalOrthogonal decal = null;
			Engine.Build(() =>
			{
				// Wall at z 0.5, turned 30 degrees about Y, with half size 2, much wider than the
				// decal's unit box, so the box clips it.
				wall = Receiver("Wall", new Vector3(0f, 0f, 0.5f), Quaternion.Euler(0f, 30f, 0f), 2f);
				decal = Make<DecalOrthogonal>("Star", Vector3.zero, Quaternion.identity);
				decal.library = library;
				decal.libraryReference = "star";
				decal.fadeAtMaxAngle = 1f;
			});
			Engine.Step();

			Mesh mesh = MeshOf(decal);
			Assert.True(mesh.vertexCount >= 3);
			// Clipped to x -0.5..0.5, the tilted wall's depth is z = 0.5 - x·tan 30°, so z runs
			// from about 0.211 at x 0.5 to 0.789 at x -0.5.
			Near(new Vector3(-0.5f, -0.5f, 0.5f - 0.5f * Mathf.Tan(30f * Mathf.Deg2Rad)), mesh.bounds.min);
			Near(new Vector3(0.5f, 0.5f, 0.5f + 0.5f * Mathf.Tan(30f * Mathf.Deg2Rad)), mesh.bounds.max);
			Vector3[] verts = mesh.vertices;
			Vector2[] uvs = mesh.uv;
			for(int i = 0; i < verts.Length; i++)
			{
				// UVs map the box's x and y from -0.5..0.5 into the star region: u = 0.5 + 0.25(x
				// + 0.5), v = 0.5(y + 0.5); a vertex at x 0.5 gets u 0.75, the region's right
				// edge.
				Near(new Vector2(0.5f + 0.25f * (verts[i].x + 0.5f), 0.5f * (verts[i].y + 0.5f)), uvs[i]);
			}
			// 30 degrees off, faded linearly to 90.
			Assert.All(mesh.colors, c => Assert.Equal(2f / 3f, c.a, 3));

			// Aligning turns the decal to face the wall, so its faces point straight back and no
			// angle fade remains (alpha 1).
			decal.AlignAndRecalculate();
			Near(-wall.transform.TransformDirection(Vector3.back), decal.transform.forward, 0.001f);
			Assert.All(MeshOf(decal).normals, n => Near(Vector3.back, n, 0.001f));
			Assert.All(MeshOf(decal).colors, c => Assert.Equal(1f, c.a, 3));

			// With the wall out of the box, nothing is left to align to and the decal keeps its heading.
			wall.transform.position = new Vector3(0f, 0f, 5f);
			// At z 5 the wall lies past the box's depth, so the rebuild finds no faces; the
			// heading from the last align stays.
			decal.AlignAndRecalculate();
			Assert.Equal(0, MeshOf(decal).vertexCount);
			Near(-wall.transform.TransformDirection(Vector3.back), decal.transform.forward, 0.001f);
		}

		[Fact]
		public void DecalsBuildPerUpdateIntervalTargetSearchAndRegionAndDropFacesTurnedAway()
		{
			Engine.Reset();
			DecalLibrary library = Library();
			DecalReceiver wall = null;
			DecalOrthogonal once = null, every = null, off = null;
			Engine.Build(() =>
			{
				// Back sits at z 0.75 turned 180 degrees, so its face points away from the decal
				// and must be dropped.
				wall = Receiver("Wall", new Vector3(0f, 0f, 0.5f), Quaternion.identity, 2f);
				Receiver("Back", new Vector3(0f, 0f, 0.75f), Quaternion.Euler(0f, 180f, 0f), 2f);
				once = Make<DecalOrthogonal>("Once", Vector3.zero, Quaternion.identity);
				once.library = library;
				once.libraryReference = "shifted";
				every = Make<DecalOrthogonal>("Every", Vector3.zero, Quaternion.identity);
				every.updateInterval = DecalUpdateInterval.OnUpdate;
				every.library = library;
				// The region name is unknown, so after the first step the test expects the first
				// region, arrow, in its place.
				every.libraryReference = "gone";
				off = Make<DecalOrthogonal>("Off", Vector3.zero, Quaternion.identity);
				// With target search off, no MeshFilter may be added at all.
				off.findTargetMeshes = DecalFindTargetMeshes.Off;
			});
			Engine.Step();
			// The region's centre offset moves the box to x -1..0; the face turned away is dropped.
			Near(new Vector3(-1f, -0.5f, 0.5f), MeshOf(once).bounds.min);
			Near(new Vector3(0f, 0.5f, 0.5f), MeshOf(once).bounds.max);
			Assert.Equal("arrow", every.libraryReference);
			Assert.Null(off.GetComponent<MeshFilter>());

			// Moved to z 0.25: Once, built a single time, keeps its mesh at 0.5, while Every
			// rebuilds on update and follows the wall.
			wall.transform.position = new Vector3(0f, 0f, 0.25f);
			Engine.Step();
			Assert.Equal(0.5f, MeshOf(once).bounds.center.z, 2);
			Assert.Equal(0.25f, MeshOf(every).bounds.center.z, 2);
		}

		[Fact]
		public void BatchDisablesBuiltStaticDecalsAndASecondLightmapGoesToAFragment()
		{
			Engine.Reset();
			DecalOrthogonal split = null, moving = null;
			Material material = new Material("Decal");
			Engine.Build(() =>
			{
				// Two receivers of half size 1 with lightmaps 0 and 1, meeting at x 0, so a decal
				// two units wide covers both.
				DecalReceiver left = Receiver("Left", new Vector3(-1f, 0f, 0.5f), Quaternion.identity, 1f, 0);
				Receiver("Right", new Vector3(1f, 0f, 0.5f), Quaternion.identity, 1f, 1);
				DecalBatch batch = Make<DecalBatch>("Decals", Vector3.zero, Quaternion.identity);
				split = Make<DecalOrthogonal>("Split", Vector3.zero, Quaternion.identity, batch.transform);
				// Scale 2 in x spans the box over x -1..1, across both receivers.
				split.transform.localScale = new Vector3(2f, 1f, 1f);
				split.gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
				moving = Make<DecalOrthogonal>("Moving", Vector3.zero, Quaternion.identity, batch.transform);
				moving.updateInterval = DecalUpdateInterval.OnUpdate;
				// As saved with the scene: the receiver builds its decals when it starts.
				left.decals = new List<DecalBase> { split, moving };
			});
			Engine.Step();

			// Static decals under the batch are disabled once built; the one set to update each
			// frame stays enabled.
			Assert.False(split.enabled);
			Assert.True(moving.enabled);
			// The left receiver's part (x <= 0) stays in the decal's own mesh with lightmap 0. The
			// right part goes to one child fragment at the decal's origin, with lightmap 1 and the
			// same material.
			Assert.Equal(0, split.renderer.lightmapIndex);
			Assert.All(MeshOf(split).vertices, v => Assert.True(v.x <= 0.001f));
			DecalFragment[] fragments = split.GetComponentsInChildren<DecalFragment>(true);
			Assert.Single(fragments);
			Assert.Equal(Vector3.zero, fragments[0].transform.localPosition);
			Assert.Equal(1, fragments[0].renderer.lightmapIndex);
			Assert.Same(material, fragments[0].renderer.sharedMaterial);
			Assert.True(MeshOf(fragments[0]).vertexCount >= 3);
			Assert.All(MeshOf(fragments[0]).vertices, v => Assert.True(v.x >= -0.001f));
		}

		[Fact]
		public void LibraryLooksUpRegionsAndTheIndexLoadsFromResources()
		{
			Engine.Reset();
			DecalLibrary library = Library();
			// Name lookup returns the base region for shifted, not the user region that shares the
			// name.
			Assert.Equal(0.5f, library["shifted"].region.x);
			Assert.Equal(0.5f, library["mine"].region.y);
			Assert.Null(library["none"]);
			// 1 is mine's position within userRegions.
			Assert.Equal(1, library.GetRectByName("mine"));
			Assert.Equal(4, library.Regions.Count);
			Assert.Equal(2f, library.Aspect);
			// The random pick must come from the base regions only.
			Assert.Contains(library.RandomDecal(), new[] { "arrow", "shifted" });

			DecalLibraryIndex index = ScriptableObject.CreateInstance<DecalLibraryIndex>();
			// Registered under the resource name that Instance loads, so the index is found
			// without a scene object.
			Engine.RegisterResource("bbDecalIndex", index);
			Assert.Same(index, DecalLibraryIndex.Instance);
			index.Add(library);
			// Adding the same library twice keeps one entry.
			index.Add(library);
			Assert.Equal(new[] { "Signs" }, index.LibraryNames());
			Assert.Equal(0, index.IndexOf(null));
			Assert.Same(library, index.GetByIndex(0));

			// Clear empties the base regions and keeps the user ones.
			library.Clear();
			Assert.Equal(new[] { "shifted", "mine" }, library.Regions.ConvertAll(r => r.name));
		}

		// L9
		[Fact]
		public void DetailObjectsCombinePrototypesOverSeededCloudPointsAndParticlesLeaveFromThem()
		{
			Engine.Reset();
			Mesh surface = Quad(2f);
			Mesh blade = Quad(0.05f);
			// Corner UVs in vertex order, used below to check that the blades keep them.
			Vector2[] bladeUv = { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
			blade.uv = bladeUv;
			DetailObjects[] grass = new DetailObjects[2];
			DetailParticles sparks = null;
			Engine.Build(() =>
			{
				for(int i = 0; i < 2; i++)
				{
					// Two grass objects five units apart with the same seed 7 and count 5, so
					// their local points, and hence local vertices, match.
					grass[i] = Make<DetailObjects>("Grass" + i, new Vector3(5f * i, 0f, 10f), Quaternion.identity);
					grass[i].legacy = false;
					grass[i].prototypeMesh = new Mesh[] { blade };
					grass[i].GetComponent<DetailCloud>().mesh = surface;
					grass[i].GetComponent<DetailCloud>().count = 5;
					grass[i].GetComponent<DetailCloud>().seed = 7;
				}

				sparks = Make<DetailParticles>("Sparks", new Vector3(3f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));
				DetailCloud sparkCloud = sparks.gameObject.AddComponent<DetailCloud>();
				sparkCloud.mesh = surface;
				sparkCloud.count = 3;
				sparks.particleSystem.emissionRate = 120f;
				sparks.particleSystem.startSpeed = 2f;
			});
			// Half a second at 120 per second emits about 60 particles, hence the 50..70 range
			// checked below.
			Engine.Run(0.5f);

			List<DetailCloudInstanceData> points = grass[0].GetComponent<DetailCloud>().instanceData;
			Assert.Equal(5, points.Count);
			Mesh mesh = MeshOf(grass[0]);
			// Five points, each a four-vertex, two-triangle blade: 20 vertices and 30 indices.
			Assert.Equal(20, mesh.vertexCount);
			Assert.Equal(30, mesh.triangles.Length);
			Vector3[] verts = mesh.vertices;
			for(int k = 0; k < 5; k++)
			{
				// Points lie on the surface quad (z 0, x within ±2) facing -Z, its normal, and
				// each blade's four vertices average to its point.
				Assert.Equal(0f, points[k].position.z);
				Assert.InRange(points[k].position.x, -2f, 2f);
				Near(Vector3.back, points[k].direction, 0.001f);
				Near(points[k].position, (verts[4 * k] + verts[4 * k + 1] + verts[4 * k + 2] + verts[4 * k + 3]) / 4f);
			}
			// Same seed on the same mesh gives equal local vertices; the objects' different
			// positions don't enter.
			Assert.Equal(verts, MeshOf(grass[1]).vertices);
			// Constant UV operations keep the prototype's UVs.
			Assert.Equal(bladeUv, new[] { mesh.uv[4], mesh.uv[5], mesh.uv[6], mesh.uv[7] });

			DetailCloud sparkPoints = sparks.GetComponent<DetailCloud>();
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[100];
			int count = sparks.particleSystem.GetParticles(particles);
			Assert.InRange(count, 50, 70);
			// The system is turned 90 degrees about Y, so local -Z becomes world -X; speed 2 gives
			// a velocity of (-2, 0, 0).
			Vector3 velocity = sparks.transform.TransformDirection(Vector3.back) * 2f;
			for(int i = 0; i < count; i++)
			{
				Near(velocity, particles[i].velocity, 0.001f);
				// Runs each particle back by its age, start lifetime minus lifetime left, to its
				// emission point, which must be one of the cloud's points in world space.
				Vector3 start = particles[i].position - particles[i].velocity * (particles[i].startLifetime - particles[i].lifetime);
				Assert.Contains(sparkPoints.instanceData, d => (sparks.transform.TransformPoint(d.position) - start).magnitude < 0.01f);
			}

			// New points rebuild the mesh.
			grass[1].GetComponent<DetailCloud>().seed = 99;
			// A new seed and count 6 make the cloud rebuild: 6 × 4 = 24 vertices, with a different
			// first vertex.
			grass[1].GetComponent<DetailCloud>().count = 6;
			Engine.Step();
			Assert.Equal(24, MeshOf(grass[1]).vertexCount);
			Assert.NotEqual(verts[0], MeshOf(grass[1]).vertices[0]);
		}

		// L10
		[Fact]
		public void SegmentRibbonsAndCameraFacingLineQuads()
		{
			Engine.Reset();
			SegmentRenderer ribbons = null;
			LineSegments lines = null;
			Engine.Build(() =>
			{
				Make<Camera>("Camera", new Vector3(0f, 0f, -10f), Quaternion.identity).tag = "MainCamera";
				ribbons = Make<SegmentRenderer>("Ribbons", Vector3.zero, Quaternion.identity);
				// path is an open strip of three points; square is a closed loop of four points
				// with relative planar UVs.
				ribbons.segments = new List<SegmentRenderer.Segment>
				{
					new SegmentRenderer.Segment { name = "path", enabled = true, baseWidth = 1f, normal = Vector3.back,
						segmentPoints = new Vector4[] { new Vector4(0f, 0f, 0f, 1f), new Vector4(1f, 0f, 0f, 1f), new Vector4(3f, 0f, 0f, 1f) } },
					new SegmentRenderer.Segment { name = "square", enabled = true, baseWidth = 1f, normal = Vector3.back, closed = true,
						uvMapping = SegmentUVMapping.RelativePlanarMapping,
						segmentPoints = new Vector4[] { new Vector4(10f, 0f, 0f, 1f), new Vector4(10f, 2f, 0f, 1f), new Vector4(12f, 2f, 0f, 1f), new Vector4(12f, 0f, 0f, 1f) } },
				};
				lines = Make<LineSegments>("Lines", Vector3.zero, Quaternion.identity);
				lines.width = 1f;
				lines.uLength = 1f;
				lines.segments = new LineSegments.Segment[]
				{
					new LineSegments.Segment { width = 1f, uLength = 1f, points = new Transform[]
					{
						new GameObject("From").transform, Make<Transform>("To", new Vector3(4f, 0f, 0f), Quaternion.identity)
					} },
				};
			});

			Mesh ribbon = MeshOf(ribbons);
			// Two vertices per point: the open path's three points give 6, and the closed square
			// repeats its first point to give 5 × 2 = 10.
			Assert.Equal(6 + 10, ribbon.vertexCount);
			// Two triangles per gap between points: 2 gaps × 6 indices = 12 for the path, 4 gaps ×
			// 6 = 24 for the square.
			Assert.Equal(12 + 24, ribbon.triangles.Length);
			Vector3[] verts = ribbon.vertices;
			Vector2[] uvs = ribbon.uv;
			Assert.Equal(1f, (verts[1] - verts[0]).magnitude, 4);
			// Path u runs by distance along the path, 0, 1 and 3 for points at x 0, 1 and 3, the
			// same on both sides of the strip.
			Assert.Equal(new[] { 0f, 0f, 1f, 1f, 3f, 3f }, new[] { uvs[0].x, uvs[1].x, uvs[2].x, uvs[3].x, uvs[4].x, uvs[5].x });
			// The square's closing pair repeats its first pair's position, so the loop closes.
			Assert.Equal(verts[6], verts[14]);
			Assert.All(uvs[6..], uv => Assert.True(uv.x >= 0f && uv.x <= 1f && uv.y >= 0f && uv.y <= 1f));

			Mesh quad = MeshOf(lines);
			// A width-1 quad from (0,0,0) to (4,0,0), facing the camera at -Z, spans y ±0.5.
			Assert.Equal(new[] { new Vector3(0f, -0.5f, 0f), new Vector3(0f, 0.5f, 0f), new Vector3(4f, -0.5f, 0f), new Vector3(4f, 0.5f, 0f) }, quad.vertices);
			// u reaches the length over uLength: 4 / 1 = 4.
			Assert.Equal(4f, quad.uv[3].x);
			Assert.All(quad.normals, n => Near(Vector3.back, n, 0.001f));

			// Enabled again with a segment fewer, the old quad goes.
			LineSegments.Segment[] one = lines.segments;
			// Two copies of the segment give two quads of four vertices, 8 in all.
			lines.segments = new[] { one[0], one[0] };
			lines.enabled = false;
			lines.enabled = true;
			Assert.Equal(8, MeshOf(lines).vertexCount);
			lines.segments = one;
			lines.enabled = false;
			lines.enabled = true;
			Assert.Equal(4, MeshOf(lines).vertexCount);
		}

		// L11
		[Fact]
		public void RailKnotsEditAndRefreshIntoAWorldSpline()
		{
			Engine.Reset();
			RailController rail = null;
			Engine.Build(() =>
			{
				// The rail sits at x 10 turned 90 degrees about Y, so its world and local knots
				// differ.
				rail = Make<RailController>("Rail", new Vector3(10f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));
			});
			rail.AddKnot(new Vector3(10f, 0f, 0f));
			// The ray from (14,5,0) pointing down must give a knot at (14,0,0), as the total
			// length of 2√8 below requires.
			rail.AddKnot(new Ray(new Vector3(14f, 5f, 0f), Vector3.down));
			rail.InsertKnot(1, new Vector3(12f, 0f, 2f));
			rail.AddKnot(new Vector3(20f, 0f, 0f));
			// Deleting index 3 removes (20,0,0), leaving (10,0,0), (12,0,2) and (14,0,0).
			rail.DeleteKnot(3);
			Assert.True(rail.Dirty);
			Assert.Equal(3, rail.KnotCount);
			Near(new Vector3(12f, 0f, 2f), rail.Knot(1));
			// Relative to the rail, (12,0,2) is (2,0,2); undoing the 90-degree turn gives
			// (-2,0,2).
			Near(new Vector3(-2f, 0f, 2f), rail.LocalKnots[1]);

			rail.Refresh();
			Assert.False(rail.Dirty);
			Vector3[] spline = rail.Spline;
			// stepCount samples per leg plus the final point: two legs give 2·stepCount + 1, with
			// the knots at samples 0, stepCount and 2·stepCount.
			Assert.Equal(2 * rail.stepCount + 1, spline.Length);
			Near(rail.Knots[0], spline[0]);
			Near(rail.Knots[1], spline[rail.stepCount]);
			Near(rail.Knots[2], spline[2 * rail.stepCount]);
			float total;
			float[] legs = bbPolyLineUtility.Lengths(out total, rail.Knots);
			Assert.Equal(2, legs.Length);
			// Each leg is √(2² + 2²) = √8, so the knot polyline is about 5.657; the spline must be
			// at least that long and at most 20% longer.
			Assert.Equal(2f * Mathf.Sqrt(8f), total, 3);
			Assert.InRange(bbPolyLineUtility.Length(spline), total, total * 1.2f);
		}

		// L12
		[Fact]
		public void RopeHangsBetweenItsEndsAndKeepsItsSegmentLengths()
		{
			Engine.Reset();
			VerletStaticRope rope = null;
			Engine.Build(() =>
			{
				rope = Make<VerletStaticRope>("Rope", Vector3.zero, Quaternion.identity);
				rope.startPoint = Make<Transform>("Hook", new Vector3(0f, 5f, 0f), Quaternion.identity);
				rope.endPoint = Make<Transform>("Post", new Vector3(4f, 5f, 0f), Quaternion.identity);
				// Nine points make eight links of 5/8 = 0.625 over a 4-unit gap, so the rope must
				// sag.
				rope.steps = 9;
				rope.length = 5f;
				rope.integrate = true;
			});
			for(int i = 0; i < 600; i++)
			{
				rope.Integrate(Engine.frameStep);
			}
			Near(rope.startPoint.position, rope.points[0].position);
			Near(rope.endPoint.position, rope.points[8].position);
			// The middle point must hang more than one unit below the ends at y 5.
			Assert.True(rope.points[4].position.y < 4f);
			for(int i = 0; i < 8; i++)
			{
				Assert.True(rope.points[i + 1].position.x > rope.points[i].position.x);
				// Each link is 5/8 long, stretched a little by gravity.
				Assert.InRange((rope.points[i + 1].position - rope.points[i].position).magnitude, 0.62f, 0.65f);
			}
		}

		[Fact]
		public void DecalBoundsSpanTheBoxDepthFromZeroToOne()
		{
			Engine.Reset();
			DecalOrthogonal decal = null;
			Engine.Build(() =>
			{
				decal = Make<DecalOrthogonal>("Decal", new Vector3(1f, 2f, 3f), Quaternion.identity);
				// Scale (2,2,3) at (1,2,3): x and y span ±1 around the centre, and depth runs from
				// z 3 to 3 + 3 = 6.
				decal.transform.localScale = new Vector3(2f, 2f, 3f);
			});
			Near(new Vector3(0f, 1f, 3f), decal.bounds.min);
			Near(new Vector3(2f, 3f, 6f), decal.bounds.max);
		}

		[Fact]
		public void DecalKeepsAReceiverLyingOnlyInTheOffsetPartOfItsBox()
		{
			Engine.Reset();
			DecalOrthogonal decal = null;
			Engine.Build(() =>
			{
				// The tile lies wholly at x < -0.5, outside the box until the region's offset is
				// applied.
				Receiver("Tile", new Vector3(-0.8f, 0f, 0.5f), Quaternion.identity, 0.15f);
				decal = Make<DecalOrthogonal>("Shifted", Vector3.zero, Quaternion.identity);
				decal.library = Library();
				decal.libraryReference = "shifted";
			});
			Engine.Step();
			// The region's offset (1,0) gives the box x -1..0; the tile spans x -0.95..-0.65.
			Near(new Vector3(-0.95f, -0.15f, 0.5f), MeshOf(decal).bounds.min);
			Near(new Vector3(-0.65f, 0.15f, 0.5f), MeshOf(decal).bounds.max);
		}

		[Fact]
		public void DetailPrototypesGivenAfterEnableAreBuiltOnStart()
		{
			Engine.Reset();
			DetailObjects grass = null;
			Engine.Build(() =>
			{
				grass = Make<DetailObjects>("Grass", Vector3.zero, Quaternion.identity);
				grass.legacy = false;
				grass.targetMeshFilter = grass.gameObject.AddComponent<MeshFilter>();
				grass.gameObject.AddComponent<MeshRenderer>();
				grass.GetComponent<DetailCloud>().mesh = Quad(2f);
				grass.GetComponent<DetailCloud>().count = 3;
			});
			// The prototype is set after Build has enabled the object; the next step's start must
			// still build 3 blades × 4 = 12 vertices.
			grass.prototypeMesh = new Mesh[] { Quad(0.05f) };
			Engine.Step();
			Assert.NotNull(grass.targetMeshFilter.sharedMesh);
			Assert.Equal(12, grass.targetMeshFilter.sharedMesh.vertexCount);
		}

		[Fact]
		public void DetailAngleFalloffSizesByTheAngleFromTheVector()
		{
			Engine.Reset();
			DetailObjects[] grass = new DetailObjects[2];
			Engine.Build(() =>
			{
				for(int i = 0; i < 2; i++)
				{
					grass[i] = Make<DetailObjects>("Grass" + i, new Vector3(5f * i, 5f, 10f), Quaternion.identity);
					grass[i].legacy = false;
					grass[i].prototypeMesh = new Mesh[] { Quad(0.05f) };
					// Turbulence is 0 for the first object and 0.5 for the second.
					grass[i].normalTurbulence = 0.5f * i;
					grass[i].useAngleSizeFalloff = true;
					grass[i].angleSizeVector = Vector3.back;
					// Size runs linearly from 1 at angle 0 down to 0 at 1, so points facing along
					// the vector keep full size.
					grass[i].angleSizeFalloff = AnimationCurve.Linear(0f, 1f, 1f, 0f);
					grass[i].GetComponent<DetailCloud>().mesh = Quad(2f);
					grass[i].GetComponent<DetailCloud>().count = 5;
				}
			});
			Engine.Step();
			// The points face along the vector (-Z): all five are kept, turned by turbulence or not.
			Assert.Equal(20, MeshOf(grass[0]).vertexCount);
			Assert.Equal(20, MeshOf(grass[1]).vertexCount);
		}

		[Fact]
		public void RopeFirstStepMovesPointsOnlyByGravity()
		{
			Engine.Reset();
			VerletStaticRope rope = null;
			Engine.Build(() =>
			{
				rope = Make<VerletStaticRope>("Rope", Vector3.zero, Quaternion.identity);
				rope.startPoint = Make<Transform>("Hook", new Vector3(10f, 5f, 0f), Quaternion.identity);
				rope.endPoint = Make<Transform>("Post", new Vector3(14f, 5f, 0f), Quaternion.identity);
				rope.steps = 5;
				rope.length = 4f;
				rope.integrate = true;
			});
			// Five points over a 4-unit gap with length 4 are one unit apart and taut; after one
			// step each must still lie within 0.01 of x 10, 11 … 14 at y 5.
			rope.Integrate(Engine.frameStep);
			for(int i = 0; i < 5; i++)
			{
				Near(new Vector3(10f + i, 5f, 0f), rope.points[i].position);
			}
		}

		[Fact]
		public void MoveOnPathGoesTheGivenDistance()
		{
			Vector3 position, direction;
			// Starting at the origin before point 0, moving 1.5 reaches (1,0,0) after 1, then goes
			// 0.5 along the next leg to (1.5,0,0), having passed one point.
			int passed = bbPolyLineUtility.MoveOnPath(out position, out direction, new[] { new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f) }, 0, Vector3.zero, 1.5f);
			Near(new Vector3(1.5f, 0f, 0f), position, 0.0001f);
			Near(Vector3.right, direction, 0.0001f);
			Assert.Equal(1, passed);
		}

		[Fact]
		public void BezierSplineSamplesItsCubic()
		{
			Vector3[] knots = { Vector3.zero, new Vector3(0f, 2f, 0f), new Vector3(4f, 2f, 0f), new Vector3(4f, 0f, 0f) };
			// Four knots, four steps, not closed, give five samples. At t = 0.5 the cubic is (P0 +
			// 3P1 + 3P2 + P3)/8 = (16/8, 12/8) = (2, 1.5).
			Vector3[] spline = bbPolyLineUtility.BezierSpline(knots, 4, false);
			Assert.Equal(5, spline.Length);
			Near(knots[0], spline[0], 0.0001f);
			Near(new Vector3(2f, 1.5f, 0f), spline[2], 0.0001f);
			Near(knots[3], spline[4], 0.0001f);
		}
	}
}
