// Stand-in for Unity 4's UnityEngine (not the real engine): the field copying behind Instantiate (Unity's serialization rules, simplified).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 7;
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> _declaredSerializedFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> _allSerializedFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, MemberInfo[]> _builtinMembers = new Dictionary<Type, MemberInfo[]>();

        public static void CopyComponent(Component source, Component target, Func<Object, Object> remap)
        {
            Behaviour sb = source as Behaviour;
            Behaviour tb = target as Behaviour;
            if (sb != null && tb != null)
            {
                tb.enabled = sb.enabled;
            }
            for (Type t = target.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                if (t.Assembly == EngineAssembly)
                {
                    // Unity copies a built-in component from its native serialized data. This stub
                    // instead assigns the component's public fields and public settable properties
                    // by reflection, so setters run, and state kept only in non-public members or
                    // read-only properties is not copied.
                    CopyBuiltinMembers(t, source, target, remap);
                }
                else
                {
                    foreach (FieldInfo f in SerializedFields(t, true))
                    {
                        f.SetValue(target, CloneValue(f.GetValue(source), remap, 0));
                    }
                }
            }
        }

        public static Object CloneAsset(Object original)
        {
            Object copy = (Object)CloneShallow(original);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static object CloneShallow(object o)
        {
            MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            Object copy = (Object)memberwise.Invoke(o, null);
            copy.AssignNewInstanceId();
            return copy;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        // Built-in components: public fields and public get/set properties declared in type t.
        private static void CopyBuiltinMembers(Type t, Component source, Component target, Func<Object, Object> remap)
        {
            MemberInfo[] members;
            if (!_builtinMembers.TryGetValue(t, out members))
            {
                List<MemberInfo> list = new List<MemberInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (!f.IsInitOnly && !f.IsLiteral)
                    {
                        list.Add(f);
                    }
                }
                foreach (PropertyInfo p in t.GetProperties(flags))
                {
                    if (p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null && p.GetSetMethod() != null)
                    {
                        list.Add(p);
                    }
                }
                members = list.ToArray();
                _builtinMembers[t] = members;
            }
            foreach (MemberInfo m in members)
            {
                try
                {
                    FieldInfo f = m as FieldInfo;
                    if (f != null)
                    {
                        f.SetValue(target, CloneValue(f.GetValue(source), remap, 0));
                    }
                    else
                    {
                        PropertyInfo p = (PropertyInfo)m;
                        p.SetValue(target, CloneValue(p.GetValue(source, null), remap, 0), null);
                    }
                }
                catch (Exception)
                {
                    // A property that cannot be copied keeps the new component's value.
                }
            }
        }

        // Fields Unity serializes: public non-readonly or [SerializeField], not [NonSerialized],
        // of a serializable type. For a script type only the fields declared in it.
        private static FieldInfo[] SerializedFields(Type t, bool declaredOnly)
        {
            Dictionary<Type, FieldInfo[]> cache = declaredOnly ? _declaredSerializedFields : _allSerializedFields;
            FieldInfo[] fields;
            if (cache.TryGetValue(t, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type cur = t; cur != null && cur != typeof(object); cur = declaredOnly ? null : cur.BaseType)
            {
                foreach (FieldInfo f in cur.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                    {
                        continue;
                    }
                    bool marked = f.IsDefined(typeof(SerializeField), true);
                    if (!f.IsPublic && !marked)
                    {
                        continue;
                    }
                    if (!IsSerializableType(f.FieldType, 0))
                    {
                        continue;
                    }
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            cache[t] = fields;
            return fields;
        }

        private static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t == typeof(object))
            {
                return false;
            }
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                return depth == 0 && t.GetArrayRank() == 1 && IsSerializableType(e, depth + 1);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            }
            if (t.IsValueType)
            {
                return true;
            }
            if (t.Assembly == EngineAssembly)
            {
                return true;
            }
            if (t.IsAbstract || t.IsGenericType)
            {
                return false;
            }
            string ns = t.Namespace ?? string.Empty;
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CloneValue(object value, Func<Object, Object> remap, int depth)
        {
            // A null field stays null here. Unity's serializer, by contrast, gives a null field of
            // a [Serializable] plain class a new default instance when the object is instantiated.
            if (value == null)
            {
                return null;
            }
            Object o = value as Object;
            if (o != null)
            {
                return remap(o);
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || value is string)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), remap, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(CloneValue(item, remap, depth + 1));
                }
                return copy;
            }
            UnityEventBase unityEvent = value as UnityEventBase;
            if (unityEvent != null)
            {
                return unityEvent.CloneForInstantiate();
            }
            if (t.Assembly == EngineAssembly)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            // A [Serializable] plain class: copied by value, its own serialized fields copied in turn.
            object instance;
            try
            {
                instance = Activator.CreateInstance(t, true);
            }
            catch (Exception)
            {
                instance = FormatterServices.GetUninitializedObject(t);
            }
            foreach (FieldInfo f in SerializedFields(t, false))
            {
                f.SetValue(instance, CloneValue(f.GetValue(value), remap, depth + 1));
            }
            return instance;
        }
    }
}
