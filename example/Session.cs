using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's input, one action a line: wait SECONDS, down X Y, move X Y, up, key escape,
/// click NAME, show NAME; '#' starts a comment. Touch and key actions run one frame so the game
/// sees them.
/// </summary>
public class Session
{
    public const float Step = 1f / 60f;

    public void Run(TextReader reader)
    {
        for (string line; (line = reader.ReadLine()) != null;)
            Run(line);
    }

    public void Run(string line)
    {
        string[] w = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
            return;
        string arg = w.Length > 1 ? w[1].Trim() : "";
        switch (w[0]) {
            case "wait": Wait(Number(arg, 0)); break;
            case "down": Host.TouchDown(Point(arg)); Frame(); break;
            case "move": Host.TouchMove(Point(arg)); Frame(); break;
            case "up": Host.TouchUp(); Frame(); break;
            case "key" when arg == "escape": Host.KeyDown(KeyCode.Escape); Frame(); break;
            case "click": Click(arg); break;
            case "show": Debug.Log(Show(arg)); break;
            default: Debug.Log("unknown action: " + line.Trim()); break;
        }
    }

    public static void Frame()
    {
        Host.Frame(Step);
    }

    public static void Wait(float seconds)
    {
        for (int i = Mathf.RoundToInt(seconds / Step); i > 0; i--)
            Frame();
    }

    /// <summary>A tap as Unity's event system gives it: pointer down and up, then the Button's onClick.</summary>
    public static bool Click(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null) {
            Debug.Log("click: no active object " + name);
            return false;
        }
        PointerEventData data = new PointerEventData(EventSystem.current);
        foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
            h.OnPointerDown(data);
        foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>())
            h.OnPointerUp(data);
        Button button = go.GetComponent<Button>();
        if (button != null && button.interactable)
            button.onClick.Invoke();
        return true;
    }

    /// <summary>What the named object shows: active state, its own (else the first below it) text, sprite, fill, colour.</summary>
    public static string Show(string name)
    {
        GameObject go = SceneBuilder.Find(name);
        if (go == null)
            return "show " + name + ": not found";
        string s = "show " + name + ": active=" + go.activeInHierarchy;
        Text[] texts = go.GetComponentsInChildren<Text>(true);
        if (texts.Length > 0)
            s += " text=\"" + texts[0].text + "\"";
        Image image = go.GetComponent<Image>();
        if (image != null)
            s += " sprite=" + image.sprite?.name + " fill=" + image.fillAmount.ToString("0.###", CultureInfo.InvariantCulture);
        Graphic g = go.GetComponent<Graphic>();
        if (g != null)
            s += " color=" + g.color;
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        if (sr != null)
            s += " sprite=" + sr.sprite?.name + " color=" + sr.color;
        return s;
    }

    static float Number(string s, int index)
    {
        return float.Parse(s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)[index], CultureInfo.InvariantCulture);
    }

    static Vector2 Point(string s)
    {
        return new Vector2(Number(s, 0), Number(s, 1));
    }
}
