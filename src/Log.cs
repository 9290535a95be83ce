/*
 * Each public method forwards its message to Print with a fixed colour name, which wraps it in a
 * rich-text color tag before passing it to Unity's Debug.Log.
 */
using UnityEngine;

/// <summary>
/// Coloured console log lines.
/// </summary>
public class Log
{
    public static void Green(string message)
    {
        Print("green", message);
    }

    public static void Magenta(string message)
    {
        Print("magenta", message);
    }

    public static void Black(string message)
    {
        Print("black", message);
    }

    public static void Red(string message)
    {
        Print("red", message);
    }

    public static void White(string message)
    {
        Print("white", message);
    }

    static void Print(string color, string message)
    {
        Debug.Log("<color=" + color + ">" + message + "</color>");
    }
}
