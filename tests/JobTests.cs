/*
 * Drives the example game scene with key presses, mouse input and frame steps, then asserts what
 * each job expects of movement, look, stamina, footstep audio, saving, AI and UI. Every test gets
 * its own scene from GameScene.Load through the field initializer, because xUnit builds a new
 * class instance for each test. A test feeds input through Press, Release, Mouse and Lean, steps
 * Frames, and reads state back. Tests share static state such as ProjectContainer.Instance and
 * AkSoundEngine.Posted, so the assembly turns off parallel test runs.
 */
using System.Linq;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Time.Data;
using ElleLia.VF.Movement.Data;
using ElleLia.VF.Movement.Logic;
using ElleLia.VF.Movement.Presentation;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class GameSceneKeys
    {
        /// <summary>
        /// Presses and then releases a key without stepping any frame between the two calls; the
        /// tests use it for the toggle keys leftAlt, c and space.
        /// </summary>
        internal static void Tap(this GameScene p_scene, string p_key)
        {
            p_scene.Press(p_key);
            p_scene.Release(p_key);
        }
    }

    /// <summary>One test a job of jobs.md, through the example's scene and frames.</summary>
    public class JobTests
    {
        /// <summary>
        /// A fresh scene for every fact, since xUnit creates a new JobTests instance per test.
        /// </summary>
        private readonly GameScene _scene = GameScene.Load();

        /// <summary>
        /// Keeps a key down for p_frames steps and then lets it go, so the frame count sets how far
        /// a movement runs.
        /// </summary>
        private void Hold(string p_key, int p_frames)
        {
            _scene.Press(p_key);
            _scene.Frames(p_frames);
            _scene.Release(p_key);
        }

        [Fact]
        public void SceneSetUp_OneMovementSceneManagerHoldsTheConfigAsset()
        {
            // The test requires exactly one movement scene manager. Its config must be the asset
            // loaded from Resources, and the scene's movement component must hold that same object
            // by reference.
            var managers = ProjectContainer.Instance.CurrentScene.GetElements<IMovementSceneManager>(false).ToList();

            Assert.Single(managers);
            Assert.Same(Resources.Load<MovementSceneConfigSO>("Movement/Movement_Scene_Config"), managers[0].Config);
            Assert.Same(managers[0].Config, _scene.Movement.SceneConfig);
            // The minimum fall-damage speed of 8 is the threshold the fall-damage rule test
            // subtracts.
            Assert.Equal(8, managers[0].Config.MinFallDamageVelocity);
        }

        [Fact]
        public void Walking_MovesInTheFacingFrameAtTheStatSpeed_WalkToggleSlows_OppositeKeysCancel()
        {
            // With a yaw of 90, forward points along world +x, so holding w must move the player
            // along x while z stays near zero.
            _scene.Movement.OverrideRotationY(90);
            Hold("w", 50);
            // At the default speed the modifier equals the stat speed of 4, and 50 frames of w
            // raise the moved event 50 times.
            Assert.Equal(4f, _scene.Movement.SpeedModifier, 2);
            Assert.True(_scene.Player.transform.position.x > 2.5f && Mathf.Abs(_scene.Player.transform.position.z) < 0.01f);
            Assert.Equal(50, _scene.MovedCount);

            // Holding w and s together must cancel to a zero move vector.
            _scene.Press("w");
            _scene.Press("s");
            Assert.Equal(Vector2.zero, _scene.Movement.MoveInput);
            _scene.Release("s");
            // leftAlt toggles walking; after 40 frames the modifier settles at 4 × 0.4 = 1.6.
            _scene.Tap("leftAlt");
            _scene.Frames(40);
            Assert.Equal(MoveSpeed.Walk, _scene.Movement.Speed);
            Assert.Equal(4f * 0.4f, _scene.Movement.SpeedModifier, 2);

            _scene.Release("w");
            // A second leftAlt tap turns walking off again, and holding d with w still gives the
            // plain modifier of 4, so a diagonal input leaves the speed stat unchanged.
            _scene.Tap("leftAlt");
            _scene.Frames(20);
            _scene.Press("d");
            Hold("w", 50);
            Assert.Equal(4f, _scene.Movement.SpeedModifier, 2);
        }

        [Fact]
        public void Sprint_SpeedsUpDrainsStaminaAndTweensTheEffect()
        {
            // Turns the sprint screen effect on so the chromatic aberration tween can be checked.
            _scene.Movement.SetSprintEffectActivity(true);
            _scene.Press("w");
            _scene.Press("leftShift");
            _scene.Frames(40);

            Assert.Equal(MoveSpeed.Sprint, _scene.Movement.Speed);
            Assert.Equal(4f * 1.8f, _scene.Movement.SpeedModifier, 2);
            // Stamina drains at 20 per second, so 40 frames of FrameTime each are taken off the
            // full 100.
            Assert.Equal(100f - 20f * GameScene.FrameTime * 40, _scene.Stamina.GetValue(), 1);
            // 0.25 is the sprint aberration target, and the animator's SpeedZ reaches 1 while
            // sprinting.
            Assert.Equal(0.25f, _scene.PostProcessing.ChromaticAberration.Intensity, 3);
            Assert.Equal(1f, _scene.Player.GetComponentInChildren<UnityEngine.Animator>().GetFloat("SpeedZ"));

            // A leftAlt tap while shift is held leaves the sprint in place. Releasing shift and
            // stepping 20 frames returns to the default speed and tweens the aberration back to
            // zero.
            _scene.Tap("leftAlt");
            Assert.Equal(MoveSpeed.Sprint, _scene.Movement.Speed);
            _scene.Release("leftShift");
            _scene.Frames(20);
            Assert.Equal(MoveSpeed.Default, _scene.Movement.Speed);
            Assert.Equal(0f, _scene.PostProcessing.ChromaticAberration.Intensity, 3);
        }

        [Fact]
        public void Crouch_ShrinksTheControllerLowersTheCameraAndStandsUpAgain()
        {
            // After a c tap and 20 frames, the controller height is 0.85 and its center y is -(2 -
            // 0.85) / 2 = -0.575. The camera holder drops by the 1.15 difference, from 0.6 to
            // -0.55.
            _scene.Tap("c");
            _scene.Frames(20);

            Assert.Equal(MoveType.Crouch, _scene.Movement.Type);
            Assert.Equal(0.85f, _scene.Movement.CharacterController.height, 3);
            Assert.Equal(-(2f - 0.85f) / 2, _scene.Movement.CharacterController.center.y, 3);
            Assert.Equal(0.6f - 1.15f, _scene.Movement.CameraHolder.localPosition.y, 2);
            Assert.Equal(0.25f, _scene.PostProcessing.Vignette.Intensity, 3);
            Hold("w", 50);
            // Walking while crouched gives 4 × 0.6 = 2.4.
            Assert.Equal(4f * 0.6f, _scene.Movement.SpeedModifier, 2);

            _scene.Tap("c");
            _scene.Frames(20);
            Assert.Equal(MoveType.Default, _scene.Movement.Type);
            Assert.Equal(2f, _scene.Movement.CharacterController.height, 3);
            Assert.Equal(0.6f, _scene.Movement.CameraHolder.localPosition.y, 2);
            // Crouching and standing up each raise the move-type-changed event, so the count is 2.
            Assert.Equal(2, _scene.MoveTypeChangedCount);
        }

        [Fact]
        public void Jump_PaysStaminaRisesAndLands()
        {
            float launch = 0;
            // Records the force velocity y at the moment OnJumped is raised.
            _scene.Movement.OnJumped += () => launch = _scene.Movement.ForceVelocity.y;
            _scene.Frames(10);
            _scene.Tap("space");
            _scene.Frames(5);
            // Five frames after the tap, the camera holder sits 0.05 below its 0.6 rest height.
            Assert.Equal(0.6f - 0.05f, _scene.Movement.CameraHolder.localPosition.y, 2);
            _scene.Frames(10);
            // The launch speed follows v = sqrt(2gh) with g 9.81 and a height of 1.2, about 4.85.
            Assert.Equal(Mathf.Sqrt(2 * 9.81f * 1.2f), launch, 3);
            var animator = _scene.Player.GetComponentInChildren<UnityEngine.Animator>();

            Assert.Equal(1, _scene.JumpedCount);
            // One jump costs 10 of the 100 stamina.
            Assert.Equal(90f, _scene.Stamina.GetValue());
            Assert.True(_scene.Movement.IsJumping && _scene.Player.transform.position.y > 1.3f);
            Assert.Equal("JumpStart", animator.currentStateName);

            // After 60 more frames the player has landed: one grounded event, the JumpFinish
            // state, the camera back at 0.6 and the body at y 1.
            _scene.Frames(60);
            Assert.False(_scene.Movement.IsJumping);
            Assert.Equal(1, _scene.GroundedCount);
            Assert.Equal("JumpFinish", animator.currentStateName);
            Assert.Equal(0.6f, _scene.Movement.CameraHolder.localPosition.y, 2);
            Assert.Equal(1f, _scene.Player.transform.position.y, 1);
        }

        [Fact]
        public void Look_MouseTurnsBodyAndCamera_LeanTiltsAndZeroes()
        {
            // A mouse x of 100 gives 6 degrees of yaw and a y of -50 gives 3 degrees of pitch, a
            // factor of 0.06 per unit at the default sensitivity.
            _scene.Mouse(100, -50);
            _scene.Frames(1);
            Assert.Equal(6f, _scene.Player.transform.eulerAngles.y, 2);
            Assert.Equal(3f, _scene.Movement.CameraHolder.eulerAngles.x, 2);

            // With the time mode set to None, the same mouse move leaves the yaw at 6.
            _scene.TimeManager.CurrentTimeMode = TimeMode.None;
            _scene.Mouse(100, 0);
            _scene.Frames(1);
            Assert.Equal(6f, _scene.Player.transform.eulerAngles.y, 2);

            _scene.TimeManager.CurrentTimeMode = TimeMode.Normal;
            // Lean(-1) tilts the camera holder's parent to 12 degrees on z within 30 frames.
            // Lean(0) brings it back, clears IsLeanOut and raises the lean-zeroed event once.
            _scene.Lean(-1);
            _scene.Frames(30);
            Assert.Equal(12f, _scene.Movement.CameraHolder.parent.localEulerAngles.z, 1);
            _scene.Lean(0);
            _scene.Frames(30);
            Assert.False(_scene.Movement.IsLeanOut);
            Assert.Equal(1, _scene.LeanZeroedCount);
        }

        [Fact]
        public void PlayerFootsteps_SetTheSurfaceOrTerrainSwitchThenPost()
        {
            // z 21 puts the player over a surface whose Surface switch is Wood, and (-30, 0, -10)
            // puts it over ground whose switch is Grass.
            _scene.Movement.AdjustFootPosition(new Vector3(0, 0, 21));
            Hold("w", 60);
            Assert.Equal("Wood", AkSoundEngine.Posted.Last().Switches["Surface"]);

            _scene.Movement.AdjustFootPosition(new Vector3(-30, 0, -10));
            // Clearing the posted list first means the second check sees only the steps taken on
            // grass.
            AkSoundEngine.Reset();
            Hold("w", 60);
            Assert.All(AkSoundEngine.Posted, p => Assert.Equal(("Play_Footstep", "Player", "Grass"), (p.EventName, p.ObjectName, p.Switches["Surface"])));
            // Assert.All passes on an empty list, so this check makes sure some footsteps were
            // actually posted.
            Assert.NotEmpty(AkSoundEngine.Posted);
        }

        [Fact]
        public void Entrance_FreezesDuringTheAnimationThenFreesAndReseedsTheRotation()
        {
            // w is held while the entrance plays. During the animation the controller and the
            // gameplay layout must both be off.
            _scene.Press("w");
            _scene.Entrance.Play();
            _scene.Frames(10);
            Assert.False(_scene.Movement.CharacterController.enabled);
            Assert.False(_scene.Input.IsLayoutEnabled(InputLayout.ControllerGameplayLayout));
            _scene.Release("w");
            // A yaw set during the animation must carry over once it ends: after 50 frames, a
            // 50-unit mouse move gives 30 + 3 = 33 degrees, and z is still 0.
            _scene.Player.transform.eulerAngles = new Vector3(0, 30, 0);
            _scene.Frames(50);

            Assert.True(_scene.Movement.CharacterController.enabled);
            Assert.True(_scene.Input.IsLayoutEnabled(InputLayout.ControllerGameplayLayout));
            Assert.Equal(0f, _scene.Player.transform.position.z, 3);
            _scene.Mouse(50, 0);
            _scene.Frames(1);
            Assert.Equal(33f, _scene.Player.transform.eulerAngles.y, 2);
        }

        [Fact]
        public void SaveAndLoad_RestorePositionPitchAndYaw()
        {
            // Saves a position, a pitch of -20 and a yaw of 45, changes all three, and then loads
            // the file.
            _scene.Movement.AdjustFootPosition(new Vector3(-30, 0, -5));
            _scene.Movement.OverrideRotationX(-20);
            _scene.Movement.OverrideRotationY(45);
            // GetTempFileName creates an empty temporary file for the save to write into.
            string path = System.IO.Path.GetTempFileName();
            _scene.Save.Save(path);
            Vector3 saved = _scene.Player.transform.position;

            _scene.Movement.AdjustFootPosition(new Vector3(5, 0, 5));
            _scene.Movement.OverrideRotationX(-30);
            _scene.Movement.OverrideRotationY(90);
            _scene.Save.Load(path);

            Assert.Equal(saved, _scene.Player.transform.position);
            // Unity reports the -20 pitch as 340 in eulerAngles.
            Assert.Equal(340f, _scene.Movement.CameraHolder.eulerAngles.x, 3);
            Assert.Equal(45f, _scene.Player.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void FootPlacement_OnTheGroundUnderThePointOrTheTerrainHeight()
        {
            // A point over raised ground puts the body at 6 + 1 + 0.1 = 7.1. The far point at y
            // -50 lands at a terrain height of 0, which gives 1.1.
            _scene.Movement.AdjustFootPosition(new Vector3(10, 6, -10));
            Assert.Equal(6f + 1f + 0.1f, _scene.Player.transform.position.y, 3);

            _scene.Movement.AdjustFootPosition(new Vector3(300, -50, 0));
            Assert.Equal(0f + 1f + 0.1f, _scene.Player.transform.position.y, 3);

            // SetFootPosition adds only 1 to y, without the 0.1 that AdjustFootPosition places on
            // top.
            _scene.Movement.SetFootPosition(new Vector3(4, 2, 4));
            Assert.Equal(new Vector3(4, 3, 4), _scene.Player.transform.position);
        }

        [Fact]
        public void Pushing_OnlyMovesNonKinematicBodiesOnTheMask()
        {
            // The player walks toward the crates from two start points. Only the non-kinematic
            // crate gains +z velocity, with no vertical push, while the kinematic one stays at
            // zero.
            _scene.Movement.AdjustFootPosition(new Vector3(6, 0, 7));
            Hold("w", 40);
            _scene.Movement.AdjustFootPosition(new Vector3(9, 0, 7));
            Hold("w", 40);

            Assert.True(_scene.Crate.velocity.z > 0);
            Assert.Equal(0f, _scene.Crate.velocity.y);
            Assert.Equal(Vector3.zero, _scene.KinematicCrate.velocity);
        }

        [Fact]
        public void AiNavigation_GoesToTheTargetAtWalkSpeedThenReachesIt()
        {
            var ai = _scene.AiMovement;
            // After 10 frames the agent moves at the walking speed of 1.5 with the obstacle off.
            // After 210 more frames it ends exactly on the target, with the agent off and the
            // obstacle back on.
            ai.MoveTo(new Vector3(-30, 0, 4));
            _scene.Frames(10);
            Assert.True(ai.IsMoving);
            Assert.Equal(1.5f, ai.Agent.speed);
            Assert.False(ai.Obstacle.enabled);

            _scene.Frames(210);
            Assert.True(ai.IsReached);
            Assert.False(ai.IsMoving);
            Assert.Equal(new Vector3(-30, 0, 4), _scene.Ai.transform.position);
            Assert.True(ai.Obstacle.enabled && !ai.Agent.enabled);
        }

        [Fact]
        public void AiFootsteps_PostedWithTheTerrainSwitchOnlyNearThePlayer()
        {
            // With the player at -21 near the AI, a footstep event posts one sound on the AI
            // object with the Dirt switch.
            _scene.Movement.AdjustFootPosition(new Vector3(-21, 0, 4));
            _scene.AiAnimationEvent("Footstep");
            Assert.Equal(("Play_Footstep", "AI", "Dirt"), (AkSoundEngine.Posted.Single().EventName, AkSoundEngine.Posted[0].ObjectName, AkSoundEngine.Posted[0].Switches["Surface"]));

            // An event with another name posts nothing. With the player moved to the origin, a
            // footstep posts nothing either, so the list keeps its single entry.
            _scene.AiAnimationEvent("Other");
            _scene.Movement.AdjustFootPosition(new Vector3(0, 0, 0));
            _scene.AiAnimationEvent("Footstep");
            Assert.Single(AkSoundEngine.Posted);
        }

        [Fact]
        public void TutorialNotes_CloseOnTheirConditionsInTurn()
        {
            // Each note closes once its condition is met: 55 frames of w, then 55 frames of
            // sprint, then a crouch tap, then jumps. After the two space taps no note is current.
            Assert.Equal("Move with ForwardBackwardLeftRight", _scene.Notes.CurrentText);
            Hold("w", 55);
            Assert.Equal("Hold Left Shift to sprint", _scene.Notes.CurrentText);
            _scene.Press("w");
            Hold("leftShift", 55);
            _scene.Release("w");
            _scene.Frames(5);
            Assert.Equal("Press C to crouch", _scene.Notes.CurrentText);
            _scene.Tap("c");
            Assert.Equal("Press Space to jump", _scene.Notes.CurrentText);
            _scene.Frames(20);
            _scene.Tap("space");
            _scene.Frames(20);
            _scene.Tap("space");
            _scene.Frames(10);
            Assert.Null(_scene.Notes.CurrentNote);
        }

        [Fact]
        public void StaminaBar_FillFollowsStaminaAndThePointerFadesIn()
        {
            // Sprinting for 50 frames drains stamina. The fill width is 200 scaled by stamina over
            // 100, so 90 stamina gives 180, and the pointer alpha has reached 1.
            _scene.Press("w");
            Hold("leftShift", 50);
            _scene.Frames(20);

            float width = GameObject.Find("Stamina Fill").GetComponent<Image>().rectTransform.sizeDelta.x;
            Assert.Equal(200f * _scene.Stamina.GetValue() / 100f, width, 2);
            Assert.Equal(1f, GameObject.Find("Stamina Pointer").GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void WorldBounds_ShowsTheTaggedTextAfterADelayAndHidesWhenMovingAway()
        {
            // Walking toward -z from (0, 0, -18) for 50 frames shows the bounds text, and five
            // frames back with s hide the panel again.
            var panel = _scene.Panel<WorldBoundsUIController>();
            _scene.Movement.AdjustFootPosition(new Vector3(0, 0, -18));
            _scene.Movement.OverrideRotationY(180);
            _scene.Press("w");
            _scene.Frames(50);

            Assert.True(panel.IsShown);
            Assert.Equal("The water is too deep to go on.", GameObject.Find("World Bounds Text").GetComponent<TextMeshProUGUI>().text);
            _scene.Release("w");
            Hold("s", 5);
            Assert.False(panel.IsShown);
        }
    }
}
