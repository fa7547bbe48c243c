// Stand-in for the iTween plug-in: a tween is an iTween component on the tweened object that really moves,
// scales or tints it by Time.deltaTime (linear easing), then sends "oncomplete". Only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { easeInQuad, easeOutQuad, easeInCubic, easeInQuart, easeOutSine, easeOutBack }
	public enum LoopType { none, loop, pingPong }
	public enum NamedValueColor { _Color }

	private string type;			// "move", "scale", "color"
	private string method;			// "to", "add"
	private Hashtable args;			// own copy, keys lower case
	private float delay, time, elapsed;
	private LoopType loopType;
	private bool running, done;
	private bool isLocal;
	private Vector3 from, to, applied;
	private Vector3[] points;		// path (start included)
	private Color fromColor, toColor;

	//---------------------------------------------------------------- the calls

	public static Hashtable Hash(params object[] args) {
		Hashtable table = new Hashtable(args.Length / 2);
		// An odd count silently drops the last key here, while iTween logs an error and returns
		// null.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	// The real Init starts an empty tween; nothing depends on it.
	public static void Init(GameObject target) {
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "move", "add"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color", "to"); }

	// Cancels every tween on the object; no oncomplete.
	public static void Stop(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.Dispose();
		}
	}

	// A paused tween is a disabled component: neither its delay nor its time advances.
	public static void Pause(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.enabled = false;
		}
	}

	public static void Resume(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			if (!tween.done) {
				tween.enabled = true;
			}
		}
	}

	static void Launch(GameObject target, Hashtable args, string type, string method) {
		Hashtable copy = new Hashtable();
		foreach (DictionaryEntry item in args) {
			copy[item.Key.ToString().ToLower()] = item.Value;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.method = method;
		tween.args = copy;
		tween.delay = GetFloat(copy, "delay", 0f);
		tween.time = GetFloat(copy, "time", 1f);
		tween.isLocal = copy.Contains("islocal") && (bool)copy["islocal"];
		object loop = copy["looptype"];
		if (loop is LoopType) {
			tween.loopType = (LoopType)loop;
		} else if (loop is string) {
			tween.loopType = (LoopType)Enum.Parse(typeof(LoopType), (string)loop, true);
		}
	}

	static float GetFloat(Hashtable args, string key, float def) {
		return args.Contains(key) ? Convert.ToSingle(args[key]) : def;
	}

	//---------------------------------------------------------------- the tween

	void Update() {
		if (done) {
			return;
		}
		elapsed += Time.deltaTime;
		if (!running) {
			if (elapsed < delay) {
				return;
			}
			elapsed -= delay;
			running = true;
			if (!Begin()) {
				return;
			}
		}
		// The easetype argument is never read, so every tween here is linear; iTween eases with
		// easeOutExpo when none is given.
		float t = time > 0f ? elapsed / time : 1f;
		if (loopType == LoopType.loop) {
			Apply(t - Mathf.Floor(t));
		} else if (loopType == LoopType.pingPong) {
			float c = t % 2f;
			Apply(c <= 1f ? c : 2f - c);
		} else if (t < 1f) {
			Apply(t);
		} else {
			Apply(1f);
			Dispose();
			// Only oncomplete is sent: onstart and onupdate, which iTween also calls, are never
			// read here.
			if (args.Contains("oncomplete")) {
				GameObject receiver = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
				if (receiver != null) {
					receiver.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	// Takes the start values when the delay is over; a new "to" tween replaces a running one of its kind,
	// or is dropped when it is the same tween again (as iTween's conflict check does).
	bool Begin() {
		if (method == "to") {
			foreach (iTween other in GetComponents<iTween>()) {
				if (other == this || other.done || !other.running || other.type != type || other.method != method) {
					continue;
				}
				if (SameArgs(other.args)) {
					Dispose();
					return false;
				}
				other.Dispose();
			}
		}
		Transform trans = transform;
		if (type == "move" && method == "add") {
			from = applied = Vector3.zero;
			to = args.Contains("amount") ? (Vector3)args["amount"] : Vector3.zero;
			to = new Vector3(GetFloat(args, "x", to.x), GetFloat(args, "y", to.y), GetFloat(args, "z", to.z));
		} else if (type == "move") {
			from = isLocal ? trans.localPosition : trans.position;
			if (args.Contains("path")) {
				List<Vector3> list = new List<Vector3>();
				foreach (object p in (IEnumerable)args["path"]) {
					list.Add(p is Transform ? (isLocal ? ((Transform)p).localPosition : ((Transform)p).position) : (Vector3)p);
				}
				if (list.Count == 0 || list[0] != from) {
					list.Insert(0, from);
				}
				points = list.ToArray();
				to = points[points.Length - 1];
			} else {
				to = GetVector(args["position"], from);
				to = new Vector3(GetFloat(args, "x", to.x), GetFloat(args, "y", to.y), GetFloat(args, "z", to.z));
			}
		} else if (type == "scale") {
			from = trans.localScale;
			to = args.Contains("scale") ? (args["scale"] is Transform ? ((Transform)args["scale"]).localScale : (Vector3)args["scale"]) : from;
			to = new Vector3(GetFloat(args, "x", to.x), GetFloat(args, "y", to.y), GetFloat(args, "z", to.z));
		} else {
			// Only this object's own renderer or sprite is tinted; iTween's ColorTo also tints the
			// children unless includechildren is false.
			Renderer rend = GetComponent<Renderer>();
			exSpriteBase sprite = GetComponent<exSpriteBase>();
			fromColor = rend != null ? rend.material.color : (sprite != null ? sprite.color : Color.white);
			toColor = args.Contains("color") ? (Color)args["color"] : fromColor;
			toColor = new Color(GetFloat(args, "r", toColor.r), GetFloat(args, "g", toColor.g), GetFloat(args, "b", toColor.b),
				GetFloat(args, "a", GetFloat(args, "alpha", toColor.a)));
		}
		if (args.Contains("speed") && type == "move") {
			time = PathLength() / GetFloat(args, "speed", 1f);
		}
		return true;
	}

	bool SameArgs(Hashtable other) {
		if (other.Count != args.Count) {
			return false;
		}
		foreach (DictionaryEntry item in args) {
			if ((string)item.Key != "id" && (!other.Contains(item.Key) || !Equals(other[item.Key], item.Value))) {
				return false;
			}
		}
		return true;
	}

	static Vector3 GetVector(object value, Vector3 def) {
		if (value is Transform) {
			return ((Transform)value).position;
		}
		return value != null ? (Vector3)value : def;
	}

	float PathLength() {
		if (points == null) {
			return Vector3.Distance(from, to);
		}
		float length = 0f;
		for (int i = 1; i < points.Length; i++) {
			length += Vector3.Distance(points[i - 1], points[i]);
		}
		return length;
	}

	void Apply(float t) {
		Transform trans = transform;
		if (type == "move" && method == "add") {
			Vector3 now = Vector3.Lerp(from, to, t);
			trans.Translate(now - applied, args.Contains("space") ? (Space)args["space"] : Space.Self);
			applied = now;
		} else if (type == "move") {
			Vector3 pos = points == null ? Vector3.Lerp(from, to, t) : PathPoint(t);
			if (isLocal) {
				trans.localPosition = pos;
			} else {
				trans.position = pos;
			}
		} else if (type == "scale") {
			trans.localScale = Vector3.Lerp(from, to, t);
		} else {
			Color color = Color.Lerp(fromColor, toColor, t);
			Renderer rend = GetComponent<Renderer>();
			if (rend != null) {
				rend.material.color = color;
			}
			exSpriteBase sprite = GetComponent<exSpriteBase>();
			if (sprite != null) {
				sprite.color = color;
			}
		}
	}

	// Linear segments, evenly by length.
	Vector3 PathPoint(float t) {
		// Points are joined by straight lines here, whereas iTween moves the object along a
		// Catmull-Rom curve through them, so positions between the points differ.
		float rest = PathLength() * t;
		for (int i = 1; i < points.Length; i++) {
			float seg = Vector3.Distance(points[i - 1], points[i]);
			if (rest <= seg && seg > 0f) {
				return Vector3.Lerp(points[i - 1], points[i], rest / seg);
			}
			rest -= seg;
		}
		return points[points.Length - 1];
	}

	void Dispose() {
		if (done) {
			return;
		}
		done = true;
		enabled = false;
		Destroy(this);
	}
}
