/*
 * Drives a first-person player: it turns gameplay input into movement, speed and stance requests,
 * moves a CharacterController under gravity, and animates the camera holder and arms holder for
 * look, sway, head bob, jump dips and leaning. Input handlers mostly record state (move vector,
 * mouse delta, desired speed) or start crouch and jump changes. OnTick then checks the ground,
 * applies gravity, timers and slope sliding, retries a pending speed change and moves the body.
 * LateTickElement applies look rotation and the visual offsets. Stats and stamina come from the
 * object's statistics manager, so OnInitialize must run before the first tick.
 */
using System;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Locomotion.Data;
using ElleLia.Core.Locomotion.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.Core.Statistics.Data;
using ElleLia.Core.Statistics.Logic;
using ElleLia.Core.Time.Data;
using ElleLia.Core.Time.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Movement.Data;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Terrain.Logic;
using ElleLia.VF.Tutorial.Entrance.Logic;
using ElleLia.VF.Visualization.Data;
using ElleLia.VF.Visualization.Logic;
using Cinemachine;
using DG.Tweening;
using UnityEngine;
using Time = UnityEngine.Time;
using PlayMode = ElleLia.Core.Animator.Data.PlayMode;

namespace ElleLia.VF.Movement.Logic
{
    /// <summary>
    /// First-person movement element of an object container. Physics movement runs in OnTick and
    /// camera or arms presentation runs in LateTickElement.
    /// </summary>
    public class MovementPlayerManager : LocomotionObjectManager, IMovementPlayerManager
    {
        private CharacterController _characterController;
        private Collider _collider;
        private CinemachineVirtualCamera _vCam;
        private Transform _cameraHolder;
        private Transform _leanPivot;
        private Transform _armsHolder;
        /// <summary>
        /// Local position of the virtual camera, captured once in the constructor.
        /// </summary>
        private Vector3 _cameraStartPos;
        /// <summary>
        /// Baseline local Y of the camera holder. Jump and landing dips are computed as offsets
        /// from it and end back on it.
        /// </summary>
        private readonly float _cameraHolderStartY;
        
        /// <summary>
        /// Walk toggle state. WalkHandler flips it, and it decides whether leaving sprint falls
        /// back to Walk or Default.
        /// </summary>
        private bool _walkRequest;
        
        private bool _isSliding;
        /// <summary>
        /// True while the crouch or stand camera tween runs. It blocks further crouch input and any
        /// speed or type change until the tween completes.
        /// </summary>
        private bool _isChangingCrouch;
        /// <summary>
        /// True while the sprint chromatic aberration transition runs. It blocks move type changes.
        /// </summary>
        private bool _isChangingSprint;
        
        /// <summary>
        /// Last seen sign of the head bob cosine. Each flip of that sign is one footstep
        /// opportunity.
        /// </summary>
        private bool _footstepAudioCosSign;

        private bool _isFalling;
        /// <summary>
        /// When set, OnTick does nothing, the CharacterController is disabled, and LateTickElement
        /// clears mouse input.
        /// </summary>
        private bool _isFrozen;

        private bool _isJumping;
        private bool _isGrounded;
        private bool _invertMouseY;

        /// <summary>
        /// Whether entering sprint plays the chromatic aberration effect. It is set from outside
        /// through SetSprintEffectActivity.
        /// </summary>
        private bool _sprintEffectActivity;
        private float _targetLean;
        private float _currentLean;
        private float _leanVel;
        
        /// <summary>
        /// Standing controller height, captured in the constructor. It is the base for the crouch
        /// size ratio.
        /// </summary>
        private readonly float _defaultHeight;

        private MovementSceneConfigSO _sceneConfig;

        private ITimeProjectManager _timeManager;
        private ITerrainSceneManager _terrainManager;
        private IPostProcessingSceneManager _postProcessingManager;
        private IInputSceneManager _inputSceneManager;
        private ISceneAudioManager _audioManager;

        private IStatisticsObjectManager _statisticsManager;

        private IStatistic _moveSpeedStat;
        private IStatistic _jumpHeightStat;
        private IExhaustibleStatistic _staminaPoints;
        private IStatistic _sprintCostStat;
        private IStatistic _jumpCostStat;
        
        
        // player
        private float _rotationX;
        /// <summary>
        /// Accumulated yaw in degrees. Rotation rebuilds the body rotation from this value, so it
        /// must be kept in step with the transform whenever the transform is rotated by other
        /// means.
        /// </summary>
        private float _rotationY;
        private float _rotationZ;

        private float _leanAxis;
        
        /// <summary>
        /// Reset and sliding set this to zero; the head bob itself is driven by BobSpeedCurve.
        /// </summary>
        private float _headBobTimer;
        /// <summary>
        /// Product of the speed and stance modifiers before the move speed stat is applied.
        /// </summary>
        private float _unmodifiedByStatsSpeed;
        /// <summary>
        /// Horizontal speed actually applied this tick, eased toward the target in Move.
        /// </summary>
        private float _speedModifier;
        /// <summary>
        /// Counts down only while grounded. Jumping needs it at or below zero, so a new jump waits
        /// JumpTimeout seconds after touching ground.
        /// </summary>
        private float _jumpTimeoutDelta;
        private float _fallTimeoutDelta;
        /// <summary>
        /// Mouse sensitivity multiplier applied to raw mouse deltas. A value of 1 leaves them
        /// unchanged.
        /// </summary>
        private float _mouseInputPercentage = 1f;
        private float _terminalVelocity = 53;
        /// <summary>
        /// Extra multiplier applied to every move speed mode in GetMoveSpeedModifier.
        /// </summary>
        private float _abilitiesSpeedModifier = 1f;

        
        /// <summary>
        /// Child object placed at the bottom of the collider. It is repositioned when the stance
        /// changes.
        /// </summary>
        private GameObject _groundChecker;
        
        private Vector3 _bobPos;
        private Vector3 _bobEulerRotation;
        private Vector2 _mouseInput;
        /// <summary>
        /// Sum of the held direction keys. Each press adds a unit vector and each release subtracts
        /// it.
        /// </summary>
        private Vector2 _moveInput;
        private Vector2 _moveVector;

        private Vector3 _defaultCenter;
        /// <summary>
        /// Head bob phase in radians. It grows every LateTickElement, and its sine and cosine drive
        /// the bob offsets and footsteps.
        /// </summary>
        public float BobSpeedCurve;
        /// <summary>
        /// Vertical velocity carried between ticks. Gravity lowers it, jumps raise it, and landing
        /// resets it. Only the Y component is read by the movement code.
        /// </summary>
        private Vector3 _forceVelocity;

        private Vector3 _swayPos;
        private Vector3 _swayEuler;
        
        /// <summary>
        /// Position recorded when a fall starts. It is used to measure fall distance for damage.
        /// </summary>
        private Vector3 _fallStartPos;

        /// <summary>
        /// Slide velocity down a steep slope, or zero when not sliding. OnTick derives _isSliding
        /// from it.
        /// </summary>
        private Vector3 _slopeSlideVelocity;

        private RaycastHit _groundCheckHit;
        /// <summary>
        /// Every surface-mask hit from the last CheckGround. PlayFootstep reads them to pick a
        /// surface sound.
        /// </summary>
        private RaycastHit[] _surfaceCheckHits;

        private MoveType _moveType;
        /// <summary>
        /// Requested speed. It may differ from _moveSpeed when a change was refused, and OnTick
        /// retries the request every tick until it is accepted.
        /// </summary>
        private MoveSpeed _desireMoveSpeed;
        private MoveSpeed _moveSpeed;
        
        public event Action OnMoveTypeChanged;
        public event Action OnJumped;
        public event Action<float> OnFall;
        public event Action OnGrounded;
        public event Action OnLeanZeroed;
        public event Action<Vector3> OnMoved;

        /// <summary>
        /// Veto hooks. Each is combined with AND over all its members, so any member returning
        /// false refuses the change, and a null delegate allows it.
        /// </summary>
        public BoolDelegate<MoveSpeed> CanChangeMoveSpeedDel { get; set; }
        public BoolDelegate<MoveType> CanChangeMoveTypeDel { get; set; }
        public BoolDelegate CanJumpDel { get; set; }
        public BoolDelegate CanRotateCamera { get; set; }
        public BoolDelegate CanSway { get; set; }
        public BoolDelegate CanLean { get; set; }

        public string SaveRegisterID => "0e6c1e97-6387-48bb-9678-334351c0bbbf";
        public bool CanSaveObject => true;
        
        public MovementSceneConfigSO SceneConfig => _sceneConfig;
        public Transform DetectableTransform => Container.GameObject.transform;
        public CharacterController CharacterController => _characterController;

        public Transform GroundChecker => _groundChecker.transform;
        public Transform CameraHolder => _cameraHolder;

        public MoveType Type => _moveType;

        public MoveSpeed Speed => _moveSpeed;
        public Vector2 MoveVector => _moveVector;
        public Vector3 ForceVelocity => _forceVelocity;
        public Vector2 MoveInput => _moveInput;
        public float SpeedModifier => _speedModifier;
        private float BobCurveSin => Mathf.Sin(BobSpeedCurve);
        private float BobCurveCos => Mathf.Cos(BobSpeedCurve);

        /// <summary>
        /// Current lean is snapped to exactly zero near rest (see Lean), so this becomes false once
        /// leaning has settled.
        /// </summary>
        public bool IsLeanOut => _currentLean != 0;
        public bool IsJumping => _isJumping;

        /// <summary>
        /// A jump needs a standing stance, no crouch tween running, ground contact, an expired jump
        /// timeout, and every CanJumpDel member agreeing.
        /// </summary>
        protected bool CanJump => _moveType != MoveType.Crouch &&
                                  !_isChangingCrouch &&
                                  _isGrounded && _jumpTimeoutDelta <= 0f &&
                                  (CanJumpDel == null || CanJumpDel.InvokeAllMembers());

        public override bool IsGrounded => _isGrounded;
        public override bool IsMoving => _moveVector != Vector2.zero;
        public bool DisableComposite { get; set; }
        public CinemachineVirtualCamera VirtualCamera => _vCam;

        /// <summary>
        /// Resolves the scene, project and object dependencies, which are looked up as required. It
        /// also captures the standing collider shape and camera baselines. The camera holder is
        /// taken as the virtual camera's parent transform.
        /// </summary>
        public MovementPlayerManager(IObjectContainer p_container, Transform p_leanPivot, Transform p_armsHolder) : base(p_container)
        {
            _sceneConfig = Container.Scene.GetElement<IMovementSceneManager>(true).Config;
            
            _characterController = Container.GameObject.GetComponent<CharacterController>();
            _collider = Container.GameObject.GetComponent<Collider>();
            _audioManager = Container.Scene.GetElement<ISceneAudioManager>(true);
            _inputSceneManager = Container.Scene.GetElement<IInputSceneManager>(true);
            _timeManager = Container.Scene.Project.GetElement<ITimeProjectManager>(true);
            _terrainManager = Container.Scene.GetElement<ITerrainSceneManager>(true);
            _postProcessingManager = Container.Scene.GetElement<IPostProcessingSceneManager>(true);

            _vCam = Container.GameObject.GetComponentInChildren<CinemachineVirtualCamera>();
            _cameraHolder = _vCam.transform.parent;
            _leanPivot = p_leanPivot;
            _armsHolder = p_armsHolder;

            _defaultHeight = _characterController.height;
            _defaultCenter = _characterController.center;

            _cameraStartPos = _vCam.transform.localPosition;
            _cameraHolderStartY = _cameraHolder.localPosition.y;

            // The tutorial entrance animation moves the player, so the player is frozen and
            // controller gameplay input is disabled while it plays.
            var entrance = Container.Scene.GetElement<ITutorialEntranceSceneManager>(true);
            
            entrance.OnAnimationStarted += () =>
            {
                ToggleFreeze(true);
                _inputSceneManager.DisableLayout(InputLayout.ControllerGameplayLayout);
            };
            
            entrance.OnAnimationEnded += () =>
            {
                ToggleFreeze(false);
                _inputSceneManager.EnableLayout(InputLayout.ControllerGameplayLayout);

                // The animation rotated the transforms directly. Copying the camera pitch and body
                // yaw into the rotation fields keeps Rotation from snapping back to the old
                // angles. A single OnTick then refreshes the ground state right away.
                Vector3 cameraEuler = _cameraHolder.eulerAngles;
                float playerY = Container.GameObject.transform.eulerAngles.y;
                
                OverrideRotationX(cameraEuler.x);
                OverrideRotationY(playerY);
                
                OnTick();
            };
        }

        /// <summary>
        /// Fetches stats, starts both timeouts at their full values, creates the ground checker,
        /// locks the cursor and wires the input events. It must run before OnTick, which reads the
        /// stats and the ground checker.
        /// </summary>
        protected override void OnInitialize()
        {
            _statisticsManager = Container.GetElement<IStatisticsObjectManager>(true);
            _moveSpeedStat = _statisticsManager.GetStatistic(new UintID(MovementSceneConfigSO.MOVE_SPEED_STAT_ID));
            _jumpHeightStat = _statisticsManager.GetStatistic(new UintID(MovementSceneConfigSO.JUMP_HEIGHT_STAT_ID));
            
            _jumpTimeoutDelta = _sceneConfig.JumpTimeout;
            _fallTimeoutDelta = _sceneConfig.FallTimeout;
        
            _moveType = MoveType.Default;
            _desireMoveSpeed = MoveSpeed.Default;
            _moveSpeed = MoveSpeed.Default;
        
            _groundChecker = new GameObject("Ground Checker");
            _groundChecker.transform.SetParent(Container.GameObject.transform);
            // Places the checker at the bottom of the collider by dropping half the collider
            // height from the object's position.
            _groundChecker.transform.position = Container.GameObject.transform.position + Vector3.down * _collider.bounds.extents.y;

            // Starts with a small downward velocity so the controller is pressed toward the ground
            // from the first move.
            _forceVelocity.y = -2f;
            Cursor.lockState = CursorLockMode.Locked; // locked;
            Cursor.visible = false;
            
            _staminaPoints = _statisticsManager.GetExhaustibleStatistic(new UintID(MovementSceneConfigSO.STAMINA_POINTS_STAT_ID));
            _sprintCostStat = _statisticsManager.GetStatistic(new UintID(MovementSceneConfigSO.SPRINT_COST_STAT_ID));
            _jumpCostStat = _statisticsManager.GetStatistic(new UintID(MovementSceneConfigSO.JUMP_COST_STAT_ID));
        
            _inputSceneManager.GameplayInputLayout.MouseX.OnPerformed += MouseXCommandHandler;
            _inputSceneManager.GameplayInputLayout.MouseY.OnPerformed += MouseYCommandHandler;
            // Each direction subscribes an add on press and the opposite vector on release. For
            // example, pressing forward gives (0,1), adding right gives (1,1), and releasing
            // forward leaves (1,0).
            _inputSceneManager.GameplayInputLayout.MovementMoveForward.OnPerformed += () => { MoveCommandHandler(Vector2.up); };
            _inputSceneManager.GameplayInputLayout.MovementMoveForward.OnCanceled += () => { MoveCommandHandler(-Vector2.up); };
            _inputSceneManager.GameplayInputLayout.MovementMoveBackward.OnPerformed += () => { MoveCommandHandler(Vector2.down); };
            _inputSceneManager.GameplayInputLayout.MovementMoveBackward.OnCanceled += () => { MoveCommandHandler(-Vector2.down); };
            _inputSceneManager.GameplayInputLayout.MovementMoveLeft.OnPerformed += () => { MoveCommandHandler(Vector2.left); };
            _inputSceneManager.GameplayInputLayout.MovementMoveLeft.OnCanceled += () => { MoveCommandHandler(-Vector2.left); };
            _inputSceneManager.GameplayInputLayout.MovementMoveRight.OnPerformed += () => { MoveCommandHandler(Vector2.right); };
            _inputSceneManager.GameplayInputLayout.MovementMoveRight.OnCanceled += () => { MoveCommandHandler(-Vector2.right); };
            _inputSceneManager.GameplayInputLayout.MovementCrouch.OnPerformed += CrouchHandler;

            _inputSceneManager.GameplayInputLayout.MovementSprint.OnPerformed += SprintHandler;
            _inputSceneManager.GameplayInputLayout.MovementSprint.OnCanceled += SprintCanceledHandler;
            _inputSceneManager.GameplayInputLayout.MovementWalk.OnPerformed += WalkHandler;
            _inputSceneManager.GameplayInputLayout.MovementJump.OnPerformed += JumpHandler;
            
            // Built-in vetoes: no speed change during a crouch tween, and no stance change during
            // a crouch tween or a sprint effect transition.
            CanChangeMoveSpeedDel += _ => !_isChangingCrouch;
            CanChangeMoveTypeDel += _ => !_isChangingCrouch && !_isChangingSprint;
        }

        /// <summary>
        /// Per-tick physics. The order matters: ground state must be fresh before gravity and
        /// timers, and the slope check reads the ground hit from the same CheckGround call.
        /// </summary>
        protected override void OnTick()
        {
            if (_isFrozen)
            {
                return;
            }
            
            CheckGround();
            ProcessGravityAndTimers();
            SetSlopeVelocity();
            
            // Retries a speed change refused earlier. For example, sprint pressed in mid-air is
            // refused because the player is not grounded, then applied on the first grounded tick.
            if (_desireMoveSpeed != _moveSpeed)
            {
                SetMoveSpeed(_desireMoveSpeed);
            }
            
            _isSliding = _slopeSlideVelocity != Vector3.zero;

            // Sliding adds the slope velocity as a separate controller move before the normal
            // movement.
            if (_isSliding)
            {
                _characterController.Move(_slopeSlideVelocity * Time.deltaTime);
                _headBobTimer = 0f;
            }

            Move();

            var anim = AnimatorManager.Animator;
            bool isMoving = _moveVector.magnitude > 0f;
            // Animator speed is 1 only when sprinting with nonzero movement and 0 otherwise. The
            // lateral and vertical parameters are always written as 0.
            float speed = _moveSpeed == MoveSpeed.Sprint & isMoving ? 1f : 0f;
            
            anim.SetFloat(K_SURFACE_SPEED, speed);
            anim.SetFloat(K_SPEED_Z, speed);
            anim.SetFloat(K_SPEED_X, 0f);
            anim.SetFloat(K_SPEED_Y, 0f);

        }

        protected override void OnDispose()
        {
            // Only OnJumped subscribers are released here.
            OnJumped = null;
        }
        
        /// <summary>
        /// Per-frame presentation after movement: look rotation, sway, head bob, arms composite and
        /// lean, in that order, so the composite uses this frame's sway and bob values. When
        /// frozen, when the time mode is None, or when the controller menu layout is not enabled,
        /// it clears mouse input and skips all of it.
        /// </summary>
        public void LateTickElement()
        {
            if (_isFrozen || _timeManager.CurrentTimeMode == TimeMode.None || !_inputSceneManager.IsLayoutEnabled(InputLayout.ControllerMenuLayout))
            {
                _mouseInput = Vector2.zero;
                return;
            }
            
            Rotation();
            Sway();
            HeadBob();
            CompositePositionRotation();
            Lean();
        }
        
        /// <summary>
        /// Clears the applied speed, the pending mouse delta and the bob timer. Move and stance
        /// states are left unchanged.
        /// </summary>
        public void Reset()
        {
            _speedModifier = 0;
            _mouseInput = Vector2.zero;
            _headBobTimer = 0;
        }

        /// <summary>
        /// Teleports the player so the collider bottom rests just above the ground below
        /// p_position. It probes down from half a collider height above the target for up to 10
        /// units. If that misses, it uses the main terrain height at that point.
        /// </summary>
        public void AdjustFootPosition(Vector3 p_position)
        {
            float footBottomLow = _collider.bounds.min.y;
            // Distance from the object's pivot down to the collider bottom. Adding it back keeps
            // the collider bottom, not the pivot, at the ground point.
            float footOffset = (Container.GameObject.transform.position.y) - footBottomLow;
            Vector3 newPosition = p_position;
            
            if (Physics.Raycast(new Vector3(p_position.x, p_position.y + _collider.bounds.extents.y, p_position.z), Vector3.down, out RaycastHit hit, 10f))
            {
                newPosition = hit.point;
            }

            else
            {
                float height = _terrainManager.MainTerrain.SampleHeight(p_position);
                newPosition = new Vector3(newPosition.x, height,newPosition.z);
            }
            
            // The extra 0.1 lifts the collider slightly above the surface.
            newPosition.y += footOffset + 0.1f;
            Container.GameObject.transform.position = newPosition;
            // Pushes the new transform into the physics scene at once, so physics queries made
            // before the next simulation step see the moved collider.
            Physics.SyncTransforms();
        }

        /// <summary>
        /// Like AdjustFootPosition without the ground probe. It uses the animator object's height
        /// as the foot reference and places that reference at p_position.
        /// </summary>
        public void SetFootPosition(Vector3 p_position)
        {
            float footBottomLow = AnimatorManager.Animator.gameObject.transform.position.y;
            float footOffset = (Container.GameObject.transform.position.y) - footBottomLow;
            Vector3 newPosition = p_position;
            newPosition.y += footOffset;
            Container.GameObject.transform.position = newPosition;
            Physics.SyncTransforms();
        }

        /// <summary>
        /// Sphere-casts down from the controller center with the controller radius, reaching just
        /// past half the collider height. The surface cast keeps every hit for footsteps. The
        /// ground cast decides the grounded state and stores the hit for the slope and terrain
        /// lookups.
        /// </summary>
        public void CheckGround()
        {
            Ray ray = new Ray(Container.GameObject.transform.position + _characterController.center, Vector3.down);
            _surfaceCheckHits = Physics.SphereCastAll(ray,_characterController.radius, _collider.bounds.extents.y + 0.1f, _sceneConfig.SurfaceCheckMask);
            bool isGrounded = Physics.SphereCast(ray, _characterController.radius, out _groundCheckHit ,_collider.bounds.extents.y + 0.1f, _sceneConfig.GroundCheckMask);
            
            // OnGrounded fires only on the transition from airborne to grounded, not on every
            // grounded tick.
            if (_isGrounded != isGrounded)
            {
                _isGrounded = isGrounded;

                if (isGrounded)
                {
                    OnGrounded?.Invoke();
                }
            }
        }

        public void ResetForceYVelocity()
        {
            _forceVelocity.y = 0f;
        }

        /// <summary>
        /// Runs the grounded or airborne branch, then applies gravity to the vertical velocity.
        /// Gravity is subtracted, so the config value is a positive magnitude.
        /// </summary>
        private void ProcessGravityAndTimers()
        {
            if (_isGrounded)
            {
                ProcessCharacterOnGround();
            }

            else
            {
                ProcessCharacterInAir();
            }

            if (_forceVelocity.y < _terminalVelocity)
            {
                _forceVelocity.y -= _sceneConfig.Gravity * Time.deltaTime;
            }
        }

        /// <summary>
        /// Grounded step: finishes any jump or fall, reports fall damage, resets the vertical
        /// velocity, refills the fall timeout and counts down the jump timeout.
        /// </summary>
        private void ProcessCharacterOnGround()
        {
            // A jump ends only after upward velocity is spent. Right after take-off the ground
            // cast may still hit while Y is still positive.
            if (_isFalling || (_isJumping && _forceVelocity.y <= 0))
            {
                HandleFallOver();
            }
            
            // A negative velocity on the ground means the player just landed or is resting. Damage
            // uses the straight-line distance from the recorded fall start and the impact speed.
            if (_forceVelocity.y < 0f)
            {
                Vector3 currentPos = DetectableTransform.position;
                float fallDist = Vector3.Distance(_fallStartPos, currentPos);
                float fallVel = Mathf.Abs(_forceVelocity.y);
                
                if (fallVel >= _sceneConfig.MinFallDamageVelocity && fallDist >= _sceneConfig.MinFallDamageDistanceRequired)
                {
                    // Damage grows linearly above the velocity threshold. For example, an impact
                    // speed of 20 with a minimum of 12 and a modifier of 2.5 reports 20 damage.
                    float fallDamage = (fallVel - _sceneConfig.MinFallDamageVelocity) * _sceneConfig.FallDamageModifer;
                    OnFall?.Invoke(fallDamage);
                }
                
                // The velocity is reset to -2 rather than zero, so gravity does not build up while
                // standing and the controller stays pressed down.
                _forceVelocity.y = -2f;
            }

            _fallTimeoutDelta = _sceneConfig.FallTimeout;
            
            if (_jumpTimeoutDelta >= 0f)
            {
                _jumpTimeoutDelta -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Airborne step: marks a fall once descent speed reaches 5, holds the jump timeout at its
        /// full value, and counts down the fall timeout.
        /// </summary>
        private void ProcessCharacterInAir()
        {
            // The -5 threshold keeps short drops, such as stepping off small ledges, from counting
            // as falls.
            if (_forceVelocity.y <= -5f && !_isFalling)
            {
                HandleFallStart();
            }

            _jumpTimeoutDelta = _sceneConfig.JumpTimeout;

            if (_fallTimeoutDelta >= 0f)
            {
                _fallTimeoutDelta -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Also toggles the CharacterController, so nothing moves it while frozen.
        /// </summary>
        public void ToggleFreeze(bool p_flag)
        {
            _isFrozen = p_flag;
            _characterController.enabled = !_isFrozen;
        }

        /// <summary>
        /// Records the request in _desireMoveSpeed first, so a refused change stays pending and
        /// OnTick retries it. Changes are refused in the air, while crouched, or when any
        /// CanChangeMoveSpeedDel member returns false.
        /// </summary>
        private void SetMoveSpeed(MoveSpeed p_speed)
        {
            _desireMoveSpeed = p_speed;
            
            if (p_speed == _moveSpeed || 
                !_isGrounded || 
                _moveType == MoveType.Crouch || 
                CanChangeMoveSpeedDel != null && !CanChangeMoveSpeedDel.InvokeAllMembers(BoolDelegateOperation.AND, p_speed))
            {
                return;
            }

            // Entering or leaving sprint toggles the screen effect. _isChangingSprint blocks type
            // changes while the effect's transition runs; its OnComplete or leaving sprint clears it.
            if (_moveSpeed == MoveSpeed.Sprint || p_speed == MoveSpeed.Sprint)
            {
                SetSprintEffect(p_speed == MoveSpeed.Sprint);
            }
            
            _moveSpeed = p_speed;
        }

        /// <summary>
        /// Stance changes need every CanChangeMoveTypeDel member to agree and ground contact.
        /// Crouching first forces Default speed, which also ends any sprint and its effect.
        /// </summary>
        private void SetMoveType(MoveType p_type)
        {
            if (p_type == _moveType || 
                CanChangeMoveTypeDel != null && !CanChangeMoveTypeDel.InvokeAllMembers(BoolDelegateOperation.AND, p_type))
            {
                return;
            }
            
            if (!_isGrounded)
            {
                return;
            }

            if (p_type == MoveType.Crouch)
            {
                SetMoveSpeed(MoveSpeed.Default);
            }
            
            _moveType = p_type;
            OnMoveTypeChanged?.Invoke();
        }

        /// <summary>
        /// Computes this tick's horizontal speed from the stats and modifiers, moves the controller
        /// along the body's facing plus the vertical velocity, and then drains stamina while
        /// sprinting.
        /// </summary>
        private void Move()
        {
            _moveVector = _moveInput;
            // For example, a Walk modifier of 0.5, an abilities modifier of 1 and standing stance
            // give 0.5. With a move speed stat of 4, the target speed is 2.
            _unmodifiedByStatsSpeed = GetMoveSpeedModifier() * GetMoveTypeSpeedModifier();

            float totalSpeed = _moveSpeedStat.GetValue() * _unmodifiedByStatsSpeed;

            if (_moveVector == Vector2.zero)
            {
                totalSpeed = 0;
            }
            
            // Only horizontal controller velocity is compared, so falling speed does not affect
            // the easing.
            float velocity = new Vector3(_characterController.velocity.x,0f, _characterController.velocity.z).magnitude;
            float speedTolerance = 0.1f;
            
            // Outside a 0.1 band around the target, speed eases from the current horizontal
            // velocity toward target * input magnitude and is rounded to 3 decimals. Inside the
            // band, it snaps to the target. Input magnitude is capped at 1, so diagonals are no
            // faster; direction is normalised later.
            if (velocity < totalSpeed - speedTolerance || velocity > totalSpeed + speedTolerance) 
            {
                _speedModifier = Mathf.Lerp(velocity, totalSpeed * Mathf.Clamp01(_moveVector.magnitude), Time.deltaTime * _sceneConfig.SpeedChangeRate);
                _speedModifier = Mathf.Round(_speedModifier * 1000) / 1000;
            }

            else
            {
                _speedModifier = totalSpeed;
            }
            
            Vector3 direction = _moveVector.normalized;
            
            if (_moveVector != Vector2.zero)
            {
                // The input is mapped onto the body's right and forward axes, so movement follows
                // the current yaw.
                direction = Container.GameObject.transform.right * _moveVector.x + Container.GameObject.transform.forward * _moveVector.y;
            }

            // Horizontal and vertical parts are scaled by delta time separately and sent in a
            // single Move call.
            Vector3 movement = direction.normalized * (_speedModifier * Time.deltaTime) +
                               new Vector3(0.0f, _forceVelocity.y, 0.0f) * Time.deltaTime;

            _characterController.Move(movement);
            OnMoved?.Invoke(movement);
            
            // Stamina drains only while actually moving, sprinting and grounded. Running out drops
            // the player to Walk or Default according to the walk toggle.
            if (_speedModifier > 0f)
            {
                if (_moveSpeed == MoveSpeed.Sprint && IsGrounded)
                {
                    float sprintCost = _sprintCostStat.GetValue() * Time.deltaTime;
                    
                    if (!_staminaPoints.IsValueSufficient(sprintCost))
                    {
                        SetMoveSpeed(_walkRequest == true ? MoveSpeed.Walk : MoveSpeed.Default);    
                    }

                    else
                    {
                        _staminaPoints.RemoveValue(sprintCost);
                    }
                }
            }
        }

        /// <summary>
        /// Default speed uses 1, Walk and Sprint use their configured multipliers, and the result
        /// is scaled by the abilities modifier.
        /// </summary>
        private float GetMoveSpeedModifier()
        {
            var modifier = 1f;
            
            switch (_moveSpeed)
            {
                case MoveSpeed.Default:
                    break;
                
                case MoveSpeed.Walk:
                    modifier = _sceneConfig.WalkSpeedModifier;
                    break;
                
                case MoveSpeed.Sprint:
                    modifier = _sceneConfig.SprintSpeedModifier;
                    break;
            }

            return modifier * _abilitiesSpeedModifier;
        }

        /// <summary>
        /// Crouch returns the configured crouch speed factor. Any other stance returns 1.
        /// </summary>
        private float GetMoveTypeSpeedModifier()
        {
            switch (_moveType)
            {
                case MoveType.Default:
                    break;
                case MoveType.Crouch:
                    return _sceneConfig.CrouchSpeed;
            }

            return 1f;
        }

        /// <summary>
        /// Accumulates rather than replaces, so opposite keys held together cancel out to zero on
        /// that axis.
        /// </summary>
        private void MoveCommandHandler(Vector2 p_value) 
        {
            _moveInput += p_value;
        }

        public void SetMouseYInvert(bool p_mode)
        {
            _invertMouseY = p_mode;
        }
        
        public void SetMouseSensitivity(float p_percentage)
        {
            _mouseInputPercentage = p_percentage;
        }

        public void OverrideRotationX(float p_rotation)
        {
            // Angles above 180 map to a - 360: 350 becomes -10.
            if (p_rotation > 180)
            {
                p_rotation -= 360;
            }
            
            _rotationX = p_rotation;
            Vector3 cameraEuler = _cameraHolder.eulerAngles;
            cameraEuler.x = _rotationX;
            _cameraHolder.eulerAngles = cameraEuler;
        }

        /// <summary>
        /// Unlike pitch and roll, yaw is stored as given without wrapping to the -180 to 180 range.
        /// </summary>
        public void OverrideRotationY(float p_rotation)
        {
            _rotationY = p_rotation;
            Vector3 playerEuler = Container.GameObject.transform.eulerAngles;
            playerEuler.y = p_rotation;
            Container.GameObject.transform.eulerAngles = playerEuler;
        }
        
        /// <summary>
        /// Wraps to the -180 to 180 range like pitch, then writes the roll onto the camera holder.
        /// </summary>
        public void OverrideRotationZ(float p_rotation)
        {
            if (p_rotation > 180)
            {
                p_rotation -= 360;
            }
            
            _rotationZ = p_rotation;
            Vector3 cameraEuler = _cameraHolder.eulerAngles;
            cameraEuler.z = _rotationZ;
            _cameraHolder.eulerAngles = cameraEuler;
        }

        /// <summary>
        /// Yaw turns the whole body and pitch turns only the camera holder. Both are scaled by
        /// sensitivity and delta time, and pitch is clamped to plus or minus CameraXClamp degrees.
        /// It skips when frozen, vetoed, or when there is no mouse delta.
        /// </summary>
        private void Rotation()
        {
            if (_isFrozen)
            {
                return;
            }
            
            if (CanRotateCamera != null && !CanRotateCamera.InvokeAllMembers())
            {
                return;
            }
            
            if (_mouseInput == Vector2.zero)
            {
                return;
            }

            _rotationY += _mouseInput.x * _sceneConfig.RotationSensitivity * Time.deltaTime;
            float invertY = _invertMouseY ? -1f : 1f;
            // Pitch is subtracted, so moving the mouse up looks up unless the invert flag flips
            // the sign.
            _rotationX -= _mouseInput.y * invertY * _sceneConfig.RotationSensitivity * Time.deltaTime ;
            Container.GameObject.transform.rotation = Quaternion.Euler(0f, _rotationY, 0f);
            _rotationX = Mathf.Clamp(_rotationX, -_sceneConfig.CameraXClamp, _sceneConfig.CameraXClamp);
            Vector3 cameraEuler = _cameraHolder.eulerAngles;
            cameraEuler.x = _rotationX;
            _cameraHolder.eulerAngles = cameraEuler;
        }

        /// <summary>
        /// Offsets the arms against the mouse motion. Position and rotation steps are each clamped
        /// per axis. Vertical mouse input becomes pitch, and horizontal input becomes both yaw and
        /// roll.
        /// </summary>
        private void Sway()
        {
            if (CanSway != null && !CanSway.InvokeAllMembers())
            {
                return;
            }
            
            Vector3 step = _mouseInput * -_sceneConfig.SwayStep;
            step.x = Mathf.Clamp(step.x, - _sceneConfig.SwayMaxStepDistance, _sceneConfig.SwayMaxStepDistance);
            step.y = Mathf.Clamp(step.y, -_sceneConfig.SwayMaxStepDistance, _sceneConfig.SwayMaxStepDistance);
            _swayPos = step;

            Vector2 rotStep = _mouseInput * -_sceneConfig.SwayRotationStep;
            rotStep.x = Mathf.Clamp(rotStep.x, -_sceneConfig.SwayRotationMaxStep, _sceneConfig.SwayRotationMaxStep);
            rotStep.y = Mathf.Clamp(rotStep.y, -_sceneConfig.SwayRotationMaxStep, _sceneConfig.SwayRotationMaxStep);
            _swayEuler = new Vector3(rotStep.y, rotStep.x, rotStep.x);
        }

        /// <summary>
        /// Advances the bob phase by actual speed when grounded, or at rate 1 in the air. It is
        /// scaled by the sprint frequency factor and always advanced by at least 0.01, so the phase
        /// keeps moving while idle.
        /// </summary>
        private void HeadBob()
        {
            var sprintModifier = _moveSpeed == MoveSpeed.Sprint ? _sceneConfig.SprintHeadBobFrequencyModifier : 1f;
            BobSpeedCurve += Time.deltaTime * (IsGrounded ? _characterController.velocity.magnitude : 1f) * _sceneConfig.HeadBobSpeed * sprintModifier + 0.01f;

            // Side bob is applied only on the ground. Each axis also leans against input or
            // vertical velocity by its travel limit.
            _bobPos.x = BobCurveCos * _sceneConfig.BobLimit.x * (IsGrounded ? 1 : 0) - _moveInput.x * _sceneConfig.BobTravelLimit.x;
            _bobPos.y = BobCurveSin * _sceneConfig.BobLimit.y - _characterController.velocity.y * _sceneConfig.BobTravelLimit.y;
            _bobPos.z = -_moveInput.y * _sceneConfig.BobTravelLimit.z;
            
            _bobEulerRotation.x = _moveInput != Vector2.zero ? _sceneConfig.BobRotationMul.x * Mathf.Sin(2 * BobSpeedCurve) : _sceneConfig.BobRotationMul.x * (Mathf.Sin(2 * BobSpeedCurve) / 2) ;
            _bobEulerRotation.y = _moveInput != Vector2.zero ? _sceneConfig.BobRotationMul.y * BobCurveCos : 0;
            _bobEulerRotation.z = _moveInput != Vector2.zero ? _sceneConfig.BobRotationMul.z * BobCurveCos * _moveInput.x : 0;

            // The cosine changes sign twice per 2π of phase, giving two footstep opportunities per
            // bob cycle. The flag flips even when no sound plays, so the next step still waits for
            // the following crossing.
            if ((BobCurveCos > 0f && !_footstepAudioCosSign) || (BobCurveCos < 0f && _footstepAudioCosSign))
            {
                _footstepAudioCosSign = !_footstepAudioCosSign;

                if (_moveVector == Vector2.zero || !IsGrounded) 
                {
                    return;
                }

                PlayFootstep(); 
            }
        }

        /// <summary>
        /// Eases the arms holder toward the summed sway and bob position and rotation.
        /// DisableComposite zeroes only the position offsets, so the arms drift back to their local
        /// origin while rotation keeps following.
        /// </summary>
        private void CompositePositionRotation()
        {
            if (DisableComposite)
            {
                _bobPos = Vector3.zero;
                _swayPos = Vector3.zero;
            }

            _armsHolder.localPosition = Vector3.Lerp(_armsHolder.transform.localPosition, _swayPos + _bobPos, Time.deltaTime * _sceneConfig.SwayBobInterpolation);
            _armsHolder.localRotation = Quaternion.Slerp(_armsHolder.localRotation, Quaternion.Euler(_swayEuler) * Quaternion.Euler(_bobEulerRotation), Time.deltaTime * _sceneConfig.SwayBobRotationInterpolation);
        }

        /// <summary>
        /// Selects a surface sound switch, then posts the terrain config's footstep event on the
        /// player object.
        /// </summary>
        private void PlayFootstep()
        {
            bool hitAny = false;
            // Surface hits are scanned from last to first. The first configured surface switch
            // found sets the sound switch.
            for (int i = _surfaceCheckHits.Length - 1; i >= 0; i--)
            {
                var surface = _surfaceCheckHits[i].transform.gameObject.GetComponent<ElleLia.VF.Terrain.Data.Surface>();
                if (surface != null && surface.Config != null)
                {
                    hitAny = true;
                    
                    var surfaceSwitch = surface.Config.SurfaceSwitch;

                    if (surfaceSwitch != null)
                    {
                        surfaceSwitch.SetValue(Container.GameObject);    
                        break;
                    }
                }
            }

            // Any hit object with a surface config, even one without a switch, suppresses the
            // terrain fallback. The terrain lookup runs only when the ground hit is on the terrain
            // layer.
            if (!hitAny)
            {
                if (_groundCheckHit.transform.gameObject.layer == LayerMask.NameToLayer(TerrainLayer.Name))
                {
                    HandleTerrainFootstep();
                }
            }
            
            _terrainManager.Config.FootstepEvent?.Post(Container.GameObject);
        }

        /// <summary>
        /// Looks up the terrain surface at the ground hit point and applies its sound switch when
        /// found.
        /// </summary>
        private void HandleTerrainFootstep()
        {
            var surfaceData = _terrainManager.GetSurfaceDataFromTerrainPoint(_groundCheckHit.point);

            if (surfaceData != null)
            {
                surfaceData.SurfaceSwitch?.SetValue(Container.GameObject);
            }
        }

        /// <summary>
        /// Stores the latest scaled delta, replacing the previous value.
        /// </summary>
        private void MouseXCommandHandler(float p_value)
        {
            _mouseInput.x = p_value * _mouseInputPercentage;
        }

        private void MouseYCommandHandler(float p_value)
        {
            _mouseInput.y = p_value * _mouseInputPercentage;
        }

        public void DisableSprint()
        {
            if (_moveSpeed == MoveSpeed.Sprint)
            {
                SetMoveSpeed(MoveSpeed.Default);
            }
        }

        public void SetSprintEffectActivity(bool p_mode)
        {
            _sprintEffectActivity = p_mode;
        }

        /// <summary>
        /// Checks stamina for a single frame of sprinting. Without enough stamina, the sprint press
        /// falls back to Walk or Default according to the walk toggle.
        /// </summary>
        private void SprintHandler()
        {
            float sprintCost = _sprintCostStat.GetValue() * Time.deltaTime;
            
            if (_staminaPoints.IsValueSufficient(sprintCost))
            {
                SetMoveSpeed(MoveSpeed.Sprint);    
                return;
            }
            
            SetMoveSpeed(_walkRequest == true ? MoveSpeed.Walk : MoveSpeed.Default);
        }

        private void SprintCanceledHandler()
        {
            SetMoveSpeed(_walkRequest == true ? MoveSpeed.Walk : MoveSpeed.Default);
        }

        /// <summary>
        /// The sprint effect is requested only when sprinting starts and the effect is active. Any
        /// other call clears the in-progress flag and withdraws this object's chromatic aberration
        /// request.
        /// </summary>
        private void SetSprintEffect(bool p_set)
        {
            if (p_set && _sprintEffectActivity)
            {
                var parameters = new ChromaticAberrationParams
                {
                    Override = false,
                    Ease = Ease.Linear,
                    Duration = _sceneConfig.SprintEffectTime,
                    Intensity = _sceneConfig.SprintChromaticAberrationIntensity,
                    Publisher = this,
                    OnComplete = () => { _isChangingSprint = false; },
                };

                _isChangingSprint = true;
                _postProcessingManager.SetOrEnqueueChromaticAberration(parameters);
            }

            else
            {
                _isChangingSprint = false;
                _postProcessingManager.ResetOrDequeueChromaticAberration(this);
            }
        }

        /// <summary>
        /// The toggle is ignored while sprinting. Otherwise it requests Walk or Default and then
        /// flips the flag, whether or not SetMoveSpeed accepted the change.
        /// </summary>
        private void WalkHandler()
        {
            if (_moveSpeed != MoveSpeed.Default && _moveSpeed != MoveSpeed.Walk)
            {
                return;
            }
            
            if (_walkRequest == false)
            {
                SetMoveSpeed(MoveSpeed.Walk);
            }

            else
            {
                SetMoveSpeed(MoveSpeed.Default);
            }

            Debug.Log(_walkRequest);
            _walkRequest = !_walkRequest;
        }

        /// <summary>
        /// Stands the player up if crouched, using the same checks as the input handler, though it
        /// is not blocked by freeze or a running tween.
        /// </summary>
        public void DisableCrouch()
        {
            if (_moveType == MoveType.Crouch)
            {
                ChangeCrouch();
            }
        }

        private void CrouchHandler()
        {
            if (_isChangingCrouch || _isFrozen)
            {
                return;
            }
            
            ChangeCrouch();
        }

        /// <summary>
        /// Switches stance by resizing the controller, moving the ground checker and tweening the
        /// camera holder. For example, with a standing height of 2 and a crouching height of 1.2,
        /// the ratio is 0.6. Crouching sets the height to 1.2 and the center Y to -0.4, which keeps
        /// the collider bottom in place, and the camera drops 0.8.
        /// </summary>
        private void ChangeCrouch()
        { 
            var currentType = _moveType;
            float sizeMultiplier = _sceneConfig.CrouchingHeight / _defaultHeight;
            float characterHeightPrev = _characterController.height;
            
            switch (_moveType)
            {
                case MoveType.Default:
                    SetMoveType(MoveType.Crouch);
                    
                    // SetMoveType can refuse the change, so the stance is checked again before the
                    // shape is altered.
                    if (_moveType == MoveType.Crouch)
                    {
                        _characterController.height = _characterController.height * sizeMultiplier;
                        _characterController.center = new Vector3(0f, -((characterHeightPrev - _characterController.height) / 2), 0f);
                        _groundChecker.transform.position = Container.GameObject.transform.position + _characterController.center + Vector3.down * _collider.bounds.extents.y;
                        
                        Debug.Log($"Extents Y: {_characterController.bounds.extents.y}");
                    }

                    break;
                
                case MoveType.Crouch:
                    SetMoveType(MoveType.Default);
                    
                    if (_moveType == MoveType.Default) 
                    {
                        // Dividing by the same ratio restores the standing height, and the center
                        // returns to its captured default.
                        _characterController.height = _characterController.height / sizeMultiplier;
                        _characterController.center = _defaultCenter;
                        _groundChecker.transform.position = Container.GameObject.transform.position + _characterController.center + Vector3.down * _collider.bounds.extents.y;
                        
                        Debug.Log($"Extents Y: {_characterController.bounds.extents.y}");
                    }

                    break;
            }

            // A refused change leaves the stance as it was. No tween or vignette runs in that
            // case.
            if (currentType == _moveType)
            {
                return;
            }
            
            switch (_moveType)
            {
                case MoveType.Default:
                    float standingCameraY = _cameraHolder.localPosition.y + (_characterController.height - characterHeightPrev);
                    // The flag stays set until the camera tween completes, and it blocks both new
                    // stance changes and speed changes until then.
                    _isChangingCrouch = true;
                    _cameraHolder.DOLocalMoveY(standingCameraY, _sceneConfig.PlayerCrouchChangeTime).onComplete +=
                        ()=>
                        {
                            _isChangingCrouch = false;
                        };
                    SetCrouchVignette(false);
                    break;
                
                case MoveType.Crouch:
                    float crouchingCameraY = _cameraHolder.localPosition.y - (characterHeightPrev - _characterController.height);
                    _isChangingCrouch = true;
                    _cameraHolder.DOLocalMoveY(crouchingCameraY, _sceneConfig.PlayerCrouchChangeTime).onComplete +=
                        ()=>
                    {
                        _isChangingCrouch = false;
                    };
                    SetCrouchVignette(true);
                    break;
            }
        }

        /// <summary>
        /// Crouching requests a black vignette that fades in over the crouch change time, published
        /// by this object. Standing withdraws this object's vignette request.
        /// </summary>
        private void SetCrouchVignette(bool p_on)
        {
            if (p_on)
            {
                var parameters = new VignetteParams()
                {
                    Override = false,
                    Color = Color.black,
                    Ease = Ease.Linear,
                    Duration = _sceneConfig.PlayerCrouchChangeTime,
                    Intensity = _sceneConfig.CrouchVignetteIntensity,
                    Publisher = this
                };

                _postProcessingManager.SetOrEnqueueVignette(parameters);
            }

            else
            {
                _postProcessingManager.ResetOrDequeueVignette(this);
            }
        }

        /// <summary>
        /// Jump input while crouched stands the player up instead of jumping. Sliding blocks it.
        /// The jump itself first requires CanJump and enough stamina for the jump cost.
        /// </summary>
        private void JumpHandler()
        {
            if (_isSliding)
            {
                return;
            }
            
            if (_moveType == MoveType.Crouch)
            {
                ChangeCrouch();
                return;
            }

            float cost = _jumpCostStat.GetValue();
            
            if (!CanJump || !_staminaPoints.IsValueSufficient(cost))
            {
                return;
            }

            var curve = _sceneConfig.JumpEffectCurve;
            // JumpEffectCurve must have at least five keys. Key values are camera offsets from the
            // start height, and key times are cumulative, so each tween runs for the gap between
            // two key times.
            float waypoint1 = _cameraHolderStartY + curve.keys[1].value;
            float waypoint2 = _cameraHolderStartY + curve.keys[2].value;
            
            _cameraHolder.DOLocalMoveY(waypoint1, curve.keys[1].time).onComplete += () =>
            {
                // Jump is deferred to the end of the dip tween and rechecks CanJump, because the
                // state may have changed during the dip. A refused jump costs no stamina and plays
                // nothing.
                _cameraHolder.DOLocalMoveY(waypoint2, curve.keys[2].time - curve.keys[1].time);
                if (!CanJump) return;
                Jump();
                _staminaPoints.RemoveValue(cost);
                AnimatorManager.Play(_sceneConfig.JumpStartAnim, new AnimationPlayConfiguration(){ PlayMode = PlayMode.Single });
                AnimatorManager.Play(_sceneConfig.JumpLoopAnim, new AnimationPlayConfiguration(){ PlayMode = PlayMode.Looping });
            };
        }
        
        /// <summary>
        /// Sets the jumping flag and the take-off velocity for the jump height stat. For example, a
        /// height of 1.2 and gravity of 15 give sqrt(1.2 × 2 × 15) = 6.
        /// </summary>
        private void Jump()
        {
            if (!CanJump)
            {
                return;
            }
            
            _isJumping = true;
            _forceVelocity.y = Mathf.Sqrt(_jumpHeightStat.GetValue() * 2f * _sceneConfig.Gravity);
            OnJumped?.Invoke();
        }

        /// <summary>
        /// The start position is kept for the fall distance check on landing.
        /// </summary>
        private void HandleFallStart()
        {
            _isFalling = true;
            _fallStartPos = DetectableTransform.position;
        }

        /// <summary>
        /// Landing: clears the jump and fall flags, tweens the camera through curve key 3 and back
        /// to its start height, and plays the landing animation after clearing the animation queue.
        /// </summary>
        private void HandleFallOver()
        {
            _isFalling = false;
            _isJumping = false;
            
            var curve = _sceneConfig.JumpEffectCurve;
            float waypoint3 = _cameraHolderStartY + curve.keys[3].value;
            _cameraHolder.DOLocalMoveY(waypoint3, curve.keys[3].time - curve.keys[2].time).onComplete += () =>
            {
                _cameraHolder.DOLocalMoveY(_cameraHolderStartY, curve.keys[4].time - curve.keys[3].time);
            };

            AnimatorManager.Play(_sceneConfig.JumpFinishAnim, new AnimationPlayConfiguration(){ PlayMode = PlayMode.Single, ClearQueue = true});
        }

        /// <summary>
        /// On ground steeper than the controller's slope limit, the vertical velocity is projected
        /// onto the slope plane and scaled, which gives a slide downhill. In any other case the
        /// slide velocity is zero.
        /// </summary>
        private void SetSlopeVelocity()
        {
            if (_isGrounded)
            {
                Vector3 normal = _groundCheckHit.normal;
                float slopeAngle = Vector3.Angle(normal, Vector3.up);
                
                if (slopeAngle >= _characterController.slopeLimit)
                {
                    _slopeSlideVelocity = Vector3.ProjectOnPlane(new Vector3(0, _forceVelocity.y, 0), normal) * _sceneConfig.SlopeSlideSpeed;
                    return;
                }
            }

            _slopeSlideVelocity = Vector3.zero;
        }

        /// <summary>
        /// Maps the lean axis to a target roll: negative input gives +LeanRange and positive input
        /// gives -LeanRange. The current roll then moves toward the target with SmoothDamp. The
        /// lean pivot takes the full roll and the camera holder takes half of it in the opposite
        /// direction.
        /// </summary>
        private void Lean()
        {
            _leanAxis = _inputSceneManager.GameplayInputLayout.MovementLean.Value;

            if (!CanLean.InvokeAllMembers())
            {
                _leanAxis = 0f;
            }
            
            _targetLean = _leanAxis < 0 ? _sceneConfig.LeanRange : -_sceneConfig.LeanRange;

            if (_leanAxis == 0)
            {
                _targetLean = 0;
            }

            float lean = Mathf.SmoothDamp(_currentLean, _targetLean, ref _leanVel, _sceneConfig.LeanSmoothing);
            
            // Near rest, SmoothDamp only approaches zero. Snapping within ±0.1 lets the lean reach
            // exactly zero, which IsLeanOut and the zeroed event depend on.
            if (_targetLean == 0f && _currentLean < 0.1f && _currentLean > -0.1f)
            {
                lean = 0f;
                _leanVel = 0f;
            }

            // True only on the tick when lean reaches zero from a nonzero value, so OnLeanZeroed
            // fires once per return.
            bool isLeanZero = lean == 0f && _currentLean != 0f;
            
            _currentLean = lean;
            _leanPivot.localRotation = Quaternion.Euler(new Vector3(0f, 0f, _currentLean));
            _cameraHolder.localRotation = Quaternion.Euler(new Vector3(_rotationX, _cameraHolder.localRotation.y, -_currentLean / 2));

            if (isLeanZero)
            {
                OnLeanZeroed?.Invoke();
            }
        }
        
        /// <summary>
        /// Slot 0 holds position, slot 1 camera pitch, slot 2 body yaw. Load reads the same slots,
        /// so the two must stay in the same order.
        /// </summary>
        public void Save(ISaveRegisterController p_register)
        {
            p_register.SetValue<Vector3>(0, _characterController.transform.position);
            p_register.SetValue<float>(1, _cameraHolder.eulerAngles.x);
            p_register.SetValue<float>(2, _characterController.transform.rotation.eulerAngles.y);
        }

        public void Load(ILoadRegisterController p_register)
        {
            // Rotations go through the override methods so the stored rotation fields match the
            // restored transforms.
            _characterController.transform.position = p_register.GetValue<Vector3>(0);
            OverrideRotationX(p_register.GetValue<float>(1));
            OverrideRotationY(p_register.GetValue<float>(2));
        }
    }
}
