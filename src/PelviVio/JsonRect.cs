/*
 * Wraps a Unity Rect so it can be written to and read from a JsonObject under x, y, width and
 * height keys, with implicit conversions to and from Rect.
 */
using System;
using UnityEngine;

namespace PelviVio
{
    [Serializable]
    public class JsonRect : IJsonSerializable
    {
        /// <summary>
        /// SerializeField lets Unity store this private value with the object.
        /// </summary>
        [SerializeField] private Rect m_Value;

        public JsonRect()
        {
            this.m_Value = new Rect();
        }

        /// <summary>
        /// Left and top become the rect's x and y.
        /// </summary>
        public JsonRect(float left, float top, float width, float height)
        {
            this.m_Value = new Rect(left, top, width, height);
        }

        public JsonRect(Rect source)
        {
            this.m_Value = new Rect(source);
        }

        public void FromJsonObject(JsonObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Missing keys fall back to 0, so {x:3} reads as a rect at (3,0) with zero size.
            this.m_Value.x = obj.Get("x", 0f);
            this.m_Value.y = obj.Get("y", 0f);
            this.m_Value.width = obj.Get("width", 0f);
            this.m_Value.height = obj.Get("height", 0f);
        }

        public JsonObject ToJsonObject()
        {
            return new JsonObject()
            {
                { "x", this.m_Value.x },
                { "y", this.m_Value.y },
                { "width", this.m_Value.width },
                { "height", this.m_Value.height }
            };
        }

        public static implicit operator Rect(JsonRect rect)
        {
            // A null wrapper throws NullReferenceException here.
            return rect.m_Value;
        }

        public static implicit operator JsonRect(Rect rect)
        {
            return new JsonRect()
            {
                m_Value = rect
            };
        }
    }
}
