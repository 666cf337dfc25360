/*
 * Stand-in for Unity and TextMeshPro, with only the members that the add-on and the example call.
 * It draws nothing: an object is a list of components, a text is its fields, and a text measures
 * half its font size a character wide and 1.2 times it high. Every object carries a RectTransform,
 * as the HUD's objects do.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) {
      return new Vector2(a.x + b.x, a.y + b.y);
    }
  }

  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y) : this(x, y, 0f) { }

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }
  }

  public static class Mathf {
    public static int RoundToInt(float f) {
      return (int)System.Math.Round(f);
    }
  }

  /// <summary>Set by whoever plays the host.</summary>
  public static class Screen {
    public static int width;
    public static int height;
  }

  public class Object {
    public string name { get; set; }

    /// <summary>A copy of the object and of each of its components, under the parent.</summary>
    public static GameObject Instantiate(GameObject original, Transform parent) {
      var copy = (GameObject)original.MemberwiseClone();
      copy.m_components = original.m_components.Select(c => {
        var component = (Component)c.MemberwiseClone();
        component.gameObject = copy;
        return component;
      }).ToList();
      copy.transform.parent = parent;
      GameObject.s_all.Add(copy);
      return copy;
    }

    public static void DestroyImmediate(Object obj) {
      if (obj is Component component) {
        component.gameObject.m_components.Remove(component);
      }
    }
  }

  public sealed class GameObject : Object {
    internal static readonly List<GameObject> s_all = new List<GameObject>();
    internal List<Component> m_components = new List<Component>();

    public GameObject(string name) {
      this.name = name;
      AddComponent<RectTransform>();
      s_all.Add(this);
    }

    public Transform transform => GetComponent<Transform>();
    public bool activeSelf { get; private set; } = true;

    public void SetActive(bool value) {
      activeSelf = value;
    }

    public T GetComponent<T>() {
      return m_components.OfType<T>().FirstOrDefault();
    }

    /// <summary>Adds the component and sends it Awake, as Unity does.</summary>
    public T AddComponent<T>() where T : Component, new() {
      var component = new T { gameObject = this };
      m_components.Add(component);
      Send(component, "Awake");
      return component;
    }

    /// <summary>Calls the method of that name, public or not, on each component that has one.</summary>
    public void SendMessage(string methodName) {
      foreach (var component in m_components.ToList()) {
        Send(component, methodName);
      }
    }

    private static void Send(Component component, string methodName) {
      component.GetType()
        .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        ?.Invoke(component, null);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
  }

  public class Transform : Component {
    public Transform parent { get; set; }
    public Vector3 position { get; set; }

    /// <summary>The child of that name, shown or hidden.</summary>
    public Transform Find(string n) {
      return GameObject.s_all.FirstOrDefault(g => g.transform?.parent == this && g.name == n)?.transform;
    }
  }

  public class RectTransform : Transform {
    public Vector2 anchorMin, anchorMax, pivot, sizeDelta, anchoredPosition;
  }

  public class MonoBehaviour : Component { }

  public class Animator : Component { }
}

namespace TMPro {
  public enum VerticalAlignmentOptions { Top, Middle, Bottom }

  public class TMP_Text : UnityEngine.MonoBehaviour {
    public bool raycastTarget = true;
    public UnityEngine.RectTransform rectTransform => (UnityEngine.RectTransform)transform;
    public string text = "";
    public float fontSize;
    public bool richText = true;
    public float alpha = 1f;
    public VerticalAlignmentOptions verticalAlignment = VerticalAlignmentOptions.Middle;

    public UnityEngine.Vector2 GetPreferredValues(string text) {
      return new UnityEngine.Vector2(text.Length * fontSize * 0.5f, fontSize * 1.2f);
    }
  }
}
