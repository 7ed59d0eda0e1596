/*
 * Builds the scene's gameplay key, mouse and lean actions with the Input System and turns their
 * callbacks into plain C# events. Each action is enabled as soon as it is created. Turning the
 * gameplay layout off or on disables or re-enables all eleven actions together, while other
 * layouts are only recorded as disabled. Zenject builds the manager once at scene install, and its
 * base constructor registers it in the scene container.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace ElleLia.Core.Input.Logic
{
    /// <summary>
    /// Only ControllerGameplayLayout is tied to actions here; ControllerMenuLayout is only tracked
    /// in the disabled set.
    /// </summary>
    public enum InputLayout
    {
        ControllerGameplayLayout,
        ControllerMenuLayout
    }

    /// <summary>The scene's input: the gameplay commands and which layouts are enabled.</summary>
    public interface IInputSceneManager :
        ILogicManager<ISceneContainer>
    {
        GameplayInputLayout GameplayInputLayout { get; }
        void DisableLayout(InputLayout p_layout);
        void EnableLayout(InputLayout p_layout);
        bool IsLayoutEnabled(InputLayout p_layout);
    }

    /// <summary>A command over an Input System action; the action is enabled with its layout.</summary>
    public abstract class InputCommand
    {
        public InputAction Action { get; }
        public string ActionName => Action.name;

        protected InputCommand(InputAction p_action)
        {
            Action = p_action;
            // Enabling in the constructor makes every command live from the moment it is created,
            // before any EnableLayout call.
            Action.Enable();
        }
    }

    /// <summary>A key: OnPerformed on press, OnCanceled on release.</summary>
    public class ButtonInputCommand : InputCommand
    {
        public event Action OnPerformed;
        public event Action OnCanceled;

        public ButtonInputCommand(string p_name, string p_binding) : base(new InputAction(p_name, p_binding))
        {
            // performed fires when the key goes down and canceled when it comes up, so listeners
            // get one event on press and one on release.
            Action.performed += _ => OnPerformed?.Invoke();
            Action.canceled += _ => OnCanceled?.Invoke();
        }
    }

    /// <summary>A float value: OnPerformed with each new value, 0 included when it stops.</summary>
    public class AxisInputCommand : InputCommand
    {
        public event Action<float> OnPerformed;
        public float Value => Action.ReadValue<float>();

        public AxisInputCommand(InputAction p_action) : base(p_action)
        {
            // The value is read from the callback context, which gives the reading that triggered
            // the event and not a later one.
            Action.performed += p_context => OnPerformed?.Invoke(p_context.ReadValue<float>());
            // Sending 0 on cancel lets listeners see the axis come back to rest, for example when
            // the mouse stops or q is released.
            Action.canceled += _ => OnPerformed?.Invoke(0f);
        }
    }

    /// <summary>The gameplay commands with their default bindings.</summary>
    public class GameplayInputLayout
    {
        public AxisInputCommand MouseX { get; } = new AxisInputCommand(new InputAction("Look X", "<Mouse>/delta/x"));
        public AxisInputCommand MouseY { get; } = new AxisInputCommand(new InputAction("Look Y", "<Mouse>/delta/y"));
        public ButtonInputCommand MovementMoveForward { get; } = new ButtonInputCommand("Forward", "<Keyboard>/w");
        public ButtonInputCommand MovementMoveBackward { get; } = new ButtonInputCommand("Backward", "<Keyboard>/s");
        public ButtonInputCommand MovementMoveLeft { get; } = new ButtonInputCommand("Left", "<Keyboard>/a");
        public ButtonInputCommand MovementMoveRight { get; } = new ButtonInputCommand("Right", "<Keyboard>/d");
        public ButtonInputCommand MovementCrouch { get; } = new ButtonInputCommand("Crouch", "<Keyboard>/c");
        public ButtonInputCommand MovementSprint { get; } = new ButtonInputCommand("Sprint", "<Keyboard>/leftShift");
        public ButtonInputCommand MovementWalk { get; } = new ButtonInputCommand("Walk", "<Keyboard>/leftAlt");
        public ButtonInputCommand MovementJump { get; } = new ButtonInputCommand("Jump", "<Keyboard>/space");
        /// <summary>
        /// The 1DAxis composite reads -1 while q is held and +1 while e is held.
        /// </summary>
        public AxisInputCommand MovementLean { get; } = new AxisInputCommand(Axis("Lean", "<Keyboard>/q", "<Keyboard>/e"));

        /// <summary>
        /// A new array is built on each read, listing every gameplay command, so layout toggling
        /// touches all eleven actions.
        /// </summary>
        internal IEnumerable<InputCommand> Commands => new InputCommand[]
        {
            MouseX, MouseY, MovementMoveForward, MovementMoveBackward, MovementMoveLeft, MovementMoveRight,
            MovementCrouch, MovementSprint, MovementWalk, MovementJump, MovementLean
        };

        private static InputAction Axis(string p_name, string p_negative, string p_positive)
        {
            var action = new InputAction(p_name);
            // Negative and Positive are the part names the 1DAxis composite expects.
            action.AddCompositeBinding("1DAxis").With("Negative", p_negative).With("Positive", p_positive);
            return action;
        }
    }

    public class InputSceneManager :
        LogicManager<ISceneContainer>,
        IInputSceneManager
    {
        #region Fields
        /// <summary>Every layout starts enabled.</summary>
        private readonly HashSet<InputLayout> _disabledLayouts = new HashSet<InputLayout>();
        #endregion

        public GameplayInputLayout GameplayInputLayout { get; } = new GameplayInputLayout();

        public InputSceneManager(ISceneContainer p_container) : base(p_container) { }

        #region Layouts
        public bool IsLayoutEnabled(InputLayout p_layout) => !_disabledLayouts.Contains(p_layout);

        /// <summary>A disabled layout's actions cancel what is held, then raise nothing until enabled.</summary>
        public void DisableLayout(InputLayout p_layout)
        {
            // The layout is recorded before its actions are disabled, so IsLayoutEnabled already
            // reports false for it.
            _disabledLayouts.Add(p_layout);
            if (p_layout == InputLayout.ControllerGameplayLayout)
            {
                foreach (InputCommand command in GameplayInputLayout.Commands) command.Action.Disable();
            }
        }

        public void EnableLayout(InputLayout p_layout)
        {
            // Removing a layout that is not disabled does nothing, so repeated enables are
            // harmless.
            _disabledLayouts.Remove(p_layout);
            if (p_layout == InputLayout.ControllerGameplayLayout)
            {
                foreach (InputCommand command in GameplayInputLayout.Commands) command.Action.Enable();
            }
        }
        #endregion
    }

    [CreateAssetMenu(fileName = "Input_Scene_Installer", menuName = "Installers/Input/Input Scene Installer")]
    public class InputSceneInstallerSO : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            // AsSingle with NonLazy builds the manager once when the scene installs, which is also
            // when its base constructor adds it to the scene container's elements.
            Container.Bind<IInputSceneManager>()
            .To<InputSceneManager>()
            .AsSingle()
            .NonLazy();
        }
    }
}
