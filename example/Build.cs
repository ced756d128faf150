// Helpers that build scene and prefab objects in code, as the engine's scene files would hold them.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class Build
{
    public static GameObject Go(string name, Transform parent = null, string tag = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        if (!active) go.SetActive(false);
        return go;
    }

    public static GameObject Go(string name, Transform parent, Vector3 position)
    {
        GameObject go = Go(name, parent);
        go.transform.localPosition = position;
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Go(name, parent, null, active).AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    // Art is a blank placeholder: a sprite named after what it shows.
    public static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }

    public static Image Img(string name, Transform parent, string sprite = null, bool active = true)
    {
        Image i = Add<Image>(name, parent, active);
        if (sprite != null) i.sprite = Art(sprite);
        return i;
    }

    // A button wired to a handler, as a scene's persistent listener is.
    public static Button Btn(string name, Transform parent, UnityEngine.Object target, string method, object argument = null)
    {
        Button b = Add<Button>(name, parent);
        b.gameObject.AddComponent<Image>().sprite = Art(name);
        if (target != null) b.onClick.AddPersistentListener(target, method, argument);
        return b;
    }

    public static RemoteImage Avatar(string name, Transform parent)
    {
        RemoteImage r = Add<RemoteImage>(name, parent);
        r.GetComponent<Image>().sprite = Art("avatar_placeholder");
        return r;
    }

    // Fills the references still empty with blank placeholder objects of the field's type, as
    // children of parent (the component's own object by default).
    public static void Fill(Component c, Transform parent = null)
    {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) continue;
                string name = f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
                object value = null;
                if (f.FieldType == typeof(GameObject)) value = Go(name, parent ?? c.transform);
                else if (f.FieldType == typeof(AudioClip)) value = new AudioClip { name = name };
                else if (f.FieldType == typeof(Material)) value = new Material(name);
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Namespace != null && f.FieldType.Namespace.StartsWith("UnityEngine"))
                    value = Go(name, parent ?? c.transform).AddComponent(f.FieldType);
                if (value != null) f.SetValue(c, value);
            }
    }
}

// What the engine's event trigger does on a scroll view: tells the scene where a drag begins and ends.
public class DragEvents : MonoBehaviour
{
    public UnityEvent onBeginDrag = new UnityEvent();
    public UnityEvent onEndDrag = new UnityEvent();
}
