/*
 * Walks the player through an ordered list of tutorial notes, with one active at a time.
 * InitializeElement activates the first note. When the active note raises OnDestroyed, the handler
 * deactivates it and activates the next, until the index passes the end and CurrentNote becomes
 * null. DisposeElement deactivates any note still active.
 */
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Tutorial.Notes.Logic
{
    /// <summary>Activates the notes on the player one after another, each until it is destroyed.</summary>
    public class TutorialNotesSceneManager : LogicManager<ISceneContainer>, ILogicManager
    {
        #region Fields
        private readonly List<TutorialNoteSO> _notes;
        private int _index;
        #endregion

        /// <summary>The active note; null when none is left.</summary>
        public TutorialNoteSO CurrentNote { get; private set; }
        public string CurrentText => CurrentNote?.GetDisplayText();

        public TutorialNotesSceneManager(ISceneContainer p_container, List<TutorialNoteSO> p_notes) : base(p_container) => _notes = p_notes;

        #region Life Cycle
        public void InitializeElement() => Activate(0);

        public void DisposeElement()
        {
            // Skipped once the list is finished, because there is no note left to deactivate.
            if (CurrentNote != null) Deactivate();
        }
        #endregion

        #region Notes
        private void Activate(int p_index)
        {
            _index = p_index;
            // Past the end, CurrentNote becomes null and stays null, and an empty list leaves it
            // null from the start. A null entry in the list also ends the sequence here.
            CurrentNote = p_index < _notes.Count ? _notes[p_index] : null;
            if (CurrentNote == null) return;
            // Subscribed before Activate, so a note that calls Destroy while activating already
            // moves the sequence on.
            CurrentNote.OnDestroyed += NoteDestroyedHandler;
            CurrentNote.Activate(Container.Project.Player);
        }

        private void Deactivate()
        {
            // Unsubscribed first, so the note raising OnDestroyed again while deactivating, or
            // later, no longer advances the sequence.
            CurrentNote.OnDestroyed -= NoteDestroyedHandler;
            CurrentNote.Deactivate(Container.Project.Player);
        }

        private void NoteDestroyedHandler()
        {
            Deactivate();
            // Steps by position, so the order follows the list even when the same note asset
            // appears twice.
            Activate(_index + 1);
        }
        #endregion
    }

    [CreateAssetMenu(menuName = "Installers/Tutorial/Tutorial Notes Scene Installer")]
    public class TutorialNotesSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private List<TutorialNoteSO> _notes;

        public override void InstallBindings() => Container.Bind<TutorialNotesSceneManager>().AsSingle().WithArguments(_notes).NonLazy();
    }
}
