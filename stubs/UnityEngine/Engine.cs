// Stand-in for the Unity player loop, the host's part: Frame() runs one frame the way Unity
// would (Start before the first Update, Update on every live behaviour, coroutines, delayed
// destroys with OnDisable). Prefab() and Reset() are for the program that builds the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> live = new List<GameObject>();
		private static List<IEnumerator> _routines = new List<IEnumerator>();
		private static Dictionary<GameObject, int> _destroys = new Dictionary<GameObject, int>();

		// A prefab is kept out of the scene: it gets no calls until a copy is instantiated.
		public static GameObject Prefab(string name)
		{
			GameObject prefab = new GameObject(name);
			prefab.live = false;
			live.Remove(prefab);
			return prefab;
		}

		// Destroys the whole scene at once, as loading a new scene does.
		public static void Reset()
		{
			foreach (GameObject obj in live.ToArray()) {
				DestroyNow(obj);
			}
			_routines.Clear();
			_destroys.Clear();
		}

		public static void Frame()
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject obj in live) {
				foreach (Component component in obj.components) {
					if (component is MonoBehaviour) {
						behaviours.Add((MonoBehaviour)component);
					}
				}
			}
			foreach (MonoBehaviour behaviour in behaviours) {
				if (!behaviour.started) {
					behaviour.started = true;
					Call(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours) {
				if (behaviour.gameObject.live) {
					Call(behaviour, "Update");
				}
			}
			foreach (IEnumerator routine in _routines.ToArray()) {
				WWW waiting = routine.Current as WWW;
				if (waiting == null || waiting.isDone) {
					Step(routine);
				}
			}
			foreach (GameObject obj in new List<GameObject>(_destroys.Keys)) {
				if (_destroys[obj]-- <= 0) {
					_destroys.Remove(obj);
					DestroyNow(obj);
				}
			}
		}

		internal static void Call(Component component, string method)
		{
			MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (info != null) {
				info.Invoke(component, null);
			}
		}

		internal static void StartRoutine(IEnumerator routine)
		{
			_routines.Add(routine);
			Step(routine);
		}

		private static void Step(IEnumerator routine)
		{
			if (!routine.MoveNext()) {
				_routines.Remove(routine);
			}
		}

		internal static void DestroyLater(GameObject obj, int frames)
		{
			if (obj.live && !_destroys.ContainsKey(obj)) {
				_destroys[obj] = frames;
			}
		}

		private static void DestroyNow(GameObject obj)
		{
			if (!obj.live) {
				return;
			}
			foreach (Transform child in obj.transform.children.ToArray()) {
				DestroyNow(child.gameObject);
			}
			obj.live = false;
			live.Remove(obj);
			foreach (Component component in obj.components) {
				if (component is MonoBehaviour) {
					Call(component, "OnDisable");
				}
			}
			obj.transform.parent = null;
		}
	}
}
