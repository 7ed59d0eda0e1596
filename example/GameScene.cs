// The example host's scene: it does the engine's part of loading the movement test scene (objects,
// components, serialized fields, installer assets) and runs its frames. The tests use it too.
using System;
using System.Collections.Generic;
using Cinemachine;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Animator.Logic;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Statistics.Data;
using ElleLia.Core.Statistics.Logic;
using ElleLia.Core.Time.Logic;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Movement.Logic;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Terrain.Data;
using ElleLia.VF.Terrain.Logic;
using ElleLia.VF.Tutorial.Entrance.Logic;
using ElleLia.VF.Tutorial.Notes.Logic;
using ElleLia.VF.Visualization.Logic;
using ElleLia.VF.Movement.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Zenject;
using InputSystem = UnityEngine.InputSystem.InputSystem;

namespace Example
{
    /// <summary>
    /// The test scene: ground, a steep slope, a ledge, a two-texture terrain, a wooden floor piece,
    /// world-bounds walls, two crates, the player, one AI and the HUD panels.
    /// </summary>
    public class GameScene
    {
        #region Fields
        /// <summary>The host runs fixed frames of this length.</summary>
        public const float FrameTime = 0.02f;
        #endregion

        #region Scene
        public GameObject Player { get; private set; }
        public GameObject Ai { get; private set; }
        public Rigidbody Crate { get; private set; }
        public Rigidbody KinematicCrate { get; private set; }
        public MovementPlayerManager Movement { get; private set; }
        public MovementAiManager AiMovement { get; private set; }
        public IInputSceneManager Input { get; private set; }
        public ITimeProjectManager TimeManager { get; private set; }
        public PostProcessingSceneManager PostProcessing { get; private set; }
        public ITutorialEntranceSceneManager Entrance { get; private set; }
        public TutorialNotesSceneManager Notes { get; private set; }
        public HUDSceneManager Hud { get; private set; }
        public ISaveSceneManager Save { get; private set; }
        public IExhaustibleStatistic Stamina { get; private set; }
        #endregion

        #region Events Seen
        public int MovedCount, JumpedCount, GroundedCount, LeanZeroedCount, MoveTypeChangedCount;
        public readonly List<float> FallDamages = new List<float>();
        #endregion

        /// <summary>Loads the scene alone and runs its first frame (Awake, Start).</summary>
        public static GameScene Load()
        {
            // Build runs before the first frame so that every component, with its serialized
            // fields already set, exists when Awake and Start run. Collect runs after that frame
            // because it reads the managers the installers made. Each call starts from a new
            // instance, so the event counters begin at zero.
            EngineLoop.Reset();
            var scene = new GameScene();
            scene.Build();
            EngineLoop.Frame(FrameTime);
            scene.Collect();
            return scene;
        }

        #region Engine Part
        /// <summary>
        /// Runs p_count fixed frames of FrameTime each, one after another; zero or a negative count
        /// runs none.
        /// </summary>
        public void Frames(int p_count)
        {
            for (int i = 0; i < p_count; i++) EngineLoop.Frame(FrameTime);
        }

        /// <summary>
        /// The key name is appended to the keyboard path, so Press("space") presses
        /// "&lt;Keyboard&gt;/space".
        /// </summary>
        public void Press(string p_key) => InputSystem.Press("<Keyboard>/" + p_key);
        public void Release(string p_key) => InputSystem.Release("<Keyboard>/" + p_key);

        /// <summary>The mouse moves by this much in the next frame.</summary>
        public void Mouse(float p_x, float p_y)
        {
            InputSystem.SetControl("<Mouse>/delta/x", p_x);
            InputSystem.SetControl("<Mouse>/delta/y", p_y);
        }

        /// <summary>The lean axis, from its two keys: below 0 holds Q, above 0 holds E.</summary>
        public void Lean(float p_axis)
        {
            // Only the sign counts: -0.3 and -1 both hold Q fully and release E, and 0 releases
            // both keys.
            InputSystem.SetControl("<Keyboard>/q", p_axis < 0 ? 1 : 0);
            InputSystem.SetControl("<Keyboard>/e", p_axis > 0 ? 1 : 0);
        }

        /// <summary>The engine firing an animation event of the AI's animator.</summary>
        public void AiAnimationEvent(string p_name) => Ai.GetComponentInChildren<UnityEngine.Animator>().gameObject.SendMessage("AnimEvent", p_name);

        /// <summary>
        /// Returns the first HUD controller of type T, or null when none matches.
        /// </summary>
        public T Panel<T>() where T : PanelController => Hud.Controllers.Find(p_controller => p_controller is T) as T;
        #endregion

        #region Building
        private void Build()
        {
            // The project context gets the project container installer and the time installer
            // asset; the scene context below gets the scene container installer and the eight
            // scene installer assets.
            var project = new GameObject("Project Context");
            Context(project.AddComponent<ProjectContext>(), project.AddComponent<ProjectContainerInstaller>(),
                Resources.Load<TimeProjectInstallerSO>("Time/Time_Project_Installer"));

            var sceneContext = new GameObject("Scene Context");
            Context(sceneContext.AddComponent<SceneContext>(), sceneContext.AddComponent<SceneContainerInstaller>(),
                Resources.Load<MovementSceneInstallerSO>("Movement/Movement_Scene_Installer"),
                Resources.Load<InputSceneInstallerSO>("Input/Input_Scene_Installer"),
                Resources.Load<TerrainSceneInstallerSO>("Terrain/Terrain_Scene_Installer"),
                Resources.Load<PostProcessingSceneInstallerSO>("Visualization/PostProcessing_Scene_Installer"),
                Resources.Load<TutorialEntranceSceneInstallerSO>("Tutorial/Tutorial_Entrance_Installer"),
                Resources.Load<TutorialNotesSceneInstallerSO>("Tutorial/Tutorial_Notes_Installer"),
                Resources.Load<HUDSceneInstallerSO>("UI/HUD_Scene_Installer"),
                Resources.Load<SaveSceneInstallerSO>("Save/Save_Scene_Installer"));

            BuildLevel();
            BuildPlayer();
            BuildAi();
            BuildHud();
        }

        /// <summary>
        /// Adds one MonoInstaller and any number of ScriptableObjectInstallers; because of params,
        /// an empty list is allowed.
        /// </summary>
        private static void Context(Context p_context, MonoInstaller p_installer, params ScriptableObjectInstaller[] p_installers)
        {
            p_context.Installers.Add(p_installer);
            p_context.ScriptableObjectInstallers.AddRange(p_installers);
        }

        private void BuildLevel()
        {
            // Centre y -0.5 and height 1 put the ground's top at y 0, spanning x and z from -20 to
            // 20.
            Box("Ground", "Ground", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
            // The ledge's top is at y 6 around (10, -10); the slope, 60° steep, rises toward +x around (-10, -10).
            Box("Ledge", "Ground", new Vector3(10, 3, -10), new Vector3(4, 6, 4));
            // Box sets only position and collider size, so the rotation is applied to the returned
            // object afterwards.
            Box("Steep Slope", "Ground", new Vector3(-10, 1.5f, -10), new Vector3(6, 0.5f, 4)).transform.rotation = Quaternion.Euler(0, 0, 60);
            // At z 25 with size 10, the floor spans z 20 to 30 and continues the ground to the
            // north. It is the only box with a Surface, configured with the wood asset.
            Box("Wooden Floor", "Ground", new Vector3(0, -0.5f, 25), new Vector3(10, 1, 10)).AddComponent<Surface>()
                .SetField("_config", Resources.Load<SurfaceDataSO>("Terrain/Wood_Surface"));

            // Terrain west of the ground: grass (layer 0) to the south, dirt (layer 1) to the north.
            var terrainObject = new GameObject("Terrain", typeof(UnityEngine.Terrain), typeof(TerrainCollider)) { layer = LayerMask.NameToLayer("Terrain") };
            // Positioned at (-60, 0, -20) with size 40, the terrain covers x -60 to -20 and z -20
            // to 20, so its east edge meets the ground's west edge at x -20.
            terrainObject.transform.position = new Vector3(-60, 0, -20);
            TerrainData terrainData = terrainObject.GetComponent<UnityEngine.Terrain>().terrainData;
            terrainData.size = new Vector3(40, 10, 40);
            // No heights are set; the resolution of 2 keeps the heightmap as small as it can be.
            terrainData.heightmapResolution = 2;
            // The alphamap is indexed [z, x, layer], so row 0 (south) is all layer 0 and row 1
            // (north) is all layer 1.
            terrainData.SetAlphamaps(0, 0, new float[,,] { { { 1, 0 }, { 1, 0 } }, { { 0, 1 }, { 0, 1 } } });

            // At z -20.5 with depth 1, this wall spans z -21 to -20, just past the ground's south
            // edge. The climb wall sits past the east edge, and the untagged wall sits past the
            // wooden floor's far edge at z 30.
            Box("Water Bound", "World_Bounds", new Vector3(0, 1, -20.5f), new Vector3(40, 4, 1)).tag = "Water_Bound";
            Box("Climb Bound", "World_Bounds", new Vector3(20.5f, 1, 0), new Vector3(1, 4, 40)).tag = "Climb_Bound";
            Box("Bound", "World_Bounds", new Vector3(0, 1, 30.5f), new Vector3(40, 4, 1));

            // A unit box centred at y 0.5 rests on the ground top. Both crates are on the Pushable
            // layer, which the player's push mask selects.
            Crate = Box("Crate", "Pushable", new Vector3(6, 0.5f, 10), Vector3.one).AddComponent<Rigidbody>();
            // This crate stands 3 units east of the other; setting isKinematic stops physics from
            // moving it.
            KinematicCrate = Box("Kinematic Crate", "Pushable", new Vector3(9, 0.5f, 10), Vector3.one).AddComponent<Rigidbody>();
            KinematicCrate.isKinematic = true;
        }

        /// <summary>
        /// Only a collider is made, with no renderer; the collider is centred on the object, so
        /// p_center is the box's centre.
        /// </summary>
        private static GameObject Box(string p_name, string p_layer, Vector3 p_center, Vector3 p_size)
        {
            var box = new GameObject(p_name) { layer = LayerMask.NameToLayer(p_layer) };
            box.transform.position = p_center;
            box.AddComponent<BoxCollider>().size = p_size;
            return box;
        }

        private void BuildPlayer()
        {
            // The player starts at y 1, and its Model child at local -1 sits at world y 0, on the
            // ground top.
            Player = new GameObject("Player") { layer = LayerMask.NameToLayer("Player") };
            Player.transform.position = new Vector3(0, 1, 0);
            CharacterController controller = Player.AddComponent<CharacterController>();
            controller.radius = 0.4f;
            // Lean Pivot, Camera Holder and Arms Holder nest, so leaning moves the camera and arms
            // with it. At the start, the camera is at world y 1.6 and the arms are at y 1.3, 0.3
            // forward.
            Transform leanPivot = Child(Player.transform, "Lean Pivot", Vector3.zero);
            Transform cameraHolder = Child(leanPivot, "Camera Holder", new Vector3(0, 0.6f, 0));
            Child(cameraHolder, "Virtual Camera", Vector3.zero).gameObject.AddComponent<CinemachineVirtualCamera>();
            Transform armsHolder = Child(cameraHolder, "Arms Holder", new Vector3(0, -0.3f, 0.3f));
            Child(Player.transform, "Model", Vector3.down).gameObject.AddComponent<UnityEngine.Animator>();

            Player.AddComponent<MovementPlayerInstaller>()
                .SetField("_leanPivot", leanPivot)
                .SetField("_armsHolder", armsHolder)
                .SetField("_pushCollisionMask", (LayerMask)LayerMask.GetMask("Pushable"))
                .SetField("_pushCollisionForce", 2f);
            Player.AddComponent<AnimatorObjectInstaller>();
            // These two lines look up components this method never adds, so they must run after
            // the AddComponent calls above.
            Player.GetComponent<ObjectInstaller>().SetField("_isPlayer", true);
            Player.GetComponent<StatisticsObjectInstaller>().SetField("_data", Resources.Load<StatisticsDataSO>("Statistics/Player_Statistics"));
        }

        private void BuildAi()
        {
            Ai = new GameObject("AI");
            // (-24, 0, 4) lies inside the terrain's x and z range, so the AI starts on the terrain
            // rather than the box ground.
            Ai.transform.position = new Vector3(-24, 0, 4);
            Ai.AddComponent<MovementAiInstaller>().SetField("_locomotionAnimations", Resources.Load<LocomotionAnimationsDataSO>("Animator/Locomotion_Animations"));
            Ai.AddComponent<NavMeshObstacle>();
            Ai.AddComponent<AnimatorObjectInstaller>();
            // Unlike the player's model, the AI's model is placed at its object's origin.
            GameObject model = Child(Ai.transform, "Model", Vector3.zero).gameObject;
            model.AddComponent<UnityEngine.Animator>();
        }

        private static Transform Child(Transform p_parent, string p_name, Vector3 p_localPosition)
        {
            // SetParent keeps the world position, so localPosition is set afterwards to make the
            // offset relative to the parent.
            Transform child = new GameObject(p_name).transform;
            child.SetParent(p_parent);
            child.localPosition = p_localPosition;
            return child;
        }

        /// <summary>The two HUD panels: stamina (fill and pointer) and the world-bounds warning (icon and text).</summary>
        private static void BuildHud()
        {
            // The fill is 200 by 20.
            Image fill = UiObject("Stamina Fill").AddComponent<Image>();
            fill.rectTransform.sizeDelta = new Vector2(200, 20);
            CanvasGroup pointer = UiObject("Stamina Pointer").AddComponent<CanvasGroup>();
            // The pointer group starts hidden. The stamina panel starts at alpha 1 and the
            // world-bounds panel at 0.
            pointer.alpha = 0;
            Panel("Stamina_Panel", 1, Element(("Fill", fill), ("Pointer", pointer)));

            GameObject label = UiObject("World Bounds Text");
            // One object serves both as the icon, through its transform, and as the text, in two
            // separate panel elements.
            Panel("World_Bounds_Panel", 0, Element(("Icon", label.transform)), Element(("Text", label.AddComponent<TextMeshProUGUI>())));
        }

        /// <summary>
        /// The object is created with a RectTransform, so UI components added to it have one.
        /// </summary>
        private static GameObject UiObject(string p_name) => new GameObject(p_name, typeof(RectTransform));

        private static void Panel(string p_name, float p_alpha, params PanelElement[] p_elements)
        {
            GameObject panel = UiObject(p_name);
            panel.AddComponent<CanvasGroup>().alpha = p_alpha;
            // PanelReferences receives the elements in the order they were passed.
            panel.AddComponent<PanelReferences>().SetField("_panelElements", p_elements);
        }

        private static PanelElement Element(params (string Key, Component Component)[] p_references)
        {
            PanelElement element = UiObject("Panel Element").AddComponent<PanelElement>();
            // Each key and component pair becomes a Reference; ConvertAll keeps the order, and an
            // empty argument list gives an empty array.
            return element.SetField("_references", Array.ConvertAll(p_references, p_reference => new PanelElement.Reference { Key = p_reference.Key, Component = p_reference.Component }));
        }
        #endregion

        /// <summary>Finds what the installers made, and counts the player's events.</summary>
        private void Collect()
        {
            ProjectContainer project = ProjectContainer.Instance;
            SceneContainer scene = project.CurrentScene;
            Movement = project.Player.GetElement<MovementPlayerManager>(false);
            // The AI manager is read from its installer, not looked up in a container.
            AiMovement = Ai.GetComponent<MovementAiInstaller>().AiManager;
            Input = scene.GetElement<IInputSceneManager>(false);
            TimeManager = project.GetElement<ITimeProjectManager>(false);
            PostProcessing = scene.GetElement<PostProcessingSceneManager>(false);
            Entrance = scene.GetElement<ITutorialEntranceSceneManager>(false);
            Notes = scene.GetElement<TutorialNotesSceneManager>(false);
            Hud = scene.GetElement<HUDSceneManager>(false);
            Save = scene.GetElement<ISaveSceneManager>(false);
            // Stamina is the player's exhaustible statistic whose ID is the movement config's
            // stamina constant.
            Stamina = project.Player.GetElement<IStatisticsObjectManager>(false).GetExhaustibleStatistic(new ElleLia.Helpers.UintID(ElleLia.VF.Movement.Data.MovementSceneConfigSO.STAMINA_POINTS_STAT_ID));

            // Each handler is subscribed once per loaded scene. The moved argument is ignored, and
            // OnFall appends every value it passes to FallDamages.
            Movement.OnMoved += _ => MovedCount++;
            Movement.OnJumped += () => JumpedCount++;
            Movement.OnGrounded += () => GroundedCount++;
            Movement.OnLeanZeroed += () => LeanZeroedCount++;
            Movement.OnMoveTypeChanged += () => MoveTypeChangedCount++;
            Movement.OnFall += FallDamages.Add;
        }
    }

    /// <summary>
    /// SetField returns its target, so calls can chain, as they do in BuildPlayer.
    /// </summary>
    public static class SerializedFieldExtensions
    {
        /// <summary>Sets a serialized field as the engine does when it loads the scene.</summary>
        public static T SetField<T>(this T p_target, string p_field, object p_value) where T : Component
        {
            // The value is passed as object, so its type must match the named field itself.
            Resources.SetSerializedField(p_target, p_field, p_value);
            return p_target;
        }
    }
}
