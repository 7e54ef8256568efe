// Stand-in for iTween (the tweening script): Hash, ValueTo and Stop, the members the game's scripts
// call. As in iTween, ValueTo adds an iTween component to the target, whose Update advances the
// tween and sends its callbacks to the target by name (SendMessage).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One running value tween, from "from" to "to" over "time" seconds of scaled time.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>
    /// Every tween still running, so that Stop can end them all.
    /// </summary>
    static List<iTween> tweens = new List<iTween>();

    double from;
    double to;
    float time;
    float elapsed;
    bool isInt;
    bool running;
    string onupdate;
    string oncomplete;

    /// <summary>
    /// A Hashtable of the key/value pairs given in turn.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>
    /// Tweens a value on the target: each frame sends "onupdate" with the current value (an int when
    /// "from" and "to" are ints, else a float), the last one exactly "to", then sends "oncomplete".
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.from = Convert.ToDouble(args["from"]);
        tween.to = Convert.ToDouble(args["to"]);
        tween.isInt = args["from"] is int && args["to"] is int;
        tween.time = Convert.ToSingle(args["time"]);
        tween.onupdate = args["onupdate"] as string;
        tween.oncomplete = args["oncomplete"] as string;
        tween.running = true;
        tweens.Add(tween);
    }

    /// <summary>
    /// Ends every running tween without its oncomplete.
    /// </summary>
    public static void Stop()
    {
        foreach (iTween tween in tweens)
        {
            tween.running = false;
            if (tween != null)
            {
                Destroy(tween);
            }
        }
        tweens.Clear();
    }

    void Update()
    {
        if (!running)
        {
            return;
        }
        elapsed += Time.deltaTime;
        bool done = elapsed >= time;
        double value = done ? to : from + (to - from) * (elapsed / time);

        if (onupdate != null)
        {
            gameObject.SendMessage(onupdate, isInt ? (object)(int)Math.Round(value) : (object)(float)value);
        }
        if (done && running)
        {
            running = false;
            tweens.Remove(this);
            Destroy(this);
            if (oncomplete != null)
            {
                gameObject.SendMessage(oncomplete);
            }
        }
    }
}
