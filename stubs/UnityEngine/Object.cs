// Stand-in for Unity's object model: Object, GameObject, its components and MonoBehaviour's coroutines and invokes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		// Destroys obj t seconds from now; a destroyed GameObject's AudioSources stop.
		public static void Destroy(Object obj, float t) {
			float at = Time.time + t;
			StandIn.tasks.Add(() => {
				if (Time.time < at) return false;
				if (obj is GameObject go) foreach (AudioSource a in go.GetComponents<AudioSource>()) a.Stop();
				(obj as AudioSource)?.Stop();
				return true;
			});
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public AudioSource audio => gameObject.GetComponents<AudioSource>().FirstOrDefault();
		public GUITexture guiTexture => gameObject.GetComponents<GUITexture>().FirstOrDefault();
		public Renderer renderer => gameObject.GetComponents<Renderer>().FirstOrDefault();
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour {
		int invokes;	// bumped by CancelInvoke: older invokes end

		// Runs routine up to its first yield now, then on later frames once what it yielded is over (null: a frame, WaitForSeconds, WWW).
		public Coroutine StartCoroutine(IEnumerator routine) {
			Func<bool> ready = () => true;
			Func<bool> step = () => {
				if (!ready()) return false;
				if (!routine.MoveNext()) return true;
				float t = Time.time;
				object y = routine.Current;
				ready = y is WaitForSeconds w ? () => Time.time >= t + w.seconds : y is WWW www ? () => www.isDone : () => Time.time > t;
				return false;
			};
			if (!step()) StandIn.tasks.Add(step);
			return new Coroutine();
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			int gen = invokes;
			float next = Time.time + time;
			StandIn.tasks.Add(() => {
				if (gen != invokes) return true;
				if (Time.time < next) return false;
				next += repeatRate;
				StandIn.Send(this, methodName);
				return false;
			});
		}

		public void CancelInvoke() {
			invokes++;
		}
	}

	public class Transform : Component {
		public Vector3 position;
	}

	public sealed class GameObject : Object {
		public Transform transform;
		readonly List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
		}

		// Creates T (even with a private constructor) and, as Unity's serializer does, fills its null public fields of [Serializable] classes.
		public T AddComponent<T>() where T : Component {
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			c.name = name;
			foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				Type t = f.FieldType;
				if (f.GetValue(c) == null && t.IsClass && !t.IsArray && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(T).Assembly
					&& !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(t, true));
			}
			components.Add(c);
			return c;
		}

		public T[] GetComponents<T>() {
			return components.OfType<T>().ToArray();
		}
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class Material : Object {
		public Texture mainTexture;
	}

	public class GUIElement : Behaviour { }

	public sealed class GUITexture : GUIElement {
		public Texture texture;
	}
}
