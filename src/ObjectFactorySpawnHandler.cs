/*
 * Wraps one ObjectFactoryInstance in a fluent builder: each setter changes the instance's cached
 * transform and returns the same handler, so calls chain and end with Spawn, which activates the
 * instance. Validity is checked on every call, so a handler built around a null instance turns
 * each call into a warning and a no-op instead of an exception. The two implicit conversions let a
 * chain be assigned straight to a GameObject or ObjectFactoryInstance variable, and they yield
 * null when invalid. Calls apply in order, so placement that depends on the current position, such
 * as LookAt, should follow Position.
 */
using UnityEngine;
using System;

public class ObjectFactorySpawnHandler
{
    public delegate void ObjectFactoryAction<T>(T component) where T : Component;
    
    public string name { get; private set; }
    public ObjectFactoryInstance instance { get; private set; }
    public Transform transform { get; private set; }
    public GameObject gameObject { get; private set; }
    /// <summary>
    /// The check logs a warning on every read while the instance is null, including the read in the
    /// constructor, so a chain of five calls on an invalid handler logs six warnings.
    /// </summary>
    public bool Valid
    {
        get {
            if (instance == null)
            {
                Debug.LogWarning(string.Format("'{0}' refers to an invalid object factory prototype", name));
            }
            
            return instance != null;
        }
    }
    
    public ObjectFactorySpawnHandler(string name, ObjectFactoryInstance instance)
    {
        this.name = name;
        this.instance = instance;
        // transform and gameObject are cached only when the instance exists; otherwise they stay
        // null and every setter returns early before touching them.
        if (Valid)
        {
            this.transform = instance.transform;
            this.gameObject = instance.gameObject;
        }
    }
    
    public ObjectFactorySpawnHandler Name(string name)
    {
        if (!Valid )
        {
            return this;
        }
        
        transform.name = name;
        return this;
    }
    
    /// <summary>
    /// Assigning Transform.parent keeps the world position, so call LocalPosition after Parent to
    /// place the object relative to its new parent.
    /// </summary>
    public ObjectFactorySpawnHandler Parent(Transform parent)
    {
        if (!Valid )
        {
            return this;
        }
        
        transform.parent = parent;
        return this;
    }
    
    public ObjectFactorySpawnHandler Parent(Component parentComponent)
    {
        if (!Valid )
        {
            return this;
        }
        
        transform.parent = parentComponent.transform;
        return this;
    }
    
    public ObjectFactorySpawnHandler LocalPosition(Vector3 position)
    {
        if (!Valid )
        {
            return this;
        }
        
        transform.localPosition = position;
        return this;
    }
    
    public ObjectFactorySpawnHandler LocalRotation(Quaternion rotation)
    {
        if (!Valid)
        {
            return this;
        }
        
        transform.localRotation = rotation;
        return this;
    }
    
    public ObjectFactorySpawnHandler LocalScale(Vector3 scale)
    {
        if (!Valid )
        {
            return this;
        }
        
        transform.localScale = scale;
        return this;
    }
    
    public ObjectFactorySpawnHandler Position(Vector3 position)
    {
        if (!Valid)
        {
            return this;
        }
        transform.position = position;
        return this;
    }
    
    public ObjectFactorySpawnHandler Rotation(Quaternion rotation)
    {
        if (!Valid)
        {
            return this;
        }
        transform.rotation = rotation;
        return this;
    }
    
    /// <summary>
    /// Treats vector as a direction, not a point; a null up falls back to Vector3.up.
    /// </summary>
    public ObjectFactorySpawnHandler LookAtVector(Vector3 vector, Vector3? up)
    {
        if (!Valid)
        {
            return this;
        }
        
        up = up == null ? Vector3.up : up;
        
        transform.rotation = Quaternion.LookRotation(vector, (Vector3)up);
        return this;
    }
    
    /// <summary>
    /// Aims from the current position, so for example Position(0,0,0) followed by LookAt((0,0,5),
    /// null) gives direction (0,0,5) and the identity rotation; calling it before Position aims
    /// from wherever the instance was.
    /// </summary>
    public ObjectFactorySpawnHandler LookAt(Vector3 position, Vector3? up)
    {
        if (!Valid)
        {
            return this;
        }
        
        up = up == null ? Vector3.up : up;
        
        transform.rotation = Quaternion.LookRotation(position - transform.position, (Vector3)up);
        return this;
    }
    
    /// <summary>
    /// Uses Transform.LookAt, which reads the target's world position at the moment of the call.
    /// </summary>
    public ObjectFactorySpawnHandler LookAt(Transform target, Vector3? up)
    {
        if (!Valid)
        {
            return this;
        }
        up = up == null ? Vector3.up : up;
        
        transform.LookAt(target, (Vector3)up);
        return this;
    }
    
    public T GetComponent<T>() where T : Component
    {
        return instance.GetComponent<T>();
    }
    
    public ObjectFactorySpawnHandler Action(Action<ObjectFactoryInstance> action)
    {
        if (action != null)
        {
            action(instance);
        }
        return this;
    }
    
    /// <summary>
    /// Skipped silently when the instance or the component is absent or the action is null.
    /// </summary>
    public ObjectFactorySpawnHandler Action<T>(ObjectFactoryAction<T> action) where T : Component
    {
        var component = Valid ? GetComponent<T>() : null;
        if (component != null && action != null)
        {
            action(component);
        }
        return this;
    }
    
    /// <summary>
    /// Activation comes last, so every setting in the chain is already applied when the instance
    /// becomes active.
    /// </summary>
    public ObjectFactorySpawnHandler Spawn()
    {
        if (!Valid)
        {
            return this;
        }
        instance.Activate();
        return this;
    }
    
    /// <summary>
    /// Allows assigning a handler chain directly to a GameObject; an invalid handler converts to
    /// null.
    /// </summary>
    public static implicit operator GameObject(ObjectFactorySpawnHandler handler)
    {
        if (handler.Valid)
        {
            return handler.gameObject;
        }
        return null;
    }
    
    public static implicit operator ObjectFactoryInstance(ObjectFactorySpawnHandler handler)
    {
        if (handler.Valid)
        {
            return handler.instance;
        }
        return null;
    }
}
