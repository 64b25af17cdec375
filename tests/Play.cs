/*
 * Wraps one booted game session. Console output goes into Out, Shell.Boot loads the game after the
 * optional hook, and Do runs command lines and returns only the text they printed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives host/ in-process through the same Shell and typed commands as the program.
public sealed class Play
{
    public readonly StringWriter Out = new StringWriter();
    readonly Shell shell;

    public Play(Action beforeLoad = null)
    {
        Console.SetOut(Out);
        Shell.Boot(beforeLoad);
        shell = new Shell(Out);
    }

    public string Do(params string[] lines)
    {
        // Records the buffer length first so that the returned substring holds only this call's
        // output.
        int from = Out.GetStringBuilder().Length;
        foreach (var l in lines) shell.Run(l);
        return Out.ToString().Substring(from);
    }

    public static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    public static string Text(string name) => GameObject.Find(name)?.GetComponent<Text>()?.text;

    public string Log => Out.ToString();
    public bool Failed => Log.Contains("[Exception]");
}
