// The example host: loads the test scene, then reads commands (one a line, from stdin, so a file
// can be piped in), turns them into keys, mouse and the calls other modules make, runs frames at a
// fixed step, and prints what happened. Type "help" for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElleLia.Core.Time.Data;
using ElleLia.VF.Movement.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Set once in Main before the read loop starts, so every command lambda finds the scene
        /// loaded.
        /// </summary>
        private static GameScene _scene;
        /// <summary>
        /// Counts the posted sounds already printed, so each state print lists only the sounds
        /// posted since the one before.
        /// </summary>
        private static int _soundsShown;

        /// <summary>
        /// Keys must be lowercase, because Main lowercases only the command word before looking it
        /// up; Run gets the words that follow it, and a missing word raises
        /// IndexOutOfRangeException, which Main reports.
        /// </summary>
        private static readonly Dictionary<string, (string Usage, Action<string[]> Run)> _commands = new Dictionary<string, (string, Action<string[]>)>
        {
            // Key names are passed on exactly as typed, since only the command word is lowercased.
            ["press"] = ("press <key>: hold a key (w a s d space c leftShift leftAlt q e)", p_args => _scene.Press(p_args[0])),
            ["release"] = ("release <key>", p_args => _scene.Release(p_args[0])),
            ["mouse"] = ("mouse <dx> <dy>: mouse movement in the next frame", p_args => _scene.Mouse(F(p_args, 0), F(p_args, 1))),
            ["lean"] = ("lean <axis>: -1 left, 0, 1 right", p_args => _scene.Lean(F(p_args, 0))),
            ["frames"] = ("frames <n>: run n frames of " + GameScene.FrameTime + " s", p_args => _scene.Frames(int.Parse(p_args[0]))),
            ["state"] = ("state: print the state", _ => PrintState()),
            ["ai"] = ("ai moveto|direction|rotateto|rotatetointime|position x y z, ai rotation <yaw>, ai walk|run|sprint|pause|resume|stop, ai interrupt <s>, ai event <name>", Ai),
            ["freeze"] = ("freeze on|off", p_args => _scene.Movement.ToggleFreeze(On(p_args))),
            ["adjustfoot"] = ("adjustfoot x y z: put the feet on the ground under the point", p_args => _scene.Movement.AdjustFootPosition(V(p_args, 0))),
            ["setfoot"] = ("setfoot x y z: put the animator's foot reference on the point", p_args => _scene.Movement.SetFootPosition(V(p_args, 0))),
            ["rotx"] = ("rotx <deg>: override the camera pitch", p_args => _scene.Movement.OverrideRotationX(F(p_args, 0))),
            ["roty"] = ("roty <deg>: override the body yaw", p_args => _scene.Movement.OverrideRotationY(F(p_args, 0))),
            ["rotz"] = ("rotz <deg>: override the camera roll", p_args => _scene.Movement.OverrideRotationZ(F(p_args, 0))),
            ["sprinteffect"] = ("sprinteffect on|off", p_args => _scene.Movement.SetSprintEffectActivity(On(p_args))),
            ["sensitivity"] = ("sensitivity <factor>: mouse sensitivity", p_args => _scene.Movement.SetMouseSensitivity(F(p_args, 0))),
            ["invert"] = ("invert on|off: invert the mouse Y", p_args => _scene.Movement.SetMouseYInvert(On(p_args))),
            ["disablesprint"] = ("disablesprint", _ => _scene.Movement.DisableSprint()),
            ["disablecrouch"] = ("disablecrouch", _ => _scene.Movement.DisableCrouch()),
            ["reset"] = ("reset: reset the player's speed and bob", _ => _scene.Movement.Reset()),
            ["resetforcey"] = ("resetforcey", _ => _scene.Movement.ResetForceYVelocity()),
            ["composite"] = ("composite on|off: arms sway and bob", p_args => _scene.Movement.DisableComposite = !On(p_args)),
            ["cannot"] = ("cannot rotate|sway|lean|jump: veto it from now on", Veto),
            ["timemode"] = ("timemode None|Normal", p_args => _scene.TimeManager.CurrentTimeMode = Enum.Parse<TimeMode>(p_args[0], true)),
            ["menu"] = ("menu on|off: the menu input layout", p_args => Layout(ElleLia.Core.Input.Logic.InputLayout.ControllerMenuLayout, On(p_args))),
            ["entrance"] = ("entrance: play the tutorial entrance", _ => _scene.Entrance.Play()),
            ["save"] = ("save <file>", p_args => _scene.Save.Save(p_args[0])),
            ["load"] = ("load <file>", p_args => _scene.Save.Load(p_args[0])),
            ["echo"] = ("echo <text>", p_args => Console.WriteLine(string.Join(" ", p_args))),
            ["help"] = ("help", _ => { foreach (var c in _commands.Values) Console.WriteLine("  " + c.Usage); }),
        };

        public static void Main()
        {
            _scene = GameScene.Load();
            Console.WriteLine("Scene loaded. Type help for the commands.");
            string line;
            // ReadLine returns null at the end of input, so a piped file ends the loop the same
            // way quit does.
            while ((line = Console.ReadLine()) != null)
            {
                // Text after a # is dropped and runs of spaces are collapsed; for example, "frames
                // 10  # settle" becomes the words frames and 10, while tabs are not separators.
                string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                // quit matches only in lowercase and is checked before the echo; blank and
                // comment-only lines are skipped without any output.
                if (words[0] == "quit") break;
                Console.WriteLine("> " + line.Trim());
                try
                {
                    // An unknown word throws ArgumentException so that it takes the same error
                    // path as bad arguments.
                    if (!_commands.TryGetValue(words[0].ToLowerInvariant(), out var command)) throw new ArgumentException("unknown command, type help");
                    command.Run(words.Skip(1).ToArray());
                }
                catch (Exception e) when (e is FormatException or IndexOutOfRangeException or ArgumentException or OverflowException or System.IO.IOException)
                {
                    Console.WriteLine("  error: " + e.Message);
                }
            }
        }

        #region Commands
        /// <summary>
        /// The sub-command is matched case-sensitively, and its numbers start at index 1; for
        /// example, "ai moveto 1 0 2" moves to (1, 0, 2).
        /// </summary>
        private static void Ai(string[] p_args)
        {
            var ai = _scene.AiMovement;
            switch (p_args[0])
            {
                case "moveto": ai.MoveTo(V(p_args, 1)); break;
                case "direction": ai.MoveInDirection(V(p_args, 1)); break;
                case "rotateto": ai.RotateTo(V(p_args, 1)); break;
                case "rotatetointime": ai.RotateToInTime(V(p_args, 1)); break;
                case "position": ai.SetPosition(V(p_args, 1)); break;
                // Only a yaw is taken, so the rotation is Euler(0, yaw, 0); for example, "ai
                // rotation 90" turns about Y alone.
                case "rotation": ai.SetRotation(Quaternion.Euler(0, F(p_args, 1), 0)); break;
                case "walk": ai.Walk(); break;
                case "run": ai.Run(); break;
                case "sprint": ai.Sprint(); break;
                case "pause": ai.Pause(); break;
                case "resume": ai.Resume(); break;
                case "stop": ai.Stop(); break;
                case "interrupt": ai.Interrupt(F(p_args, 1)); break;
                // The named event goes to the scene and not to the AI manager.
                case "event": _scene.AiAnimationEvent(p_args[1]); break;
                default: throw new ArgumentException("unknown ai call " + p_args[0]);
            }
        }

        private static void Veto(string[] p_args)
        {
            var movement = _scene.Movement;
            switch (p_args[0])
            {
                // Each veto appends a handler to the movement's delegate, so repeating a veto adds
                // another handler.
                case "rotate": movement.CanRotateCamera += () => false; break;
                case "sway": movement.CanSway += () => false; break;
                case "lean": movement.CanLean += () => false; break;
                case "jump": movement.CanJumpDel += () => false; break;
                default: throw new ArgumentException("nothing to veto called " + p_args[0]);
            }
        }

        private static void Layout(ElleLia.Core.Input.Logic.InputLayout p_layout, bool p_on)
        {
            if (p_on) _scene.Input.EnableLayout(p_layout);
            else _scene.Input.DisableLayout(p_layout);
        }

        /// <summary>
        /// The invariant culture makes 0.5 parse the same on any machine locale; a non-number
        /// throws FormatException.
        /// </summary>
        private static float F(string[] p_args, int p_index) => float.Parse(p_args[p_index], CultureInfo.InvariantCulture);
        /// <summary>
        /// Reads three words in a row from p_index on; fewer than three raises
        /// IndexOutOfRangeException.
        /// </summary>
        private static Vector3 V(string[] p_args, int p_index) => new Vector3(F(p_args, p_index), F(p_args, p_index + 1), F(p_args, p_index + 2));
        /// <summary>
        /// Only lowercase on and off are accepted, so ON throws ArgumentException.
        /// </summary>
        private static bool On(string[] p_args) => p_args[0] == "on" ? true : p_args[0] == "off" ? false : throw new ArgumentException("say on or off");
        #endregion

        #region State
        /// <summary>
        /// Maps an engine angle in 0..360 to -180..180 for printing; for example, 350 becomes -10
        /// while 180 stays 180.
        /// </summary>
        private static float Signed(float p_angle) => p_angle > 180 ? p_angle - 360 : p_angle;
        /// <summary>
        /// Two decimals with a dot, so printed numbers do not change with the locale.
        /// </summary>
        private static string N(float p_value) => p_value.ToString("0.00", CultureInfo.InvariantCulture);

        private static void PrintState()
        {
            GameScene scene = _scene;
            var movement = scene.Movement;
            var ai = scene.AiMovement;
            var bounds = scene.Panel<WorldBoundsUIController>();
            var animator = scene.Player.GetComponentInChildren<UnityEngine.Animator>();
            Console.WriteLine($"  frame {EngineLoop.FrameCount}, {N(Time.time)} s");
            Console.WriteLine($"  player: position {scene.Player.transform.position}, yaw {N(scene.Player.transform.eulerAngles.y)}, pitch {N(Signed(movement.CameraHolder.eulerAngles.x))}, " +
                $"camera holder y {N(movement.CameraHolder.localPosition.y)}, speed {movement.Speed} ({N(movement.SpeedModifier)} m/s), type {movement.Type}, grounded {movement.IsGrounded}, " +
                $"jumping {movement.IsJumping}, controller height {N(movement.CharacterController.height)}, enabled {movement.CharacterController.enabled}");
            // The lean is read as the roll of the camera holder's parent, which is shown signed so
            // that left and right have opposite signs.
            Console.WriteLine($"  stamina {N(scene.Stamina.GetValue())}/{N(scene.Stamina.MaxValue)}, lean {N(Signed(movement.CameraHolder.parent.localEulerAngles.z))}, " +
                $"arms {GameObject.Find("Arms Holder").transform.localPosition}, animator {animator.currentStateName ?? "-"} speed {N(animator.GetFloat("SpeedZ"))}");
            Console.WriteLine($"  effects: chromatic aberration {N(scene.PostProcessing.ChromaticAberration.Intensity)}, vignette {N(scene.PostProcessing.Vignette.Intensity)}");
            Console.WriteLine($"  crates: pushed velocity {scene.Crate.velocity}, kinematic velocity {scene.KinematicCrate.velocity}");
            Console.WriteLine($"  ai: position {scene.Ai.transform.position}, yaw {N(scene.Ai.transform.eulerAngles.y)}, moving {ai.IsMoving}, reached {ai.IsReached}, paused {ai.IsPaused}, " +
                $"agent speed {N(ai.Agent.speed)}, agent {(ai.Agent.enabled ? "on" : "off")}, obstacle {(ai.Obstacle.enabled ? "on" : "off")}");
            Console.WriteLine($"  hud: stamina width {N(GameObject.Find("Stamina Fill").GetComponent<Image>().rectTransform.sizeDelta.x)}, " +
                $"pointer alpha {N(GameObject.Find("Stamina Pointer").GetComponent<CanvasGroup>().alpha)}, " +
                $"world bounds \"{GameObject.Find("World Bounds Text").GetComponent<TextMeshProUGUI>().text}\" shown {bounds.IsShown}");
            Console.WriteLine($"  tutorial note: {scene.Notes.CurrentText ?? "(none left)"}");
            // Skipping the sounds already shown prints only those posted since the last state
            // print.
            foreach (var posted in AkSoundEngine.Posted.Skip(_soundsShown))
            {
                Console.WriteLine($"  sound: {posted.EventName} on {posted.ObjectName} [{string.Join(", ", posted.Switches.Select(p_switch => p_switch.Key + "=" + p_switch.Value))}]");
            }
            // The count is stored after printing, so the next print starts where this one stopped.
            _soundsShown = AkSoundEngine.Posted.Count;
            Console.WriteLine($"  events: moved {scene.MovedCount}, jumped {scene.JumpedCount}, grounded {scene.GroundedCount}, fall damage [{string.Join(", ", scene.FallDamages.Select(N))}], " +
                $"lean zeroed {scene.LeanZeroedCount}, move type changed {scene.MoveTypeChangedCount}");
        }
        #endregion
    }
}
