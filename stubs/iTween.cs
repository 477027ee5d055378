// Stand-in for the iTween animation plug-in: MoveTo moves an object linearly in scaled time, then
// sends its oncomplete message.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }
    public enum LoopType { none }

    private Hashtable args;
    private Vector3 from;
    private Vector3 to;
    private float time;
    private float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>
    /// Moves to "x" and/or "y" over "time" seconds, or at "speed" units a second.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.from = target.transform.position;
        tween.to = new Vector3(args.ContainsKey("x") ? Convert.ToSingle(args["x"]) : tween.from.x, args.ContainsKey("y") ? Convert.ToSingle(args["y"]) : tween.from.y, tween.from.z);
        float distance = (float)Math.Sqrt(Math.Pow(tween.to.x - tween.from.x, 2) + Math.Pow(tween.to.y - tween.from.y, 2));
        tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : distance / Convert.ToSingle(args["speed"]);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        // Progress is always linear whatever "easetype" is given, unlike iTween, whose default
        // ease is not linear.
        float done = time > 0 ? Mathf.Min(1, elapsed / time) : 1;
        Vector3 position = transform.position;
        if (args.ContainsKey("x"))
        {
            position.x = from.x + (to.x - from.x) * done;
        }
        if (args.ContainsKey("y"))
        {
            position.y = from.y + (to.y - from.y) * done;
        }
        transform.position = position;

        if (done < 1)
        {
            return;
        }
        Destroy(this);
        if (args.ContainsKey("oncomplete"))
        {
            ((GameObject)(args["oncompletetarget"] ?? gameObject)).SendMessage((string)args["oncomplete"], args["oncompleteparams"]);
        }
    }
}
