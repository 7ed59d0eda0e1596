/*
 * Writes the scene's savable elements to one JSON file and restores them from it. Save gives each
 * element that allows saving a fresh SaveRegister to fill by slot, then stores the registers under
 * the elements' ids. Load reads the file back and hands each element the register stored under its
 * id. Elements are matched by SaveRegisterID, not by position.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Save.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Save.Logic
{
    /// <summary>An element whose state goes into the save file under its register id.</summary>
    public interface ISavableObjectManager
    {
        /// <summary>
        /// Key of the element's register in the file. If two elements share an id, only the later
        /// one's values remain after Save.
        /// </summary>
        string SaveRegisterID { get; }
        bool CanSaveObject { get; }
        void Save(ISaveRegisterController p_register);
        void Load(ILoadRegisterController p_register);
    }

    /// <summary>Saves the scene's savable elements to a file and loads them back.</summary>
    public interface ISaveSceneManager :
        ILogicManager<ISceneContainer>
    {
        void Save(string p_path);
        void Load(string p_path);
    }

    public class SaveSceneManager : LogicManager<ISceneContainer>, ISaveSceneManager
    {
        public SaveSceneManager(ISceneContainer p_container) : base(p_container) { }

        #region Save Load
        /// <summary>One JSON file: each savable element's register (objects' too) by its id.</summary>
        public void Save(string p_path)
        {
            var registers = new Dictionary<string, SaveRegister>();
            foreach (ISavableObjectManager element in Container.GetElements<ISavableObjectManager>(true))
            {
                // A skipped element gets no entry, so a later Load leaves its state as it is.
                if (!element.CanSaveObject) continue;
                var register = new SaveRegister();
                element.Save(register);
                registers[element.SaveRegisterID] = register;
            }
            // Each register's slot numbers become JSON property names, each value is written as
            // the JSON it was stored as, and an existing file is replaced.
            File.WriteAllText(p_path, JsonSerializer.Serialize(registers));
        }

        public void Load(string p_path)
        {
            // The whole file is parsed before any element loads, so malformed JSON throws before
            // any element's state changes.
            var registers = JsonSerializer.Deserialize<Dictionary<string, SaveRegister>>(File.ReadAllText(p_path));
            foreach (ISavableObjectManager element in Container.GetElements<ISavableObjectManager>(true))
            {
                // An element without an entry keeps its current state. A slot it asks for but
                // never wrote throws KeyNotFoundException from GetValue.
                if (registers.TryGetValue(element.SaveRegisterID, out SaveRegister register)) element.Load(register);
            }
        }
        #endregion
    }

    [CreateAssetMenu(fileName = "Save_Scene_Installer", menuName = "Installers/Save/Save Scene Installer")]
    public class SaveSceneInstallerSO : ScriptableObjectInstaller
    {
        public override void InstallBindings() => Container.Bind<ISaveSceneManager>().To<SaveSceneManager>().AsSingle().NonLazy();
    }
}
