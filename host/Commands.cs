using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The typed commands: click PATH, type PATH TEXT, key KEYCODE, drag PATH VALUE, wait SECONDS, show,
/// quit. PATH is an object's name or a '/'-joined tail of the names above it.
/// </summary>
public static class Commands
{
    /// <summary>Runs one command and returns how many seconds it asks to wait.</summary>
    public static float Run(string line)
    {
        var words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "click":
                Click(Find(rest));
                break;
            case "type":
                var typed = rest.Split(' ', 2);
                var field = Find(typed[0])?.GetComponent<TMP_InputField>();
                field?.Select();
                if (field != null) field.text = typed.Length > 1 ? typed[1] : "";
                break;
            case "key":
                Engine.Press(Enum.Parse<KeyCode>(rest));
                break;
            case "drag":
                int last = rest.LastIndexOf(' ');
                Drag(Find(rest.Substring(0, last)), float.Parse(rest.Substring(last + 1), CultureInfo.InvariantCulture));
                break;
            case "wait":
                return float.Parse(rest, CultureInfo.InvariantCulture);
            case "show":
                Console.Write(Show());
                break;
            case "quit":
                Application.Quit();
                break;
            case "":
                break;
            default:
                Console.WriteLine("Unknown command: " + line);
                break;
        }
        return 0;
    }

    /// <summary>The active objects, indented by depth, with their texts, fields, states and images.</summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        foreach (var (go, path) in Objects())
        {
            screen.Append(' ', 2 * path.Count(c => c == '/')).Append(go.name);
            var button = go.GetComponent<Button>();
            if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text) screen.Append($" \"{text.text}\"");
            if (go.GetComponent<TMP_InputField>() is TMP_InputField field)
                screen.Append(" [input \"").Append(field.contentType == TMP_InputField.ContentType.Password
                    ? new string('*', field.text.Length) : field.text).Append('"').Append(field.isFocused ? " focused]" : "]");
            if (button != null)
                screen.Append(button.interactable ? " [button" : " [button disabled")
                    .Append(EventSystem.current.currentSelectedGameObject == go ? " selected]" : "]");
            if (go.GetComponent<Toggle>() is Toggle toggle) screen.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            if (go.GetComponent<Slider>() is Slider slider) screen.Append($" [slider {slider.value:0.##} of {slider.maxValue:0.##}]");
            if (go.GetComponent<Image>() is Image image)
            {
                string details = (image.sprite ? " " + image.sprite.name : "") + (image.fillAmount < 1 ? $" fill {image.fillAmount:0.##}" : "") +
                    (image.color.Equals(Color.white) ? "" : $" #{(int)(image.color.r * 255):X2}{(int)(image.color.g * 255):X2}{(int)(image.color.b * 255):X2}");
                if (details != "" || button == null) screen.Append(" [image" + details + "]");
            }
            screen.AppendLine();
        }
        return screen.ToString();
    }

    /// <summary>The last match: of two popups, the one drawn on top.</summary>
    public static GameObject Find(string path)
    {
        var found = Objects().LastOrDefault(o => o.path == path || o.path.EndsWith("/" + path)).go;
        if (found == null) Console.WriteLine("No active object at " + path);
        return found;
    }

    static IEnumerable<(GameObject go, string path)> Objects() =>
        Engine.Scene.Where(go => go.activeSelf).SelectMany(go => Walk(go, go.name));

    static IEnumerable<(GameObject, string)> Walk(GameObject go, string path) =>
        new[] { (go, path) }.Concat(go.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .SelectMany(t => Walk(t.gameObject, path + "/" + t.name)));

    static void Click(GameObject go)
    {
        if (go?.GetComponent<TMP_InputField>() is TMP_InputField field) field.Select();
        if (go?.GetComponent<Button>() is Button button && button.interactable)
        {
            button.Select();
            button.onClick.Invoke();
        }
    }

    /// <summary>Pointer down, begin drag, the value, end drag and pointer up, as a drag of the handle does.</summary>
    static void Drag(GameObject go, float value)
    {
        var trigger = go?.GetComponent<EventTrigger>();
        var data = new BaseEventData();
        trigger?.Execute(EventTriggerType.PointerDown, data);
        trigger?.Execute(EventTriggerType.BeginDrag, data);
        var slider = go?.GetComponent<Slider>();
        if (slider != null) slider.value = value;
        trigger?.Execute(EventTriggerType.EndDrag, data);
        trigger?.Execute(EventTriggerType.PointerUp, data);
    }
}
