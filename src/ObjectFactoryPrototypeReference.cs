/*
 * Empty marker attribute derived from PropertyAttribute, with no fields or logic.
 */
using UnityEngine;

public class ObjectFactoryPrototypeReference : PropertyAttribute
{
    public ObjectFactoryPrototypeReference()
    {
        
    }
}
