// Stand-in for UnityEngine.Object, ScriptableObject and the inspector attributes: destroyed objects compare
// equal to null, Instantiate copies a hierarchy as Unity's serializer does, Find* sees live objects only.
// Not here: asset databases, instance ids that survive a session, HideFlags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0f) { if (obj != null) Engine.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target) { Engine.KeepOnLoad(target); }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.LiveComponents().OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, position, rotation);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            T asset = new T();
            Serialization.InitFields(asset, 0);
            return asset;
        }
    }

    // Unity's serializer rules, as Instantiate and AddComponent need them
    static class Serialization
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static bool IsEngineType(Type t) => t.Assembly == engine;

        // the fields Unity serializes: a script's public ones of a serializable type (no script marks a private one to be
        // serialized), and every field of a stand-in not marked [NonSerialized]
        public static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
                return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly)
                        continue;
                    if (IsEngineType(t) || (f.IsPublic && IsSerializable(f.FieldType)))
                        list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static bool IsSerializable(Type t)
        {
            // Arrays and lists are checked through their element type only, so a jagged,
            // multidimensional or nested array or list passes here, while Unity does not serialize
            // those.
            if (t.IsArray)
                return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && IsEngineType(t));
        }

        static bool IsPlainSerializableClass(Type t) => t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
            && t.IsDefined(typeof(SerializableAttribute), false) && !IsEngineType(t) && t.GetConstructor(Type.EmptyTypes) != null;

        // a new script or [Serializable] value: no serialized string, list, array or plain class is null
        public static void InitFields(object target, int depth)
        {
            if (depth > 7 || IsEngineType(target.GetType()))
                return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null || f.FieldType.IsValueType)
                    continue;
                Type t = f.FieldType;
                if (t == typeof(string))
                    f.SetValue(target, "");
                else if (t.IsArray)
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(target, Activator.CreateInstance(t));
                else if (IsPlainSerializableClass(t))
                {
                    object value = Activator.CreateInstance(t);
                    InitFields(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        public static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map, depth), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(Copy(item, map, depth));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsValueType || depth > 7 || !type.IsDefined(typeof(SerializableAttribute), false))
                return value;
            object newValue = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            if (type.GetConstructor(Type.EmptyTypes) != null)
                newValue = Activator.CreateInstance(type);
            CopyFields(value, newValue, map, depth + 1);
            return newValue;
        }

        public static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }
    }

    static class Cloner
    {
        public static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject sourceObject = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            // Unlike Unity, which also copies a ScriptableObject or any other Object, this stub
            // throws ArgumentException for anything that is neither a GameObject nor a component.
            if (sourceObject == null)
                throw new ArgumentException("Instantiate: can only copy GameObjects and components");
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            using (Engine.Deferred())
            {
                copy = CloneObject(sourceObject, null, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                        Serialization.CopyFields(from, pair.Value, map, 0);
                }
                copy.name = sourceObject.name + "(Clone)";
                if (position.HasValue)
                    copy.transform.position = position.Value;
                if (rotation.HasValue)
                    copy.transform.rotation = rotation.Value;
            }
            return (T)map[original];
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            foreach (Component component in source.components)
            {
                if (component.destroyed)
                    continue;
                Component newComponent = component is Transform ? copy.AddTransform(component.GetType()) : copy.AddComponent(component.GetType());
                map[component] = newComponent;
                if (newComponent is Behaviour b)
                    b.enabledFlag = ((Behaviour)component).enabledFlag;
            }
            Transform from = source.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform fromRect && to is RectTransform toRect)
            {
                toRect.sizeDelta = fromRect.sizeDelta;
                toRect.anchoredPosition = fromRect.anchoredPosition;
            }
            if (parent != null)
                to.SetParent(parent, false);
            foreach (Transform child in from.children.ToList())
            {
                if (!child.gameObject.destroyed)
                    CloneObject(child.gameObject, to, map);
            }
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here, while Unity's HeaderAttribute keeps it in its header
        /// field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
}
