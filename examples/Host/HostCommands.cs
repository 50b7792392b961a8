/*
 * Turns text lines into simulated input, steps the game a frame at a time and prints state lines
 * after each command. Run reads the first word and changes the shared pointer state (pointerHeld
 * and touch), the mouse, keys, UI events or the menu state. Most commands then call Frame, which
 * hands the held touch to Input, runs HostScene.Step and then ages the touch, so a Began, Moved or
 * Ended phase lasts one frame. A gesture therefore needs its order: down, any moves, then up.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The player's input, one command a line: frames N, down X Y, move X Y, up, key NAME, click NAME,
/// nav Left|Right|Up|Down|Submit|Cancel, state NAME (go to that MenuState), quit. Each command but
/// quit ends with the state line.
/// </summary>
public static class HostCommands
{
    /// <summary>
    /// True from a down until the frame that delivers the matching up has run; only then does Frame
    /// pass the touch to Input.
    /// </summary>
    static bool pointerHeld;
    /// <summary>
    /// The single simulated finger, kept across commands so that a move can measure its delta from
    /// the last position, in pixels.
    /// </summary>
    static Touch touch;

    /// <summary>
    /// Runs one command; false for quit.
    /// </summary>
    public static bool Run(string line)
    {
        // Null separators split on whitespace, and empty entries are dropped, so repeated spaces
        // add no words; a blank line returns before any state line is printed.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        // A missing argument becomes "", so the parses in frames, key and state throw on it.
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "quit":
                return false;
            case "frames":
                // Steps N frames; zero or a negative count steps none.
                for (int i = int.Parse(arg); i > 0; --i)
                {
                    Frame();
                }
                break;
            case "down":
            case "move":
                // Coordinates are fractions of the screen: "move 0.5 0.25" on an 800x600 screen
                // gives the pixel point (400, 150).
                Vector2 pos = new Vector2(Number(words, 1) * Screen.width, Number(words, 2) * Screen.height);
                Input.SetMousePosition(pos);
                // Delta and phase are taken before the position is overwritten. With the pointer
                // held, "down 0.5 0.5" then "move 0.6 0.5" on an 800-wide screen gives delta (80,
                // 0) and phase Moved; otherwise the touch Begins with zero delta.
                touch.deltaPosition = pointerHeld ? pos - touch.position : Vector2.zero;
                touch.phase = pointerHeld ? TouchPhase.Moved : TouchPhase.Began;
                touch.position = pos;
                // Only down presses the mouse and sets pointerHeld, so a move alone repositions
                // the mouse without Frame passing the touch.
                if (words[0] == "down")
                {
                    Input.SetMouseButton(0, true);
                    pointerHeld = true;
                }
                Frame();
                break;
            case "up":
                // An up with nothing held just steps a frame; otherwise the Ended touch is
                // delivered once by Frame and then cleared.
                if (pointerHeld)
                {
                    Input.SetMouseButton(0, false);
                    touch.phase = TouchPhase.Ended;
                    touch.deltaPosition = Vector2.zero;
                }
                Frame();
                break;
            case "key":
                // The key name is matched ignoring case, and the key is held for exactly one frame
                // and released before the state lines print.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                Input.SetKey(key, true);
                Frame();
                Input.SetKey(key, false);
                break;
            case "click":
                GameObject target = GameObject.Find(arg);
                if (target == null)
                {
                    Console.WriteLine("host: no object named " + arg);
                    break;
                }
                // The object found by name gets down, up and click in a real tap's order, sent
                // straight to it without moving the pointer.
                PointerEventData pointer = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
                ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
                Frame();
                break;
            case "state":
                // The menu state is set by its enum name, ignoring case, without going through any
                // button.
                Game.Instance.menuState = (MenuState)Enum.Parse(typeof(MenuState), arg, true);
                Frame();
                break;
            case "nav":
                Navigate(arg);
                Frame();
                break;
            default:
                Console.WriteLine("host: unknown command " + words[0]);
                break;
        }
        // The HostCommands and PartsScene lines always print; each other scene's line prints only
        // when its State returns non-null, which calls that State twice.
        Console.WriteLine(State());
        Console.WriteLine(PartsScene.State());
        if (WorldSelectScene.State() != null)
        {
            Console.WriteLine(WorldSelectScene.State());
        }
        if (ShopScene.State() != null)
        {
            Console.WriteLine(ShopScene.State());
        }
        if (LauncherScene.State() != null)
        {
            Console.WriteLine(LauncherScene.State());
        }
        if (TurntableScene.State() != null)
        {
            Console.WriteLine(TurntableScene.State());
        }
        if (ActivityScene.State() != null)
        {
            Console.WriteLine(ActivityScene.State());
        }
        return true;
    }

    static float Number(string[] words, int index)
    {
        // The invariant culture makes "." the decimal separator whatever the machine's locale.
        return float.Parse(words[index], CultureInfo.InvariantCulture);
    }

    static void Navigate(string direction)
    {
        // Navigation acts on the EventSystem's selected object; with no EventSystem or no
        // selection, nothing is sent.
        GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        if (selected == null)
        {
            Console.WriteLine("host: nothing selected");
        }
        else if (direction == "Submit")
        {
            ExecuteEvents.Execute(selected, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }
        else if (direction == "Cancel")
        {
            ExecuteEvents.Execute(selected, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);
        }
        else
        {
            // Any other word is parsed as a MoveDirection name (case-sensitive) and sent as a move
            // event.
            AxisEventData axis = new AxisEventData(EventSystem.current) { moveDir = (MoveDirection)Enum.Parse(typeof(MoveDirection), direction) };
            ExecuteEvents.Execute(selected, axis, ExecuteEvents.moveHandler);
        }
    }

    /// <summary>
    /// One frame with the pointer's touch; a new or moved touch is stationary after its frame and
    /// an ended one is gone.
    /// </summary>
    static void Frame()
    {
        // The touch also reaches Input on the frame of its Ended phase, because pointerHeld is
        // cleared only after the step.
        if (pointerHeld)
        {
            Input.SetTouches(touch);
        }
        HostScene.Step();
        // After the frame, an ended touch is dropped: pointerHeld goes false and SetTouches with
        // no touches empties the list.
        if (touch.phase == TouchPhase.Ended)
        {
            pointerHeld = false;
            Input.SetTouches();
        }
        // Ageing the touch: after "down" then "frames 3", Input sees Began once and then
        // Stationary with zero delta three times.
        touch.phase = TouchPhase.Stationary;
        touch.deltaPosition = Vector2.zero;
    }

    public static string State()
    {
        Game game = Game.Instance;
        GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        // Frame count, selected object's name or "none", the death type only after a death, the
        // run's coins and checkpoints, and the saved coins and distance.
        return string.Format(CultureInfo.InvariantCulture, "state: {0} frame={1} escape={2} selected={3} death={4} coins={5} saved={6} checkpoints={7} distance={8}",
            game.menuState, Time.frameCount, game.escapePressed, selected != null ? selected.name : "none",
            game.HasPlayerDied ? BiPed.Instance.deathType.ToString() : "none", game.thisGame.coinsCollected, Inventory.Instance.Coins.Value,
            game.thisGame.checkpointsCleared, Inventory.Instance.TotalDistanceReached.Value);
    }
}
