// Unity's part and nothing more: creates the object that carries GameManager, runs a few seconds of frames
// and prints what the screen shows (the text of the active labels that have any).
using System;
using UnityEngine;

class Program
{
    static void Main()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        Engine.Tick(3f);
        Console.WriteLine("Screen after " + Time.time.ToString("0.0") + " s:");
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            if (label.text != "")
            {
                Console.WriteLine("  " + label.name + ": " + label.text);
            }
        }
    }
}
