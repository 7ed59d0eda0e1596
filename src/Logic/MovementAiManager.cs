/*
 * Drives a non-player character over the NavMesh in one of three modes: moving to a position,
 * moving along a steered direction, or turning on the spot. Callers pick a mode through MoveTo,
 * MoveInDirection or RotateToInTime, and TickElement then runs that mode each frame.
 * LateTickElement records whether the agent had a path, so the next tick can spot arrival. While
 * idle, paused or interrupted, the NavMeshAgent is swapped for a NavMeshObstacle. Footstep
 * animation events near the player post surface-aware sounds. InitializeElement must run before
 * any tick or move call, since it fills in the agent and obstacle.
 */
using ElleLia.VF.Terrain.Logic;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using ElleLia.Core.Animator.Logic;
using ElleLia.VF.Movement.Data;
using UnityEngine;
using UnityEngine.AI;

namespace ElleLia.VF.Movement.Logic
{
    public class MovementAiManager : LogicManager<IObjectContainer>, IMovementAiManager
    {
        #region Properties

        /// <summary>
        /// Shared across all AI instances, so each new agent gets the next avoidance priority,
        /// wrapping within the agent's 0-99 range.
        /// </summary>
        private static int _priority = 0;
        /// <summary>
        /// Bit mask of the "Walkable" and "Jump" NavMesh areas, one bit per area index, computed
        /// once when the class is first used.
        /// </summary>
        public static readonly int AreaMask = 1 << NavMesh.GetAreaFromName("Walkable") | 1 << NavMesh.GetAreaFromName("Jump");

        /// <summary>
        /// None means idle; the current value decides which tick TickElement runs.
        /// </summary>
        private enum MovementType { Position, Direction, Rotation, None };
        private MovementType _movementType = MovementType.None;

        public NavMeshAgent Agent => _agent;
        public NavMeshObstacle Obstacle => _obstacle;
        public Transform DetectableTransform => Container.GameObject.transform;

        public float DistanceToDestination => Vector3.Distance(_agent.destination, _transform.position);

        private readonly IMovementSceneManager _movement;
        private readonly ITerrainSceneManager _terrain;

        private readonly LocomotionAnimationsDataSO _locomotionAnimations;

        private readonly Transform _transform;
        private NavMeshAgent _agent;
        private NavMeshObstacle _obstacle;
        private IAnimatorObjectManager _animatorManager;

        private MoveSpeed _moveSpeed;
        private Vector3 _direction;
        private Vector3 _desiredDirection;

        private Vector3 _targetRotation;
        /// <summary>
        /// Destination saved by MoveTo and Pause, so that Resume and the end of an interrupt can
        /// hand it back to the agent.
        /// </summary>
        private Vector3 _tempDestination;
        private float _currentRotationVel;

        /// <summary>
        /// The agent's hasPath as read in the previous LateTickElement; TickPath treats "had a path
        /// then, none now" as arrival.
        /// </summary>
        private bool _hasPath = false;
        /// <summary>
        /// Set on the tick an off-mesh link is handled, so the link is crossed once and arrival is
        /// not checked until the agent has left it.
        /// </summary>
        private bool _wasOnLink = false;

        public bool IsPaused { get; private set; }
        public bool IsMoving { get; private set; }
        public bool IsReached { get; private set; }


        /// <summary>
        /// Interrupt sets this in seconds; TickElement counts it down and skips all movement until
        /// it reaches zero.
        /// </summary>
        private bool IsInterrupted => _interruptTimer > 0;
        private float _interruptTimer;

        #endregion


        #region Bindings

        /// <summary>
        /// Only looks up the scene-level movement and terrain managers; the agent, obstacle and
        /// animator are fetched later, in InitializeElement.
        /// </summary>
        public MovementAiManager(IObjectContainer p_container, LocomotionAnimationsDataSO p_locomotionAnimations) : base(p_container)
        {
            _movement = Container.Scene.GetElement<IMovementSceneManager>(searchInSubElements: true);
            _terrain = Container.Scene.GetElement<ITerrainSceneManager>(searchInSubElements: true);

            _transform = Container.GameObject.transform;

            _locomotionAnimations = p_locomotionAnimations;
        }


        #region Initialize

        public void InitializeElement()
        {
            InitializeAnimatorManager();
            InitializeNavMeshAgent();

            _moveSpeed = MoveSpeed.Default;
            // A NavMeshObstacle must already be on the object, because every later agent/obstacle
            // swap uses it directly.
            _obstacle = Container.GameObject.GetComponent<NavMeshObstacle>();
            _obstacle.enabled = false;
        }

        public void InitializeAnimatorManager()
        {
            _animatorManager = Container.GetElement<IAnimatorObjectManager>(searchInSubElements: true);
            // Footstep sounds are driven from this subscription; see HandleAnimEvent.
            _animatorManager.Events.OnAnimationEvent += HandleAnimEvent;
        }

        public void InitializeNavMeshAgent()
        {
            _agent = Container.GameObject.GetComponent<NavMeshAgent>();
            // Adds an agent when none exists, so the settings below always have one to configure.
            if (_agent == null) _agent = Container.GameObject.AddComponent<NavMeshAgent>();

            // Priority is important to avoid AI stuck
            _agent.avoidancePriority = _priority++ % 100;

            // With auto braking off, the agent keeps full speed up to the destination. Off-mesh
            // links are not crossed automatically, because TickPath moves the object across them
            // itself.
            _agent.autoBraking = false;
            // A high turn rate and acceleration make heading and speed changes near instant.
            _agent.angularSpeed = 1000f;
            _agent.acceleration = 100f;
            _agent.autoTraverseOffMeshLink = false;
        }

        #endregion


        #region Update Logic

        public void TickElement()
        {
            if (IsPaused) return;

            // If interrput stop all tick
            if (IsInterrupted)
            {
                // For example, Interrupt(0.5) at 60 frames per second ends after about 30 ticks.
                _interruptTimer -= Time.deltaTime;
                // Movement animation and agent come back only when the timer runs out, not on each
                // tick; the disabled agent lost its path, so a position move gets its target back.
                if (_interruptTimer <= 0)
                {
                    StartAnimatorMovement();
                    if (_movementType == MovementType.Position) _agent.destination = _tempDestination;
                }
                return;
            }

            // Is moving with path required by nav mesh agent
            if (_agent == null)
            {
                // Without an agent only rotation is possible
                if (_movementType == MovementType.Rotation) TickRotation();

                return;
            }

            // Movement ticks
            switch (_movementType)
            {
                // Each case runs only the tick for the current mode; None matches no case, so
                // nothing moves.
                case MovementType.Position:
                    TickPath();
                    break;
                case MovementType.Direction:
                    TickDirection();
                    break;
                case MovementType.Rotation:
                    TickRotation();
                    break;
            }
        }

        public void LateTickElement()
        {
            if (_agent == null) return;
            // Stored for the next TickPath, which compares it with the agent's hasPath at that
            // time.
            _hasPath = _agent.hasPath;
        }

        #endregion


        #region Movement Handling

        #region Movement

        public void Pause()
        {
            IsPaused = true;

            // A turn does not use the agent, so pausing one only sets the flag, and TickElement
            // then halts the turn as well.
            if (_movementType == MovementType.None || _movementType == MovementType.Rotation) return;

            // The agent is enabled first because its destination and isStopped can only be used on
            // an active agent. The destination is saved, and then EndAnimatorMovement swaps in the
            // obstacle.
            SwitchNavMeshComponents(p_enableAgent: true);
            _tempDestination = _agent.destination;
            _agent.isStopped = true;
            EndAnimatorMovement();
        }

        public void Resume()
        {
            IsPaused = false;

            if (_movementType == MovementType.None || _movementType == MovementType.Rotation) return;

            SwitchNavMeshComponents(p_enableAgent: true);
            _agent.isStopped = false;
            if (_movementType != MovementType.None) StartAnimatorMovement();
            // The old path is dropped and the saved destination set again, so a fresh path is
            // computed from where the object now stands.
            _agent.ResetPath();
            _agent.destination = _tempDestination;
        }

        /// <summary>
        /// Ends the current mode and hands over to the obstacle without changing IsReached.
        /// </summary>
        public void Stop() => OnEndMoving();

        /// <summary>
        /// Each speed preset records its tier and copies the matching animation speed from the
        /// locomotion data into the agent, so the movement keeps pace with the animation.
        /// </summary>
        public void Walk()
        {
            _moveSpeed = MoveSpeed.Walk;
            _agent.speed = _locomotionAnimations.WalkAnimSpeed;
        }
        public void Run()
        {
            _moveSpeed = MoveSpeed.Run;
            _agent.speed = _locomotionAnimations.RunAnimSpeed;
        }

        public void Sprint()
        {
            _moveSpeed = MoveSpeed.Sprint;
            _agent.speed = _locomotionAnimations.SprintAnimSpeed;
        }

        /// <summary>
        /// Disables the agent at once; TickElement counts p_time down and re-enables it when the
        /// time runs out.
        /// </summary>
        public void Interrupt(float p_time)
        {
            _interruptTimer = p_time;
            EndAnimatorMovement();
        }

        public void MoveInDirection(Vector3 p_direction)
        {
            _movementType = MovementType.Direction;
            _desiredDirection = p_direction;

            OnStartMoving();
            // Clearing the path leaves TickDirection's agent.Move calls in charge of the motion.
            _agent.ResetPath();
        }

        /// <summary>
        /// For example, with an agent radius of 0.5, a target whose nearest NavMesh point (searched
        /// within 12 units) lies 1 unit or less away is warped to instead of walked to.
        /// </summary>
        public void MoveTo(Vector3 p_targetPosition)
        {
            // If target close enough, don use NavMeshAgent
            if (NavMesh.SamplePosition(
                p_targetPosition, out NavMeshHit meshHit, 12f, _agent.areaMask) &&
                Vector3.Distance(_transform.position, meshHit.position) <= 2 * _agent.radius)
            {
                // Warp needs an enabled agent; the warp is the arrival.
                SwitchNavMeshComponents(p_enableAgent: true);
                SetPosition(meshHit.position);
                IsReached = true;
                OnEndMoving();
                return;
            }

            _movementType = MovementType.Position;

            OnStartMoving();
            // Kept so the end of an interrupt can restore the target.
            _agent.destination = _tempDestination = p_targetPosition;
        }

        #endregion
        #region Transformation

        public void SetPosition(Vector3 p_position)
        {
            _agent.Warp(p_position);
        }

        public void SetRotation(Quaternion p_quaternion) => _transform.rotation = p_quaternion;

        public void RotateToInTime(Vector3 p_postition)
        {
            // Ignored while moving to a position or in a direction; only an idle or already
            // turning object takes a new target.
            if (_movementType != MovementType.None && _movementType != MovementType.Rotation) return;

            _movementType = MovementType.Rotation;
            // The target is a yaw angle from 0 to 360, which TickRotation eases toward.
            _targetRotation = GetDirectionToPoint(p_postition);
        }

        /// <summary>
        /// Turns instantly, with no easing.
        /// </summary>
        public void RotateTo(Vector3 p_position) => _transform.rotation = Quaternion.Euler(GetDirectionToPoint(p_position));

        #endregion

        #endregion


        #region Movement Ticks

        #region Endeless / Rotate

        private void TickRotation()
        {
            // Eases the yaw toward the target with a smoothing time of about 0.04 s, carrying the
            // turn speed between ticks in _currentRotationVel. SmoothDampAngle takes the shorter
            // way round, so a turn from 350 to 10 passes through 0.
            float angle = Mathf.SmoothDampAngle(
                current: _transform.rotation.eulerAngles.y,
                target: _targetRotation.y,
                currentVelocity: ref _currentRotationVel,
                smoothTime: 0.04f
            );

            _transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));

            // Once the eased yaw matches the target, the exact target is applied and the object
            // goes idle.
            if (Mathf.Approximately(angle, _targetRotation.y))
            {
                if (_movementType == MovementType.Rotation)
                {
                    _transform.rotation = Quaternion.Euler(_targetRotation);
                    _movementType = MovementType.None;
                }
            }
        }
        /// <summary>
        /// Returns the yaw from the object to the point around the world Y axis, with 0 along +Z.
        /// Example: a point one unit along +X gives Atan2(1, 0) = 90 degrees. A point one unit
        /// along -X gives -90, which (360 - 90) % 360 turns into 270.
        /// </summary>
        private Vector3 GetDirectionToPoint(Vector3 p_position)
        {
            var radian = Mathf.Atan2(p_position.x - _transform.position.x, p_position.z - _transform.position.z);
            var angle = (360 + (radian * Mathf.Rad2Deg)) % 360;
            return new Vector3(0, angle, 0);
        }

        #endregion


        #region Path

        private void TickPath()
        {
            // Manage off mesh links
            if (_agent.isOnOffMeshLink && !_wasOnLink)
            {
                // The object is moved straight to the link's end and the link is marked done. The
                // flag stops this from running again while the agent still reports being on the
                // link.
                OffMeshLinkData endpoint = _agent.currentOffMeshLinkData;
                Container.GameObject.transform.position = endpoint.endPos;
                _agent.CompleteOffMeshLink();
                _wasOnLink = true;
            }
            else if (!_agent.isOnOffMeshLink && _wasOnLink) _wasOnLink = false;

            // it has a path that is not being calculated
            if (_hasPath)
            {
                // if it is not pending and has no path and not on link
                if (!_agent.hasPath && !_agent.pathPending && !_wasOnLink)
                {
                    // The agent is halted before OnReachTarget ends the move and swaps in the
                    // obstacle.
                    _agent.isStopped = true;
                    OnReachTarget();
                }
                else _agent.isStopped = false;
            }
        }

        #endregion


        #region Direction

        private void TickDirection()
        {
            Rotate();
            // Moves by speed times frame time along the smoothed direction, whose length scales
            // the step. For example, speed 2 and a 0.02 s frame give 0.04 units for a unit-length
            // direction.
            _agent.Move(_agent.speed * Time.deltaTime * _direction);
        }

        private void Rotate()
        {
            // Each tick closes 10% of the gap to the desired direction, so turns ease in over
            // several frames; the object is then faced along the new direction.
            _direction = Vector3.Slerp(_direction, _desiredDirection, 0.1f);
            RotateTo(DetectableTransform.position + _direction);
        }

        #endregion

        #endregion


        #region Movement State

        private void OnStartMoving()
        {
            // IsReached is cleared so that each new move starts out unreached.
            IsMoving = true;
            IsReached = false;

            StartAnimatorMovement();
        }

        private void OnEndMoving()
        {
            // Every mode ends here, including a turn in progress; IsReached keeps whatever value
            // the caller left.
            _movementType = MovementType.None;

            IsMoving = false;
            EndAnimatorMovement();
        }

        private void OnReachTarget()
        {
            // Reached unless the path was invalid
            if (_agent.pathStatus != NavMeshPathStatus.PathInvalid) IsReached = true;
            OnEndMoving();
        }

        #endregion


        #region Animation

        private void StartAnimatorMovement()
        {
            // With no speed tier set yet (a value of zero or below), falls back to walking so the
            // agent has a speed.
            if (_moveSpeed <= 0) Walk();
            SwitchNavMeshComponents(p_enableAgent: true);
        }

        private void EndAnimatorMovement()
        {
            SwitchNavMeshComponents(p_enableAgent: false);
        }

        private void SwitchNavMeshComponents(bool p_enableAgent)
        {
            // Each branch turns one component off before turning the other on, so the agent and
            // obstacle are never enabled together.
            if (p_enableAgent) { _obstacle.enabled = false; _agent.enabled = true; }
            else { _agent.enabled = false; _obstacle.enabled = true; }
        }

        #endregion


        #region Events Handler

        private void HandleAnimEvent(string p_eventName)
        {
            // Only footstep events count, and only while this object is closer to the player than
            // the configured distance.
            if (p_eventName == _movement.Config.FootstepAnimEvent.Name)
            {
                bool validDistanceToPlayer = Vector3.Distance(Container.GameObject.transform.position, Container.Scene.Project.Player.GameObject.transform.position) < _movement.Config.PlayerDistanceToCheckFootsteps;
                if (validDistanceToPlayer)
                {
                    // Casts a sphere of radius 0.05 downward from one unit above the object's
                    // position, up to 5 units, against the configured ground mask.
                    if (Physics.SphereCast(new Ray(Container.GameObject.transform.position + Vector3.up, Vector3.down), 0.05f, out RaycastHit cHit, distance: 5f, _movement.Config.GroundCheckMask))
                    {
                        // Ground layer to get surface info
                        if (cHit.transform.gameObject.layer == LayerMask.NameToLayer("Terrain"))
                        {
                            // Try to send info
                            var surfaceData = _terrain.GetSurfaceDataFromTerrainPoint(cHit.point);

                            // Exists info to send
                            surfaceData?.SurfaceSwitch?.SetValue(Container.GameObject);
                        }
                    }

                    // Always play whatever sound at the end
                    _terrain.Config.FootstepEvent?.Post(Container.GameObject);
                }
            }
        }

        #endregion


        #endregion
    }
}
