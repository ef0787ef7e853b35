// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour,
// Transform): only the members the game's scripts call. Engine.cs runs their frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied here, and its children are not, unlike Unity, which
			// also accepts a component and copies the whole hierarchy.
			GameObject source = (GameObject)original;
			GameObject clone = new GameObject(source.name + "(Clone)");
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component component in source.components) {
				Component copy = (Component)component.MemberwiseClone();
				copy.gameObject = clone;
				clone.Attach(copy);
			}
			return clone;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			// Only a GameObject can be destroyed here, unlike Unity, which also destroys a single
			// component.
			Engine.DestroyLater((GameObject)obj, (int)Math.Round(t / Time.deltaTime));
		}
	}

	public class GameObject : Object
	{
		public Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool live = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			Engine.live.Add(this);
		}

		public Component GetComponent(Type type)
		{
			return components.Find(c => type.IsInstanceOfType(c));
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			Attach(component);
			return component;
		}

		// Awake and OnEnable run as soon as a component joins a live object.
		internal void Attach(Component component)
		{
			components.Add(component);
			if (live && component is MonoBehaviour) {
				Engine.Call(component, "Awake");
				Engine.Call(component, "OnEnable");
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		// Runs the named IEnumerator method up to its first yield now, the rest frame by frame.
		public void StartCoroutine(string methodName)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Engine.StartRoutine((IEnumerator)method.Invoke(this, null));
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class Transform : Component
	{
		private Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent {
			get { return _parent; }
			set {
				if (_parent != null) {
					_parent.children.Remove(this);
				}
				_parent = value;
				if (value != null) {
					value.children.Add(this);
				}
			}
		}

		public Vector3 position {
			// The parent's position is simply added here, unlike Unity, which also applies the
			// parent's rotation and scale.
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform FindChild(string childName)
		{
			return children.Find(c => c.gameObject.name == childName);
		}
	}
}
