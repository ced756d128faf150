// Stand-in for the iTween tweening library: tweens of position, scale and UI/renderer alpha that
// run over game time on the engine stand-in's frame loop, then send oncomplete to the target.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInOutBack, easeOutExpo, easeInOutQuad }

    enum Kind { Move, Scale, Fade }

    Kind kind;
    Vector3 from, to;
    float duration, elapsed;
    EaseType ease;
    string oncomplete;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    // Takes position with time or speed (units a second), easeType and oncomplete.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3 position = (Vector3)args["position"];
        float time = args.ContainsKey("speed")
            ? Vector3.Distance(target.transform.position, position) / (float)args["speed"]
            : (float)args["time"];
        Launch(target, Kind.Move, target.transform.position, position, time,
            args.ContainsKey("easeType") ? (EaseType)args["easeType"] : EaseType.linear, args["oncomplete"] as string);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.Scale, target.transform.localScale, scale, time, EaseType.linear, null);
    }

    public static void ScaleBy(GameObject target, Vector3 amount, float time)
    {
        Vector3 s = target.transform.localScale;
        Launch(target, Kind.Scale, s, new Vector3(s.x * amount.x, s.y * amount.y, s.z * amount.z), time, EaseType.linear, null);
    }

    public static void FadeTo(GameObject target, float alpha, float time)
    {
        Graphic g = target.GetComponentInChildren<Graphic>();
        Renderer r = target.GetComponentInChildren<Renderer>();
        float a = g != null ? g.color.a : r is SpriteRenderer ? ((SpriteRenderer)r).color.a : 1f;
        Launch(target, Kind.Fade, new Vector3(a, 0, 0), new Vector3(alpha, 0, 0), time, EaseType.linear, null);
    }

    static void Launch(GameObject target, Kind kind, Vector3 from, Vector3 to, float time, EaseType ease, string oncomplete)
    {
        foreach (iTween old in target.GetComponents<iTween>())
            if (old.kind == kind) { old.enabled = false; Destroy(old); }
        iTween t = target.AddComponent<iTween>();
        t.kind = kind; t.from = from; t.to = to; t.duration = time; t.ease = ease; t.oncomplete = oncomplete;
        if (time <= 0f) t.Update();
    }

    void Update()
    {
        if (!enabled) return;
        elapsed += Time.deltaTime;
        float p = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
        Apply(Vector3.Lerp(from, to, Ease(p)));
        if (p < 1f) return;
        Apply(to);
        enabled = false;
        Destroy(this);
        if (oncomplete != null) gameObject.SendMessage(oncomplete);
    }

    float Ease(float p)
    {
        switch (ease)
        {
            case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - (float)System.Math.Pow(2, -10 * p);
            case EaseType.easeInOutQuad: return p < 0.5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p);
            case EaseType.easeInOutBack:
                const float c = 1.70158f * 1.525f;
                return p < 0.5f ? (2 * p) * (2 * p) * ((c + 1) * 2 * p - c) / 2
                    : ((2 * p - 2) * (2 * p - 2) * ((c + 1) * (p * 2 - 2) + c) + 2) / 2;
            default: return p;
        }
    }

    void Apply(Vector3 v)
    {
        if (kind == Kind.Move) transform.position = v;
        else if (kind == Kind.Scale) transform.localScale = v;
        else
        {
            foreach (Graphic g in GetComponentsInChildren<Graphic>()) { Color c = g.color; c.a = v.x; g.color = c; }
            foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>()) { Color c = r.color; c.a = v.x; r.color = c; }
        }
    }
}
