/*
 * Checks the refusals and edge rules behind the movement jobs: stamina limits on sprint and jump,
 * crouch blocking, fall damage, look clamping and vetoes, the vignette request queue, and AI
 * pause, interrupt and rotation. Each test loads its own scene through the field initializer,
 * feeds input, and steps frames either by fixed counts or with FramesUntil. The Stamina helper
 * sets stamina to an exact value before a check.
 */
using DG.Tweening;
using ElleLia.Core.Input.Logic;
using ElleLia.VF.Movement.Data;
using ElleLia.VF.Visualization.Data;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules, branches and refusals the jobs rest on.</summary>
    public class RuleTests
    {
        private readonly GameScene _scene = GameScene.Load();

        /// <summary>
        /// Steps one frame at a time until the condition holds, giving up after 500 steps; the
        /// final assert fails the test if the condition never came true.
        /// </summary>
        private void FramesUntil(System.Func<bool> p_condition)
        {
            for (int i = 0; i < 500 && !p_condition(); i++) _scene.Frames(1);
            Assert.True(p_condition());
        }

        #region Sprint
        [Fact]
        public void Sprint_RefusedWithTooLittleStamina_FallsBackToWalkWhenItRunsShort()
        {
            // Removing 99.9 leaves about 0.1 stamina, too little to start a sprint, so after two
            // frames the speed is still Default.
            _scene.Stamina.RemoveValue(99.9f);
            _scene.Press("w");
            _scene.Press("leftShift");
            _scene.Frames(2);
            Assert.Equal(MoveSpeed.Default, _scene.Movement.Speed);

            _scene.Release("leftShift");
            // leftAlt turns walking on before the sprint. With 1.5 stamina the sprint starts, runs
            // short within five frames, and falls back to Walk rather than Default.
            _scene.Tap("leftAlt");
            _scene.Frames(1);
            Stamina(1.5f);
            _scene.Press("leftShift");
            _scene.Frames(1);
            Assert.Equal(MoveSpeed.Sprint, _scene.Movement.Speed);
            _scene.Frames(5);
            Assert.Equal(MoveSpeed.Walk, _scene.Movement.Speed);
        }

        /// <summary>
        /// Removes the current value minus the target, so stamina ends at p_value; at 100, a target
        /// of 50 removes 50.
        /// </summary>
        private void Stamina(float p_value) => _scene.Stamina.RemoveValue(_scene.Stamina.GetValue() - p_value);
        #endregion

        #region Crouch
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Crouch_NotBlockedAfterASprint(bool p_sprintEffect)
        {
            // Runs with and without the sprint effect. After a short sprint and 20 idle frames, a
            // crouch tap must take effect at once.
            _scene.Movement.SetSprintEffectActivity(p_sprintEffect);
            _scene.Press("w");
            _scene.Press("leftShift");
            _scene.Frames(5);
            _scene.Release("leftShift");
            _scene.Release("w");
            _scene.Frames(20);

            _scene.Tap("c");
            Assert.Equal(MoveType.Crouch, _scene.Movement.Type);
        }

        [Fact]
        public void Crouch_RefusedInTheAirAndWhileAChangeRuns()
        {
            // A c tap 20 frames after a jump, while airborne, leaves the type at Default.
            _scene.Frames(10);
            _scene.Tap("space");
            _scene.Frames(20);
            _scene.Tap("c");
            Assert.Equal(MoveType.Default, _scene.Movement.Type);

            _scene.Frames(80);
            // Of two taps in a row, the second lands while the first change runs and is ignored,
            // leaving Crouch. DisableCrouch is likewise ignored until 20 frames let the change
            // finish.
            _scene.Tap("c");
            _scene.Tap("c");
            Assert.Equal(MoveType.Crouch, _scene.Movement.Type);
            _scene.Movement.DisableCrouch();
            Assert.Equal(MoveType.Crouch, _scene.Movement.Type);
            _scene.Frames(20);
            _scene.Movement.DisableCrouch();
            Assert.Equal(MoveType.Default, _scene.Movement.Type);
        }
        #endregion

        #region Jump And Fall
        [Fact]
        public void Jump_RefusedWithoutStaminaVetoedOrBeforeTheTimeout()
        {
            // Removing 95 leaves 5, under the jump cost of 10, so no jump happens. At 50, a
            // CanJumpDel returning false vetoes the jump.
            _scene.Stamina.RemoveValue(95);
            _scene.Tap("space");
            _scene.Frames(20);
            Assert.Equal(0, _scene.JumpedCount);

            Stamina(50);
            _scene.Movement.CanJumpDel += () => false;
            _scene.Tap("space");
            _scene.Frames(20);
            Assert.Equal(0, _scene.JumpedCount);

            // With the veto cleared, one jump goes through. A second tap 20 frames after landing
            // is still refused, so the count stays 1.
            _scene.Movement.CanJumpDel = null;
            _scene.Tap("space");
            _scene.Frames(20);
            FramesUntil(() => _scene.GroundedCount == 1);
            _scene.Tap("space");
            _scene.Frames(20);
            Assert.Equal(1, _scene.JumpedCount);
        }

        [Fact]
        public void Jump_RefusedWhileSlidingDownASteepSlope()
        {
            // This point lies on a slope steep enough to slide on: within ten frames the player
            // has slid more than 0.5 toward -x, and the space tap raised no jump.
            _scene.Movement.AdjustFootPosition(new Vector3(-9.5f, 3, -10));
            _scene.Frames(2);
            float x = _scene.Player.transform.position.x;
            _scene.Tap("space");
            _scene.Frames(10);

            Assert.True(_scene.Player.transform.position.x < x - 0.5f);
            Assert.Equal(0, _scene.JumpedCount);
        }

        [Fact]
        public void Fall_FromTheLedgeDamagesByTheSpeedPastTheMinimum_AJumpDoesNot()
        {
            float impactSpeed = 0;
            // Records the vertical force velocity, negated to a positive speed, when OnFall is
            // raised.
            _scene.Movement.OnFall += _ => impactSpeed = -_scene.Movement.ForceVelocity.y;
            _scene.Frames(10);
            _scene.Tap("space");
            _scene.Frames(80);
            Assert.Empty(_scene.FallDamages);

            // Walking off the 6-high ledge gives one damage entry equal to the impact speed past
            // the minimum of 8, times 1; an impact speed of 10 yields 2.
            _scene.Movement.AdjustFootPosition(new Vector3(10, 6, -10));
            _scene.Press("w");
            FramesUntil(() => _scene.Player.transform.position.y < 1.5f);
            _scene.Frames(2);

            float damage = Assert.Single(_scene.FallDamages);
            Assert.True(impactSpeed > 8);
            Assert.Equal((impactSpeed - 8) * 1, damage, 3);
        }

        [Fact]
        public void ResetForceYVelocity_SlowsAFallBelowTheDamageSpeed()
        {
            _scene.Movement.AdjustFootPosition(new Vector3(10, 6, -10));
            _scene.Press("w");
            FramesUntil(() => _scene.Player.transform.position.y < 4f);
            // Zeroing the vertical force below y 4 keeps the rest of the fall under the damage
            // speed, so no damage is recorded.
            _scene.Movement.ResetForceYVelocity();
            Assert.Equal(0f, _scene.Movement.ForceVelocity.y);
            FramesUntil(() => _scene.Movement.IsGrounded);
            _scene.Frames(2);

            Assert.Empty(_scene.FallDamages);
        }
        #endregion

        #region Look
        [Fact]
        public void Look_PitchClampedSensitivityAndInvertApplied()
        {
            // A huge downward mouse move clamps the pitch at 85. At sensitivity 0.5, 100 x units
            // give 3 degrees of yaw, and with y inverted, -100 y units lower the pitch by 3, to
            // 82.
            _scene.Mouse(0, -10000);
            _scene.Frames(1);
            Assert.Equal(85f, _scene.Movement.CameraHolder.eulerAngles.x, 2);

            _scene.Movement.SetMouseSensitivity(0.5f);
            _scene.Movement.SetMouseYInvert(true);
            _scene.Mouse(100, -100);
            _scene.Frames(1);
            Assert.Equal(3f, _scene.Player.transform.eulerAngles.y, 2);
            Assert.Equal(82f, _scene.Movement.CameraHolder.eulerAngles.x, 2);
        }

        [Fact]
        public void Look_NoneWhileVetoedFrozenOrTheMenuLayoutIsOff()
        {
            // Tries three blocks in turn: a CanRotateCamera veto, the menu layout turned off, and
            // a freeze. None of the mouse moves turns the body, so the yaw stays at 0.
            _scene.Movement.CanRotateCamera += () => false;
            _scene.Mouse(100, 0);
            _scene.Frames(1);
            _scene.Movement.CanRotateCamera = null;
            _scene.Input.DisableLayout(InputLayout.ControllerMenuLayout);
            _scene.Mouse(100, 0);
            _scene.Frames(1);
            _scene.Input.EnableLayout(InputLayout.ControllerMenuLayout);
            _scene.Movement.ToggleFreeze(true);
            _scene.Mouse(100, 0);
            _scene.Frames(1);

            Assert.Equal(0f, _scene.Player.transform.eulerAngles.y, 2);
        }

        [Fact]
        public void SwayAndLean_VetoesHoldThemStill()
        {
            // With both vetoes returning false, a lean input and repeated large mouse moves leave
            // the arms holder unrotated and lean off.
            _scene.Movement.CanSway += () => false;
            _scene.Movement.CanLean += () => false;
            _scene.Lean(1);
            for (int i = 0; i < 5; i++)
            {
                _scene.Mouse(300, 0);
                _scene.Frames(1);
            }

            Assert.Equal(0f, GameObject.Find("Arms Holder").transform.localEulerAngles.y, 2);
            Assert.False(_scene.Movement.IsLeanOut);
        }
        #endregion

        #region Post-Processing
        [Fact]
        public void PostProcessing_SecondPublisherQueuesUntilTheFirstResets_ADroppedRequestNeverRuns()
        {
            var vignette = _scene.PostProcessing;
            // The first publisher sets the vignette and the second waits in the queue. The third
            // is queued and then withdrawn before it runs.
            object first = new object(), second = new object(), third = new object();
            VignetteParams Request(object p_publisher, float p_intensity) =>
                new VignetteParams { Publisher = p_publisher, Intensity = p_intensity, Duration = 0.1f, Ease = Ease.Linear, Color = Color.black };

            vignette.SetOrEnqueueVignette(Request(first, 0.5f));
            vignette.SetOrEnqueueVignette(Request(second, 0.8f));
            vignette.SetOrEnqueueVignette(Request(third, 0.3f));
            vignette.ResetOrDequeueVignette(third);
            _scene.Frames(10);
            // The first request holds at 0.5 until its publisher resets, and the second then takes
            // over at 0.8.
            Assert.Equal(0.5f, vignette.Vignette.Intensity, 3);

            vignette.ResetOrDequeueVignette(first);
            _scene.Frames(20);
            Assert.Equal(0.8f, vignette.Vignette.Intensity, 3);

            // An Override request applies at once over the active one, here 0.2.
            vignette.SetOrEnqueueVignette(new VignetteParams { Publisher = first, Intensity = 0.2f, Duration = 0.1f, Override = true });
            _scene.Frames(10);
            Assert.Equal(0.2f, vignette.Vignette.Intensity, 3);
        }
        #endregion

        #region AI
        [Fact]
        public void Ai_PauseKeepsAndResumeRestoresTheDestination_InterruptSuspendsForItsTime()
        {
            var ai = _scene.AiMovement;
            ai.MoveTo(new Vector3(-34, 0, 4));
            _scene.Frames(20);
            // Pause holds the AI still, with the obstacle on and the agent off.
            ai.Pause();
            Vector3 paused = _scene.Ai.transform.position;
            _scene.Frames(20);
            Assert.Equal(paused, _scene.Ai.transform.position);
            Assert.True(ai.Obstacle.enabled && !ai.Agent.enabled);

            // Resume and Run, then Interrupt for 0.2. After 10 frames the AI has not moved; after
            // 30 it drives again toward the kept destination at the run speed of 3.5.
            ai.Resume();
            ai.Run();
            ai.Interrupt(0.2f);
            _scene.Frames(10);
            Assert.Equal(paused, _scene.Ai.transform.position);
            _scene.Frames(20);
            Assert.True(ai.Agent.enabled && !ai.Obstacle.enabled);
            Assert.Equal(new Vector3(-34, 0, 4), ai.Agent.destination);
            Assert.True(_scene.Ai.transform.position.x < paused.x - 1);
            Assert.Equal(3.5f, ai.Agent.speed);
        }

        [Fact]
        public void Ai_NearTargetIsWarpedTo_DirectionEasesRound_RotationSettles()
        {
            var ai = _scene.AiMovement;
            // A target this close is reached at once, before any frame is stepped.
            ai.MoveTo(new Vector3(-24.5f, 0, 4));
            Assert.Equal(new Vector3(-24.5f, 0, 4), _scene.Ai.transform.position);
            Assert.True(ai.IsReached && !ai.IsMoving);

            // The direction switches from +x to -z. Two frames later the yaw lies between the two
            // headings, and after 100 more frames it settles at 180.
            ai.MoveInDirection(Vector3.right);
            _scene.Frames(5);
            ai.MoveInDirection(-Vector3.forward);
            _scene.Frames(2);
            Assert.InRange(_scene.Ai.transform.eulerAngles.y, 91f, 179f);
            _scene.Frames(100);
            Assert.Equal(180f, _scene.Ai.transform.eulerAngles.y, 1);

            ai.Stop();
            // Facing a point toward -x, the AI turns to a yaw of 270 within 30 frames.
            ai.RotateToInTime(_scene.Ai.transform.position + -Vector3.right);
            _scene.Frames(30);
            Assert.Equal(270f, _scene.Ai.transform.eulerAngles.y, 2);
        }
        #endregion
    }
}
