// Plays the game in a terminal: each frame prints what shows and what can be clicked, then reads a
// number to click that thing, or "type TEXT" to fill the active input field.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

Console.OutputEncoding = Encoding.UTF8;
Console.InputEncoding = Encoding.UTF8;
GameScene.Build();
while (true)
{
    EngineLoop.RunFrame();
    foreach (var go in GameScene.Active())
    {
        var text = go.GetComponent<Text>();
        if (text != null) Console.WriteLine($"{GameScene.Path(go)}: {text.text}");
        var input = go.GetComponent<InputField>();
        if (input != null) Console.WriteLine($"{GameScene.Path(go)}: [{input.text}]");
    }
    var clickables = GameScene.Clickables();
    for (int i = 0; i < clickables.Count; i++)
    {
        Console.WriteLine($"{i + 1}) {GameScene.Path(clickables[i])} ({clickables[i].GetComponentInChildren<Text>()?.text})");
    }
    Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null) break;
    try
    {
        if (line.StartsWith("type "))
        {
            var field = GameScene.Active().Select(go => go.GetComponent<InputField>()).FirstOrDefault(f => f != null);
            if (field != null) field.text = line.Substring(5);
        }
        else if (int.TryParse(line, out var n) && n >= 1 && n <= clickables.Count)
        {
            GameScene.Click(clickables[n - 1]);
        }
    }
    catch (Exception e)
    {
        // As Unity's event system does, a click's exception is logged and the game goes on.
        Console.Error.WriteLine(e);
    }
}
