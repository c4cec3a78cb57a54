using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// What the tests do in the scene's place, shared by the test classes: objects made under a parent,
// a button pressed, and a serialized field set as a prefab holds it.
static class ScenePart
{
    public static T Child<T>(Component parent, string name = null) where T : Component
    {
        return Child<T>(parent.gameObject, name);
    }

    public static T Child<T>(GameObject parent, string name = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    // The screen controller on an inactive holder, with its prototypes linked as in the inspector;
    // screens are made when first asked for.
    public static ScreenController Controller(GameObject holder, IEnumerable<GameObject> prototypes)
    {
        var controller = holder.AddComponent<ScreenController>();
        controller.lazyInitialization = true;
        Wire(controller, "_preloadList", new List<string>());
        controller.linked_prefabs_screens.AddRange(prototypes);
        holder.SetActive(true);
        return controller;
    }

    public static void Press(Component button)
    {
        button.gameObject.SendMessage("OnClick");
    }

    // What a prefab holds in a serialized field, public or not.
    public static void Wire(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
