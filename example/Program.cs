/*
 * Drives one screen from the console. Main builds the objects, wakes them through Player, then
 * loops Player.RunFrame with a sleep after each frame. A reader thread puts each trimmed input
 * line on a BlockingCollection. The loop takes at most one line per frame, and none while a wait
 * is pending. Run sorts a line into wait, screen, a field assignment or an Object.Method call.
 * Find and Click locate objects by name and methods by reflection, and PrintScreen writes out what
 * each object shows.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Does the Unity player's part for one screen: builds it, wakes it, runs about 30 frames a
    /// second and takes the user's clicks as typed commands, one a line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// About 33 ms, slept after each frame on top of the frame's own work, so frames come a
        /// little slower than 30 a second.
        /// </summary>
        private const float FRAME_SECONDS = 1 / 30f;

        public static void Main()
        {
            ExampleScene.Build();
            Player.Wake();
            var commands = new BlockingCollection<string>();
            // A background thread, so a ReadLine still blocked cannot keep the process alive; end
            // of input calls CompleteAdding.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Add(line.Trim());
                }
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            var waitUntil = 0f;
            // Stops when Player asks to quit, or once input has ended, every line has been taken
            // (IsCompleted) and the last wait has run out. A final "wait 3" therefore keeps frames
            // running three seconds after input ends.
            while (!Player.QuitRequested && !(Time.time >= waitUntil && commands.IsCompleted))
            {
                Player.RunFrame();
                Thread.Sleep(TimeSpan.FromSeconds(FRAME_SECONDS));
                // While Time.time is before waitUntil, lines stay queued.
                if (Time.time >= waitUntil && commands.TryTake(out var command))
                {
                    // Only wait returns a time; other commands give null and leave waitUntil as it
                    // was.
                    waitUntil = Run(command) ?? waitUntil;
                }
            }
            // The scripts' polling threads are foreground threads: the player ends them with itself.
            Environment.Exit(0);
        }

        /// <summary>Runs one command; gives the time until which frames run before the next.</summary>
        private static float? Run(string command)
        {
            Match match;
            // "wait 1.5" returns Time.time + 1.5; float.Parse reads the number in the current
            // culture.
            if ((match = Regex.Match(command, @"^wait\s+([\d.]+)$")).Success)
            {
                return Time.time + float.Parse(match.Groups[1].Value);
            }
            if (command == "screen")
            {
                PrintScreen();
            }
            else if ((match = Regex.Match(command, @"^(\w+)\s*=\s?(.*)$")).Success)
            {
                Find(match.Groups[1].Value)?.GetComponent<TMP_InputField>().text = match.Groups[2].Value;
            }
            else if ((match = Regex.Match(command, @"^(\w+)\.(\w+)$")).Success)
            {
                // "Alert.FirstButtonClicked" splits into the object Alert and the method
                // FirstButtonClicked.
                Click(match.Groups[1].Value, match.Groups[2].Value);
            }
            else if (command.Length > 0)
            {
                // Empty lines are ignored; any other unmatched line prints the accepted forms.
                Console.WriteLine($"? {command}: Object.Method, Object = text, wait N or screen");
            }
            return null;
        }

        private static GameObject Find(string name)
        {
            // Searches every Transform for an exact name; with duplicate names the first one
            // listed wins.
            var found = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;
            if (found == null)
            {
                Console.WriteLine($"? {name} is not on the screen");
            }
            return found;
        }

        private static void Click(string objectName, string methodName)
        {
            var gameObject = Find(objectName);
            if (gameObject == null)
            {
                return;
            }
            // Goes through the object's components in the order FindObjectsOfType lists them and
            // takes the first whose type has a public method of that name.
            var target = Object.FindObjectsOfType<Component>()
                .Where(c => c.gameObject == gameObject)
                .Select(c => (component: c, method: c.GetType().GetMethod(methodName)))
                .FirstOrDefault(pair => pair.method != null);
            if (target.method == null)
            {
                Console.WriteLine($"? {objectName} has no {methodName}");
                return;
            }
            // A method with one parameter gets a new PointerEventData, as OnPointerDown and
            // OnPointerUp expect; any other method is called with no arguments.
            var pointer = target.method.GetParameters().Length == 1 ? new object[] {new PointerEventData()} : null;
            target.method.Invoke(target.component, pointer);
        }

        /// <summary>Each active object's text, input, sprite and texture.</summary>
        private static void PrintScreen()
        {
            // Grouping components by object gives each object at most one line. A line lists only
            // parts that show something: non-empty text (with its colour unless white), input
            // text, sprite, texture size, or a scale other than 1 with the position. The Screen
            // object, scaled to 0.5, therefore prints its scale.
            foreach (var shownObject in Object.FindObjectsOfType<Component>().GroupBy(c => c.gameObject))
            {
                var shown = shownObject.Select(component => component switch
                {
                    TMP_Text text when text.text.Length > 0 => $"\"{text.text}\"" + (text.color.Equals(Color.white) ? "" : $" {text.color}"),
                    TMP_InputField input => $"[{input.text}]",
                    Image image when image.sprite != null => $"<{image.sprite.name}> {image.color}",
                    RawImage raw when raw.texture != null => $"<{raw.texture.width}x{raw.texture.height} image> {raw.color}",
                    Transform transform when !transform.localScale.Equals(new Vector3(1, 1, 1)) => $"scale {transform.localScale} at {transform.position}",
                    _ => null
                }).Where(text => text != null).ToList();
                if (shown.Count > 0)
                {
                    Console.WriteLine($"{shownObject.Key.name}: {string.Join(", ", shown)}");
                }
            }
            // A line of -- ends each dump.
            Console.WriteLine("--");
        }
    }
}
