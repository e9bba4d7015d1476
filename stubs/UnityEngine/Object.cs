// Stand-in for Unity 4's UnityEngine (not the real engine): Object, the base of everything the engine owns, with Unity's null.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId = 1;

        private int _instanceId;
        private string _name = string.Empty;

        // Set when the object is really destroyed (end of frame for Destroy); from then on it equals null.
        internal bool destroyed;

        public Object()
        {
            _instanceId = _nextInstanceId++;
        }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        internal void AssignNewInstanceId()
        {
            _instanceId = _nextInstanceId++;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", name, GetType().FullName);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if (otherObject == null && other != null && !(other is Object))
            {
                return false;
            }
            return CompareBaseObjects(this, otherObject);
        }

        // A destroyed object counts as null, as in Unity.
        internal static bool IsNullOrDestroyed(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = IsNullOrDestroyed(lhs);
            bool rhsNull = IsNullOrDestroyed(rhs);
            if (lhsNull && rhsNull)
            {
                return true;
            }
            if (lhsNull || rhsNull)
            {
                return false;
            }
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullOrDestroyed(exists);
        }

        public static Object Instantiate(Object original)
        {
            return Engine.InstantiateObject(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.InstantiateObject(original, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Engine.ScheduleDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyObject(Object obj)
        {
            Engine.ScheduleDestroy(obj, 0f);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNullOrDestroyed(target))
            {
                return;
            }
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.dontDestroyOnLoad = true;
            }
        }

        // Components on objects active in the hierarchy, never prefab templates or destroyed ones.
        // Disabled behaviours are returned as in Unity, except disabled 2D colliders (physics only
        // looks at enabled colliders through this).
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Engine.FindLiveObjects(typeof(T)))
            {
                return (T)o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in Engine.FindLiveObjects(typeof(T)))
            {
                result.Add((T)o);
            }
            return result.ToArray();
        }
    }
}
