// Stands in for the engine's player loop (frame stepping, lifecycle messages, coroutines, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Runs frames: Start, FixedUpdate, Update, coroutines, OnPreRender, then end-of-frame destruction.</summary>
	public static class EngineLoop
	{
		private static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<Object> s_toDestroy = new List<Object>();
		private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

		/// <summary>Exceptions thrown by scripts (logged and kept, as the engine keeps running).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static void Register(GameObject p_go)
		{
			s_objects.Add(p_go);
		}

		/// <summary>Runs one frame of p_deltaTime game seconds.</summary>
		public static void Step(float p_deltaTime)
		{
			Time.Advance(p_deltaTime);
			Input.BeginFrame();
			List<MonoBehaviour> l_scripts = RunningScripts(false);
			foreach (MonoBehaviour l_mb in l_scripts)
			{
				EnsureStarted(l_mb);
			}
			foreach (MonoBehaviour l_mb in l_scripts)
			{
				// FixedUpdate runs exactly once per Step, whatever p_deltaTime is. Unity instead
				// runs it zero or more times per frame to keep a fixed time step.
				CallIfRunning(l_mb, "FixedUpdate");
			}
			foreach (MonoBehaviour l_mb in RunningScripts(false))
			{
				CallIfRunning(l_mb, "Update");
			}
			foreach (Coroutine l_co in s_coroutines.ToArray())
			{
				if (!l_co.Finished && l_co.m_frame != Time.frameCount && !IsWaiting(l_co))
				{
					Advance(l_co);
				}
			}
			s_coroutines.RemoveAll(p_co => p_co.Finished);
			// No LateUpdate is ever sent here. Unity calls LateUpdate after Update and after the
			// coroutines resumed by yield null.
			foreach (MonoBehaviour l_mb in RunningScripts(true))
			{
				CallIfRunning(l_mb, "OnPreRender");
			}
			// Scheduled destruction happens here, after OnPreRender. Unity destroys objects after
			// the Update loop but before rendering.
			FlushDestroy();
			Input.EndFrame();
		}

		/// <summary>Destroys every object, stops all coroutines, sets Time back to 0 and clears Input.</summary>
		public static void Reset()
		{
			foreach (GameObject l_go in s_objects.ToArray())
			{
				if (l_go.transform.parent == null)
				{
					DestroyNow(l_go);
				}
			}
			s_objects.Clear();
			s_coroutines.Clear();
			s_toDestroy.Clear();
			Exceptions.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
		}

		private static List<MonoBehaviour> RunningScripts(bool p_cameraOnly)
		{
			List<MonoBehaviour> l_list = new List<MonoBehaviour>();
			foreach (GameObject l_go in s_objects)
			{
				if (!l_go.activeInHierarchy || (p_cameraOnly && !IsCamera(l_go)))
				{
					continue;
				}
				foreach (Component l_comp in l_go.m_components)
				{
					if (l_comp is MonoBehaviour && l_comp.m_running)
					{
						l_list.Add((MonoBehaviour)l_comp);
					}
				}
			}
			return l_list;
		}

		private static bool IsCamera(GameObject p_go)
		{
			Camera l_camera = p_go.GetComponent<Camera>();
			return l_camera != null && l_camera.enabled;
		}

		private static void EnsureStarted(MonoBehaviour p_mb)
		{
			if (p_mb.m_running && !p_mb.m_started)
			{
				p_mb.m_started = true;
				Invoke(p_mb, "Start", null);
			}
		}

		private static void CallIfRunning(MonoBehaviour p_mb, string p_method)
		{
			if (p_mb.m_running && !p_mb.m_destroyed)
			{
				EnsureStarted(p_mb);
				Invoke(p_mb, p_method, null);
			}
		}

		/// <summary>Finds an instance method by name (any visibility) in the type or its bases.</summary>
		internal static MethodInfo FindMethod(Type p_type, string p_name)
		{
			string l_key = p_type.FullName + ":" + p_name;
			MethodInfo l_found;
			if (!s_methods.TryGetValue(l_key, out l_found))
			{
				for (Type l_type = p_type; l_type != null && l_found == null; l_type = l_type.BaseType)
				{
					foreach (MethodInfo l_m in l_type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (l_m.Name == p_name && l_m.GetParameters().Length <= 1 && !l_m.IsGenericMethodDefinition)
						{
							l_found = l_m;
							break;
						}
					}
				}
				s_methods[l_key] = l_found;
			}
			return l_found;
		}

		/// <summary>Calls a message method if the component has one; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Invoke(Component p_comp, string p_name, object p_value)
		{
			MethodInfo l_method = FindMethod(p_comp.GetType(), p_name);
			if (l_method == null)
			{
				return false;
			}
			object[] l_args = l_method.GetParameters().Length == 0 ? null : new object[] { p_value };
			try
			{
				object l_result = l_method.Invoke(p_comp, l_args);
				if (l_result is IEnumerator && p_comp is MonoBehaviour)
				{
					StartCoroutine((MonoBehaviour)p_comp, (IEnumerator)l_result, p_name);
				}
			}
			catch (Exception l_e)
			{
				Report(l_e is TargetInvocationException ? l_e.InnerException : l_e);
			}
			return true;
		}

		private static void Report(Exception p_e)
		{
			Exceptions.Add(p_e);
			Debug.LogException(p_e);
		}

		/// <summary>Runs Awake (first time) then OnEnable (if enabled) for a component of an active object.</summary>
		internal static void Activate(Component p_comp)
		{
			if (!p_comp.m_awoken)
			{
				p_comp.m_awoken = true;
				Invoke(p_comp, "Awake", null);
			}
			RefreshRunning(p_comp);
		}

		/// <summary>Sends OnEnable/OnDisable when the component's running state (enabled and active) changes.</summary>
		internal static void RefreshRunning(Component p_comp)
		{
			if (p_comp.m_destroyed || p_comp.m_gameObject == null)
			{
				return;
			}
			bool l_run = p_comp.m_awoken && p_comp.m_gameObject.activeInHierarchy && (!(p_comp is Behaviour) || ((Behaviour)p_comp).enabled);
			if (l_run == p_comp.m_running)
			{
				return;
			}
			p_comp.m_running = l_run;
			Invoke(p_comp, l_run ? "OnEnable" : "OnDisable", null);
		}

		/// <summary>Applies a change to the hierarchy and sends activation/deactivation to the objects it affects.</summary>
		internal static void ChangeHierarchy(GameObject p_root, Action p_change)
		{
			List<GameObject> l_subtree = new List<GameObject>();
			Collect(p_root, l_subtree);
			List<bool> l_before = l_subtree.ConvertAll(p_go => p_go.activeInHierarchy);
			p_change();
			for (int l_i = 0; l_i < l_subtree.Count; l_i++)
			{
				GameObject l_go = l_subtree[l_i];
				if (l_go.activeInHierarchy == l_before[l_i])
				{
					continue;
				}
				if (!l_go.activeInHierarchy)
				{
					StopCoroutines(l_go);
				}
				foreach (Component l_comp in l_go.m_components.ToArray())
				{
					// a deactivation only disables: components that never woke stay asleep
					if (l_go.activeInHierarchy)
					{
						Activate(l_comp);
					}
					else
					{
						RefreshRunning(l_comp);
					}
				}
			}
		}

		private static void Collect(GameObject p_go, List<GameObject> p_list)
		{
			p_list.Add(p_go);
			foreach (Transform l_child in p_go.transform.m_children)
			{
				Collect(l_child.gameObject, p_list);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour p_owner, IEnumerator p_routine, string p_methodName)
		{
			if (p_routine == null)
			{
				return null;
			}
			if (!p_owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + p_owner.name + "' is inactive!");
				return null;
			}
			Coroutine l_co = new Coroutine(p_owner, p_routine, p_methodName);
			s_coroutines.Add(l_co);
			Advance(l_co);
			return l_co;
		}

		internal static void StopCoroutines(MonoBehaviour p_owner, string p_methodName)
		{
			foreach (Coroutine l_co in s_coroutines)
			{
				if (l_co.m_owner == (object)p_owner && (p_methodName == null || l_co.m_methodName == p_methodName))
				{
					l_co.m_stopped = true;
				}
			}
		}

		private static void StopCoroutines(GameObject p_go)
		{
			foreach (Coroutine l_co in s_coroutines)
			{
				if (l_co.m_owner.m_gameObject == (object)p_go)
				{
					l_co.m_stopped = true;
				}
			}
		}

		private static bool IsWaiting(Coroutine p_co)
		{
			object l_wait = p_co.m_wait;
			if (l_wait is WaitForSeconds)
			{
				return Time.time < p_co.m_waitUntil;
			}
			if (l_wait is CustomYieldInstruction)
			{
				return ((CustomYieldInstruction)l_wait).keepWaiting;
			}
			if (l_wait is Coroutine)
			{
				return !((Coroutine)l_wait).Finished;
			}
			if (l_wait != null)
			{
				// A yielded object of any type with a bool isDone property makes the coroutine
				// wait until that property is true. Unity does this only for its own async
				// operation types and treats any other yielded object as a one-frame wait.
				PropertyInfo l_isDone = l_wait.GetType().GetProperty("isDone");
				if (l_isDone != null && l_isDone.PropertyType == typeof(bool))
				{
					return !(bool)l_isDone.GetValue(l_wait);
				}
			}
			return false;
		}

		/// <summary>Runs the coroutine until its next yield; nested enumerators run inside it.</summary>
		private static void Advance(Coroutine p_co)
		{
			p_co.m_frame = Time.frameCount;
			p_co.m_wait = null;
			while (!p_co.Finished)
			{
				IEnumerator l_top = p_co.m_stack.Peek();
				bool l_more;
				try
				{
					l_more = l_top.MoveNext();
				}
				catch (Exception l_e)
				{
					Report(l_e);
					p_co.m_done = true;
					return;
				}
				if (!l_more)
				{
					p_co.m_stack.Pop();
					p_co.m_done = p_co.m_stack.Count == 0;
					continue;
				}
				object l_current = l_top.Current;
				if (l_current is IEnumerator && !(l_current is CustomYieldInstruction))
				{
					p_co.m_stack.Push((IEnumerator)l_current);
					continue;
				}
				p_co.m_wait = l_current;
				if (l_current is WaitForSeconds)
				{
					p_co.m_waitUntil = Time.time + ((WaitForSeconds)l_current).m_seconds;
				}
				return;
			}
		}

		internal static void ScheduleDestroy(Object p_obj)
		{
			if (!ReferenceEquals(p_obj, null) && !s_toDestroy.Contains(p_obj))
			{
				s_toDestroy.Add(p_obj);
			}
		}

		private static void FlushDestroy()
		{
			while (s_toDestroy.Count > 0)
			{
				Object l_obj = s_toDestroy[0];
				s_toDestroy.RemoveAt(0);
				DestroyNow(l_obj);
			}
		}

		/// <summary>Removes an object (and its children) from the loop, with OnDisable and OnDestroy.</summary>
		internal static void DestroyNow(Object p_obj)
		{
			if (ReferenceEquals(p_obj, null) || p_obj.m_destroyed)
			{
				return;
			}
			GameObject l_go = p_obj as GameObject;
			Component l_comp = p_obj as Component;
			if (l_comp is Transform)
			{
				l_go = l_comp.gameObject;
			}
			if (l_go != null)
			{
				foreach (Transform l_child in l_go.transform.m_children.ToArray())
				{
					DestroyNow(l_child.gameObject);
				}
				StopCoroutines(l_go);
				foreach (Component l_part in l_go.m_components.ToArray())
				{
					DestroyComponent(l_part);
				}
				Transform l_parent = l_go.transform.parent;
				if (l_parent != null)
				{
					l_parent.m_children.Remove(l_go.transform);
				}
				s_objects.Remove(l_go);
				l_go.m_destroyed = true;
				return;
			}
			if (l_comp != null)
			{
				if (l_comp is MonoBehaviour)
				{
					StopCoroutines((MonoBehaviour)l_comp, null);
				}
				DestroyComponent(l_comp);
				l_comp.m_gameObject.m_components.Remove(l_comp);
				return;
			}
			p_obj.m_destroyed = true;
		}

		private static void DestroyComponent(Component p_comp)
		{
			if (p_comp.m_running)
			{
				p_comp.m_running = false;
				Invoke(p_comp, "OnDisable", null);
			}
			if (p_comp.m_awoken)
			{
				Invoke(p_comp, "OnDestroy", null);
			}
			p_comp.m_destroyed = true;
		}
	}
}
