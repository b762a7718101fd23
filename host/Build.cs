// Scene-building helpers: objects, components with their field values as the Inspector would hold them,
// blank UI pieces and buttons wired as the scenes wire them. Nothing of the game's logic lives here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static helpers that scene builders pull in with "using static B". Objects come from Go and Ui;
/// Add and Set fill fields by name through reflection; the remaining methods make blank UI pieces,
/// buttons, an audio source and a camera.
/// </summary>
public static class B
{
    /// <summary>
    /// DeclaredOnly makes each lookup see only the fields declared on that exact type. Field and
    /// Defaults therefore walk BaseType themselves, which is how private fields of a base script
    /// are still reached.
    /// </summary>
    const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        // With worldPositionStays false, the child keeps its local position, rotation and scale
        // instead of being moved to keep its world pose.
        if (parent != null) g.transform.SetParent(parent, false);
        if (!active) g.SetActive(false);
        return g;
    }

    /// <summary>
    /// A null parent object gives a null transform, so the new object sits at the scene root.
    /// </summary>
    public static GameObject Go(string name, GameObject parent, bool active = true) => Go(name, parent?.transform, active);

    public static GameObject Ui(string name, GameObject parent, bool active = true, float x = 0, float y = 0)
    {
        var g = Go(name, parent?.transform, active);
        // Adding a RectTransform replaces the plain Transform. The x and y values are local to the
        // parent, so Ui("A", p, x: 10) sits 10 units right of p's pivot.
        g.AddComponent<RectTransform>().localPosition = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>A prefab (an asset); children added with Go/Ui under it are assets too.</summary>
    public static GameObject Prefab(string name, bool ui = false)
    {
        var g = EngineHost.CreatePrefab(name);
        // Only UI prefabs get a RectTransform, so Ui children placed under them are laid out like
        // the other UI pieces.
        if (ui) g.AddComponent<RectTransform>();
        return g;
    }

    /// <summary>Adds a component, gives its serialized fields Unity's defaults, then the values given as name, value pairs.</summary>
    public static T Add<T>(GameObject g, params object[] kv) where T : Component
    {
        var c = g.AddComponent<T>();
        // Defaults runs before Set, so the given pairs overwrite the empty defaults. Defaults also
        // skips any field that is already non-null, so values from field initializers survive
        // unless a pair names that field.
        Defaults(c, 0);
        Set(c, kv);
        return c;
    }

    public static void Set(object o, params object[] kv)
    {
        // The pairs are read two at a time. An odd count throws IndexOutOfRangeException at kv[i +
        // 1]. Pairs before a failing one have already been written.
        for (int i = 0; i < kv.Length; i += 2)
        {
            // An unknown name stops the loop with the owning type's name in the exception, rather
            // than skipping the pair.
            var f = Field(o.GetType(), (string)kv[i]) ?? throw new MissingFieldException(o.GetType().Name, (string)kv[i]);
            f.SetValue(o, Conv(kv[i + 1], f.FieldType));
        }
    }

    /// <summary>
    /// An unknown name makes Field return null, so this call throws instead of returning null.
    /// </summary>
    public static object Get(object o, string name) => Field(o.GetType(), name).GetValue(o);

    /// <summary>
    /// Searches the most derived type first, so a field that a subclass redeclares hides the base
    /// one with the same name.
    /// </summary>
    static FieldInfo Field(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, Inst);
            if (f != null) return f;
        }
        return null;
    }

    static object Conv(object v, Type t)
    {
        // A value that already fits the field is stored as is. Null stays null for any field type.
        if (v == null || t.IsInstanceOfType(v)) return v;
        if (typeof(Component).IsAssignableFrom(t))
            return Comp(v is Component c ? c.gameObject : (GameObject)v, t);
        // The reverse case: a component given for a GameObject field stores the object that
        // carries it.
        if (t == typeof(GameObject) && v is Component k) return k.gameObject;
        // Enum names are matched case-insensitively, so "item" and "Item" give the same value.
        if (t.IsEnum && v is string s) return Enum.Parse(t, s, true);
        bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        // Each element is converted with the element type and a new collection is built. For
        // example, a GameObject[] given for a List<Image> field becomes a new list of each
        // object's Image.
        if ((list || t.IsArray) && v is IEnumerable e)
        {
            Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            var items = new List<object>();
            foreach (var x in e) items.Add(Conv(x, et));
            IList r = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < items.Count; i++) { if (t.IsArray) r[i] = items[i]; else r.Add(items[i]); }
            return r;
        }
        // Anything else goes through Convert.ChangeType with the invariant culture. An int 3
        // becomes 3f, and "0.5" parses the same in every locale. A value that is not IConvertible
        // throws.
        return Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The type is only known at run time, so the generic GetComponent is closed over t by
    /// reflection. EmptyTypes picks the parameterless overload.
    /// </summary>
    public static Component Comp(GameObject g, Type t) =>
        (Component)typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(t).Invoke(g, null);

    /// <summary>
    /// What Unity's serializer gives a component in a scene: serialized strings are "", and serialized lists,
    /// curves and plain [Serializable] objects exist (nested ones too).
    /// </summary>
    static void Defaults(object o, int depth)
    {
        // The walk stops at MonoBehaviour, Component or object, so engine base classes keep their
        // own state. For nested [Serializable] objects it runs up to object.
        for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(Inst))
            {
                // Readonly fields, [NonSerialized] fields, and private fields without
                // [SerializeField] are skipped, following the serializer's rules for which fields
                // it writes.
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                Type ft = f.FieldType;
                // A field an initializer already filled is left alone.
                if (f.GetValue(o) != null) continue;
                object v = null;
                // Depth starts at 0 for the component, and depth < 3 bounds the nesting. Objects
                // are created at depths 0, 1 and 2. Objects made at depth 2 get their strings,
                // curves, arrays and lists filled, but no further objects, so a class that
                // contains itself cannot recurse without end.
                if (ft == typeof(string)) v = "";
                else if (ft == typeof(AnimationCurve)) v = new AnimationCurve();
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                else if (depth < 3 && ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(ft)
                         && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    // Reached only for types with a public parameterless constructor, as checked
                    // above.
                    v = Activator.CreateInstance(ft);
                    Defaults(v, depth + 1);
                }
                // Value types, interfaces, abstract classes and Unity objects match no branch and
                // keep their current value.
                if (v != null) f.SetValue(o, v);
            }
    }

    /// <summary>
    /// Called with no items, it gives an empty list, for example L&lt;ScanCard&gt;().
    /// </summary>
    public static List<T> L<T>(params T[] items) => new List<T>(items);

    // ---- UI pieces (blank art; graphics take no pointer unless they are blockers) ----
    public static GameObject Canvas(string name)
    {
        var g = Ui(name, null);
        g.AddComponent<Canvas>();
        // Both are added with their default settings and no parent, so every canvas is a scene
        // root.
        g.AddComponent<CanvasScaler>();
        return g;
    }

    public static CanvasGroup Cg(GameObject g, float alpha = 1, bool on = true)
    {
        var c = g.AddComponent<CanvasGroup>();
        c.alpha = alpha;
        // One flag drives both interactable and blocksRaycasts. Group(..., 0, false) is therefore
        // a panel that is invisible and lets the pointer pass through.
        c.interactable = c.blocksRaycasts = on;
        return c;
    }

    public static GameObject Group(string name, GameObject parent, float alpha = 1, bool on = true, bool active = true)
    {
        var g = Ui(name, parent, active);
        Cg(g, alpha, on);
        return g;
    }

    public static Text Txt(string name, GameObject parent, string text = "", bool active = true)
    {
        var t = Ui(name, parent, active).AddComponent<Text>();
        t.text = text;
        // Turning off raycastTarget keeps labels from intercepting the pointer meant for the
        // button or tile beneath them.
        t.raycastTarget = false;
        return t;
    }

    public static TextMeshProUGUI Tmp(string name, GameObject parent, string text = "", bool active = true)
    {
        var t = Ui(name, parent, active).AddComponent<TextMeshProUGUI>();
        t.text = text;
        t.raycastTarget = false;
        return t;
    }

    public static Image Img(string name, GameObject parent, bool active = true)
    {
        var i = Ui(name, parent, active).AddComponent<Image>();
        i.raycastTarget = false;
        return i;
    }

    /// <summary>A full-screen graphic that takes the pointer while its canvas groups block raycasts.</summary>
    public static GameObject Blocker(GameObject parent)
    {
        var g = Ui("Blocker", parent);
        // Unlike Img, this Image keeps raycastTarget at its default of on. It catches the pointer
        // whenever no enclosing canvas group turns raycasts off.
        g.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        var rt = (RectTransform)g.transform;
        rt.position = new Vector3(960, 540, 0);
        // A 4000 by 4000 size centred at (960, 540) reaches past every edge of a 1920 by 1080
        // screen.
        rt.sizeDelta = new Vector2(4000, 4000);
        return g;
    }

    /// <summary>A button with a label; each (target, method[, args]) call becomes a persistent onClick listener.</summary>
    public static Button Btn(string name, GameObject parent, string label, params object[] calls)
    {
        var g = Ui(name, parent);
        g.tag = "Button";
        var b = g.AddComponent<Button>();
        // A null label leaves the button without a Label child.
        if (label != null) Txt("Label", g, label);
        On(b, calls);
        return b;
    }

    public static void On(Button b, params object[] calls)
    {
        // Calls come in triples: target, method name, argument array. A null array becomes an
        // empty one, and a count that is not a multiple of three throws on the missing items.
        for (int i = 0; i < calls.Length; i += 3)
            b.onClick.AddPersistentListener((UnityEngine.Object)calls[i], (string)calls[i + 1], (object[])calls[i + 2] ?? new object[0]);
    }

    public static AudioSource Src(GameObject parent, string name) => Go(name, parent).AddComponent<AudioSource>();

    public static GameObject Camera(string name = "Main Camera")
    {
        var g = Go(name);
        g.AddComponent<Camera>();
        return g;
    }
}
