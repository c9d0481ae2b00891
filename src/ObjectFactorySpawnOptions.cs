/*
 * Fluent builder of spawn settings: each setter stores a value together with its space and returns
 * the same instance, so calls chain, as in new
 * ObjectFactorySpawnOptions().Parent(p).Position(v).Prespawn(cb).
 */
using UnityEngine;
using System;

public class ObjectFactorySpawnOptions
{
	public Transform parent;

	public ObjectFactorySpace positionSpace;
	public Vector3 position;

	public ObjectFactorySpace rotationSpace;
	public Quaternion rotation;

	public ObjectFactorySpace scaleSpace;
	public Vector3 scale;

	public Action<ObjectFactoryInstance> prespawn;

	/// <summary>
	/// Every space starts as None alongside neutral values: zero position, identity rotation and
	/// unit scale.
	/// </summary>
	public ObjectFactorySpawnOptions()
	{
		positionSpace = ObjectFactorySpace.None;
		position = Vector3.zero;

		scaleSpace = ObjectFactorySpace.None;
		scale = Vector3.one;

		rotationSpace = ObjectFactorySpace.None;
		rotation = Quaternion.identity;
	}

	public ObjectFactorySpawnOptions Parent(Transform parent)
	{
		this.parent = parent;
		return this;
	}

	public ObjectFactorySpawnOptions LocalPosition(Vector3 position)
	{
		this.position = position;
		this.positionSpace = ObjectFactorySpace.Local;
		return this;
	}

	public ObjectFactorySpawnOptions LocalRotation(Quaternion rotation)
	{
		this.rotation = rotation;
		this.rotationSpace = ObjectFactorySpace.Local;
		return this;
	}

	public ObjectFactorySpawnOptions LocalScale(Vector3 scale)
	{
		this.scale = scale;
		this.scaleSpace = ObjectFactorySpace.Local;
		return this;
	}

	public ObjectFactorySpawnOptions Position(Vector3 position)
	{
		this.position = position;
		this.positionSpace = ObjectFactorySpace.World;
		return this;
	}

	public ObjectFactorySpawnOptions Rotation(Quaternion rotation)
	{
		this.rotation = rotation;
		this.rotationSpace = ObjectFactorySpace.World;
		return this;
	}

	/// <summary>
	/// Delegates to LocalScale, so Scale sets scaleSpace to Local, whereas Position and Rotation
	/// set World.
	/// </summary>
	public ObjectFactorySpawnOptions Scale(Vector3 scale)
	{
		LocalScale(scale);
		return this;
	}

	public ObjectFactorySpawnOptions Prespawn(Action<ObjectFactoryInstance> prespawnCallback)
	{
		// Uses += so repeated calls collect every callback into one multicast delegate, invoked in
		// the order added.
		this.prespawn += prespawnCallback;
		return this;
	}
}
